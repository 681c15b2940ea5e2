using System;
using System.Linq;
using CctBE100;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    /// <summary>
    /// Bank remittances (CctBSRemessasBanc) of pending items of customer documents, on documents the test
    /// records first (history rows and pending items in state PEN of account type CCC, a bank account BCO1).
    /// </summary>
    public class RemessasBancariasTests
    {
        private static readonly DateTime DataOrig = new DateTime(2024, 3, 1);
        private static readonly DateTime DataRem = new DateTime(2024, 3, 10);

        private static Host NovoHost(string formato = "")
        {
            var host = new Host();
            host.Erp.Contexto.MoedaBase = "EUR";
            host.Erp.Contexto.MoedaEuro = "EUR";
            host.Erp.Contexto.UtilizadorActual = "ana";
            host.Insere("ParametrosCCT", "AgrupaLiqPrjObra", 0);
            host.Insere("Filiais", "Filial", "000", "Local", 1);
            host.Insere("Moedas", "Moeda", "EUR", "DecArredonda", 2);
            host.Insere("Clientes", "Cliente", "C1", "Moeda", "EUR", "TotalDeb", 0.0);
            host.Insere("TiposConta", "Conta", "CCC", "Clientes", 1);
            foreach (var estado in new[] { "PEN", "REM" })
            {
                host.Insere("EstadosConta", "TipoConta", "CCC", "Estado", estado);
            }
            host.Insere("DocumentosCCT", "Documento", "ND", "TipoDocumento", 1, "Natureza", "D");
            host.Insere("DocumentosCCT", "Documento", "REM", "TipoDocumento", 5, "RemessaBancaria", 1, "Natureza", "D", "RespeitaNaturezaRemessa", 1, "Formato", formato);
            host.Insere("DocumentosCCContaEstado", "Documento", "REM", "TipoConta", "CCC", "Estado", "PEN");
            host.Insere("SeriesCCT", "TipoDoc", "REM", "Serie", "A", "Numerador", 0, "NumeracaoAutomatica", 1, "DataInicial", new DateTime(2024, 1, 1));
            host.Insere("ContasBancarias", "Banco", "BCO1", "NumeradorRemessas", 4);
            return host;
        }

        // An "ND" document of customer C1 in account CCC: its history row and its pending item in state PEN.
        private static void RegistaDocumento(Host host, int numDoc, double valor)
        {
            string id = "H" + numDoc;
            host.Insere("Historico", "Id", id, "IdDoc", "D" + numDoc, "Filial", "000", "Modulo", "M", "TipoDoc", "ND", "Serie", "A", "NumDoc", numDoc.ToString(),
                "NumDocInt", numDoc, "NumPrestacao", 1, "NumTransferencia", 0, "TipoEntidade", "C", "Entidade", "C1", "TipoConta", "CCC", "DataDoc", DataOrig,
                "DataVenc", DataOrig.AddDays(30), "DataIntroducao", DataOrig, "Moeda", "EUR", "Cambio", 1.0, "CambioMBase", 1.0, "CambioMAlt", 1.0, "ValorTotal", valor);
            host.Insere("Pendentes", "IdHistorico", id, "Filial", "000", "Modulo", "M", "TipoDoc", "ND", "Serie", "A", "NumDoc", numDoc.ToString(), "NumDocInt", numDoc,
                "NumPrestacao", 1, "NumTransferencia", 0, "Estado", "PEN", "TipoEntidade", "C", "Entidade", "C1", "TipoConta", "CCC", "DataDoc", DataOrig,
                "DataVenc", DataOrig.AddDays(30), "Moeda", "EUR", "Cambio", 1.0, "CambioMBase", 1.0, "CambioMAlt", 1.0, "ValorTotal", valor, "ValorPendente", valor);
        }

        private static CctBERemessaBanc NovaRemessa()
        {
            return new CctBERemessaBanc
            {
                Filial = "000", Tipodoc = "REM", Serie = "A", DataDoc = DataRem, ContaBancaria = "BCO1", TipoConta = "C", TipoContaDestino = "CCC",
                EstadoDestino = "REM", Moeda = "EUR", Cambio = 1, CambioMBase = 1, CambioMAlt = 1
            };
        }

        // Adds the pending item of document numDoc (valor of it) to the remittance, with its due date.
        private static CctBERemessaBanc Adiciona(Host host, CctBERemessaBanc rem, int numDoc, double valor)
        {
            host.Cct.RemessasBancarias.AdicionaLinha(rem, "000", "M", "ND", "A", numDoc, 1, "PEN", 0, valor);
            rem.Documentos.GetEdita(rem.Documentos.NumItens).DataVenc = DataOrig.AddDays(30);
            return rem;
        }

        private static CctBERemessaBanc Regista(Host host, params (int numDoc, double valor)[] docs)
        {
            var rem = NovaRemessa();
            foreach (var (numDoc, valor) in docs) Adiciona(host, rem, numDoc, valor);
            host.Cct.RemessasBancarias.Actualiza(rem);
            return rem;
        }

        private static object Pendente(Host host, string coluna, string estado, int numDoc = 1)
        {
            return host.Valor("SELECT " + coluna + " FROM Pendentes WHERE TipoDoc = 'ND' AND NumDocInt = @p1 AND Estado = @p2", numDoc, estado);
        }

        private static int NumeradorRemessas(Host host)
        {
            return Convert.ToInt32(host.Valor("SELECT NumeradorRemessas FROM ContasBancarias WHERE Banco = 'BCO1'"));
        }

        private static long Conta(Host host, string sql, params object[] valores)
        {
            return Convert.ToInt64(host.Valor("SELECT COUNT(*) FROM " + sql, valores));
        }

        [Fact]
        public void Actualiza_GravaARemessaEMoveOsPendentesParaOEstadoDeDestino()
        {
            using var host = NovoHost();
            RegistaDocumento(host, 1, 100);
            RegistaDocumento(host, 2, 50);

            var rem = Regista(host, (1, 100), (2, 50));

            Assert.Equal(("1", 5), (rem.NumDoc, rem.NumeroRemessa));
            Assert.Equal(1L, Conta(host, "CabLiq WHERE Id = @p1 AND TipoDoc = 'REM' AND NumDoc = 1 AND NumRemessa = 5 AND TipoEntidade = 'B' AND Entidade = 'BCO1' AND TipoOperacao = 'REM'", rem.ID));
            Assert.Equal(2L, Conta(host, "LinhasLiq WHERE IdCabLiq = @p1 AND PendenteGerado = 0 AND Estado = 'PEN'", rem.ID));
            Assert.Equal(2L, Conta(host, "LinhasLiq WHERE IdCabLiq = @p1 AND PendenteGerado = 1 AND Estado = 'REM'", rem.ID));
            Assert.Null(Pendente(host, "ValorPendente", "PEN"));
            Assert.Equal(100.0, Pendente(host, "ValorPendente", "REM"));
            Assert.Equal(("BCO1", "5"), (Pendente(host, "ContaBancaria", "REM", 2), Pendente(host, "NumRemessa", "REM", 2)));
            Assert.Equal(-150.0, host.Valor("SELECT ValorTotal FROM Historico WHERE IdDoc = @p1", rem.ID));
            Assert.Equal((5, 1), (NumeradorRemessas(host), Convert.ToInt32(host.Valor("SELECT Numerador FROM SeriesCCT WHERE TipoDoc = 'REM' AND Serie = 'A'"))));
        }
    }
}
