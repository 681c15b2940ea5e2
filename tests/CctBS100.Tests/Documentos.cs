using System;
using CctBE100;

namespace CctBS100.Tests
{
    /// <summary>
    /// Shared set-up of the tests of operations on pending items (transfers, remittances, payment
    /// proposals): the company rows they need and "ND" documents of customer C1 (a history row and its
    /// pending item in state PEN of account type CCC).
    /// </summary>
    internal static class Documentos
    {
        public static readonly DateTime DataOrig = new DateTime(2024, 3, 1);

        // The host with the local branch, the euro, customer C1, account CCC and the document type ND (nature D); the current user is ana.
        public static Host NovoHost()
        {
            var host = new Host();
            host.Erp.Contexto.MoedaBase = "EUR";
            host.Erp.Contexto.MoedaEuro = "EUR";
            host.Erp.Contexto.UtilizadorActual = "ana";
            host.Insere("Filiais", "Filial", "000", "Local", 1);
            host.Insere("Moedas", "Moeda", "EUR", "DecArredonda", 2);
            host.Insere("Clientes", "Cliente", "C1", "Moeda", "EUR", "TotalDeb", 0.0);
            host.Insere("TiposConta", "Conta", "CCC", "Clientes", 1);
            host.Insere("DocumentosCCT", "Documento", "ND", "TipoDocumento", 1, "Natureza", "D");
            return host;
        }

        // Payment proposals: document type PP takes pending items of CCC/PEN (to the state the proposal names); approval goes to
        // its state APR, rejection to the account's state REJ.
        public static void TipoProposta(Host host)
        {
            host.Insere("EstadosConta", "TipoConta", "CCC", "Estado", "PRO");
            host.Insere("EstadosConta", "TipoConta", "CCC", "Estado", "APR");
            host.Insere("EstadosConta", "TipoConta", "CCC", "Estado", "REJ", "RejeicaoRemessa", 1);
            host.Insere("DocumentosCCT", "Documento", "PP", "TipoDocumento", 5, "PropostaPagamento", 1, "Natureza", "D", "RespeitaNaturezaRemessa", 1, "TipoConta", "CCC", "Estado", "APR");
            host.Insere("DocumentosCCContaEstado", "Documento", "PP", "TipoConta", "CCC", "Estado", "PEN");
            host.Insere("SeriesCCT", "TipoDoc", "PP", "Serie", "A", "Numerador", 0, "NumeracaoAutomatica", 1, "DataInicial", new DateTime(2024, 1, 1));
        }

        // The document ND numDoc of customer C1 in account CCC: its history row "H<numDoc>" and its pending item in state PEN.
        public static void Regista(Host host, int numDoc, double valor, double retencao = 0)
        {
            string id = "H" + numDoc;
            host.Insere("Historico", "Id", id, "IdDoc", "D" + numDoc, "Filial", "000", "Modulo", "M", "TipoDoc", "ND", "Serie", "A", "NumDoc", numDoc.ToString(),
                "NumDocInt", numDoc, "NumPrestacao", 1, "NumTransferencia", 0, "TipoEntidade", "C", "Entidade", "C1", "TipoConta", "CCC", "DataDoc", DataOrig,
                "DataVenc", DataOrig.AddDays(30), "DataIntroducao", DataOrig, "Moeda", "EUR", "Cambio", 1.0, "CambioMBase", 1.0, "CambioMAlt", 1.0, "ValorTotal", valor, "ValorRetencao", retencao);
            host.Insere("Pendentes", "IdHistorico", id, "Filial", "000", "Modulo", "M", "TipoDoc", "ND", "Serie", "A", "NumDoc", numDoc.ToString(), "NumDocInt", numDoc,
                "NumPrestacao", 1, "NumTransferencia", 0, "Estado", "PEN", "TipoEntidade", "C", "Entidade", "C1", "TipoConta", "CCC", "DataDoc", DataOrig,
                "DataVenc", DataOrig.AddDays(30), "Moeda", "EUR", "Cambio", 1.0, "CambioMBase", 1.0, "CambioMAlt", 1.0, "ValorTotal", valor, "ValorPendente", valor,
                "ValorRetencao", retencao, "ValorRetencaoPendente", retencao);
        }

        // The document ND 1 (100) and the payment proposal (PP, to state PRO) of its whole pending item, recorded through CctBS (not yet submitted).
        public static CctBERemessaBanc RegistaProposta(Host host)
        {
            Regista(host, 1, 100);
            var proposta = new CctBERemessaBanc
            {
                Filial = "000", Tipodoc = "PP", Serie = "A", DataDoc = new DateTime(2024, 3, 10), TipoConta = "C", TipoContaDestino = "CCC",
                EstadoDestino = "PRO", Moeda = "EUR", Cambio = 1, CambioMBase = 1, CambioMAlt = 1
            };
            host.Cct.RemessasBancarias.AdicionaLinha(proposta, "000", "M", "ND", "A", 1, 1, "PEN", 0, 100);
            proposta.Documentos.GetEdita(1).DataVenc = DataOrig.AddDays(30);
            host.Cct.RemessasBancarias.Actualiza(proposta);
            return proposta;
        }

        // The number of rows of "table WHERE ..." with parameters @p1..@pN.
        public static long Conta(Host host, string sql, params object[] valores)
        {
            return Convert.ToInt64(host.Valor("SELECT COUNT(*) FROM " + sql, valores));
        }
    }
}
