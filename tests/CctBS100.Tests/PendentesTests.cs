/*
 * Tests for pending-item service members. They cover adding to the pending value of one state,
 * creating or adding to an item on transfer, saving the withholding summary, splitting totals by
 * withholding type, and reading items by instalment, transfer and state. Every item comes from
 * Novo, so all share history H1 and document ND/A/1, instalment 2, transfer 1. They differ only in
 * state and value, so rows are told apart by state.
 */
using System;
using CctBE100;
using Xunit;

namespace CctBS100.Tests
{
    // Members of the pending-items service whose callers' jobs do not reach the path.
    public class PendentesTests
    {
        // A pending item of document ND/A/1, instalment 2, transfer 1, in the given state.
        private static CctBEPendente Novo(string estado, double valor)
        {
            // Cambio 2, CambioMBase 1 and CambioMAlt 1.5 are all different, so the DaValorOriginal
            // test can tell which rate lands in which argument.
            return new CctBEPendente
            {
                IDHistorico = "H1", Filial = "000", Modulo = "M", Tipodoc = "ND", Serie = "A", NumDocInt = 1, NumPrestacao = 2, NumTransferencia = 1, Estado = estado,
                TipoEntidade = "C", Entidade = "C1", TipoConta = "CCC", Moeda = "USD", Cambio = 2, CambioMBase = 1, CambioMAlt = 1.5, ValorTotal = valor, ValorPendente = valor
            };
        }

        private static object ValorPendente(Host host, string estado)
        {
            // State is the only part of the key that varies between the rows the tests create.
            return host.Valor("SELECT ValorPendente FROM Pendentes WHERE TipoDoc = 'ND' AND NumDocInt = 1 AND NumPrestacao = 2 AND NumTransferencia = 1 AND Estado = @p1", estado);
        }

        private static long Conta(Host host, string sql, params object[] valores)
        {
            return Convert.ToInt64(host.Valor(sql, valores));
        }

        [Fact]
        public void IncrementarValorPendente_SomaAoPendenteDoEstado()
        {
            using var host = new Host();
            host.Cct.Pendentes.Actualiza(Novo("PEN", 50));
            host.Cct.Pendentes.Actualiza(Novo("COB", 10));

            // PEN goes from 50 to 70. No ATR item exists, so the second call changes nothing and
            // creates no row, leaving the count at 2.
            host.Cct.Pendentes.IncrementarValorPendente("000", "M", "ND", "A", 1, 20, "PEN", 2, 1);
            host.Cct.Pendentes.IncrementarValorPendente("000", "M", "ND", "A", 1, 20, "ATR", 2, 1);

            Assert.Equal(70.0, ValorPendente(host, "PEN"));
            Assert.Equal(10.0, ValorPendente(host, "COB"));
            Assert.Equal(2L, Conta(host, "SELECT COUNT(*) FROM Pendentes"));
        }

        [Fact]
        public void ActualizaPendenteTransferencia_CriaOPendenteDoEstadoOuSomaLhe()
        {
            using var host = new Host();

            // The first call finds no COB item and inserts one. The second finds it and adds 20,
            // giving a single row of 50.
            host.Cct.Pendentes.ActualizaPendenteTransferencia(Novo("COB", 30), "");
            host.Cct.Pendentes.ActualizaPendenteTransferencia(Novo("COB", 20), "");

            Assert.Equal(50.0, ValorPendente(host, "COB"));
            Assert.Equal(1L, Conta(host, "SELECT COUNT(*) FROM Pendentes"));
        }

        [Fact]
        public void Actualiza_GravaOResumoDeRetencoesDoPendente()
        {
            using var host = new Host();
            CctBEPendente pendente = Novo("PEN", 100);
            pendente.Retencoes.Insere(new CctBEResumoRetencao { EntidadeRetencao = "E1", TipoRetencao = 1, Valor = 10 });
            pendente.Retencoes.Insere(new CctBEResumoRetencao { EntidadeRetencao = "E2", TipoRetencao = 2, Valor = 5 });
            host.Cct.Pendentes.Actualiza(pendente);
            // Removes E2's line (item 2) from the object before saving again. The save brings the
            // stored summary in line with the collection, so E2's row is deleted.
            pendente.Retencoes.Remove(2);

            host.Cct.Pendentes.Actualiza(pendente);

            Assert.Equal(1L, Conta(host, "SELECT COUNT(*) FROM ResumoRetencao WHERE IdHistorico = 'H1'"));
            Assert.Equal(10.0, host.Valor("SELECT Valor FROM ResumoRetencao WHERE IdHistorico = 'H1' AND EntidadeRetencao = 'E1'"));
            Assert.Equal(1, host.Cct.Pendentes.EditaID("H1").Retencoes.NumItens);
        }

        [Fact]
        public void CalculaTotais_SeparamRetencoesDeGarantias()
        {
            using var host = new Host();
            var retencoes = new CctBEResumoRetencoes();
            retencoes.Insere(new CctBEResumoRetencao { TipoRetencao = 1, Valor = 10 });
            retencoes.Insere(new CctBEResumoRetencao { TipoRetencao = 2, Valor = 5 });
            retencoes.Insere(new CctBEResumoRetencao { TipoRetencao = 3, Valor = 2.5 });

            // Types 1 and 3 add up to the withholding, 10 + 2.5 = 12.5; type 2 alone is the
            // guarantee, 5.
            Assert.Equal(12.5, host.Cct.Pendentes.CalculaTotalRetencao(retencoes));
            Assert.Equal(5, host.Cct.Pendentes.CalculaTotalRetencaoGarantia(retencoes));
        }

        [Fact]
        public void PendenteEstado_LidoPelaPrestacaoETransferencia()
        {
            using var host = new Host();
            host.Cct.Pendentes.Actualiza(Novo("PEN", 50));
            double valor = 0, cambio = 0, cambioMBase = 0, cambioMAlt = 0;
            string moeda = "";
            bool uem = true;

            // Fills the ref arguments from the PEN item of instalment 2, transfer 1. uem comes
            // back false although true was passed in.
            host.Cct.Pendentes.DaValorOriginal("000", "M", "ND", "A", 1, "PEN", ref valor, ref moeda, ref cambio, ref uem, ref cambioMBase, ref cambioMAlt, 2, 1);

            Assert.Equal((50.0, "USD", 2.0, false, 1.0, 1.5), (valor, moeda, cambio, uem, cambioMBase, cambioMAlt));
            Assert.True(host.Cct.Pendentes.ExistePendenteEstado("000", "M", "ND", "A", 1, "PEN", 2, 1));
            // With instalment and transfer swapped (1, 2) no item is found, so both numbers are
            // part of the match.
            Assert.False(host.Cct.Pendentes.ExistePendenteEstado("000", "M", "ND", "A", 1, "PEN", 1, 2));
            Assert.Equal(50, host.Cct.Pendentes.EditaPendenteEstado("000", "M", "ND", "A", 1, "PEN", 1, 2).ValorPendente);
            // Matches by history id and state: H1 has a PEN item but no COB item.
            Assert.True(host.Cct.Pendentes.ExistePendenteEstadoID("H1", "PEN"));
            Assert.False(host.Cct.Pendentes.ExistePendenteEstadoID("H1", "COB"));
        }
    }
}
