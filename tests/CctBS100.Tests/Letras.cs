using System;
using CctBE100;

namespace CctBS100.Tests
{
    /// <summary>
    /// Shared set-up of the tests of operations on bills (acceptances, discounts, redraws, renewals): the
    /// company rows they need, bills ("LET" documents of customer C1, account CCC, state PEN) recorded
    /// through CctBS, and the acceptances and discounts that the tests of other operations put on them.
    /// </summary>
    internal static class Letras
    {
        public static readonly DateTime DataLetra = new DateTime(2024, 3, 1);
        public static readonly DateTime DataOperacao = new DateTime(2024, 3, 10);
        public static readonly DateTime VencimentoDesconto = new DateTime(2024, 6, 15);

        // The host with the local branch, the euro, customers C1 and C2 (terms 30 days, salesperson V1), account CCC and the bill type LET with series A.
        public static Host NovoHost()
        {
            var host = new Host();
            host.Erp.Contexto.MoedaBase = "EUR";
            host.Erp.Contexto.MoedaEuro = "EUR";
            host.Insere("Filiais", "Filial", "000", "Local", 1);
            host.Insere("Moedas", "Moeda", "EUR", "DecArredonda", 2, "Compra", 1.0, "Venda", 1.0, "PertenceUEM", 1);
            foreach (string cliente in new[] { "C1", "C2" }) host.Insere("Clientes", "Cliente", cliente, "Moeda", "EUR", "ModoPag", "NUM", "CondPag", "30", "Vendedor", "V1", "TotalDeb", 0.0);
            host.Insere("CondPag", "CondPag", "30", "Dias", 30);
            host.Insere("Vendedores", "Vendedor", "V1");
            host.Insere("TiposConta", "Conta", "CCC", "Clientes", 1);
            host.Insere("EstadosConta", "TipoConta", "CCC", "Estado", "PEN");
            host.Insere("DocumentosCCT", "Documento", "LET", "TipoDocumento", 1, "Clientes", 1, "TipoConta", "CCC", "Estado", "PEN");
            host.Insere("SeriesCCT", "TipoDoc", "LET", "Serie", "A", "Numerador", 0, "NumeracaoAutomatica", 1, "SeriePorDefeito", 1);
            return host;
        }

        // The host above with a document type of the given kind that takes the bills (see TipoDocumento).
        public static Host NovoHost(string documento, int tipoDocumento, string estadoDestino, string documentoAGerar = "")
        {
            var host = NovoHost();
            TipoDocumento(host, documento, tipoDocumento, estadoDestino, documentoAGerar);
            return host;
        }

        // A document type of the given kind (CctBETipos.CctTipoDocumento) that takes bills of CCC/PEN and moves them to estadoDestino.
        public static void TipoDocumento(Host host, string documento, int tipoDocumento, string estadoDestino, string documentoAGerar = "")
        {
            if (estadoDestino != "PEN") host.Insere("EstadosConta", "TipoConta", "CCC", "Estado", estadoDestino);
            host.Insere("DocumentosCCT", "Documento", documento, "TipoDocumento", tipoDocumento, "Clientes", 1, "TipoConta", "CCC", "Estado", estadoDestino,
                "DocumentoAGerar", documentoAGerar);
            host.Insere("DocumentosCCContaEstado", "Documento", documento, "TipoConta", "CCC", "Estado", "PEN");
            host.Insere("SeriesCCT", "TipoDoc", documento, "Serie", "A", "Numerador", 0, "NumeracaoAutomatica", 1, "SeriePorDefeito", 1);
        }

        // A bill of the customer (C1) in the account (CCC) for the value, recorded through CctBS.Titulos; answers its number.
        public static int Regista(Host host, double valor, double totalIva = 0, string cliente = "C1", string conta = "CCC")
        {
            var titulo = new CctBETitulo
            {
                Modulo = "M", Filial = "000", Tipodoc = "LET", Serie = "A", NumPrestacao = 1, TipoEntidade = "C", Entidade = cliente, TipoConta = conta, Estado = "PEN",
                DataDoc = DataLetra, DataVenc = DataLetra.AddDays(60), Moeda = "EUR", Cambio = 1, CambioMBase = 1, CambioMAlt = 1, MoedaDaUEM = true,
                ValorTotal = valor, ValorPendente = valor, TotalIva = totalIva, ContaBancaria = "BCO1"
            };
            host.Cct.Titulos.Actualiza(titulo);
            return titulo.NumDocInt;
        }

        // An acceptance of customer C1 dated DataOperacao, of the document type given (ACE: state ACE), acceptance AC-7 at bank BCO2.
        public static CctBEDocumentoAceite NovoAceite(string tipoDoc = "ACE")
        {
            return new CctBEDocumentoAceite
            {
                Modulo = "M", Filial = "000", Tipodoc = tipoDoc, Serie = "A", DataDoc = DataOperacao, TipoEntidade = "C", Entidade = "C1",
                Moeda = "EUR", Cambio = 1, CambioMBase = 1, CambioMAlt = 1, MoedaDaUEM = true, NumAceite = "AC-7", ContaBancaria = "BCO2"
            };
        }

        // An acceptance (ACE) of the bills, recorded through CctBS.
        public static CctBEDocumentoAceite Aceita(Host host, params int[] letras)
        {
            var doc = NovoAceite();
            foreach (int numDoc in letras)
            {
                host.Cct.Aceites.AdicionaLinha(doc, "000", "M", "LET", "A", numDoc, 0);
            }
            host.Cct.Aceites.Actualiza(doc);
            return doc;
        }

        // A discount (DES: state DSC) of customer C1 dated DataOperacao at bank BCO2: 4.5 % a year, credit line 5000.
        public static CctBEDocumentoDesconto NovoDesconto()
        {
            return new CctBEDocumentoDesconto
            {
                Modulo = "M", Filial = "000", Tipodoc = "DES", Serie = "A", DataDoc = DataOperacao, TipoEntidade = "C", Entidade = "C1",
                Moeda = "EUR", Cambio = 1, CambioMBase = 1, CambioMAlt = 1, MoedaDaUEM = true, ContaBancaria = "BCO2", TaxaJuroAnual = 4.5, Plafond = 5000
            };
        }

        // A discount of the bills, each due on VencimentoDesconto, recorded through CctBS.
        public static CctBEDocumentoDesconto Desconta(Host host, params int[] letras)
        {
            var doc = NovoDesconto();
            foreach (int numDoc in letras)
            {
                host.Cct.Descontos.AdicionaLinha(doc, "000", "M", "LET", "A", numDoc, 0);
                doc.DocumentosDescontados.GetEdita(doc.DocumentosDescontados.NumItens).DataVenc = VencimentoDesconto;
            }
            host.Cct.Descontos.Actualiza(doc);
            return doc;
        }

        // The customers' account type CCD (state PEN), whose bills the document type also takes.
        public static void OutraConta(Host host, string documento)
        {
            host.Insere("TiposConta", "Conta", "CCD", "Clientes", 1);
            host.Insere("EstadosConta", "TipoConta", "CCD", "Estado", "PEN");
            host.Insere("DocumentosCCContaEstado", "Documento", documento, "TipoConta", "CCD", "Estado", "PEN");
        }

        // Bills of C1 (250, 80) and C2 (45.5); answers their numbers.
        public static int[] DeDoisClientes(Host host)
        {
            return new[] { Regista(host, 250), Regista(host, 80), Regista(host, 45.5, 0, "C2") };
        }

        // The history movements of the document type, "entity value transfer" by entity and transfer, joined by '|'.
        public static string Movimentos(Host host, string tipoDoc)
        {
            return Convert.ToString(host.Valor("SELECT group_concat(Entidade || ' ' || ValorTotal || ' ' || NumTransferencia, '|') FROM (SELECT * FROM Historico WHERE TipoDoc = @p1 ORDER BY Entidade, NumTransferencia)", tipoDoc));
        }

        public static object Pendente(Host host, string coluna, int numDoc)
        {
            return host.Valor("SELECT " + coluna + " FROM Pendentes WHERE TipoDoc = 'LET' AND NumDocInt = @p1", numDoc);
        }

        // The number of rows a query with parameters @p1..@pN counts.
        public static int Conta(Host host, string sql, params object[] valores)
        {
            return Convert.ToInt32(host.Valor(sql, valores));
        }
    }
}
