/*
 * Tests the renewal service host.Cct.Reformas on a host built by Letras.NovoHost for document type
 * REF. The helpers assemble a renewal in a fixed order: PreencheDadosRelacionados fills the header
 * from type, entity and currency, AdicionaLinha adds a bill created with Letras.Regista as a line
 * to settle, AdicionaNovoTitulo appends replacement bills, and Actualiza records them together.
 * Tests then query CabLiq, LinhasLiq, Historico, Pendentes and Clientes to check that recording
 * settles the old bill, creates new pending bills and keeps the customer's debt, and that Remove
 * undoes each of these. Refused operations must throw with the asserted code and leave the tables
 * unchanged.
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
    /// Renewals of bills (CctBSReformas): document type REF settles the bills it takes and replaces them by
    /// new bills (LET) for the value renewed.
    /// </summary>
    public class ReformasTests
    {
        private static Host NovoHost() => Letras.NovoHost("REF", 0, "PEN");

        // A renewal of customer C1 dated DataOperacao, filled from its type, entity and currency.
        private static CctBEDocumentoReforma NovaReforma(Host host)
        {
            // PreencheDadosRelacionados sets DataDoc to today, so it is overwritten with
            // Letras.DataOperacao to keep dates comparable with the registered bills.
            var doc = host.Cct.Reformas.PreencheDadosRelacionados(new CctBEDocumentoReforma { Tipodoc = "REF", TipoEntidade = "C", Entidade = "C1" });
            doc.DataDoc = Letras.DataOperacao;
            return doc;
        }

        private static void NovoTitulo(Host host, CctBEDocumentoReforma doc, double valor)
        {
            // Each new bill is a LET of series A in account CCC, due 90 days after the operation
            // date; AdicionaNovoTitulo takes it by ref and fills the remaining fields.
            var titulo = new CctBETitulo { Tipodoc = "LET", Serie = "A", TipoConta = "CCC", DataDoc = Letras.DataOperacao, DataVenc = Letras.DataOperacao.AddDays(90), ValorTotal = valor };
            host.Cct.Reformas.AdicionaNovoTitulo(doc, ref titulo);
        }

        // A renewal of the whole bill by new bills of the values, recorded through CctBS.
        private static CctBEDocumentoReforma Reforma(Host host, int letra, params double[] novos)
        {
            // A last argument of 0 takes the whole pending value of the bill: a bill of 100 gives
            // a line with ValorRec 100. Actualiza must run only after every new bill has been
            // added.
            var doc = host.Cct.Reformas.AdicionaLinha(NovaReforma(host), "000", "M", "LET", "A", letra, 0);
            foreach (double valor in novos)
            {
                NovoTitulo(host, doc, valor);
            }
            host.Cct.Reformas.Actualiza(doc);
            return doc;
        }

        [Fact]
        public void PreencheDadosRelacionados_PreencheSerieNumeroContaEMoedaDaEntidade()
        {
            using var host = NovoHost();

            var doc = host.Cct.Reformas.PreencheDadosRelacionados(new CctBEDocumentoReforma { Tipodoc = "REF", TipoEntidade = "C", Entidade = "C1" });

            // Header defaults come from the REF type and its series: branch "000", series "A",
            // first number 1, account CCC and today's date.
            Assert.Equal(("000", "A", 1, "CCC", DateTime.Today), (doc.Filial, doc.Serie, doc.NumDoc, doc.TipoConta, doc.DataDoc));
            // Currency, payment mode and exchange rate come from customer C1; EUR is the base
            // currency here, so Cambio is 1 and MoedaDaUEM is true.
            Assert.Equal(("EUR", "NUM", 1.0, true), (doc.Moeda, doc.ModoPag, doc.Cambio, doc.MoedaDaUEM));
        }

        [Fact]
        public void PreencheDadosRelacionados_MoedaSemMoedaERecusado()
        {
            using var host = NovoHost();
            int preenche = (int)BasBE100.BasBETiposGcp.PreencheRelacaoCCT.PreencheMoeda;

            // Asking for the currency to be filled without an entity or currency is refused with
            // code 9057.
            var ex = Assert.Throws<ExpectedException>(() => host.Cct.Reformas.PreencheDadosRelacionados(new CctBEDocumentoReforma { Tipodoc = "REF" }, ref preenche));

            Assert.Contains("9057", ex.Message);
        }

        [Fact]
        public void AdicionaLinha_ReformaALetraESomaAoDocumento()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);

            var doc = host.Cct.Reformas.AdicionaLinha(NovaReforma(host), "000", "M", "LET", "A", letra, 0);

            var linha = doc.LinhasReforma.GetEdita(1);
            // The line copies number, state PEN, account type CCC and bank account BCO1 from the
            // pending bill being renewed.
            Assert.Equal((letra, "PEN", "CCC", "BCO1"), (linha.NumDocOrigInt, linha.Estado, linha.TipoConta, linha.ContaBancosOrig));
            // Taken whole, the line receives all 100 and leaves 0 pending, and the header's
            // ValorRec adds the line's value.
            Assert.Equal((100.0, 100.0, 0.0, 100.0), (linha.ValorOrig, linha.ValorRec, linha.ValorPend, linha.ValorRecMoedaOrig));
            Assert.Equal(100, doc.ValorRec);
        }

        [Fact]
        public void AdicionaNovoTitulo_NumeraEPreencheALetraNovaComOIvaProporcional()
        {
            using var host = NovoHost();
            // The bill registered as 123 with 23 lets the test trace proportional VAT: a new bill
            // of 61.5 is half of 123, so its TotalIva is 23 × 61.5 / 123 = 11.5.
            int letra = Letras.Regista(host, 123, 23);
            var doc = host.Cct.Reformas.AdicionaLinha(NovaReforma(host), "000", "M", "LET", "A", letra, 0);

            NovoTitulo(host, doc, 61.5);

            var titulo = doc.TitulosGerar.GetEdita(1);
            // The new bill takes number 2 because number 1 is the renewed bill; NumDoc holds the
            // same number as text.
            Assert.Equal(("M", 2, "2", "PEN", "C1"), (titulo.Modulo, titulo.NumDocInt, titulo.NumDoc, titulo.Estado, titulo.Entidade));
            Assert.Equal(("EUR", "30", "V1", "RFT"), (titulo.Moeda, titulo.CondPag, titulo.Vendedor, titulo.TipoDocLiq));
            Assert.Equal((61.5, 11.5), (titulo.ValorPendente, titulo.TotalIva));
        }

        [Fact]
        public void CalculaDataVencimento_SomaOsDiasDaCondicaoEOsDados()
        {
            using var host = NovoHost();

            // The payment condition "30" adds 30 days to the given date.
            Assert.Equal(Letras.DataOperacao.AddDays(30), host.Cct.Reformas.CalculaDataVencimento(Letras.DataOperacao, "30"));
        }

        [Fact]
        public void Actualiza_LiquidaALetraEGravaAsLetrasNovas()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);

            var doc = Reforma(host, letra, 60, 40);

            Assert.Equal("REF", host.Valor("SELECT TipoOperacao FROM CabLiq WHERE TipoDoc = 'REF' AND NumDoc = 1"));
            // The REF history entry holds the settled value as a negative amount, -100.
            Assert.Equal(-100.0, host.Valor("SELECT ValorTotal FROM Historico WHERE TipoDoc = 'REF'"));
            // After recording, the renewed bill no longer has a pending row, and its DataLiq is
            // set to the operation date.
            Assert.Null(Letras.Pendente(host, "ValorPendente", letra));
            Assert.Equal(Letras.DataOperacao, host.Cct.Historico.DaValorAtributo("LET", "M", "A", "000", letra, 0, 1, "DataLiq"));
            Assert.Equal((60.0, 40.0), (Letras.Pendente(host, "ValorPendente", 2), Letras.Pendente(host, "ValorPendente", 3)));
            Assert.Equal(2, Letras.Conta(host, "SELECT COUNT(*) FROM Historico WHERE TipoDoc = 'LET' AND NumDocInt IN (2, 3)"));
            // Three settlement lines: one for the renewed bill and one for each of the two new
            // bills of 60 and 40.
            Assert.Equal(3, Letras.Conta(host, "SELECT COUNT(*) FROM LinhasLiq WHERE IdCabLiq = @p1", doc.ID));
            Assert.Equal(1, Letras.Conta(host, "SELECT Numerador FROM SeriesCCT WHERE TipoDoc = 'REF'"));
        }

        [Fact]
        public void Actualiza_LinhaSemPendenteERecusadaENadaFicaGravado()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            var doc = host.Cct.Reformas.AdicionaLinha(NovaReforma(host), "000", "M", "LET", "A", letra, 0);
            // Pointing the line at bill 99, which has no pending row, makes both validation and
            // recording fail with 9650; nothing is written and bill 1 stays at 100.
            doc.LinhasReforma.GetEdita(1).NumDocOrigInt = 99;

            string erro = "";
            Assert.False(host.Cct.Reformas.ValidaActualizacao(doc, ref erro));
            var ex = Assert.Throws<ExpectedException>(() => host.Cct.Reformas.Actualiza(doc));

            Assert.Contains("9650", erro);
            Assert.Contains("9650", ex.Message);
            Assert.Equal(0, Letras.Conta(host, "SELECT COUNT(*) FROM CabLiq"));
            Assert.Equal(100.0, Letras.Pendente(host, "ValorPendente", letra));
        }

        [Fact]
        public void ValidaActualizacao_LetrasNovasEAmortizacaoQueNaoSomamOValorReformadoSaoRecusadas()
        {
            using var host = NovoHost();
            var doc = host.Cct.Reformas.AdicionaLinha(NovaReforma(host), "000", "M", "LET", "A", Letras.Regista(host, 100), 0);
            // Amortization of 20 plus a new bill of 70 makes 90, short of the 100 renewed, so
            // validation fails with 10084.
            doc.ValorAmortizacao = 20;
            NovoTitulo(host, doc, 70);

            string erro = "";
            Assert.False(host.Cct.Reformas.ValidaActualizacao(doc, ref erro));

            Assert.Contains("10084", erro);
        }

        [Fact]
        public void Edita_LeAsLetrasReformadasEAsLetrasNovas()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Reforma(host, letra, 60, 40);

            // Edita takes branch, type, series and number, in that order.
            var doc = host.Cct.Reformas.Edita("000", "REF", "A", 1);

            Assert.Equal(("C1", 1, 100.0), (doc.Entidade, doc.NumDoc, doc.ValorRec));
            Assert.Equal((1, letra), (doc.LinhasReforma.NumItens, doc.LinhasReforma.GetEdita(1).NumDocOrigInt));
            // The new bills' order is not fixed, so the numbers are sorted before they are
            // compared.
            Assert.Equal(new[] { 2, 3 }, doc.TitulosGerar.Select(t => t.NumDocInt).OrderBy(n => n).ToArray());
        }

        // Recorded again, the loaded renewal keeps settling the bill and generates its new bills again under new numbers.
        [Fact]
        public void Edita_EActualiza_GravaDeNovoAReformaComAsLetrasNovas()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 300);
            Reforma(host, letra, 180, 120);

            var doc = host.Cct.Reformas.Edita("000", "REF", "A", 1);
            // Recording the loaded renewal again still leaves a single CabLiq row, now with Portes
            // 2.5.
            doc.Portes = 2.5;
            host.Cct.Reformas.Actualiza(doc);

            Assert.Equal((1, 2.5), (Letras.Conta(host, "SELECT COUNT(*) FROM CabLiq"), host.Valor("SELECT Portes FROM CabLiq")));
            Assert.Null(Letras.Pendente(host, "ValorPendente", letra));
            // The new bills are numbered 4 and 5, after 2 and 3, and the customer's debt stays at
            // 300.
            Assert.Equal("4 180.0 PEN|5 120.0 PEN", host.Valor("SELECT group_concat(NumDocInt || ' ' || ValorPendente || ' ' || Estado, '|') FROM Pendentes"));
            Assert.Equal(300.0, host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'"));
            host.Cct.Reformas.Remove("000", "REF", "A", 1);
            // Removing afterwards restores bill 1 with its full 300 and leaves only that pending
            // row.
            Assert.Equal("1 300.0", host.Valor("SELECT group_concat(NumDocInt || ' ' || ValorPendente, '|') FROM Pendentes"));
        }

        [Fact]
        public void Existe_SoParaAReformaGravada()
        {
            using var host = NovoHost();
            Reforma(host, Letras.Regista(host, 100), 100);

            Assert.True(host.Cct.Reformas.Existe("000", "REF", "A", 1));
            Assert.False(host.Cct.Reformas.Existe("000", "REF", "A", 2));
        }

        [Fact]
        public void ExisteReforma_EPendenteGeradoComReforma_DistinguemALetraReformadaDaNova()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Reforma(host, letra, 100);

            // ExisteReforma is true for the renewed bill and false for new bill 2;
            // PendenteGeradoComReforma answers the other way round for the same two bills.
            Assert.True(host.Cct.Reformas.ExisteReforma("000", "M", "LET", "A", letra, "C"));
            Assert.True(host.Cct.Reformas.ExisteReforma("000", "M", "LET", "A", letra, "C", 1));
            Assert.False(host.Cct.Reformas.ExisteReforma("000", "M", "LET", "A", 2, "C"));
            Assert.True(host.Cct.Reformas.PendenteGeradoComReforma("000", "M", "LET", "A", 2, "C"));
            Assert.False(host.Cct.Reformas.PendenteGeradoComReforma("000", "M", "LET", "A", letra, "C", 1));
        }

        [Fact]
        public void Remove_ApagaAsLetrasNovasERepoeALetraReformada()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Reforma(host, letra, 60, 40);

            host.Cct.Reformas.Remove("000", "REF", "A", 1);

            Assert.False(host.Cct.Reformas.Existe("000", "REF", "A", 1));
            Assert.Equal(0, Letras.Conta(host, "SELECT COUNT(*) FROM LinhasLiq"));
            // Remove deletes the REF history entry and the history and pending rows of new bills 2
            // and 3.
            Assert.Equal(0, Letras.Conta(host, "SELECT COUNT(*) FROM Historico WHERE TipoDoc = 'REF' OR NumDocInt IN (2, 3)"));
            Assert.Equal(0, Letras.Conta(host, "SELECT COUNT(*) FROM Pendentes WHERE NumDocInt IN (2, 3)"));
            // The renewed bill gets back its value, the state PEN and the bank account BCO1.
            Assert.Equal((100.0, "PEN", "BCO1"), (Letras.Pendente(host, "ValorPendente", letra), Letras.Pendente(host, "Estado", letra), Letras.Pendente(host, "ContaBancaria", letra)));
        }

        // The debt of C1 (300 with the bill) stays while the bill is renewed into two, and after the renewal is removed.
        [Fact]
        public void Actualiza_ERemove_DeixamODebitoDaEntidade()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 300);

            Reforma(host, letra, 180, 120);
            // The debt is read between recording and removal so that both states can be compared
            // with 300.
            var gravada = host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'");
            host.Cct.Reformas.Remove("000", "REF", "A", 1);

            Assert.Equal((300.0, 300.0), (gravada, host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'")));
        }

        [Fact]
        public void ActualizaERemove_UmMovimentoPorTipoDeContaQueARemocaoApagaTodos()
        {
            using var host = NovoHost();
            Letras.OutraConta(host, "REF");
            var doc = host.Cct.Reformas.AdicionaLinha(NovaReforma(host), "000", "M", "LET", "A", Letras.Regista(host, 100), 0);
            // A second bill of 50 in account type CCD joins the same renewal, and one new bill of
            // 150 covers both lines.
            host.Cct.Reformas.AdicionaLinha(doc, "000", "M", "LET", "A", Letras.Regista(host, 50, conta: "CCD"), 0);
            NovoTitulo(host, doc, 150);
            host.Cct.Reformas.Actualiza(doc);

            // Recording writes one movement per account type, -100 and -50; removal deletes both.
            Assert.Equal("C1 -100.0 1|C1 -50.0 2", Letras.Movimentos(host, "REF"));
            host.Cct.Reformas.Remove("000", "REF", "A", 1);
            Assert.Equal("", Letras.Movimentos(host, "REF"));
            Assert.Equal("100.0|50.0", host.Valor("SELECT group_concat(ValorPendente, '|') FROM Pendentes"));
        }

        [Fact]
        public void Remove_DeUmaReformaParcialSomaOValorAoPendenteQueFicou()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 300);
            // Renewing only 200 of a 300 bill leaves 100 pending on it; after Remove the 200 is
            // added back to give 300, and the new bill's row is gone.
            var doc = host.Cct.Reformas.AdicionaLinha(NovaReforma(host), "000", "M", "LET", "A", letra, 200);
            NovoTitulo(host, doc, 200);
            host.Cct.Reformas.Actualiza(doc);

            host.Cct.Reformas.Remove("000", "REF", "A", 1);

            Assert.Equal((300.0, 300.0), (Letras.Pendente(host, "ValorPendente", letra), Letras.Pendente(host, "ValorTotal", letra)));
            Assert.Equal(1, Letras.Conta(host, "SELECT COUNT(*) FROM Pendentes"));
            Assert.Equal(300.0, host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'"));
        }

        [Fact]
        public void Remove_QuandoUmaLetraNovaJaFoiAceiteERecusadoENadaMuda()
        {
            using var host = NovoHost();
            // A type ACE is set up so that new bill 2 can be accepted; once it is, the renewal
            // cannot be removed (9817), and the bills keep their state.
            Letras.TipoDocumento(host, "ACE", 5, "ACE");
            int letra = Letras.Regista(host, 100);
            Reforma(host, letra, 100);
            Letras.Aceita(host, 2);

            var ex = Assert.Throws<ExpectedException>(() => host.Cct.Reformas.Remove("000", "REF", "A", 1));

            Assert.Contains("9817", ex.Message);
            Assert.True(host.Cct.Reformas.Existe("000", "REF", "A", 1));
            Assert.Equal("ACE", Letras.Pendente(host, "Estado", 2));
            Assert.Null(Letras.Pendente(host, "ValorPendente", letra));
        }

        [Fact]
        public void ValorAtributos_LeEActualizaCamposDaReforma()
        {
            using var host = NovoHost();
            Reforma(host, Letras.Regista(host, 100), 100);
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "JurosPostecipados", Valor = 1.25 });
            campos.Insere(new StdBECampo { Nome = "Observacoes", Valor = "reforma a 90 dias" });

            // The attribute methods take type, number, branch and series, an order that differs
            // from Edita and Remove.
            host.Cct.Reformas.ActualizaValorAtributo("REF", 1, "000", "A", "TaxaJuroAnual", 3.5);
            host.Cct.Reformas.ActualizaValorAtributos("REF", 1, "000", "A", campos);

            Assert.Equal(3.5, host.Cct.Reformas.DaValorAtributo("REF", 1, "000", "A", "TaxaJuroAnual"));
            var lidos = host.Cct.Reformas.DaValorAtributosLock("REF", 1, "000", "A", "JurosPostecipados", "Observacoes");
            Assert.Equal((1.25, "reforma a 90 dias"), (lidos["JurosPostecipados"].Valor, lidos["Observacoes"].Valor));
        }

        [Fact]
        public void DaDefCamposUtil_DaOsCamposDoUtilizadorDosDocumentos()
        {
            using var host = NovoHost();
            // The renewal's user fields are read from the columns of CabLiq, so the CDU_ column is
            // added to that table.
            host.BaseDados.Executa("ALTER TABLE CabLiq ADD COLUMN CDU_Prazo INTEGER");

            Assert.Equal(new[] { "CDU_Prazo" }, host.Cct.Reformas.DaDefCamposUtil().Cast<StdBEDefCampoUtil>().Select(c => c.Nome).ToArray());
        }
    }
}
