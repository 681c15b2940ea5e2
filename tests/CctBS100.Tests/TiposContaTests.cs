/*
 * Exercises the account-type service (host.Cct.TiposConta) on a new Host in each test. The tests
 * cover saving a type with its states and the rules that refuse a type without entities or the
 * removal of a state a document still uses. They also cover editing, lookups, removal together
 * with the accounting link, and attribute reads and writes on both the type and its states. Novo
 * builds an unsaved customer type, and host.Valor checks the tables directly. Some tests switch on
 * the ERP cache to show that reads stay current and that edits to returned objects do not carry
 * into later calls.
 */
using System;
using System.Linq;
using CctBE100;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    public class TiposContaTests
    {
        /// <summary>
        /// Each code becomes a state described as "Estado " plus the code, under a customer type.
        /// For example, Novo("CC", "PEN", "ATR") yields PEN "Estado PEN" and ATR "Estado ATR".
        /// </summary>
        private static CctBETipoConta Novo(string conta, params string[] estados)
        {
            var tipo = new CctBETipoConta { Conta = conta, Clientes = true };
            foreach (string estado in estados)
            {
                tipo.EstadosConta.Insere(new CctBEEstadoConta { Estado = estado, Descricao = "Estado " + estado });
            }
            return tipo;
        }

        private static int NumEstados(Host host, string conta)
        {
            // COUNT(*) comes back as an object, so it is converted for comparison with plain ints.
            return Convert.ToInt32(host.Valor("SELECT COUNT(*) FROM EstadosConta WHERE TipoConta = @p1", conta));
        }

        /// <summary>
        /// Turns name/value tuples into the StdBECampos collection that the bulk attribute writers
        /// take.
        /// </summary>
        private static StdBECampos Campos(params (string Nome, object Valor)[] campos)
        {
            var lista = new StdBECampos();
            foreach (var c in campos) lista.Insere(new StdBECampo { Nome = c.Nome, Valor = c.Valor });
            return lista;
        }

        [Fact]
        public void Actualiza_TipoSemEstadosRecebePendenteEAviso()
        {
            using var host = new Host();
            string avisos = "";

            // A type saved without states is not refused. It is given PEN "Pendente", and a
            // warning is written to avisos.
            host.Cct.TiposConta.Actualiza(Novo("CC"), ref avisos);

            Assert.StartsWith("GCP 9578:", avisos);
            Assert.Equal("Pendente", host.Valor("SELECT Descricao FROM EstadosConta WHERE TipoConta = @p1 AND Estado = @p2", "CC", "PEN"));
        }

        [Fact]
        public void Actualiza_RecusaTipoSemEntidades()
        {
            using var host = new Host();
            CctBETipoConta tipo = Novo("CC", "PEN");
            // With Clientes cleared, no entity flag is set at all, so the save is refused and the
            // type is not stored.
            tipo.Clientes = false;

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.TiposConta.Actualiza(tipo));

            Assert.StartsWith("GCP 4336:", erro.Message);
            Assert.False(host.Cct.TiposConta.Existe("CC"));
        }

        [Fact]
        public void Actualiza_RecusaRemoverEstadoEmUso()
        {
            using var host = new Host();
            host.Cct.TiposConta.Actualiza(Novo("CC", "PEN", "ATR", "CON"));
            // A document uses CC/ATR, so ATR may not disappear from the type.
            host.Insere("DocumentosCCContaEstado", "Documento", "FA", "TipoConta", "CC", "Estado", "ATR");
            CctBETipoConta tipo = host.Cct.TiposConta.Edita("CC");
            tipo.EstadosConta = new CctBEEstadosConta();
            tipo.EstadosConta.Insere(new CctBEEstadoConta { Estado = "PEN", Descricao = "Pendente" });

            // Dropping both ATR and CON fails as a whole. The message names only ATR, the state in
            // use, and all three states stay in the table.
            var erro = Assert.Throws<ExpectedException>(() => host.Cct.TiposConta.Actualiza(tipo));

            Assert.Contains("GCP 13345: ATR", erro.Message);
            Assert.DoesNotContain("CON", erro.Message);
            Assert.Equal(3, NumEstados(host, "CC"));
        }

        [Fact]
        public void Actualiza_EdicaoRetiraEstadoSemUso()
        {
            using var host = new Host();
            host.Cct.TiposConta.Actualiza(Novo("CC", "PEN", "ATR"));
            CctBETipoConta tipo = host.Cct.TiposConta.Edita("CC");
            // Position 2 is ATR, the second state, so positions count from 1. The save removes ATR
            // because no document uses it.
            tipo.EstadosConta.Remove(2);
            tipo.Fornecedores = true;

            host.Cct.TiposConta.Actualiza(tipo);

            Assert.Equal(1, NumEstados(host, "CC"));
            Assert.False(host.Cct.TiposConta.ExisteEstado("CC", "ATR"));
            Assert.Equal(true, host.Valor("SELECT Fornecedores FROM TiposConta WHERE Conta = @p1", "CC"));
        }

        [Fact]
        public void Actualiza_RecusaNovoTipoComOCodigoDeOutroENaoOMuda()
        {
            using var host = new Host();
            host.Cct.TiposConta.Actualiza(Novo("CC", "PEN", "VNC"));
            CctBETipoConta novo = Novo("CC", "PEN");
            novo.Fornecedores = true;

            // Unlike the other refusals, any exception type is accepted here, and its message
            // names the TiposConta.Conta column. The stored type keeps its two states, and
            // Fornecedores stays false.
            var erro = Assert.ThrowsAny<Exception>(() => host.Cct.TiposConta.Actualiza(novo));

            Assert.Contains("TiposConta.Conta", erro.Message);
            Assert.Equal(2, NumEstados(host, "CC"));
            Assert.Equal(false, host.Valor("SELECT Fornecedores FROM TiposConta WHERE Conta = @p1", "CC"));
        }

        [Fact]
        public void Edita_CarregaTipoComEstados()
        {
            using var host = new Host();
            host.Cct.TiposConta.Actualiza(Novo("CC", "PEN", "ATR"));

            CctBETipoConta tipo = host.Cct.TiposConta.Edita("CC");

            Assert.True(tipo.EmModoEdicao);
            Assert.True(tipo.Clientes);
            Assert.False(tipo.Fornecedores);
            // States load in the order they were saved.
            Assert.Equal(new[] { "PEN", "ATR" }, tipo.EstadosConta.Select(e => e.Estado).ToArray());
            Assert.Null(host.Cct.TiposConta.Edita("XX"));
        }

        [Fact]
        public void EditaTipoContaEstado_CarregaUmEstado()
        {
            using var host = new Host();
            host.Cct.TiposConta.Actualiza(Novo("CC", "PEN", "ATR"));

            CctBEEstadoConta estado = host.Cct.TiposConta.EditaTipoContaEstado("CC", "ATR");

            Assert.Equal("CC", estado.TipoConta);
            Assert.Equal("Estado ATR", estado.Descricao);
            // An unknown state gives null.
            Assert.Null(host.Cct.TiposConta.EditaTipoContaEstado("CC", "XXX"));
        }

        [Fact]
        public void EditaTipoContaEstado_ComCacheDevolveCopia()
        {
            using var host = new Host();
            // With the cache on, changing the object returned by EditaTipoContaEstado must not
            // affect the next call, which still reads "Estado PEN".
            host.Erp.CacheActiva = true;
            host.Cct.TiposConta.Actualiza(Novo("CC", "PEN"));

            host.Cct.TiposConta.EditaTipoContaEstado("CC", "PEN").Descricao = "Alterada";

            Assert.Equal("Estado PEN", host.Cct.TiposConta.EditaTipoContaEstado("CC", "PEN").Descricao);
        }

        [Fact]
        public void Existe_EExisteEstado()
        {
            using var host = new Host();
            host.Cct.TiposConta.Actualiza(Novo("CC", "PEN"));

            Assert.True(host.Cct.TiposConta.Existe("CC"));
            Assert.False(host.Cct.TiposConta.Existe("XX"));
            Assert.True(host.Cct.TiposConta.ExisteEstado("CC", "PEN"));
            Assert.False(host.Cct.TiposConta.ExisteEstado("CC", "ATR"));
        }

        [Fact]
        public void DaTipoTitulo_LeTipoDeTitulo()
        {
            using var host = new Host();
            host.Cct.TiposConta.Actualiza(Novo("CC", "PEN"));
            // TipoTitulo is set through the generic attribute writer and read back through its own
            // accessor.
            host.Cct.TiposConta.ActualizaValorAtributo("CC", "TipoTitulo", "L");

            Assert.Equal("L", host.Cct.TiposConta.DaTipoTitulo("CC"));
        }

        [Fact]
        public void Remove_ApagaTipoEstadosELigacaoCBL()
        {
            using var host = new Host();
            host.Cct.TiposConta.Actualiza(Novo("CC", "PEN", "ATR"));
            // The accounting configuration row pointing at CC does not stop removal; it is deleted
            // together with the type and its states.
            host.Insere("ConfiguracaoTabCBL", "TipoTabela", 1, "Entidade", "CC");

            Assert.True(host.Cct.TiposConta.ValidaRemocao("CC", ""));
            host.Cct.TiposConta.Remove("CC");

            Assert.False(host.Cct.TiposConta.Existe("CC"));
            Assert.Equal(0, NumEstados(host, "CC"));
            Assert.Equal(0, host.Valor("SELECT COUNT(*) FROM ConfiguracaoTabCBL WHERE Entidade = @p1", "CC"));
        }

        [Fact]
        public void Atributos_LeEActualizaCamposDoTipo()
        {
            using var host = new Host();
            host.Cct.TiposConta.Actualiza(Novo("CC", "PEN"));

            host.Cct.TiposConta.ActualizaValorAtributos("CC", Campos(("Bancos", true), ("Socios", true)));
            // The single write after the bulk one changes only Clientes, so Bancos and Socios keep
            // the values just written.
            host.Cct.TiposConta.ActualizaValorAtributo("CC", "Clientes", false);

            Assert.Equal(false, host.Cct.TiposConta.DaValorAtributo("CC", "Clientes"));
            Assert.Equal(true, host.Cct.TiposConta.DaValorAtributoLock("CC", "Bancos"));
            StdBECampos campos = host.Cct.TiposConta.DaValorAtributos("CC", "Bancos", "Socios");
            Assert.Equal(true, campos["Bancos"].Valor);
            Assert.Equal(true, campos["Socios"].Valor);
            Assert.Equal(true, host.Cct.TiposConta.DaValorAtributosLock("CC", "Socios")["Socios"].Valor);
        }

        [Fact]
        public void AtributosEstados_LeEActualizaCamposDoEstado()
        {
            using var host = new Host();
            host.Cct.TiposConta.Actualiza(Novo("CC", "PEN"));

            // The same read/write pattern applies one level down, addressed by type code and state
            // code.
            host.Cct.TiposConta.ActualizaValorAtributoEstados("CC", "PEN", "Descricao", "Em aberto");
            host.Cct.TiposConta.ActualizaValorAtributosEstados("CC", "PEN", Campos(("Responsabilidade", true)));

            Assert.Equal("Em aberto", host.Cct.TiposConta.DaValorAtributoEstados("CC", "PEN", "Descricao"));
            Assert.Equal(true, host.Cct.TiposConta.DaValorAtributoEstadosLock("CC", "PEN", "Responsabilidade"));
            Assert.Equal("Em aberto", host.Cct.TiposConta.DaValorAtributosEstados("CC", "PEN", "Descricao", "Responsabilidade")["Descricao"].Valor);
            Assert.Equal(true, host.Cct.TiposConta.DaValorAtributosEstadosLock("CC", "PEN", "Responsabilidade")["Responsabilidade"].Valor);
        }

        [Fact]
        public void AtributosEstados_ComCacheLeValoresActualizados()
        {
            using var host = new Host();
            host.Erp.CacheActiva = true;
            host.Cct.TiposConta.Actualiza(Novo("CC", "PEN"));
            // This read happens with the cache on and before the update. The reads that follow
            // therefore check that the attribute write is not hidden by the value read here.
            Assert.Equal("Estado PEN", host.Cct.TiposConta.DaValorAtributosEstados("CC", "PEN", "Descricao")["Descricao"].Valor);

            host.Cct.TiposConta.ActualizaValorAtributoEstados("CC", "PEN", "Descricao", "Em aberto");

            Assert.Equal("Em aberto", host.Cct.TiposConta.DaValorAtributosEstados("CC", "PEN", "Descricao")["Descricao"].Valor);
            Assert.Equal("Em aberto", host.Cct.TiposConta.DaValorAtributoEstados("CC", "PEN", "Descricao"));
        }

        [Fact]
        public void ActualizaValorAtributosEstados_RecusaSemAtributos()
        {
            using var host = new Host();
            host.Cct.TiposConta.Actualiza(Novo("CC", "PEN"));

            // A null attribute collection is refused with an ExpectedException.
            var erro = Assert.Throws<ExpectedException>(() => host.Cct.TiposConta.ActualizaValorAtributosEstados("CC", "PEN", null));

            Assert.StartsWith("GCP 8868:", erro.Message);
        }

        [Fact]
        public void DaDefCamposUtil_DevolveCamposDoUtilizador()
        {
            using var host = new Host();
            // Only the added CDU_ column is reported, not the table's own columns.
            host.BaseDados.ExecutaParametros("ALTER TABLE TiposConta ADD COLUMN CDU_Observacoes TEXT");

            StdBEDefCamposUtil def = host.Cct.TiposConta.DaDefCamposUtil();

            Assert.Equal(new[] { "CDU_Observacoes" }, def.Select(c => c.Nome).ToArray());
        }
    }
}
