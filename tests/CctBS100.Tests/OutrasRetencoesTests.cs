/*
 * Tests for the service that keeps per-entity withholding rules in OutrasRetencoes. They cover
 * saving with validation, loading, existence, removal, listing by entity or by work, attribute
 * access, user fields and recalculation. Most tests seed rows straight into tables through
 * Host.Insere or SQL, call host.Cct.OutrasRetencoes and then read the tables back. Recalcula
 * applies the rules and rewrites the withholding totals held in Pendentes, Historico,
 * ResumoRetencao and the sales or purchase headers, so its tests seed all of those with matching
 * keys.
 */
using System.Linq;
using BasBE100;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    public class OutrasRetencoesTests
    {
        // Supplier F1 withholds for the public entity E1.
        private static void Entidades(Host host)
        {
            host.Insere("Fornecedores", "Fornecedor", "F1", "Moeda", "EUR");
            // TotalDeb starts at 100 so ActualizaTotalDebito_SomaOValorEmMoedaBase can read back
            // 100 plus the added amount.
            host.Insere("EntidadesPublicas", "Entidade", "E1", "TotalDeb", 100.0);
            host.Insere("Moedas", "Moeda", "EUR", "DecArredonda", 2);
        }

        /// <summary>
        /// Only the Actualiza tests use this object; the other tests write rows with
        /// InsereRetencao. The defaults, TipoValor 1 and Valor 10, are what Actualiza_GravaRetencao
        /// reads back.
        /// </summary>
        private static BasBEOutraRetencao Nova(int tipoValor = 1, double valor = 10)
        {
            return new BasBEOutraRetencao
            {
                TipoEntidade = "F", Entidade = "F1", TipoEntidadeRetencao = "E", EntidadeRetencao = "E1",
                PendenteAGerar = "RET", PendenteAGerarEstorno = "ERET", TipoValor = tipoValor, Valor = valor
            };
        }

        /// <summary>
        /// Writes the rule straight into OutrasRetencoes, skipping Actualiza's checks, so tests can
        /// name entities such as F2, C1 or E2 that no table holds. In the Recalcula tests TipoValor
        /// 1 acts as a percentage and 0 as a fixed amount.
        /// </summary>
        private static void InsereRetencao(Host host, string entidade, string entidadeRetencao, int tipoValor = 1, double valor = 10, string tipoEntidade = "F")
        {
            host.Insere("OutrasRetencoes", "TipoEntidade", tipoEntidade, "Entidade", entidade, "TipoEntidadeRetencao", "E", "EntidadeRetencao", entidadeRetencao,
                "PendenteAGerar", "RET", "PendenteAGerarEstorno", "ERET", "TipoValor", tipoValor, "Valor", valor);
        }

        // A pending item of the module "M" of supplier F1: total 123 with 23 of VAT, an old withholding of 5.
        private static void Pendente(Host host, double valorPendente)
        {
            // The history row and the pending row carry the same document key and H1, so they
            // describe one document; the LinhasLiq row in
            // Recalcula_DescontaAsRetencoesJaLiquidadas repeats that key.
            host.Insere("Historico", "Id", "H1", "IdDoc", "D1", "Modulo", "M", "TipoDoc", "FA", "Serie", "2024", "NumDocInt", 1, "Filial", "000",
                "TipoEntidade", "F", "Entidade", "F1", "ValorTotal", 123.0, "TotalIva", 23.0, "ValorRetencao", 5.0);
            host.Insere("Pendentes", "IdHistorico", "H1", "Modulo", "M", "TipoDoc", "FA", "Serie", "2024", "NumDocInt", 1, "Filial", "000", "Estado", "PEND",
                "TipoEntidade", "F", "Entidade", "F1", "Moeda", "EUR", "ValorTotal", 123.0, "TotalIva", 23.0, "ValorPendente", valorPendente,
                "ValorRetencao", 5.0, "ValorRetencaoPendente", 5.0);
            // The old summary line is 5 at 5 % of an incidence of 100, so the tests can see
            // Recalcula replace it with 10 at 10 %.
            host.Insere("ResumoRetencao", "IdHistorico", "H1", "TipoEntidadeRetencao", "E", "EntidadeRetencao", "E1", "TipoRetencao", 1, "Valor", 5.0, "Incidencia", 100.0, "Percentagem", 5.0);
        }

        // The untouched history record "H<idDoc>" of a sales (V) or purchase (C) document and its pending item, with an old withholding of 1
        // (replacing any pending item the database made from the history record).
        private static void Documento(Host host, string modulo, string idDoc, double total)
        {
            host.Insere("Historico", "Id", "H" + idDoc, "IdDoc", idDoc, "Modulo", modulo, "ValorTotal", total, "ValorRetencao", 1.0);
            // Leaves exactly one pending row per history id, so the join in
            // Recalcula_GuardaAsRetencoesDosDocumentosDeVendaECompra returns a single row.
            host.BaseDados.ExecutaParametros("DELETE FROM Pendentes WHERE IdHistorico = @p1", "H" + idDoc);
            host.Insere("Pendentes", "IdHistorico", "H" + idDoc, "Modulo", modulo, "Estado", "PEND", "ValorTotal", total, "ValorPendente", total, "ValorRetencao", 1.0);
        }

        private static object Pend(Host host, string coluna)
        {
            // Reads one column of H1's pending row. The column name is pasted into the SQL text,
            // so callers pass fixed column names.
            return host.Valor("SELECT " + coluna + " FROM Pendentes WHERE IdHistorico = 'H1'");
        }

        [Fact]
        public void Actualiza_GravaRetencao()
        {
            using var host = new Host();
            Entidades(host);

            // Saves a new rule into an empty table; the reads below check that the value and the
            // pending type were stored.
            host.Cct.OutrasRetencoes.Actualiza(Nova());

            Assert.Equal(10.0, host.Valor("SELECT Valor FROM OutrasRetencoes WHERE Entidade = 'F1' AND EntidadeRetencao = 'E1'"));
            Assert.Equal("RET", host.Valor("SELECT PendenteAGerar FROM OutrasRetencoes WHERE Entidade = 'F1'"));
        }

        [Fact]
        public void Actualiza_RecusaRetencaoInvalida()
        {
            using var host = new Host();
            Entidades(host);
            // Sets three invalid parts at once: a value of 120 with TipoValor 1, an empty
            // PendenteAGerar and a withholding entity E9 that is missing from EntidadesPublicas.
            BasBEOutraRetencao retencao = Nova(1, 120);
            retencao.PendenteAGerar = "";
            retencao.EntidadeRetencao = "E9";

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.OutrasRetencoes.Actualiza(retencao));

            // Actualiza collects several error codes into one ExpectedException instead of
            // stopping at the first. The count check below shows no row was written.
            Assert.Contains("GCP 9832:", erro.Message);
            Assert.Contains("GCP 9840:", erro.Message);
            Assert.Contains("A entidade E9 (Entidade Pública) não existe.", erro.Message);
            Assert.Equal(0, System.Convert.ToInt32(host.Valor("SELECT COUNT(*) FROM OutrasRetencoes")));
        }

        [Fact]
        public void Edita_CarregaRetencao()
        {
            using var host = new Host();
            InsereRetencao(host, "F1", "E1", 0, 7.5);

            // Edita finds the rule by entity type, entity, withholding entity type and withholding
            // entity. It copies TipoValor 0, Valor 7.5 and the reversal pending type into the
            // object.
            BasBEOutraRetencao retencao = host.Cct.OutrasRetencoes.Edita("F", "F1", "E", "E1");

            Assert.Equal(0, retencao.TipoValor);
            Assert.Equal(7.5, retencao.Valor);
            Assert.Equal("ERET", retencao.PendenteAGerarEstorno);
        }

        [Fact]
        public void Existe_DizSeARetencaoExiste()
        {
            using var host = new Host();
            InsereRetencao(host, "F1", "E1");

            Assert.True(host.Cct.OutrasRetencoes.Existe("F", "F1", "E", "E1"));
            // Same entity but another withholding entity, so a match needs all four keys.
            Assert.False(host.Cct.OutrasRetencoes.Existe("F", "F1", "E", "E2"));
        }

        [Fact]
        public void Remove_ApagaSoARetencaoIndicada()
        {
            using var host = new Host();
            InsereRetencao(host, "F1", "E1");
            InsereRetencao(host, "F1", "E2");

            // Removes by all four keys, so F1's rule for E2 stays.
            host.Cct.OutrasRetencoes.Remove("F", "F1", "E", "E1");

            Assert.False(host.Cct.OutrasRetencoes.Existe("F", "F1", "E", "E1"));
            Assert.True(host.Cct.OutrasRetencoes.Existe("F", "F1", "E", "E2"));
        }

        [Fact]
        public void RemoveEntidade_ApagaAsRetencoesDaEntidade()
        {
            using var host = new Host();
            InsereRetencao(host, "F1", "E1");
            InsereRetencao(host, "F1", "E2");
            InsereRetencao(host, "F2", "E1");

            // Removes every rule of F1 whatever its withholding entity; F2's rule for the same E1
            // is kept.
            host.Cct.OutrasRetencoes.RemoveEntidade("F", "F1");

            Assert.Equal(0, System.Convert.ToInt32(host.Valor("SELECT COUNT(*) FROM OutrasRetencoes WHERE Entidade = 'F1'")));
            Assert.True(host.Cct.OutrasRetencoes.Existe("F", "F2", "E", "E1"));
        }

        [Fact]
        public void ListaOutrasRetencoesEntidade_DaAsRetencoesDaEntidade()
        {
            using var host = new Host();
            InsereRetencao(host, "F1", "E1");
            InsereRetencao(host, "F1", "E2");
            InsereRetencao(host, "F2", "E3");

            // Only F1's rules come back, E1 before E2; F2's E3 is left out.
            BasBEOutrasRetencoes lista = host.Cct.OutrasRetencoes.ListaOutrasRetencoesEntidade("F", "F1");

            Assert.Equal(new[] { "E1", "E2" }, lista.Select(r => r.EntidadeRetencao).ToArray());
        }

        [Fact]
        public void ListaRetencoesObra_DaAsRetencoesDosAutosDaObra()
        {
            using var host = new Host();
            InsereRetencao(host, "F1", "E1");
            InsereRetencao(host, "F1", "E2");
            host.Insere("ResumoRetencao", "IdHistorico", "H1", "TipoEntidadeRetencao", "E", "EntidadeRetencao", "E2", "ObraId", "OB1", "TipoAuto", "A");
            host.Insere("ResumoRetencao", "IdHistorico", "H2", "TipoEntidadeRetencao", "E", "EntidadeRetencao", "E1", "ObraId", "OB1", "TipoAuto", "B");

            // ListaRetencoesObra filters ResumoRetencao by work OB1 and auto type A. Only E2's
            // summary row matches, even though rules exist for both E1 and E2.
            BasBEOutrasRetencoes lista = host.Cct.OutrasRetencoes.ListaRetencoesObra("OB1", "A");

            Assert.Equal(new[] { "E2" }, lista.Select(r => r.EntidadeRetencao).ToArray());
        }

        [Fact]
        public void DaValorAtributos_LeEActualizaCampos()
        {
            using var host = new Host();
            InsereRetencao(host, "F1", "E1");

            // Writes one field, then a collection of fields. Both plain reads and lock reads below
            // see the new values, and TipoValor keeps its 1.
            host.Cct.OutrasRetencoes.ActualizaValorAtributo("F", "F1", "E", "E1", "Valor", 12.5);
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "PendenteAGerar", Valor = "RET2" });
            host.Cct.OutrasRetencoes.ActualizaValorAtributos("F", "F1", "E", "E1", campos);

            Assert.Equal(12.5, host.Cct.OutrasRetencoes.DaValorAtributo("F", "F1", "E", "E1", "Valor"));
            Assert.Equal("RET2", host.Cct.OutrasRetencoes.DaValorAtributos("F", "F1", "E", "E1", "PendenteAGerar", "Valor")["PendenteAGerar"].Valor);
            Assert.Equal(1, host.Cct.OutrasRetencoes.DaValorAtributoLock("F", "F1", "E", "E1", "TipoValor"));
            Assert.Equal(12.5, host.Cct.OutrasRetencoes.DaValorAtributosLock("F", "F1", "E", "E1", "Valor")["Valor"].Valor);
        }

        [Fact]
        public void DaCamposUtil_DaCamposEDefinicoesDoUtilizador()
        {
            using var host = new Host();
            // A column with the CDU_ prefix added to the table is what both calls report as a user
            // field.
            host.BaseDados.Executa("ALTER TABLE OutrasRetencoes ADD COLUMN CDU_Codigo TEXT");

            Assert.Equal(new[] { "CDU_Codigo" }, host.Cct.OutrasRetencoes.DaCamposUtil().Cast<StdBECampo>().Select(c => c.Nome).ToArray());
            Assert.Equal(new[] { "CDU_Codigo" }, host.Cct.OutrasRetencoes.DaDefCamposUtil().Cast<StdBEDefCampoUtil>().Select(c => c.Nome).ToArray());
        }

        [Fact]
        public void Recalcula_RefazAsRetencoesDoPendentePorLiquidar()
        {
            using var host = new Host();
            Entidades(host);
            InsereRetencao(host, "F1", "E1", 1, 10);
            // 123 of 123 is still pending, so nothing has been settled yet.
            Pendente(host, 123);

            // Worked numbers: the incidence is the 123 total minus 23 of VAT, which is 100, and
            // the rule takes 10 % of it, which is 10. That 10 replaces the old 5 in the pending
            // item, in its still-pending part, in the history row and in the single summary line.
            Assert.True(host.Cct.OutrasRetencoes.Recalcula());

            Assert.Equal(10.0, Pend(host, "ValorRetencao"));
            Assert.Equal(10.0, Pend(host, "ValorRetencaoPendente"));
            Assert.Equal(10.0, host.Valor("SELECT ValorRetencao FROM Historico WHERE Id = 'H1'"));
            var resumo = host.BaseDados.ConsultaParametros("SELECT Valor, Incidencia, Percentagem FROM ResumoRetencao WHERE IdHistorico = 'H1'");
            Assert.Single(resumo.Rows.Cast<System.Data.DataRow>());
            Assert.Equal(new object[] { 10.0, 100.0, 10.0 }, resumo.Rows[0].ItemArray);
        }

        [Fact]
        public void Recalcula_DescontaAsRetencoesJaLiquidadas()
        {
            using var host = new Host();
            Entidades(host);
            InsereRetencao(host, "F1", "E1", 1, 10);
            // Only 60 of 123 is still pending, and settlement line L1 of H1 has already taken 4 of
            // type-1 withholding.
            Pendente(host, 60);
            host.Insere("LinhasLiq", "Id", "L1", "IdCabLiq", "Q1", "IdHistorico", "H1", "ModuloOrig", "M", "TipoDocOrig", "FA", "SerieOrig", "2024", "NumDocOrigInt", 1, "FilialOrig", "000");
            host.Insere("ResumoRetencaoLiq", "IdLinhaLiq", "L1", "TipoRetencao", 1, "Valor", 4.0);

            // With true the stored withholding stays at the old 5; only the call with false
            // writes.
            host.Cct.OutrasRetencoes.Recalcula(true);
            Assert.Equal(5.0, Pend(host, "ValorRetencao"));

            // The total withholding becomes 10 again (10 % of 100). The pending part is 10 minus
            // the 4 already settled, which is 6.
            host.Cct.OutrasRetencoes.Recalcula(false);

            Assert.Equal(10.0, Pend(host, "ValorRetencao"));
            Assert.Equal(6.0, Pend(host, "ValorRetencaoPendente"));
            Assert.Equal(10.0, host.Valor("SELECT Valor FROM ResumoRetencao WHERE IdHistorico = 'H1' AND TipoRetencao = 1"));
        }

        [Fact]
        public void Recalcula_GuardaAsRetencoesDosDocumentosDeVendaECompra()
        {
            using var host = new Host();
            Entidades(host);
            // C1 is a customer rule (type C) for the sales document. F1 has a 10 % rule on E1 and
            // a fixed 3 on E2, both for the purchase.
            InsereRetencao(host, "C1", "E1", 1, 10, "C");
            InsereRetencao(host, "F1", "E1", 1, 10);
            InsereRetencao(host, "F1", "E2", 0, 3);
            host.Insere("CabecDoc", "ID", "V1", "TipoEntidade", "C", "Entidade", "C1", "Moeda", "EUR", "TotalDocumento", 246.0, "TotalIva", 46.0);
            host.Insere("CabecCompras", "ID", "C7", "TipoEntidade", "F", "Entidade", "F1", "Moeda", "EUR", "TotalDocumento", 123.0, "TotalIva", 23.0);
            // Each document gets its own history row and pending row with an old withholding of 1,
            // which Recalcula must overwrite.
            Documento(host, "V", "V1", 246);
            Documento(host, "C", "C7", 123);

            Assert.True(host.Cct.OutrasRetencoes.Recalcula());

            // Expected values: the sale is 246 minus 46 of VAT, which is 200, and 10 % gives 20.
            // The purchase is 123 minus 23, which is 100, and 10 % gives 10, plus the fixed 3,
            // which is 13.
            foreach (var (tabela, id, valor) in new[] { ("CabecDoc", "V1", 20.0), ("CabecCompras", "C7", 13.0) })
            {
                // The five columns are the header's TotalRetencao, the history's withholding, the
                // pending item's withholding, its pending part and the sum of the summary lines.
                // All five must be equal.
                Assert.Equal(new object[] { valor, valor, valor, valor, valor }, host.BaseDados.ConsultaParametros("SELECT D.TotalRetencao, H.ValorRetencao, P.ValorRetencao, P.ValorRetencaoPendente, " +
                    "(SELECT SUM(Valor) FROM ResumoRetencao WHERE IdHistorico = H.Id) FROM " + tabela + " D JOIN Historico H ON H.IdDoc = D.ID JOIN Pendentes P ON P.IdHistorico = H.Id WHERE D.ID = @p1", id).Rows[0].ItemArray);
            }
        }

        [Fact]
        public void ActualizaValoresTotaisRetencoes_GravaPendenteHistoricoEDocumento()
        {
            using var host = new Host();
            host.Insere("Historico", "Id", "H1", "IdDoc", "C1", "Modulo", "C", "EstadoActual", "PEND");
            host.Insere("CabecCompras", "ID", "C1");

            // The arguments after the document id are withholding 10, pending withholding 6,
            // guarantee 3 and pending guarantee 2. Module C sends the header totals to
            // CabecCompras.
            host.Cct.OutrasRetencoes.ActualizaValoresTotaisRetencoes("C", "H1", "PEND", "C1", 10, 6, 3, 2);

            Assert.Equal(new object[] { 10.0, 6.0, 3.0, 2.0 }, host.BaseDados.ConsultaParametros("SELECT ValorRetencao, ValorRetencaoPendente, ValorRetencaoGarantia, ValorRetencaoGarantiaPendente FROM Pendentes").Rows[0].ItemArray);
            // The history row and the header take only the two totals, not the pending parts.
            Assert.Equal(new object[] { 10.0, 3.0 }, host.BaseDados.ConsultaParametros("SELECT ValorRetencao, ValorRetencaoGarantia FROM Historico").Rows[0].ItemArray);
            Assert.Equal(new object[] { 10.0, 3.0 }, host.BaseDados.ConsultaParametros("SELECT TotalRetencao, TotalRetencaoGarantia FROM CabecCompras").Rows[0].ItemArray);
        }

        [Fact]
        public void ActualizaTotalDebito_SomaOValorEmMoedaBase()
        {
            using var host = new Host();
            Entidades(host);

            // 50 divided by the 2 passed next is 25 in base currency. Added to the TotalDeb of
            // 100, it gives 125.
            host.Cct.OutrasRetencoes.ActualizaTotalDebito(50, "E1", 2, 0);

            Assert.Equal(125.0, host.Valor("SELECT TotalDeb FROM EntidadesPublicas WHERE Entidade = 'E1'"));
        }
    }
}
