/*
 * Tests for the current-account parameters service. The parameters live in one ParametrosCCT row
 * read into CctBEParametros, are saved back together with their bank charges after a check on the
 * SEPA creditor number, and can also be read or written field by field. NovoHost first puts known
 * values into that row, so each test can tell what was read or kept.
 */
using System;
using System.Linq;
using BasBE100;
using CctBE100;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    public class ParametrosTests
    {
        private static Host NovoHost()
        {
            var host = new Host();
            // The update has no WHERE clause, so it touches every row of ParametrosCCT, which the
            // tests expect to be one. TrataLiquidacoesPorDetalhe stored as 1 is read back as true.
            host.BaseDados.ExecutaParametros("UPDATE ParametrosCCT SET ControlaPagDividaFor = 2, NumeroCredorSEPA = 'PT12ZZZ000001', TrataLiquidacoesPorDetalhe = 1, MoedaCorrecaoMonetaria = 'USD'");
            return host;
        }

        [Fact]
        public void Params_CarregaParametrosUmaVez()
        {
            using var host = NovoHost();

            CctBEParametros parametros = host.Cct.Params;

            Assert.Equal(2, parametros.ControlaPagDividaFor);
            Assert.True(parametros.TrataLiquidacoesPorDetalhe);
            Assert.False(parametros.AgrupaLiqPrjObra);
            Assert.Equal("USD", parametros.MoedaCorrecaoMonetaria);
            // The payments and receipts service is handed the very same object, so the parameters
            // are loaded once and shared.
            Assert.Same(parametros, host.Erp.PagamentosRecebimentos.Params);
        }

        [Fact]
        public void Actualiza_GravaParametrosEEncargos()
        {
            using var host = NovoHost();
            CctBEParametros parametros = host.Cct.Parametros.Edita();
            parametros.PermitirLiqDataAnterior = true;
            parametros.NumeroCredorSEPA = "PT99ZZZ000002";
            // A bank charge marked for insertion rides along with the parameters. After the save
            // its ModoAlteracao reads 0.
            parametros.EncargosBancos.Insere(new BasBEEncargoBanco { ID = "E1", ModoAlteracao = BasBETiposGcp.enuModosAlteracaoObjectos.Inserir });

            host.Cct.Parametros.Actualiza(parametros);

            // Saving rewrites the single parameters row instead of adding a second one.
            Assert.Equal(1, host.Valor("SELECT COUNT(*) FROM ParametrosCCT"));
            Assert.Equal(true, host.Valor("SELECT PermitirLiqDataAnterior FROM ParametrosCCT"));
            Assert.Equal("PT99ZZZ000002", host.Cct.Parametros.DaValorAtributo("NumeroCredorSEPA"));
            Assert.Equal("E1", host.Valor("SELECT ID FROM EncargosBancos"));
            Assert.Equal(0, (int)parametros.EncargosBancos.Single().ModoAlteracao);
        }

        [Fact]
        public void Actualiza_RemoveEncargoMarcado()
        {
            using var host = NovoHost();
            host.Insere("EncargosBancos", "ID", "E1");
            CctBEParametros parametros = host.Cct.Parametros.Edita();
            // An item marked Apagar deletes the stored charge E1 and also leaves the collection.
            parametros.EncargosBancos.Insere(new BasBEEncargoBanco { ID = "E1", ModoAlteracao = BasBETiposGcp.enuModosAlteracaoObjectos.Apagar });

            host.Cct.Parametros.Actualiza(parametros);

            Assert.Equal(0, host.Valor("SELECT COUNT(*) FROM EncargosBancos"));
            Assert.Equal(0, parametros.EncargosBancos.NumItens);
        }

        [Theory]
        [InlineData("P")]
        [InlineData("ES12ZZZ000001")]
        public void Actualiza_RecusaCredorSEPAInvalido(string credor)
        {
            using var host = NovoHost();
            CctBEParametros parametros = host.Cct.Parametros.Edita();
            // Both a one-character value and a value starting with ES instead of PT are refused
            // with GCP 18166, and the number stored by NovoHost stays.
            parametros.NumeroCredorSEPA = credor;

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.Parametros.Actualiza(parametros));

            Assert.StartsWith("GCP 18166:", erro.Message);
            Assert.Equal("PT12ZZZ000001", host.Valor("SELECT NumeroCredorSEPA FROM ParametrosCCT"));
        }

        [Fact]
        public void Atributos_LeEActualiza()
        {
            using var host = NovoHost();
            host.BaseDados.ExecutaParametros("ALTER TABLE ParametrosCCT ADD COLUMN CDU_Limite FLOAT");
            var servico = host.Cct.Parametros;
            var campos = new StdBECampos();
            // Mixes a user field added just above with a standard field; one call writes both.
            campos.Insere(new StdBECampo { Nome = "CDU_Limite", Valor = 1500.0 });
            campos.Insere(new StdBECampo { Nome = "AgrupaLiqPrjObra", Valor = true });

            servico.ActualizaValorAtributo("ControlaPagDividaFor", 1);
            servico.ActualizaValorAtributos(campos);

            Assert.Equal(1, servico.DaValorAtributo("ControlaPagDividaFor"));
            Assert.Equal(true, servico.DaValorAtributoLock("AgrupaLiqPrjObra"));
            Assert.Equal(1500.0, servico.DaValorAtributos("CDU_Limite", "AgrupaLiqPrjObra")["CDU_Limite"].Valor);
            // The lock reads return the same values as the plain reads.
            Assert.Equal("USD", servico.DaValorAtributosLock(new[] { "MoedaCorrecaoMonetaria" })["MoedaCorrecaoMonetaria"].Valor);
            Assert.Equal(new[] { "CDU_Limite" }, servico.DaDefCamposUtil().Select(c => c.Nome).ToArray());
        }
    }
}
