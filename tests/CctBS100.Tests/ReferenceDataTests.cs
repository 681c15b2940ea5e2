/*
 * Exercises the TabDescritivosCC, RubricasCCT and CategoriaItem services reached through host.Cct,
 * and gives each test a fresh Host. A test first records an entity with Actualiza. It then checks
 * the stored row with a direct query through host.Valor, or through the service's own readers such
 * as Edita, Existe, DaDescricao and the DaValorAtributo family. Refusal tests expect an
 * ExpectedException whose message carries the listed GCP codes, and they check that the table
 * keeps its earlier state. Attribute tests add user columns with ALTER TABLE before recording,
 * because DaDefCamposUtil reports exactly those added columns.
 */
using System;
using System.Linq;
using CctBE100;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    // Descriptions (TabDescritivosCC), headings (RubricasCCT) and item categories (CategoriaItem).
    public class ReferenceDataTests
    {
        /// <summary>
        /// Inserts the IVA codes "23" and "06" that the valid records below refer to; "99" is not
        /// inserted, and the test that records it expects a refusal.
        /// </summary>
        private static Host NovoHost()
        {
            var host = new Host();
            host.Insere("Iva", "Iva", "23");
            host.Insere("Iva", "Iva", "06");
            return host;
        }

        /// <summary>
        /// Wraps a single name/value pair in the StdBECampos collection that
        /// ActualizaValorAtributos takes.
        /// </summary>
        private static StdBECampos Campos(string nome, object valor)
        {
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = nome, Valor = valor });
            return campos;
        }

        /// <summary>
        /// Every heading built here has IVA "23" and the description "Rubrica " plus its code, so
        /// for code R1 the service must return "Rubrica R1".
        /// </summary>
        private static CctBERubricaCCT Rubrica(string rubrica, string natureza = "D", string inversa = "")
        {
            return new CctBERubricaCCT { Rubrica = rubrica, Descricao = "Rubrica " + rubrica, IVA = "23", Natureza = natureza, RubricaNatInversa = inversa };
        }

        // ---------- Descriptions ----------

        [Fact]
        public void Descritivos_ActualizaGravaDescritivo()
        {
            using var host = NovoHost();

            host.Cct.TabDescritivosCC.Actualiza(new CctBETabDescritivosCC { Descricao = "Juros", IVA = "23" });

            Assert.Equal("23", host.Valor("SELECT IVA FROM DescritivosCC WHERE Descricao = @p1", "Juros"));
            // Actualiza also stamps DataUltimaActualizacao; the test only checks that it is set,
            // not its value.
            Assert.NotNull(host.Valor("SELECT DataUltimaActualizacao FROM DescritivosCC WHERE Descricao = @p1", "Juros"));
        }

        [Fact]
        public void Descritivos_ActualizaRecusaDescritivoInvalido()
        {
            using var host = NovoHost();
            host.Cct.TabDescritivosCC.Actualiza(new CctBETabDescritivosCC { Descricao = "Juros", IVA = "23" });

            // Recording the same description again with an unknown IVA is refused as a whole; the
            // message joins the description directly to a code, giving "JurosGCP 9105:".
            var erro = Assert.Throws<ExpectedException>(() => host.Cct.TabDescritivosCC.Actualiza(new CctBETabDescritivosCC { Descricao = "Juros", IVA = "99" }));
            string erroVazio = "";
            // Unlike Actualiza, ValidaActualizacao does not throw: it returns false and appends
            // the codes to the ref string, here for an entity with nothing filled in.
            bool valido = host.Cct.TabDescritivosCC.ValidaActualizacao(new CctBETabDescritivosCC(), ref erroVazio);

            Assert.Contains("GCP 9119:", erro.Message);
            Assert.Contains("JurosGCP 9105:", erro.Message);
            // The refused update wrote nothing, so the IVA stored by the first call is still "23".
            Assert.Equal("23", host.Valor("SELECT IVA FROM DescritivosCC WHERE Descricao = @p1", "Juros"));
            Assert.False(valido);
            Assert.Contains("GCP 10043:", erroVazio);
            Assert.Contains("GCP 9116:", erroVazio);
        }

        [Fact]
        public void Descritivos_EditaExisteDaDescricao()
        {
            using var host = NovoHost();
            host.Cct.TabDescritivosCC.Actualiza(new CctBETabDescritivosCC { Descricao = "Juros", IVA = "23" });

            // Edita loads the stored row and marks it EmModoEdicao, which Actualiza uses to update
            // rather than insert.
            CctBETabDescritivosCC descritivo = host.Cct.TabDescritivosCC.Edita("Juros");

            Assert.True(descritivo.EmModoEdicao);
            Assert.Equal("23", descritivo.IVA);
            Assert.True(host.Cct.TabDescritivosCC.Existe("Juros"));
            Assert.False(host.Cct.TabDescritivosCC.Existe("Portes"));
            Assert.Equal("Juros", host.Cct.TabDescritivosCC.DaDescricao("Juros"));
            // A missing description gives an empty string, not null.
            Assert.Equal("", host.Cct.TabDescritivosCC.DaDescricao("Portes"));
        }

        [Fact]
        public void Descritivos_EdicaoActualizaSemRecusarCodigo()
        {
            using var host = NovoHost();
            host.Cct.TabDescritivosCC.Actualiza(new CctBETabDescritivosCC { Descricao = "Juros", IVA = "23" });
            CctBETabDescritivosCC descritivo = host.Cct.TabDescritivosCC.Edita("Juros");
            descritivo.IVA = "06";

            // Because the entity came from Edita, the same description is accepted this time and
            // updates the existing row; the count of 1 shows no second row was added.
            host.Cct.TabDescritivosCC.Actualiza(descritivo);

            Assert.Equal("06", host.Cct.TabDescritivosCC.DaValorAtributo("Juros", "IVA"));
            Assert.Equal(1, host.Valor("SELECT COUNT(*) FROM DescritivosCC"));
        }

        [Fact]
        public void Descritivos_RemoveApagaDescritivo()
        {
            using var host = NovoHost();
            host.Cct.TabDescritivosCC.Actualiza(new CctBETabDescritivosCC { Descricao = "Juros", IVA = "23" });

            // Removal is validated first and must pass for a description that nothing else refers
            // to.
            Assert.True(host.Cct.TabDescritivosCC.ValidaRemocao("Juros", ""));
            host.Cct.TabDescritivosCC.Remove("Juros");

            Assert.False(host.Cct.TabDescritivosCC.Existe("Juros"));
        }

        [Fact]
        public void Descritivos_AtributosLeEActualiza()
        {
            using var host = NovoHost();
            // The user column must exist before the service is used, so that DaDefCamposUtil and
            // the attribute methods can see it.
            host.BaseDados.ExecutaParametros("ALTER TABLE DescritivosCC ADD COLUMN CDU_Conta TEXT");
            host.Cct.TabDescritivosCC.Actualiza(new CctBETabDescritivosCC { Descricao = "Juros", IVA = "23" });
            var servico = host.Cct.TabDescritivosCC;

            servico.ActualizaValorAtributo("Juros", "IVA", "06");
            servico.ActualizaValorAtributos("Juros", Campos("CDU_Conta", "6881"));

            Assert.Equal("06", servico.DaValorAtributoLock("Juros", "IVA"));
            // DaValorAtributos takes several column names and returns the values in a collection
            // indexed by column name.
            Assert.Equal("6881", servico.DaValorAtributos("Juros", "IVA", "CDU_Conta")["CDU_Conta"].Valor);
            Assert.Equal("06", servico.DaValorAtributosLock("Juros", "IVA")["IVA"].Valor);
            // Only the added CDU_ column is listed; built-in columns such as IVA are not.
            Assert.Equal(new[] { "CDU_Conta" }, servico.DaDefCamposUtil().Select(c => c.Nome).ToArray());
        }

        // ---------- Headings ----------

        [Fact]
        public void Rubricas_ActualizaRecusaRubricaInvalida()
        {
            using var host = NovoHost();
            host.Cct.RubricasCCT.Actualiza(Rubrica("R1", "D"));
            // R2 names R1 as its inverse heading although both have nature "D", and it has no
            // description and no IVA.
            CctBERubricaCCT rubrica = Rubrica("R2", "D", "R1");
            rubrica.Descricao = "";
            rubrica.IVA = "";

            // All three failures are gathered into the one message of a single exception, and R2
            // is not stored.
            var erro = Assert.Throws<ExpectedException>(() => host.Cct.RubricasCCT.Actualiza(rubrica));

            Assert.Contains("GCP 10043:", erro.Message);
            Assert.Contains("GCP 9116:", erro.Message);
            Assert.Contains("GCP 15402:", erro.Message);
            Assert.False(host.Cct.RubricasCCT.Existe("R2"));
        }

        [Fact]
        public void Rubricas_ActualizaRecusaMudarNaturezaComAcumulados()
        {
            using var host = NovoHost();
            host.Cct.RubricasCCT.Actualiza(Rubrica("R1", "D"));
            // An AcRubricas row gives R1 accumulated values, and with that the change of Natureza
            // from "D" to "C" must be refused with the stored "D" left in place.
            host.Insere("AcRubricas", "Rubrica", "R1");
            CctBERubricaCCT rubrica = host.Cct.RubricasCCT.Edita("R1");
            rubrica.Natureza = "C";

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.RubricasCCT.Actualiza(rubrica));

            Assert.Contains("GCP 15818:", erro.Message);
            Assert.Equal("D", host.Cct.RubricasCCT.DaValorAtributo("R1", "Natureza"));
        }

        [Fact]
        public void Rubricas_ActualizaRecusaProjectoSemLicenca()
        {
            using var host = NovoHost();
            CctBERubricaCCT rubrica = Rubrica("R1");
            // Setting only IDProjecto is enough for the heading to be refused, with the project
            // code quoted in the message.
            rubrica.IDProjecto = "OBRA1";

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.RubricasCCT.Actualiza(rubrica));

            Assert.Contains("O projecto OBRA1 não pode ser usado", erro.Message);
            Assert.False(host.Cct.RubricasCCT.Existe("R1"));
        }

        [Fact]
        public void Rubricas_EditaExisteDaDescricao()
        {
            using var host = NovoHost();
            host.Cct.RubricasCCT.Actualiza(Rubrica("R1"));

            CctBERubricaCCT rubrica = host.Cct.RubricasCCT.Edita("R1");

            Assert.True(rubrica.EmModoEdicao);
            Assert.Equal("23", rubrica.IVA);
            Assert.True(host.Cct.RubricasCCT.Existe("R1"));
            Assert.False(host.Cct.RubricasCCT.Existe("R9"));
            Assert.Equal("Rubrica R1", host.Cct.RubricasCCT.DaDescricao("R1"));
        }

        [Fact]
        public void Rubricas_RemoveApagaRubrica()
        {
            using var host = NovoHost();
            host.Cct.RubricasCCT.Actualiza(Rubrica("R1"));

            Assert.True(host.Cct.RubricasCCT.ValidaRemocao("R1", ""));
            host.Cct.RubricasCCT.Remove("R1");

            Assert.False(host.Cct.RubricasCCT.Existe("R1"));
            // Remove deletes the row itself; the table is empty afterwards.
            Assert.Equal(0, host.Valor("SELECT COUNT(*) FROM RubricasCCT"));
        }

        [Fact]
        public void Rubricas_AtributosLeEActualiza()
        {
            using var host = NovoHost();
            host.BaseDados.ExecutaParametros("ALTER TABLE RubricasCCT ADD COLUMN CDU_Conta TEXT");
            host.Cct.RubricasCCT.Actualiza(Rubrica("R1"));
            var servico = host.Cct.RubricasCCT;

            // ActualizaValorAtributo can also overwrite a built-in column; DaDescricao then
            // returns the new text.
            servico.ActualizaValorAtributo("R1", "Descricao", "Comissões");
            servico.ActualizaValorAtributos("R1", Campos("CDU_Conta", "6881"));

            Assert.Equal("Comissões", servico.DaDescricao("R1"));
            // The Lock readers return the same values as the plain readers in this setting.
            Assert.Equal("D", servico.DaValorAtributoLock("R1", "Natureza"));
            Assert.Equal("6881", servico.DaValorAtributos("R1", "CDU_Conta", "IVA")["CDU_Conta"].Valor);
            Assert.Equal("23", servico.DaValorAtributosLock("R1", "IVA")["IVA"].Valor);
            Assert.Equal(new[] { "CDU_Conta" }, servico.DaDefCamposUtil().Select(c => c.Nome).ToArray());
        }

        // ---------- Item categories ----------

        [Fact]
        public void Categorias_ActualizaEditaExiste()
        {
            using var host = NovoHost();

            // A category needs only its code to be recorded.
            host.Cct.CategoriaItem.Actualiza(new CctBECategoriaItem { Categoria = "SERV" });

            Assert.Equal(1, host.Valor("SELECT COUNT(*) FROM CategoriaItem WHERE Categoria = @p1", "SERV"));
            Assert.True(host.Cct.CategoriaItem.Existe("SERV"));
            Assert.False(host.Cct.CategoriaItem.Existe("BENS"));
            Assert.Equal("SERV", host.Cct.CategoriaItem.Edita("SERV").Categoria);
            // For a missing category Edita returns null rather than throwing.
            Assert.Null(host.Cct.CategoriaItem.Edita("BENS"));
            string erro = "";
            // An empty category passes validation, unlike an empty description.
            Assert.True(host.Cct.CategoriaItem.ValidaActualizacao(new CctBECategoriaItem(), ref erro));
        }

        [Fact]
        public void Categorias_RemoveApagaCategoria()
        {
            using var host = NovoHost();
            host.Cct.CategoriaItem.Actualiza(new CctBECategoriaItem { Categoria = "SERV" });
            string erro = "";

            // Here ValidaRemocao reports through a ref string, unlike the description and heading
            // services, which take a plain string.
            Assert.True(host.Cct.CategoriaItem.ValidaRemocao("SERV", ref erro));
            host.Cct.CategoriaItem.Remove("SERV");

            Assert.False(host.Cct.CategoriaItem.Existe("SERV"));
        }

        [Fact]
        public void Categorias_AtributosLeEActualiza()
        {
            using var host = NovoHost();
            host.BaseDados.ExecutaParametros("ALTER TABLE CategoriaItem ADD COLUMN CDU_Descricao TEXT");
            // A text and an integer column are added; DaDefCamposUtil lists them in the order they
            // were created.
            host.BaseDados.ExecutaParametros("ALTER TABLE CategoriaItem ADD COLUMN CDU_Ordem INTEGER");
            host.Cct.CategoriaItem.Actualiza(new CctBECategoriaItem { Categoria = "SERV" });
            var servico = host.Cct.CategoriaItem;

            servico.ActualizaValorAtributo("SERV", "CDU_Descricao", "Serviços");
            // An int value is written through StdBECampos and read back below as 2.
            servico.ActualizaValorAtributos("SERV", Campos("CDU_Ordem", 2));

            Assert.Equal("Serviços", servico.DaValorAtributo("SERV", "CDU_Descricao"));
            Assert.Equal(2, servico.DaValorAtributoLock("SERV", "CDU_Ordem"));
            Assert.Equal("Serviços", servico.DaValorAtributos("SERV", "CDU_Descricao", "CDU_Ordem")["CDU_Descricao"].Valor);
            Assert.Equal(2, servico.DaValorAtributosLock("SERV", "CDU_Ordem")["CDU_Ordem"].Valor);
            Assert.Equal(new[] { "CDU_Descricao", "CDU_Ordem" }, servico.DaDefCamposUtil().Select(c => c.Nome).ToArray());
        }
    }
}
