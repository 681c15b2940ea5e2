/*
 * Tests the bill-discount service at host.Cct.Descontos, using the shared Letras helpers to build
 * the host, register bills and discount them. Each test checks the saved document, its lines, the
 * history movements, the new state and bank terms of the pending rows, and the series numerator.
 * Removal must undo all of this, and a rejected document must leave no header and the bill
 * untouched.
 */
using System.Linq;
using CctBE100;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    /// <summary>
    /// Discounts of bills (CctBSDescontos): document type DES moves the bills it takes from state PEN to DSC
    /// and gives them the bank terms of the discount.
    /// </summary>
    public class DescontosTests
    {
        /// <summary>
        /// Each test gets a fresh host, so the first discount saved in a test is number 1, as the
        /// Edita and Remove calls assume.
        /// </summary>
        private static Host NovoHost() => Letras.NovoHost("DES", 7, "DSC");

        /// <summary>
        /// Two bills of 100 and 30 for customer C1 give one DES document: one history row of 130,
        /// both pending rows moved to DSC with bank BCO2, rate 4.5 and plafond 5000, the due date
        /// replaced, and the numerator advanced to 1.
        /// </summary>
        [Fact]
        public void Actualiza_GravaODescontoNumSoMovimentoEDaAsLetrasOEstadoEAsCondicoesDoDesconto()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            int outra = Letras.Regista(host, 30);

            var doc = Letras.Desconta(host, letra, outra);

            Assert.Equal(1, doc.NumDoc);
            Assert.Equal("DSC", host.Valor("SELECT EstadoDestino FROM CabLiq WHERE TipoDoc = 'DES' AND NumDoc = 1 AND TipoOperacao = 'DES'"));
            Assert.Equal(2, Letras.Conta(host, "SELECT COUNT(*) FROM LinhasLiq WHERE IdCabLiq = @p1 AND NumDocOrigInt = @p2", doc.ID, letra));
            // The two bills of the same customer make one movement in the history.
            Assert.Equal(1, Letras.Conta(host, "SELECT COUNT(*) FROM Historico WHERE TipoDoc = 'DES'"));
            Assert.Equal(130.0, host.Valor("SELECT ValorTotal FROM Historico WHERE TipoDoc = 'DES' AND Entidade = 'C1'"));
            Assert.Equal(("DSC", "DSC"), (Letras.Pendente(host, "Estado", letra), Letras.Pendente(host, "Estado", outra)));
            Assert.Equal(("BCO2", 4.5, 5000.0), (Letras.Pendente(host, "ContaBancaria", letra), Letras.Pendente(host, "TaxaJuroAnual", letra), Letras.Pendente(host, "Plafond", letra)));
            Assert.Equal(Letras.VencimentoDesconto, host.Cct.Titulos.Edita("000", "LET", "A", letra, "C").DataVenc);
            Assert.Equal(1, Letras.Conta(host, "SELECT Numerador FROM SeriesCCT WHERE TipoDoc = 'DES'"));
        }

        /// <summary>
        /// With 60 of the 100 still outstanding, the discounted line and the history total both
        /// take the pending value 60, not the bill's original amount.
        /// </summary>
        [Fact]
        public void Actualiza_DescontaDaLetraEmParteLiquidadaOSeuPendente()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            host.BaseDados.ExecutaParametros("UPDATE Pendentes SET ValorPendente = 60 WHERE NumDocInt = @p1", letra);

            var doc = Letras.Desconta(host, letra);

            Assert.Equal(60, doc.DocumentosDescontados.GetEdita(1).Valor);
            Assert.Equal(60.0, host.Valor("SELECT ValorTotal FROM Historico WHERE TipoDoc = 'DES'"));
        }

        /// <summary>
        /// Bills of two customers give one history movement per customer; removing the document
        /// deletes them all and returns all three bills to PEN.
        /// </summary>
        [Fact]
        public void Actualiza_UmMovimentoPorClienteQueARemocaoApagaTodos()
        {
            using var host = NovoHost();
            Letras.Desconta(host, Letras.DeDoisClientes(host));

            Assert.Equal("C1 330.0 1|C2 45.5 2", Letras.Movimentos(host, "DES"));
            Assert.True(host.Cct.Descontos.Remove("000", "DES", "A", 1));
            Assert.Equal("", Letras.Movimentos(host, "DES"));
            Assert.Equal(3, Letras.Conta(host, "SELECT COUNT(*) FROM Pendentes WHERE Estado = 'PEN'"));
        }

        /// <summary>
        /// Pointing the line at bill 99, which has no pending row, makes validation fail with code
        /// 9525; Actualiza throws the same code, writes no header and leaves the bill in PEN.
        /// </summary>
        [Fact]
        public void Actualiza_LinhaSemPendenteERecusadaENadaFicaGravado()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            var doc = host.Cct.Descontos.AdicionaLinha(Letras.NovoDesconto(), "000", "M", "LET", "A", letra, 0);
            doc.DocumentosDescontados.GetEdita(1).NumDocOrig = 99;

            string erro = "";
            Assert.False(host.Cct.Descontos.ValidaActualizacao(doc, ref erro));
            var ex = Assert.Throws<ExpectedException>(() => host.Cct.Descontos.Actualiza(doc));

            Assert.Contains("9525", erro);
            Assert.Contains("9525", ex.Message);
            Assert.Equal(0, Letras.Conta(host, "SELECT COUNT(*) FROM CabLiq"));
            Assert.Equal("PEN", Letras.Pendente(host, "Estado", letra));
        }

        /// <summary>
        /// Reads back the header's entity, rate and bank, and the line's bill number, discount due
        /// date and value.
        /// </summary>
        [Fact]
        public void Edita_LeODescontoComASuaLinha()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Letras.Desconta(host, letra);

            var doc = host.Cct.Descontos.Edita("000", "DES", "A", 1);

            Assert.Equal(("C1", 4.5, "BCO2"), (doc.Entidade, doc.TaxaJuroAnual, doc.ContaBancaria));
            Assert.Equal(1, doc.DocumentosDescontados.NumItens);
            Assert.Equal((letra, Letras.VencimentoDesconto, 100.0), (doc.DocumentosDescontados.GetEdita(1).NumDocOrig, doc.DocumentosDescontados.GetEdita(1).DataVenc, doc.DocumentosDescontados.GetEdita(1).Valor));
        }

        [Fact]
        public void Existe_SoParaODescontoGravado()
        {
            using var host = NovoHost();
            Letras.Desconta(host, Letras.Regista(host, 100));

            Assert.True(host.Cct.Descontos.Existe("000", "DES", "A", 1));
            Assert.False(host.Cct.Descontos.Existe("000", "DES", "B", 1));
        }

        /// <summary>
        /// Removal deletes the lines and the DES history and restores the bill's previous state PEN
        /// and bank BCO1.
        /// </summary>
        [Fact]
        public void Remove_ApagaODescontoEDevolveALetraAoEstadoEContaAnteriores()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Letras.Desconta(host, letra);

            host.Cct.Descontos.Remove("000", "DES", "A", 1);

            Assert.False(host.Cct.Descontos.Existe("000", "DES", "A", 1));
            Assert.Equal(0, Letras.Conta(host, "SELECT COUNT(*) FROM LinhasLiq"));
            Assert.Equal(0, Letras.Conta(host, "SELECT COUNT(*) FROM Historico WHERE TipoDoc = 'DES'"));
            Assert.Equal(("PEN", "BCO1"), (Letras.Pendente(host, "Estado", letra), Letras.Pendente(host, "ContaBancaria", letra)));
        }

        /// <summary>
        /// Number 3 was never saved; ValidaRemocao rejects it with code 9568, and Remove throws an
        /// exception carrying the same code.
        /// </summary>
        [Fact]
        public void Remove_DeUmDescontoQueNaoExisteERecusado()
        {
            using var host = NovoHost();

            string erro = "";
            Assert.False(host.Cct.Descontos.ValidaRemocao(host.Cct.Descontos.Edita("000", "DES", "A", 3), ref erro));
            var ex = Assert.Throws<ExpectedException>(() => host.Cct.Descontos.Remove("000", "DES", "A", 3));

            Assert.Contains("9568", erro);
            Assert.Contains("9568", ex.Message);
        }

        /// <summary>
        /// The attribute calls take type, number, branch and series in that order, unlike Edita's
        /// branch, type, series, number.
        /// </summary>
        [Fact]
        public void ValorAtributos_LeEActualizaCamposDoDesconto()
        {
            using var host = NovoHost();
            Letras.Desconta(host, Letras.Regista(host, 100));
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "Portes", Valor = 2.5 });
            campos.Insere(new StdBECampo { Nome = "ImpostoSelo", Valor = 0.5 });

            host.Cct.Descontos.ActualizaValorAtributo("DES", 1, "000", "A", "Observacoes", "desconto BCO2");
            host.Cct.Descontos.ActualizaValorAtributos("DES", 1, "000", "A", campos);

            Assert.Equal("desconto BCO2", host.Cct.Descontos.DaValorAtributo("DES", 1, "000", "A", "Observacoes"));
            var lidos = host.Cct.Descontos.DaValorAtributosLock("DES", 1, "000", "A", "Portes", "ImpostoSelo");
            Assert.Equal((2.5, 0.5), (lidos["Portes"].Valor, lidos["ImpostoSelo"].Valor));
        }

        /// <summary>
        /// A CDU_ column added to CabLiq is reported as a user field of the discount documents.
        /// </summary>
        [Fact]
        public void DaDefCamposUtil_DaOsCamposDoUtilizadorDosDocumentos()
        {
            using var host = NovoHost();
            host.BaseDados.Executa("ALTER TABLE CabLiq ADD COLUMN CDU_Contrato TEXT");

            Assert.Equal(new[] { "CDU_Contrato" }, host.Cct.Descontos.DaDefCamposUtil().Cast<StdBEDefCampoUtil>().Select(c => c.Nome).ToArray());
        }
    }
}
