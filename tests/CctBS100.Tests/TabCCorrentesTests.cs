/*
 * Exercises the current-account document-type service (host.Cct.TabCCorrentes) against a new Host
 * in each test. The tests cover saving a type with its account/state pairs and bank costs, and the
 * validation that refuses bad or repeated types. They also cover editing, removal along with the
 * rows that depend on the type, blocking periods, movement and certification checks, and attribute
 * reads and writes. NovoHost seeds two account types and their states so that pairs can be
 * checked. Novo builds an unsaved type, and raw SQL through host.Valor shows what reached each
 * table.
 */
using System;
using System.Linq;
using BasBE100;
using CctBE100;
using Primavera.Platform.Exceptions;
using StdBE100;
using TesBE100;
using Xunit;

namespace CctBS100.Tests
{
    public class TabCCorrentesTests
    {
        // Account types: CC serves customers (states PEN, ATR), FF serves suppliers (state PEN).
        private static Host NovoHost()
        {
            var host = new Host();
            host.Insere("TiposConta", "Conta", "CC", "Clientes", 1);
            host.Insere("TiposConta", "Conta", "FF", "Fornecedores", 1);
            host.Insere("EstadosConta", "TipoConta", "CC", "Estado", "PEN", "Descricao", "Pendente");
            host.Insere("EstadosConta", "TipoConta", "CC", "Estado", "ATR", "Descricao", "Atrasado");
            host.Insere("EstadosConta", "TipoConta", "FF", "Estado", "PEN", "Descricao", "Pendente");
            return host;
        }

        /// <summary>
        /// Builds an unsaved type with TipoDocumento "3", the customer flag on and the given
        /// nature. With no pairs it gets the single pair CC/PEN, so Novo("FA") yields FA, nature D,
        /// CC/PEN. Novo("NC", "C", ("CC","ATR"), ("FF","PEN")) yields two pairs.
        /// </summary>
        private static CctBETabCCorrentes Novo(string documento, string natureza = "D", params (string Conta, string Estado)[] contas)
        {
            // TipoDocumento is a string on the object, but it is stored as the number 3 (see
            // Actualiza_GravaTipoDeDocumento) and Edita reads it back as "3".
            var doc = new CctBETabCCorrentes { Documento = documento, TipoDocumento = "3", Natureza = natureza, Clientes = true };
            foreach (var c in contas.Length == 0 ? new[] { ("CC", "PEN") } : contas)
            {
                doc.ContasEstado.Insere(new CctBEContaEstadoCCT { TipoConta = c.Item1, Estado = c.Item2 });
            }
            return doc;
        }

        /// <summary>
        /// Converts the scalar to long, so COUNT(*) results compare equal to 1L or 0L whatever
        /// numeric type the query returns.
        /// </summary>
        private static long Conta(Host host, string sql, params object[] valores)
        {
            return Convert.ToInt64(host.Valor(sql, valores));
        }

        [Fact]
        public void Actualiza_GravaTipoDeDocumento()
        {
            using var host = NovoHost();

            host.Cct.TabCCorrentes.Actualiza(Novo("FA"));

            Assert.Equal("D", host.Valor("SELECT Natureza FROM DocumentosCCT WHERE Documento = @p1", "FA"));
            Assert.Equal(3, host.Valor("SELECT TipoDocumento FROM DocumentosCCT WHERE Documento = @p1", "FA"));
            Assert.Equal("PEN", host.Valor("SELECT Estado FROM DocumentosCCContaEstado WHERE Documento = @p1 AND TipoConta = @p2", "FA", "CC"));
            // Saving also registers the type exactly once in TiposOrigem, under origin CCT and
            // module M.
            Assert.Equal(1L, Conta(host, "SELECT COUNT(*) FROM TiposOrigem WHERE Origem = 'CCT' AND Modulo = 'M' AND TipoDocumento = @p1", "FA"));
        }

        [Fact]
        public void Actualiza_GravaCustosBancarios()
        {
            using var host = NovoHost();
            host.Insere("RubricasCCT", "Rubrica", "R1", "Descricao", "Comissões", "Natureza", "D");
            CctBETabCCorrentes doc = Novo("FA");
            // EMA_Inserir marks the cost as new, so Actualiza inserts it. Edita later loads the
            // cost list back from CustosBancosCCT.
            doc.CustosBancos.Insere(new TesBECustoBanco { ID = "C1", Documento = "FA", Rubrica = "R1", Valor = 2.5, ModoAlteracao = BasBETiposGcp.enuModosAlteracaoObjectos.EMA_Inserir });

            host.Cct.TabCCorrentes.Actualiza(doc);

            Assert.Equal(2.5, host.Valor("SELECT Valor FROM CustosBancosCCT WHERE ID = @p1 AND Documento = @p2", "C1", "FA"));
            Assert.Equal("R1", host.Cct.TabCCorrentes.Edita("FA").CustosBancos.Single().Rubrica);
        }

        [Fact]
        public void Actualiza_RecusaDocumentoInvalido()
        {
            using var host = NovoHost();
            // Three invalid inputs at once: a quote in the code, nature X, and a cost whose rubric
            // R9 was never seeded.
            CctBETabCCorrentes doc = Novo("F'A", "X");
            doc.CustosBancos.Insere(new TesBECustoBanco { ID = "C1", Rubrica = "R9", ModoAlteracao = BasBETiposGcp.enuModosAlteracaoObjectos.EMA_Inserir });

            // One exception carries all three messages, so every error is gathered before the
            // throw. Neither DocumentosCCT nor CustosBancosCCT receives a row.
            var erro = Assert.Throws<ExpectedException>(() => host.Cct.TabCCorrentes.Actualiza(doc));

            Assert.Contains("O código do documento tem caracteres inválidos.", erro.Message);
            Assert.Contains("GCP 15804: X", erro.Message);
            Assert.Contains("GCP 14915:", erro.Message);
            Assert.Equal(0L, Conta(host, "SELECT COUNT(*) FROM DocumentosCCT"));
            Assert.Equal(0L, Conta(host, "SELECT COUNT(*) FROM CustosBancosCCT"));
        }

        [Fact]
        public void Actualiza_RecusaCodigoRepetidoEContaDeOutrasEntidades()
        {
            using var host = NovoHost();
            host.Cct.TabCCorrentes.Actualiza(Novo("FA"));
            string erro = "";

            // ValidaActualizacao reports through the ref string instead of throwing. FA already
            // exists, and the FF pair belongs to the supplier account type while this document
            // only has the customer flag.
            bool valido = host.Cct.TabCCorrentes.ValidaActualizacao(Novo("FA", "D", ("FF", "PEN")), ref erro);

            Assert.False(valido);
            Assert.Contains("GCP 10062:", erro);
            // The document code is joined straight onto the next message code with no separator,
            // so the check looks for "FAGCP".
            Assert.Contains("FAGCP 9105:", erro);
            Assert.Contains("GCP 10074:", erro);
            // The rejected state is listed as code and description, taken from the EstadosConta
            // row that NovoHost seeded.
            Assert.Contains("PEN - Pendente", erro);
        }

        [Fact]
        public void Actualiza_EdicaoSubstituiContasEstado()
        {
            using var host = NovoHost();
            host.Cct.TabCCorrentes.Actualiza(Novo("FA"));
            CctBETabCCorrentes doc = host.Cct.TabCCorrentes.Edita("FA");
            // After the whole collection is replaced and saved, only CC/ATR remains, so an update
            // rewrites the pairs rather than adding to the stored CC/PEN.
            doc.ContasEstado = new CctBEContasEstadoCCT();
            doc.ContasEstado.Insere(new CctBEContaEstadoCCT { TipoConta = "CC", Estado = "ATR" });

            host.Cct.TabCCorrentes.Actualiza(doc);

            Assert.Equal(1L, Conta(host, "SELECT COUNT(*) FROM DocumentosCCContaEstado WHERE Documento = @p1", "FA"));
            Assert.True(host.Cct.TabCCorrentes.ExisteDocContaEstado("FA", "CC", "ATR"));
            Assert.False(host.Cct.TabCCorrentes.ExisteDocContaEstado("FA", "CC", "PEN"));
        }

        [Fact]
        public void Edita_CarregaTipoDeDocumento()
        {
            using var host = NovoHost();
            CctBETabCCorrentes novo = Novo("FA");
            novo.CodigoCenario = "CEN1";
            host.Cct.TabCCorrentes.Actualiza(novo);

            CctBETabCCorrentes doc = host.Cct.TabCCorrentes.Edita("FA");

            Assert.True(doc.EmModoEdicao);
            Assert.Equal("3", doc.TipoDocumento);
            Assert.True(doc.Clientes);
            Assert.Equal("CEN1", doc.CodigoCenario);
            Assert.Equal("CC/PEN", string.Join(";", doc.ContasEstado.Select(c => c.TipoConta + "/" + c.Estado)));
            // An unknown code gives null rather than an exception.
            Assert.Null(host.Cct.TabCCorrentes.Edita("XX"));
        }

        [Fact]
        public void Existe_DizSeOTipoExiste()
        {
            using var host = NovoHost();
            host.Cct.TabCCorrentes.Actualiza(Novo("FA"));

            Assert.True(host.Cct.TabCCorrentes.Existe("FA"));
            Assert.False(host.Cct.TabCCorrentes.Existe("XX"));
        }

        [Fact]
        public void Remove_ApagaTipoEOQueDeleDepende()
        {
            using var host = NovoHost();
            host.Cct.TabCCorrentes.Actualiza(Novo("FA"));
            // Series, accounting configuration and period rows all hang on FA. Remove must clear
            // each of them along with the pairs and the TiposOrigem entry.
            host.Insere("SeriesCCT", "TipoDoc", "FA", "Serie", "A");
            host.Insere("ConfiguracaoDocCBL", "Ano", 2024, "Plano", "P", "Modulo", "M", "TipoDoc", "FA");
            host.Cct.TabCCorrentes.ActualizaPeriodo("FA", new DateTime(2024, 1, 1), new DateTime(2024, 1, 31));

            host.Cct.TabCCorrentes.Remove("FA");

            Assert.False(host.Cct.TabCCorrentes.Existe("FA"));
            // Each entry is a table plus its key column, completed into a count query. For
            // example, "SeriesCCT WHERE TipoDoc" becomes SELECT COUNT(*) FROM SeriesCCT WHERE
            // TipoDoc = @p1.
            foreach (string tabela in new[] { "DocumentosCCContaEstado WHERE Documento", "SeriesCCT WHERE TipoDoc", "ConfiguracaoDocCBL WHERE TipoDoc", "TiposOrigem WHERE TipoDocumento", "PeriodosDocumentosCCT WHERE Documento" })
            {
                Assert.Equal(0L, Conta(host, "SELECT COUNT(*) FROM " + tabela + " = @p1", "FA"));
            }
        }

        [Fact]
        public void Remove_RecusaTipoComHistorico()
        {
            using var host = NovoHost();
            host.Cct.TabCCorrentes.Actualiza(Novo("RE"));
            // A history row that uses RE counts as movement, and movement blocks removal.
            host.Insere("Historico", "Id", "H1", "Modulo", "M", "TipoDoc", "RE", "Serie", "A", "NumDocInt", 1);

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.TabCCorrentes.Remove("RE"));

            // The refusal puts the code in front of the message and deletes nothing: the type and
            // its CC/PEN pair are still there.
            Assert.Contains("REGCP 10086:", erro.Message);
            Assert.True(host.Cct.TabCCorrentes.Existe("RE"));
            Assert.Equal(1L, Conta(host, "SELECT COUNT(*) FROM DocumentosCCContaEstado WHERE Documento = @p1", "RE"));
        }

        [Fact]
        public void Periodos_GravaListaBloqueiaERemove()
        {
            using var host = NovoHost();
            host.Cct.TabCCorrentes.Actualiza(Novo("FA"));
            var tab = host.Cct.TabCCorrentes;
            string erro = "";

            // Period validation takes only the two dates, not the document.
            Assert.True(tab.ValidaActualizacaoPeriodo(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31), ref erro));
            tab.ActualizaPeriodo("FA", new DateTime(2024, 1, 1), new DateTime(2024, 1, 31));
            // Two separate periods for FA, January and March, which leaves February uncovered.
            tab.ActualizaPeriodo("FA", new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));

            Assert.True(tab.ExistePeriodo("FA", new DateTime(2024, 1, 1), new DateTime(2024, 1, 31)));
            // A date inside a stored period is blocked. 15 March falls within 1–31 March, while 15
            // February falls in the gap.
            Assert.True(tab.PeriodoBloqueado("FA", new DateTime(2024, 3, 15)));
            Assert.False(tab.PeriodoBloqueado("FA", new DateTime(2024, 2, 15)));
            Assert.Equal(2, tab.LstPeriodos("FA").NumLinhas());

            // RemovePeriodo needs the exact start and end to drop one period; RemoveTodosPeriodos
            // clears whatever is left.
            tab.RemovePeriodo("FA", new DateTime(2024, 1, 1), new DateTime(2024, 1, 31));
            Assert.False(tab.ExistePeriodo("FA", new DateTime(2024, 1, 1), new DateTime(2024, 1, 31)));
            Assert.Equal(1, tab.LstPeriodos("FA").NumLinhas());

            tab.RemoveTodosPeriodos("FA");
            Assert.True(tab.LstPeriodos("FA").Vazia());
        }

        [Fact]
        public void Consultas_ContaEstadoENatureza()
        {
            using var host = NovoHost();
            CctBETabCCorrentes doc = Novo("NC", "C", ("CC", "ATR"), ("FF", "PEN"));
            doc.Fornecedores = true;
            host.Cct.TabCCorrentes.Actualiza(doc);
            host.Cct.TabCCorrentes.Actualiza(Novo("FA"));
            var tab = host.Cct.TabCCorrentes;

            // With entity "C", DaConta returns CC, and with "F" it returns FF, the two accounts
            // stored for NC. DaEstadoConta gives the state saved with the CC pair, ATR.
            Assert.Equal("CC", tab.DaConta("NC", "C"));
            Assert.Equal("FF", tab.DaConta("NC", "F", false));
            Assert.Equal("ATR", tab.DaEstadoConta("NC", "CC"));
            Assert.Equal("C", tab.DaNaturezaDoc("NC"));
            Assert.True(tab.ExisteDocContaEstado("NC", "FF", "PEN"));
            Assert.False(tab.ExisteDocContaEstado("NC", "FF", "ATR"));
            // Both saved types are listed. The first row is FA although NC was saved first, so the
            // list does not follow insertion order.
            StdBELista lista = tab.LstDocCCorrentes();
            Assert.Equal(2, lista.NumLinhas());
            Assert.Equal("FA", lista.Valor("Documento"));
        }

        [Fact]
        public void DocMovimentado_PorHistoricoOuLiquidacao()
        {
            using var host = NovoHost();
            host.Cct.TabCCorrentes.Actualiza(Novo("FA"));
            host.Cct.TabCCorrentes.Actualiza(Novo("RE"));
            var tab = host.Cct.TabCCorrentes;
            Assert.False(tab.DocMovimentado("FA"));

            // Either a history row or a CabLiq row marks a type as moved. Each one marks only its
            // own series, so FA/B stays unmoved.
            host.Insere("Historico", "Id", "H1", "Modulo", "M", "TipoDoc", "FA", "Serie", "A", "NumDocInt", 1);
            host.Insere("CabLiq", "Id", "L1", "TipoDoc", "RE", "Serie", "B", "NumDoc", 1, "Assinatura", "abc");

            Assert.True(tab.DocMovimentado("FA"));
            Assert.True(tab.DocMovimentado("RE"));
            Assert.True(tab.SerieMovimentada("FA", "A"));
            Assert.True(tab.SerieMovimentada("RE", "B"));
            Assert.False(tab.SerieMovimentada("FA", "B"));
        }

        [Fact]
        public void ExistemDocumentosCertificados_SoComAssinatura()
        {
            using var host = NovoHost();
            host.Insere("CabLiq", "Id", "L1", "TipoDoc", "RE", "Serie", "A", "NumDoc", 1, "Assinatura", "abc");
            host.Insere("CabLiq", "Id", "L2", "TipoDoc", "RE", "Serie", "B", "NumDoc", 1, "Assinatura", "");
            var tab = host.Cct.TabCCorrentes;

            // A type counts as certified when one of its CabLiq rows is signed; L2's empty
            // signature does not count. With a series argument only that series is checked, so
            // RE/B is false, and so is FA, which has no rows.
            Assert.True(tab.ExistemDocumentosCertificados("RE"));
            Assert.True(tab.ExistemDocumentosCertificados("RE", "A"));
            Assert.False(tab.ExistemDocumentosCertificados("RE", "B"));
            Assert.False(tab.ExistemDocumentosCertificados("FA"));
        }

        [Fact]
        public void BDDocLigacoes_LeLigacoesDoTipo()
        {
            using var host = NovoHost();
            host.Cct.TabCCorrentes.Actualiza(Novo("FA"));
            var campos = new StdBECampos();
            // Only LigaBNC and MostraCBL are written; LigaCBL is left unset.
            campos.Insere(new StdBECampo { Nome = "LigaBNC", Valor = true });
            campos.Insere(new StdBECampo { Nome = "MostraCBL", Valor = true });
            host.Cct.TabCCorrentes.ActualizaValorAtributos("FA", campos);
            // ligaCbl starts true, so the false asserted afterwards shows that BDDocLigacoes
            // overwrites every ref argument from the stored row.
            bool ligaBnc = false, ligaCbl = true, mostraCbl = false;

            host.Cct.TabCCorrentes.BDDocLigacoes("FA", ref ligaBnc, ref ligaCbl, ref mostraCbl);

            Assert.True(ligaBnc);
            Assert.False(ligaCbl);
            Assert.True(mostraCbl);
        }

        [Fact]
        public void DocTrataIvaCaixa_SoParaLiquidacaoDeIvaDeCaixa()
        {
            using var host = NovoHost();
            CctBETabCCorrentes doc = Novo("LIC");
            // The SAF-T document type "RC" is the only difference from FA here, and it makes
            // DocTrataIvaCaixa return true.
            doc.SAFTTipoDocumento = "RC";
            host.Cct.TabCCorrentes.Actualiza(doc);
            host.Cct.TabCCorrentes.Actualiza(Novo("FA"));

            Assert.True(host.Cct.TabCCorrentes.DocTrataIvaCaixa("LIC"));
            Assert.False(host.Cct.TabCCorrentes.DocTrataIvaCaixa("FA"));
        }

        [Fact]
        public void Atributos_LeEActualizaCampos()
        {
            using var host = NovoHost();
            host.Cct.TabCCorrentes.Actualiza(Novo("FA"));
            var tab = host.Cct.TabCCorrentes;

            tab.ActualizaValorAtributo("FA", "RemessaBancaria", true);

            // The Lock variants return the same values as the plain reads. Values come back typed:
            // TipoDocumento as the integer 3 and RemessaBancaria as a boolean.
            Assert.Equal(true, tab.DaValorAtributo("FA", "RemessaBancaria"));
            Assert.Equal("D", tab.DaValorAtributoLock("FA", "Natureza"));
            Assert.Equal(3, tab.DaValorAtributos("FA", "TipoDocumento", "Natureza")["TipoDocumento"].Valor);
            Assert.Equal(true, tab.DaValorAtributosLock("FA", "RemessaBancaria")["RemessaBancaria"].Valor);
        }

        [Fact]
        public void DaDefCamposUtil_DevolveCamposDoUtilizador()
        {
            using var host = NovoHost();
            // The added CDU_ column is the only one returned; none of the table's standard columns
            // are.
            host.BaseDados.ExecutaParametros("ALTER TABLE DocumentosCCT ADD COLUMN CDU_Nota TEXT");

            Assert.Equal(new[] { "CDU_Nota" }, host.Cct.TabCCorrentes.DaDefCamposUtil().Select(c => c.Nome).ToArray());
        }
    }
}
