/*
 * Each test builds its own in-memory Host and calls Cct.ImpostosSelo. Most tests start from
 * NovoHost, which records three rates through Actualiza, keyed by entity type C, entity and bank
 * account: C1/BPI 0.5, C1/CGD 0.6 and C2/BPI 0.7. Results are checked either through the service
 * itself or with SQL run directly on the ImpostosSelo table. Num counts one customer's rows, so a
 * test can show that an update or removal left the other rows alone.
 */
using System;
using System.Linq;
using CctBE100;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    public class ImpostosSeloTests
    {
        /// <summary>
        /// Always entity type C, so a test varies only the entity, account and rate.
        /// </summary>
        private static CctBEImpostoSelo Novo(string entidade, string conta, double taxa)
        {
            return new CctBEImpostoSelo { TipoEntidade = "C", Entidade = entidade, ContaBancaria = conta, ImpostoSelo = taxa };
        }

        /// <summary>
        /// The optional column definition is added with ALTER TABLE on the fresh database before
        /// the three rates are seeded; null leaves the schema unchanged.
        /// </summary>
        private static Host NovoHost(string campoUtil = null)
        {
            var host = new Host();
            if (campoUtil != null) host.BaseDados.ExecutaParametros("ALTER TABLE ImpostosSelo ADD COLUMN " + campoUtil);
            host.Cct.ImpostosSelo.Actualiza(Novo("C1", "BPI", 0.5));
            host.Cct.ImpostosSelo.Actualiza(Novo("C1", "CGD", 0.6));
            host.Cct.ImpostosSelo.Actualiza(Novo("C2", "BPI", 0.7));
            return host;
        }

        private static long Num(Host host, string entidade)
        {
            // Only rows of type C for this entity are counted; the count is converted to long so
            // it matches the 2L-style literals in the assertions.
            return Convert.ToInt64(host.Valor("SELECT COUNT(*) FROM ImpostosSelo WHERE TipoEntidade = 'C' AND Entidade = @p1", entidade));
        }

        [Fact]
        public void Actualiza_GravaEActualizaImpostoSelo()
        {
            using var host = NovoHost();

            // The key C1/BPI already exists, so the rate is replaced: the count for C1 stays 2
            // instead of growing to 3.
            host.Cct.ImpostosSelo.Actualiza(Novo("C1", "BPI", 0.9));

            Assert.Equal(0.9, host.Valor("SELECT ImpostoSelo FROM ImpostosSelo WHERE Entidade = 'C1' AND ContaBancaria = 'BPI'"));
            Assert.Equal(2L, Num(host, "C1"));
        }

        [Fact]
        public void Actualiza_RecusaImpostoSeloInvalido()
        {
            using var host = new Host();
            // An empty entity and a rate of 100 together must produce three separate error codes
            // in a single exception message.
            CctBEImpostoSelo imposto = Novo("", "CONTA12", 100);

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.ImpostosSelo.Actualiza(imposto));

            Assert.Contains("GCP 10033:", erro.Message);
            Assert.Contains("GCP 9969:", erro.Message);
            Assert.Contains("GCP 10035:", erro.Message);
            // The failed call must leave the table empty.
            Assert.Equal(0, host.Valor("SELECT COUNT(*) FROM ImpostosSelo"));
        }

        [Fact]
        public void Edita_EExiste()
        {
            using var host = NovoHost();

            CctBEImpostoSelo imposto = host.Cct.ImpostosSelo.Edita("C", "C1", "CGD");

            Assert.Equal(0.6, imposto.ImpostoSelo);
            // A missing key gives null rather than throwing, and Existe compares the entity type
            // as well, so F/C2/BPI is false even though C/C2/BPI exists.
            Assert.Null(host.Cct.ImpostosSelo.Edita("C", "C1", "BCP"));
            Assert.True(host.Cct.ImpostosSelo.Existe("C", "C2", "BPI"));
            Assert.False(host.Cct.ImpostosSelo.Existe("F", "C2", "BPI"));
        }

        [Fact]
        public void ListaImpostosSelo_DaEntidadePorConta()
        {
            using var host = NovoHost();

            CctBEImpostosSelo lista = host.Cct.ImpostosSelo.ListaImpostosSelo("C", "C1");

            // The invariant culture makes each rate print with a dot; the expected order is BPI
            // then CGD.
            Assert.Equal(new[] { "BPI:0.5", "CGD:0.6" }, lista.Select(i => i.ContaBancaria + ":" + i.ImpostoSelo.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray());
        }

        [Fact]
        public void Remove_ApagaUmaConta()
        {
            using var host = NovoHost();

            Assert.True(host.Cct.ImpostosSelo.ValidaRemocao("BPI", ""));
            // Only the C1/BPI row goes; C1 keeps CGD and C2 keeps its own BPI row.
            host.Cct.ImpostosSelo.Remove("C", "C1", "BPI");

            Assert.False(host.Cct.ImpostosSelo.Existe("C", "C1", "BPI"));
            Assert.Equal(1L, Num(host, "C1"));
            Assert.Equal(1L, Num(host, "C2"));
        }

        [Fact]
        public void RemoveImpostosSelo_ApagaUmaContaEmTransaccao()
        {
            using var host = NovoHost();

            // Removing C1/CGD must leave C1's BPI rate in place.
            host.Cct.ImpostosSelo.RemoveImpostosSelo("C", "C1", "CGD");

            Assert.False(host.Cct.ImpostosSelo.Existe("C", "C1", "CGD"));
            Assert.True(host.Cct.ImpostosSelo.Existe("C", "C1", "BPI"));
        }

        [Fact]
        public void RemoveImpostosSeloEntidade_ApagaTodasAsContasDaEntidade()
        {
            using var host = NovoHost();

            // Every account row of C1 is removed, while C2's single row remains.
            host.Cct.ImpostosSelo.RemoveImpostosSeloEntidade("C", "C1");

            Assert.Equal(0L, Num(host, "C1"));
            Assert.Equal(1L, Num(host, "C2"));
        }

        [Fact]
        public void Atributos_LeEActualiza()
        {
            // CDU_Nota exists as a user column only because NovoHost adds it here.
            using var host = NovoHost("CDU_Nota TEXT");
            var servico = host.Cct.ImpostosSelo;
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "CDU_Nota", Valor = "isento até 2025" });

            // One standard column is written by name, then the user field is written from a
            // StdBECampos collection.
            servico.ActualizaValorAtributo("C", "C1", "BPI", "ImpostoSelo", 0.8);
            servico.ActualizaValorAtributos("C", "C1", "BPI", campos);

            Assert.Equal(0.8, servico.DaValorAtributo("C", "C1", "BPI", "ImpostoSelo"));
            // The Lock variants must return the same values as the plain reads, here from rows
            // untouched by the writes.
            Assert.Equal(0.6, servico.DaValorAtributoLock("C", "C1", "CGD", "ImpostoSelo"));
            Assert.Equal("isento até 2025", servico.DaValorAtributos("C", "C1", "BPI", new[] { "CDU_Nota" })["CDU_Nota"].Valor);
            Assert.Equal(0.7, servico.DaValorAtributosLock("C", "C2", "BPI", new[] { "ImpostoSelo" })["ImpostoSelo"].Valor);
            // DaDefCamposUtil lists only the added CDU_ column, not standard columns such as
            // ImpostoSelo.
            Assert.Equal(new[] { "CDU_Nota" }, servico.DaDefCamposUtil("C").Select(c => c.Nome).ToArray());
        }
    }
}
