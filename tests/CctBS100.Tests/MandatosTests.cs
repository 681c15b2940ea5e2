/*
 * Tests mandates through Cct.Mandatos, each on a fresh Host. A mandate is either saved through
 * Actualiza, which validates it, or inserted straight into Mandatos when a test needs a given
 * starting state. Results are checked with SQL on Mandatos and HistoricoMandatos. Each recorded
 * change of state writes a history row holding the previous and the new state.
 * ProcessaAlteracaoEstado can tie that row to a remittance (a CabLiq Id and its NumRemessa), and
 * AnulaHistoricoMandato undoes the changes of one remittance.
 */
using System;
using System.Linq;
using CctBE100;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    public class MandatosTests
    {
        /// <summary>
        /// A mandate that passes validation: customer C1, limit 500, signed before its validity
        /// date, with the state given.
        /// </summary>
        private static CctBEMandato Novo(string mandato, string estado)
        {
            return new CctBEMandato
            {
                Mandato = mandato, TipoEntidade = "C", Entidade = "C1", IBAN = "PT50000100000000000000001", Estado = estado,
                ValorLimite = 500, DataAssinatura = new DateTime(2024, 1, 10), DataValidade = new DateTime(2026, 12, 31)
            };
        }

        /// <summary>
        /// Bypasses Actualiza, so any state can be set without validation; the mandate is inserted
        /// active.
        /// </summary>
        private static void InsereMandato(Host host, string mandato, string estado, string iban = "PT50000100000000000000001")
        {
            host.Insere("Mandatos", "Mandato", mandato, "TipoEntidade", "C", "Entidade", "C1", "IBAN", iban, "Estado", estado, "ValorLimite", 500.0, "Activo", 1);
        }

        private static object Estado(Host host, string mandato)
        {
            return host.Valor("SELECT Estado FROM Mandatos WHERE Mandato = @p1", mandato);
        }

        private static int NumHistorico(Host host, string mandato)
        {
            return Convert.ToInt32(host.Valor("SELECT COUNT(*) FROM HistoricoMandatos WHERE Mandato = @p1", mandato));
        }

        // A remittance (CabLiq row) that moves the mandate on from its current state.
        private static void Remessa(Host host, string id, int numRemessa, string mandato, string novoEstado = "")
        {
            // The CabLiq row is inserted first, since the state change is recorded against it. An
            // empty novoEstado lets the service choose the next state, as the theory below shows.
            host.Insere("CabLiq", "Id", id, "NumRemessa", numRemessa);
            host.Cct.Mandatos.ProcessaAlteracaoEstado(mandato, id, numRemessa.ToString(), novoEstado);
        }

        [Fact]
        public void Actualiza_GravaNovoMandato()
        {
            using var host = new Host();

            host.Cct.Mandatos.Actualiza(Novo("M1", "FRST"));

            Assert.Equal("FRST", Estado(host, "M1"));
            Assert.Equal(500.0, host.Valor("SELECT ValorLimite FROM Mandatos WHERE Mandato = @p1", "M1"));
            // Creating a mandate writes no history row.
            Assert.Equal(0, NumHistorico(host, "M1"));
        }

        [Fact]
        public void Actualiza_RecusaNovoMandatoInvalido()
        {
            using var host = new Host();
            // A new mandate in RCUR, with a zero limit and a signature dated after its validity
            // date, must give three error codes in one message; the first lists FRST and OOFF.
            CctBEMandato mandato = Novo("M1", "RCUR");
            mandato.ValorLimite = 0;
            mandato.DataAssinatura = new DateTime(2027, 1, 1);

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.Mandatos.Actualiza(mandato));

            Assert.Contains("GCP 16922: FRST OOFF", erro.Message);
            Assert.Contains("GCP 16899:", erro.Message);
            Assert.Contains("GCP 16900:", erro.Message);
            // The refused mandate must not be saved.
            Assert.False(host.Cct.Mandatos.Existe("M1"));
        }

        [Fact]
        public void Actualiza_MandatoDeOrigemSemEstadoFicaRecorrente()
        {
            using var host = new Host();
            CctBEMandato mandato = Novo("M1", "");
            // With an origin mandate and no state given, the stored state becomes RCUR.
            mandato.TemMandatoOrigem = true;

            host.Cct.Mandatos.Actualiza(mandato);

            Assert.Equal("RCUR", Estado(host, "M1"));
        }

        [Fact]
        public void Actualiza_EmEdicaoIbanAlteradoPassaAPrimeiroPagamento()
        {
            using var host = new Host();
            InsereMandato(host, "M1", "RCUR");
            CctBEMandato mandato = host.Cct.Mandatos.Edita("M1");
            mandato.IBAN = "PT50000200000000000000002";

            // Changing the IBAN of a mandate loaded through Edita sends it back to FRST, and
            // exactly one history row records RCUR to FRST.
            host.Cct.Mandatos.Actualiza(mandato);

            Assert.Equal("FRST", Estado(host, "M1"));
            Assert.Equal("PT50000200000000000000002", host.Valor("SELECT IBAN FROM Mandatos WHERE Mandato = @p1", "M1"));
            var historico = host.Cct.Mandatos.DaHistoricoDt("M1", "EstadoAnterior, Estado");
            Assert.Single(historico.Rows.Cast<System.Data.DataRow>());
            Assert.Equal("RCUR", historico.Rows[0]["EstadoAnterior"]);
            Assert.Equal("FRST", historico.Rows[0]["Estado"]);
        }

        [Fact]
        public void Actualiza_RecusaAlterarIbanDeMandatoEmRemessa()
        {
            using var host = new Host();
            InsereMandato(host, "M1", "RCUR");
            host.Insere("CabLiq", "Id", "R1", "NumRemessa", 3);
            // The LinhasLiq row puts M1 in remittance R1, which is why the IBAN change below is
            // refused.
            host.Insere("LinhasLiq", "Id", "L1", "IdCabLiq", "R1", "Mandato", "M1");
            CctBEMandato mandato = host.Cct.Mandatos.Edita("M1");
            mandato.IBAN = "PT50000200000000000000002";

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.Mandatos.Actualiza(mandato));

            Assert.Contains("GCP 18004:", erro.Message);
            // After the refusal, the IBAN, the state and the empty history are all unchanged.
            Assert.Equal("PT50000100000000000000001", host.Valor("SELECT IBAN FROM Mandatos WHERE Mandato = @p1", "M1"));
            Assert.Equal("RCUR", Estado(host, "M1"));
            Assert.Equal(0, NumHistorico(host, "M1"));
        }

        [Fact]
        public void Edita_CarregaMandato()
        {
            using var host = new Host();
            InsereMandato(host, "M1", "RCUR");

            CctBEMandato mandato = host.Cct.Mandatos.Edita("M1");

            Assert.True(mandato.EmModoEdicao);
            Assert.Equal("RCUR", mandato.Estado);
            Assert.Equal("C1", mandato.Entidade);
            Assert.Equal(500, mandato.ValorLimite);
        }

        [Fact]
        public void Existe_DizSeOMandatoExiste()
        {
            using var host = new Host();
            InsereMandato(host, "M1", "RCUR");

            Assert.True(host.Cct.Mandatos.Existe("M1"));
            Assert.False(host.Cct.Mandatos.Existe("M2"));
        }

        [Fact]
        public void Remove_ApagaMandatoEHistorico()
        {
            using var host = new Host();
            InsereMandato(host, "M1", "FRST");
            // A history row is written first, so the test can show that Remove deletes the history
            // as well.
            host.Cct.Mandatos.RegistaAlteracaoEstado("M1", "RCUR");

            host.Cct.Mandatos.Remove("M1");

            Assert.False(host.Cct.Mandatos.Existe("M1"));
            Assert.Equal(0, NumHistorico(host, "M1"));
        }

        [Fact]
        public void Remove_RecusaMandatoSemCodigo()
        {
            using var host = new Host();
            InsereMandato(host, "M1", "FRST");

            // An empty code is refused with an error, and M1 is still there.
            var erro = Assert.Throws<ExpectedException>(() => host.Cct.Mandatos.Remove(""));

            Assert.Contains("GCP 9180:", erro.Message);
            Assert.True(host.Cct.Mandatos.Existe("M1"));
        }

        [Fact]
        public void DaValorAtributos_LeEActualizaCampos()
        {
            using var host = new Host();
            InsereMandato(host, "M1", "FRST");

            host.Cct.Mandatos.ActualizaValorAtributo("M1", "ValorLimite", 750.0);
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "Entidade", Valor = "C2" });
            // A boolean column written through the collection must read back as false, not as a
            // number.
            campos.Insere(new StdBECampo { Nome = "Activo", Valor = false });
            host.Cct.Mandatos.ActualizaValorAtributos("M1", campos);

            Assert.Equal(750.0, host.Cct.Mandatos.DaValorAtributo("M1", "ValorLimite"));
            StdBECampos lidos = host.Cct.Mandatos.DaValorAtributos("M1", "Entidade", "Activo");
            Assert.Equal("C2", lidos["Entidade"].Valor);
            Assert.Equal(false, lidos["Activo"].Valor);
            // The Lock reads return the same values; Estado was not touched by either write.
            Assert.Equal("FRST", host.Cct.Mandatos.DaValorAtributoLock("M1", "Estado"));
            Assert.Equal("C2", host.Cct.Mandatos.DaValorAtributosLock("M1", "Entidade")["Entidade"].Valor);
        }

        [Fact]
        public void DaDefCamposUtil_DaCamposDoUtilizador()
        {
            using var host = new Host();
            // The plain Executa call is used here because the statement takes no parameters;
            // DaDefCamposUtil must return only this CDU_ column.
            host.BaseDados.Executa("ALTER TABLE Mandatos ADD COLUMN CDU_Referencia TEXT");

            StdBEDefCamposUtil def = host.Cct.Mandatos.DaDefCamposUtil();

            Assert.Equal(new[] { "CDU_Referencia" }, def.Cast<StdBEDefCampoUtil>().Select(c => c.Nome).ToArray());
        }

        [Fact]
        public void RegistaAlteracaoEstado_SoRegistaQuandoOEstadoMuda()
        {
            using var host = new Host();
            InsereMandato(host, "M1", "FRST");

            // Giving the current state returns false and writes nothing; a different state returns
            // true and writes one row.
            Assert.False(host.Cct.Mandatos.RegistaAlteracaoEstado("M1", "FRST"));
            Assert.True(host.Cct.Mandatos.RegistaAlteracaoEstado("M1", "RCUR"));

            StdBELista historico = host.Cct.Mandatos.DaHistorico("M1");
            Assert.Equal(1, historico.NumLinhas());
            Assert.Equal("FRST", historico.Valor("EstadoAnterior"));
            Assert.Equal("RCUR", historico.Valor("Estado"));
        }

        /// <summary>
        /// With no state given, FRST moves to RCUR, OOFF moves to FNAL and the mandate becomes
        /// inactive, and RCUR stays as it is. An explicit FNAL on RCUR applies it and leaves the
        /// mandate active.
        /// </summary>
        [Theory]
        [InlineData("FRST", "", "RCUR", true, true)]
        [InlineData("OOFF", "", "FNAL", true, false)]
        [InlineData("RCUR", "", "RCUR", false, true)]
        [InlineData("RCUR", "FNAL", "FNAL", true, true)]
        public void ProcessaAlteracaoEstado_MudaOEstadoPelaRemessa(string estado, string novoEstado, string estadoFinal, bool alterou, bool activo)
        {
            using var host = new Host();
            InsereMandato(host, "M1", estado);
            host.Insere("CabLiq", "Id", "R1", "NumRemessa", 5);

            bool resultado = host.Cct.Mandatos.ProcessaAlteracaoEstado("M1", "R1", "5", novoEstado);

            Assert.Equal(alterou, resultado);
            Assert.Equal(estadoFinal, Estado(host, "M1"));
            Assert.Equal(activo, host.Valor("SELECT Activo FROM Mandatos WHERE Mandato = @p1", "M1"));
            // The history row carries the remittance Id and number only when the state actually
            // changed.
            Assert.Equal(alterou ? 1 : 0, Convert.ToInt32(host.Valor("SELECT COUNT(*) FROM HistoricoMandatos WHERE Mandato = @p1 AND IdRemessa = @p2 AND Remessa = 5", "M1", "R1")));
        }

        [Fact]
        public void AnulaHistoricoMandato_RepoeOEstadoAnterior()
        {
            using var host = new Host();
            InsereMandato(host, "M1", "FRST");
            InsereMandato(host, "M2", "OOFF");
            // M1 goes from FRST to RCUR under R1; M2 is then processed under the same R1 without a
            // second CabLiq row.
            Remessa(host, "R1", 5, "M1");
            host.Cct.Mandatos.ProcessaAlteracaoEstado("M2", "R1", "5");
            // The cache is switched on and M1's state read once, so the later read shows that
            // undoing the remittance also changes what cached reads return.
            host.Erp.CacheActiva = true;
            Assert.Equal("RCUR", host.Cct.Mandatos.DaValorAtributo("M1", "Estado"));

            host.Cct.Mandatos.AnulaHistoricoMandato("R1");

            Assert.Equal("FRST", Estado(host, "M1"));
            Assert.Equal("FRST", host.Cct.Mandatos.DaValorAtributo("M1", "Estado"));
            Assert.Equal("OOFF", Estado(host, "M2"));
            // Each mandate goes back to its previous state, and every history row of R1 is
            // deleted.
            Assert.Equal(0, Convert.ToInt32(host.Valor("SELECT COUNT(*) FROM HistoricoMandatos WHERE IdRemessa = @p1", "R1")));
        }

        [Fact]
        public void AnulaHistoricoMandato_RecusaQuandoRemessaPosteriorMudouOEstado()
        {
            using var host = new Host();
            InsereMandato(host, "M1", "FRST");
            Remessa(host, "R1", 5, "M1");
            // R2, number 6, changes M1 again after R1.
            Remessa(host, "R2", 6, "M1", "FNAL");

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.Mandatos.AnulaHistoricoMandato("R1"));

            // Undoing R1 is refused because a later remittance changed the state; the message
            // names the mandate and that remittance's number. M1 stays FNAL and both history rows
            // remain.
            Assert.Contains("GCP 17019: M1 6", erro.Message);
            Assert.Equal("FNAL", Estado(host, "M1"));
            Assert.Equal(2, NumHistorico(host, "M1"));
        }
    }
}
