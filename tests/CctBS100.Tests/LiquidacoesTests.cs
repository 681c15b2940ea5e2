/*
 * Tests settlement helpers on Cct.Liquidacoes, each on a fresh Host with its rows inserted
 * directly. They cover how the next transfer number is taken from Historico, how a field of a
 * CabLiq row is read by its key, and which exchange rate a transfer line takes when it is added
 * through Cct.Transferencias.
 */
using System;
using CctBE100;
using Xunit;

namespace CctBS100.Tests
{
    // Settlements as their callers use them; ExisteLiquidacao and PendenteGeradoComLiquidacao are tested through the bills (TitulosTests).
    public class LiquidacoesTests
    {
        private static readonly DateTime Data = new DateTime(2024, 3, 1);

        /// <summary>
        /// Every row belongs to document ND/A/1 of branch 000, module M; only the installment and
        /// the transfer number vary.
        /// </summary>
        private static void Historico(Host host, string id, int prestacao, int transferencia)
        {
            host.Insere("Historico", "Id", id, "Filial", "000", "Modulo", "M", "TipoDoc", "ND", "Serie", "A", "NumDocInt", 1, "NumPrestacao", prestacao, "NumTransferencia", transferencia);
        }

        [Fact]
        public void DaNumeroTransferencia_DaOSeguinteAoMaiorDaPrestacao()
        {
            using var host = new Host();
            Historico(host, "H1", 1, 0);
            Historico(host, "H2", 1, 1);
            Historico(host, "H3", 2, 3);

            // Installment 1 already has transfers 0 and 1, so the next is 2. The second call
            // expects 1, so H3's transfer 3 must not raise its answer.
            Assert.Equal(2, host.Cct.Liquidacoes.DaNumeroTransferencia("000", "M", "ND", "A", 1, 1, "C"));
            Assert.Equal(1, host.Cct.Liquidacoes.DaNumeroTransferencia("000", "M", "ND", "A", 2, 1, "C"));
        }

        [Fact]
        public void DaValorAtributo_LeOCampoDoDocumentoDeLiquidacao()
        {
            using var host = new Host();
            // Two settlement documents that differ only in number and date, so the lookup has to
            // tell them apart by number.
            host.Insere("CabLiq", "Id", "L1", "Filial", "000", "TipoDoc", "LIQ", "Serie", "A", "NumDoc", 1, "DataDoc", Data);
            host.Insere("CabLiq", "Id", "L2", "Filial", "000", "TipoDoc", "LIQ", "Serie", "A", "NumDoc", 2, "DataDoc", Data.AddDays(5));

            Assert.Equal(Data, host.Cct.Liquidacoes.DaValorAtributo("LIQ", 1, "000", "A", "DataDoc"));
            // Number 3 has no row, so the read gives null instead of throwing.
            Assert.Null(host.Cct.Liquidacoes.DaValorAtributo("LIQ", 3, "000", "A", "DataDoc"));
        }

        [Theory]
        [InlineData("EUR", 1.25)]
        [InlineData("USD", 2.0)]
        public void CalculaMoedaDiferenteRef_ATransferenciaTomaOCambioBaseSoParaAMoedaBase(string moeda, double cambio)
        {
            using var host = new Host();
            host.Erp.Contexto.MoedaBase = "EUR";
            host.Insere("Moedas", "Moeda", "USD", "DecArredonda", 2, "Compra", 2.0, "Venda", 2.0);
            host.Insere("DocumentosCCT", "Documento", "ND", "TipoDocumento", 1, "Natureza", "D");
            // The pending document carries its own rate, 3.0, which neither expected value uses.
            host.Insere("Pendentes", "IdHistorico", "H1", "Filial", "000", "Modulo", "M", "TipoDoc", "ND", "Serie", "A", "NumDoc", "1", "NumDocInt", 1, "NumPrestacao", 1,
                "NumTransferencia", 0, "Estado", "PEN", "TipoEntidade", "C", "Entidade", "C1", "TipoConta", "CCC", "DataDoc", Data, "Moeda", moeda, "Cambio", 3.0,
                "ValorTotal", 100.0, "ValorPendente", 100.0);
            // The transfer's own CambioMBase, 1.25, is the value expected for a line whose
            // document is in the base currency.
            var transferencia = new CctBEDocumentoTransf { Modulo = "M", Filial = "000", Tipodoc = "TRF", Serie = "A", DataDoc = Data, Moeda = "EUR", Cambio = 1, CambioMBase = 1.25, CambioMAlt = 1 };

            host.Cct.Transferencias.AdicionaLinha(transferencia, "000", "M", "ND", "A", 1, 1, "PEN", 0, 100);

            Assert.Equal("EUR", host.Cct.Liquidacoes.CalculaMoedaDiferenteRef());
            // For EUR, the base currency, the line copies the transfer's 1.25. For USD it takes
            // the rate of 2.0 from the Moedas row, not the pending document's 3.0.
            Assert.Equal(cambio, transferencia.DocumentosTransferir.GetEdita(1).CambioDocOrig);
        }
    }
}
