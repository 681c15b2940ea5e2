/*
 * Checks that the CCT services and the ERP host share one set of services and one database. A
 * history record saved through host.Cct is read back through host.Erp.PagamentosRecebimentos and
 * is also queried straight from the Historico table.
 */
using System;
using CctBE100;
using Xunit;

namespace CctBS100.Tests
{
    public class StartTests
    {
        [Fact]
        public void Arranque_CctEOErpPartilhamOsServicosEABaseDeDados()
        {
            using var host = new Host();
            // historico never sets TipoLancamento, so the "001" asserted below is taken from this
            // series row for document FA, series A.
            host.Insere("SeriesCCT", "TipoDoc", "FA", "Serie", "A", "TipoLancamento", "001");
            var historico = new CctBEHistorico
            {
                Filial = "000", Modulo = "M", Tipodoc = "FA", Serie = "A", NumDocInt = 1, NumDoc = "1", NumPrestacao = 1, TipoEntidade = "C", Entidade = "C1",
                Moeda = "EUR", Cambio = 1, DataDoc = new DateTime(2024, 3, 1), DataExtracto = new DateTime(2024, 3, 1), ValorTotal = 100
            };

            host.Cct.Historico.Actualiza(historico);
            CctBEHistorico lido = host.Erp.PagamentosRecebimentos.Historico.EditaID(historico.ID);

            Assert.Same(host.Cct, host.Erp.PagamentosRecebimentos);
            Assert.Equal(100, lido.ValorTotal);
            Assert.Equal("001", lido.TipoLancamento);
            Assert.Equal(100.0, host.Valor("SELECT ValorTotal FROM Historico WHERE Id = @p1", historico.ID));
        }
    }
}
