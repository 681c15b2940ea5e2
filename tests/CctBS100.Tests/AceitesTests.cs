/*
 * Tests the acceptance service against the database each host provides. Each test builds its own
 * host, registers bills through Letras, and then accepts, edits or removes them through
 * host.Cct.Aceites. It then checks the stored rows with SQL counts and reads on CabLiq, LinhasLiq,
 * Historico, Pendentes and SeriesCCT. Every test disposes its host with using var, so no rows or
 * numbering carry over from one test to the next. A refusal is checked by its message code in the
 * error text or in the ExpectedException message, and the refused save and the refused removal
 * also check that nothing changed.
 */
using System;
using System.Linq;
using CctBE100;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    /// <summary>
    /// Acceptances of bills (CctBSAceites): document type ACE moves the bills it takes from state PEN to ACE.
    /// </summary>
    public class AceitesTests
    {
        /// <summary>
        /// Every test starts from this host. The tests then expect ACE both as the document type
        /// and as the state the accepted bills end in; the middle argument is passed as it stands.
        /// </summary>
        private static Host NovoHost() => Letras.NovoHost("ACE", 5, "ACE");

        [Fact]
        public void AdicionaLinha_SugereALinhaDaLetraPeloSeuValor()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);

            // The line is named only by the bill's document, series and number, and the service
            // fills in the rest from the bill's pending row. With a bill of 100 the line value is
            // 100.
            var doc = host.Cct.Aceites.AdicionaLinha(Letras.NovoAceite(), "000", "M", "LET", "A", letra, 0);

            var linha = doc.DocumentosAceites.GetEdita(1);
            // The line still shows PEN because the bill's state changes only when the document is
            // saved. The bank account suggested here is BCO1, which the save later changes.
            Assert.Equal(("LET", letra, 1, "PEN", "CCC", "BCO1"), (linha.TipoDocOrig, linha.NumDocOrig, linha.NumPrestacaoOrig, linha.Estado, linha.TipoConta, linha.ContaBancosOrig));
            Assert.Equal(100, linha.Valor);
        }

        [Fact]
        public void Actualiza_GravaCabecalhoLinhasEUmSoMovimentoEPassaAsLetrasAoEstadoDoAceite()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            int outra = Letras.Regista(host, 50);

            var doc = Letras.Aceita(host, letra, outra);

            // The first ACE document saved in a fresh host gets number 1, and the series numerator
            // checked at the end moves to 1 with it.
            Assert.Equal(1, doc.NumDoc);
            Assert.Equal("ACE", host.Valor("SELECT TipoOperacao FROM CabLiq WHERE TipoDoc = 'ACE' AND NumDoc = 1"));
            // Each accepted bill yields two LinhasLiq rows under its number. The rewrite test
            // below also counts two rows for a single bill.
            Assert.Equal(2, Letras.Conta(host, "SELECT COUNT(*) FROM LinhasLiq WHERE IdCabLiq = @p1 AND NumDocOrigInt = @p2", doc.ID, letra));
            // The two bills of the same customer make one movement in the history.
            Assert.Equal(1, Letras.Conta(host, "SELECT COUNT(*) FROM Historico WHERE TipoDoc = 'ACE'"));
            // The one movement carries both bills: 100 + 50 = 150.
            Assert.Equal(150.0, host.Valor("SELECT ValorTotal FROM Historico WHERE TipoDoc = 'ACE' AND Entidade = 'C1'"));
            Assert.Equal(("ACE", "ACE"), (Letras.Pendente(host, "Estado", letra), Letras.Pendente(host, "Estado", outra)));
            Assert.Equal("AC-7", Letras.Pendente(host, "NumAceite", letra));
            // The bill's bank account changes from BCO1, the one the line suggested, to BCO2.
            // Removal puts BCO1 back.
            Assert.Equal("BCO2", Letras.Pendente(host, "ContaBancaria", letra));
            // The bill's history entry gets the acceptance's operation date as its settlement
            // date.
            Assert.Equal(Letras.DataOperacao, host.Cct.Historico.DaValorAtributo("LET", "M", "A", "000", letra, 0, 1, "DataLiq"));
            Assert.Equal(1, Letras.Conta(host, "SELECT Numerador FROM SeriesCCT WHERE TipoDoc = 'ACE'"));
        }

        [Fact]
        public void Actualiza_AceitaDaLetraEmParteLiquidadaOSeuPendente()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            // The bill is left with 60 of its 100 still pending. The line, and so the movement,
            // takes the 60 pending rather than the bill's full value.
            host.BaseDados.ExecutaParametros("UPDATE Pendentes SET ValorPendente = 60 WHERE NumDocInt = @p1", letra);

            var doc = Letras.Aceita(host, letra);

            Assert.Equal(60, doc.DocumentosAceites.GetEdita(1).Valor);
            Assert.Equal(60.0, host.Valor("SELECT ValorTotal FROM Historico WHERE TipoDoc = 'ACE'"));
        }

        [Fact]
        public void Actualiza_UmMovimentoPorClienteQueARemocaoApagaTodos()
        {
            using var host = NovoHost();
            Letras.Aceita(host, Letras.DeDoisClientes(host));

            // There is one movement per customer, C1 and C2, each with its own total. Removing the
            // document deletes every movement it wrote, and all three bills return to PEN.
            Assert.Equal("C1 330.0 1|C2 45.5 2", Letras.Movimentos(host, "ACE"));
            Assert.True(host.Cct.Aceites.Remove("000", "ACE", "A", 1));
            Assert.Equal("", Letras.Movimentos(host, "ACE"));
            Assert.Equal(3, Letras.Conta(host, "SELECT COUNT(*) FROM Pendentes WHERE Estado = 'PEN'"));
        }

        [Fact]
        public void Actualiza_EmEdicaoRegravaOAceiteNoLugarDoAnterior()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Letras.Aceita(host, letra);
            // Editing a saved acceptance and saving it again replaces the earlier rows instead of
            // adding to them. The counts below stay at one header, two lines and one movement, and
            // the new acceptance number reaches the bill.
            var doc = host.Cct.Aceites.Edita("000", "ACE", "A", 1);
            doc.NumAceite = "AC-8";

            host.Cct.Aceites.Actualiza(doc);

            Assert.Equal("AC-8", host.Valor("SELECT NumAceite FROM CabLiq WHERE TipoDoc = 'ACE' AND NumDoc = 1"));
            Assert.Equal(1, Letras.Conta(host, "SELECT COUNT(*) FROM CabLiq"));
            Assert.Equal(2, Letras.Conta(host, "SELECT COUNT(*) FROM LinhasLiq"));
            Assert.Equal(1, Letras.Conta(host, "SELECT COUNT(*) FROM Historico WHERE TipoDoc = 'ACE'"));
            Assert.Equal(("ACE", "AC-8"), (Letras.Pendente(host, "Estado", letra), Letras.Pendente(host, "NumAceite", letra)));
        }

        [Fact]
        public void Actualiza_LinhaSemPendenteERecusadaENadaFicaGravado()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            var doc = host.Cct.Aceites.AdicionaLinha(Letras.NovoAceite(), "000", "M", "LET", "A", letra, 0);
            // The line is pointed at document number 99 instead of the registered bill.
            doc.DocumentosAceites.GetEdita(1).NumDocOrig = 99;

            string erro = "";
            // ValidaActualizacao reports the refusal through erro. Actualiza throws the same code,
            // so the check runs before anything is written: no header is stored and the bill stays
            // PEN.
            Assert.False(host.Cct.Aceites.ValidaActualizacao(doc, ref erro));
            var ex = Assert.Throws<ExpectedException>(() => host.Cct.Aceites.Actualiza(doc));

            Assert.Contains("9525", erro);
            Assert.Contains("9525", ex.Message);
            Assert.Equal(0, Letras.Conta(host, "SELECT COUNT(*) FROM CabLiq"));
            Assert.Equal("PEN", Letras.Pendente(host, "Estado", letra));
        }

        [Fact]
        public void ValidaActualizacao_TipoDeDocumentoQueNaoEDeAceitesERecusado()
        {
            using var host = NovoHost();
            // DES moves bills to DSC, not to ACE. An acceptance built on that type is refused with
            // 9534.
            Letras.TipoDocumento(host, "DES", 7, "DSC");
            int letra = Letras.Regista(host, 100);
            var doc = host.Cct.Aceites.AdicionaLinha(Letras.NovoAceite("DES"), "000", "M", "LET", "A", letra, 0);

            string erro = "";
            Assert.False(host.Cct.Aceites.ValidaActualizacao(doc, ref erro));

            Assert.Contains("9534", erro);
        }

        [Fact]
        public void Edita_LeOAceiteComASuaLinha()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Letras.Aceita(host, letra);

            var doc = host.Cct.Aceites.Edita("000", "ACE", "A", 1);

            // The line keeps PEN, the state the bill had before it was accepted. That is the state
            // removal restores.
            Assert.Equal(("C1", "AC-7", Letras.DataOperacao, "ACE"), (doc.Entidade, doc.NumAceite, doc.DataDoc, doc.EstadoDestino));
            Assert.Equal(1, doc.DocumentosAceites.NumItens);
            Assert.Equal((letra, "PEN", 100.0), (doc.DocumentosAceites.GetEdita(1).NumDocOrig, doc.DocumentosAceites.GetEdita(1).Estado, doc.DocumentosAceites.GetEdita(1).Valor));
        }

        [Fact]
        public void Existe_SoParaOAceiteGravado()
        {
            using var host = NovoHost();
            Letras.Aceita(host, Letras.Regista(host, 100));

            Assert.True(host.Cct.Aceites.Existe("000", "ACE", "A", 1));
            // Number 2 was never saved in this host.
            Assert.False(host.Cct.Aceites.Existe("000", "ACE", "A", 2));
        }

        [Fact]
        public void Remove_ApagaOAceiteEDevolveALetraAoEstadoAnterior()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Letras.Aceita(host, letra);

            // Removal deletes the header, its lines and its movement. It restores the bill's
            // earlier state and bank account and leaves its pending value at the full 100.
            host.Cct.Aceites.Remove("000", "ACE", "A", 1);

            Assert.False(host.Cct.Aceites.Existe("000", "ACE", "A", 1));
            Assert.Equal(0, Letras.Conta(host, "SELECT COUNT(*) FROM LinhasLiq"));
            Assert.Equal(0, Letras.Conta(host, "SELECT COUNT(*) FROM Historico WHERE TipoDoc = 'ACE'"));
            Assert.Equal("PEN", Letras.Pendente(host, "Estado", letra));
            Assert.Equal("BCO1", Letras.Pendente(host, "ContaBancaria", letra));
            Assert.Equal(100.0, Letras.Pendente(host, "ValorPendente", letra));
        }

        [Fact]
        public void Remove_NumPeriodoBloqueadoERecusadoEOAceiteFica()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Letras.Aceita(host, letra);
            // A locked period for ACE documents during March 2024. The test relies on it covering
            // the acceptance's date, since the removal must be refused.
            host.Insere("PeriodosDocumentosCCT", "Documento", "ACE", "DataInicial", new DateTime(2024, 3, 1), "DataFinal", new DateTime(2024, 3, 31));

            string erro = "";
            // ValidaRemocao and Remove agree. Remove throws 9065, and both the document and the
            // bill's ACE state stay.
            Assert.False(host.Cct.Aceites.ValidaRemocao("000", "ACE", "A", 1, ref erro));
            var ex = Assert.Throws<ExpectedException>(() => host.Cct.Aceites.Remove("000", "ACE", "A", 1));

            Assert.Contains("9065", ex.Message);
            Assert.True(host.Cct.Aceites.Existe("000", "ACE", "A", 1));
            Assert.Equal("ACE", Letras.Pendente(host, "Estado", letra));
        }

        [Fact]
        public void Remove_DeUmAceiteQueNaoEAUltimaOperacaoDaLetraNaoLheMexe()
        {
            using var host = NovoHost();
            Letras.TipoDocumento(host, "DES", 7, "DSC");
            // This row lets a DES document take bills that are in state ACE, so the accepted bill
            // can then be discounted.
            host.Insere("DocumentosCCContaEstado", "Documento", "DES", "TipoConta", "CCC", "Estado", "ACE");
            int letra = Letras.Regista(host, 100);
            Letras.Aceita(host, letra);
            Letras.Desconta(host, letra);

            // Once the bill has been discounted, the acceptance is no longer its last operation.
            // Removing the acceptance deletes the document but leaves the bill in DSC.
            host.Cct.Aceites.Remove("000", "ACE", "A", 1);

            Assert.False(host.Cct.Aceites.Existe("000", "ACE", "A", 1));
            Assert.Equal("DSC", Letras.Pendente(host, "Estado", letra));
        }

        [Fact]
        public void ValorAtributos_LeEActualizaCamposDoAceite()
        {
            using var host = NovoHost();
            Letras.Aceita(host, Letras.Regista(host, 100));
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "Avalista", Valor = "Ana" });
            campos.Insere(new StdBECampo { Nome = "NIB", Valor = "0035" });

            // One field is written on its own and two through a field collection. DaValorAtributos
            // then returns a collection indexed by field name.
            host.Cct.Aceites.ActualizaValorAtributo("000", "ACE", "A", 1, "Observacoes", "aceite em mão");
            host.Cct.Aceites.ActualizaValorAtributos("000", "ACE", "A", 1, campos);

            Assert.Equal("aceite em mão", host.Cct.Aceites.DaValorAtributo("000", "ACE", "A", 1, "Observacoes"));
            var lidos = host.Cct.Aceites.DaValorAtributos("000", "ACE", "A", 1, "Avalista", "NIB");
            Assert.Equal(("Ana", "0035"), (lidos["Avalista"].Valor, lidos["NIB"].Valor));
            Assert.Equal("AC-7", host.Cct.Aceites.DaValorAtributoLock("000", "ACE", "A", 1, "NumAceite"));
        }

        [Fact]
        public void ActualizaValorAtributos_SemCamposERecusado()
        {
            using var host = NovoHost();

            // Null is passed in place of the field collection.
            var ex = Assert.Throws<ExpectedException>(() => host.Cct.Aceites.ActualizaValorAtributos("000", "ACE", "A", 1, null));

            Assert.Contains("8868", ex.Message);
        }

        [Fact]
        public void DaDefCamposUtil_DaOsCamposDoUtilizadorDosDocumentos()
        {
            using var host = NovoHost();
            // The assertion expects only the column added here, so the table's own columns are not
            // reported as user fields.
            host.BaseDados.Executa("ALTER TABLE CabLiq ADD COLUMN CDU_Banco TEXT");

            Assert.Equal(new[] { "CDU_Banco" }, host.Cct.Aceites.DaDefCamposUtil().Cast<StdBEDefCampoUtil>().Select(c => c.Nome).ToArray());
        }
    }
}
