/*
 * Tests the redraw service reached through host.Cct.Recambios against a fresh host per test,
 * checking both the returned entities and the rows left in CabLiq, LinhasLiq, Historico,
 * Pendentes, SeriesCCT and Clientes. Most tests register a bill with Letras.Regista and then run
 * the chain that Recambia bundles: PreencheDadosRelacionados, AdicionaLinha, AdicionaNovoPendente,
 * Actualiza. Edit, removal, lookup and attribute tests then work on the saved redraw REC A 1. The
 * call order matters, because a new item with value 0 takes the value redrawn by the lines already
 * added: 100 for a whole bill, 60 for a partial one.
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
    /// Redraws of bills (CctBSRecambios): document type REC settles the bills it takes and generates new
    /// pending items of type NDR for the value redrawn.
    /// </summary>
    public class RecambiosTests
    {
        private static Host NovoHost()
        {
            // Each test calls this for its own host, so rows and counters never carry over between
            // tests.
            var host = Letras.NovoHost("REC", 0, "PEN", "NDR");
            host.Insere("DocumentosCCT", "Documento", "NDR", "Clientes", 1, "TipoConta", "CCC", "Estado", "PEN");
            host.Insere("SeriesCCT", "TipoDoc", "NDR", "Serie", "A", "Numerador", 0, "NumeracaoAutomatica", 1, "SeriePorDefeito", 1);
            return host;
        }

        // A redraw of customer C1 dated DataOperacao, filled from its type, entity and currency.
        private static CctBEDocumentoRecambio NovoRecambio(Host host)
        {
            var doc = host.Cct.Recambios.PreencheDadosRelacionados(new CctBEDocumentoRecambio { Tipodoc = "REC", TipoEntidade = "C", Entidade = "C1" });
            doc.DataDoc = Letras.DataOperacao;
            return doc;
        }

        // A redraw of valor (0: all) of the bill into pending item NDR 1, recorded through CctBS.
        private static CctBEDocumentoRecambio Recambia(Host host, int letra, double valor = 0)
        {
            var doc = host.Cct.Recambios.AdicionaLinha(NovoRecambio(host), "000", "M", "LET", "A", letra, valor);
            host.Cct.Recambios.AdicionaNovoPendente(doc, "1", Letras.DataOperacao, 0, Letras.DataOperacao.AddDays(30));
            host.Cct.Recambios.Actualiza(doc);
            return doc;
        }

        private static object PendenteNDR(Host host, string coluna)
        {
            return host.Valor("SELECT " + coluna + " FROM Pendentes WHERE TipoDoc = 'NDR' AND NumDocInt = 1");
        }

        [Fact]
        public void PreencheDadosRelacionados_PreencheSerieNumeroContaEMoedaDaEntidade()
        {
            using var host = NovoHost();

            var doc = host.Cct.Recambios.PreencheDadosRelacionados(new CctBEDocumentoRecambio { Tipodoc = "REC", TipoEntidade = "C", Entidade = "C1" });

            // NumDoc is the next free number as a string, and DataDoc defaults to today until a
            // caller overrides it.
            Assert.Equal(("000", "A", "1", "CCC", DateTime.Today), (doc.Filial, doc.Serie, doc.NumDoc, doc.TipoConta, doc.DataDoc));
            // Currency, payment mode and rate come from the entity, with rate 1.0 because the
            // currency is the base one.
            Assert.Equal(("EUR", "NUM", 1.0, true), (doc.Moeda, doc.ModoPag, doc.Cambio, doc.MoedaDaUEM));
        }

        [Fact]
        public void PreencheDadosRelacionados_SemEntidadeERecusado()
        {
            using var host = NovoHost();
            // The ref flag asks only for filling from the entity, so a document without Entidade
            // is refused with code 9683 instead of being filled.
            int preenche = (int)BasBE100.BasBETiposGcp.PreencheRelacaoCCT.ENTIDADE;

            var ex = Assert.Throws<ExpectedException>(() => host.Cct.Recambios.PreencheDadosRelacionados(new CctBEDocumentoRecambio { Tipodoc = "REC", TipoEntidade = "C" }, ref preenche));

            Assert.Contains("9683", ex.Message);
        }

        [Fact]
        public void AdicionaLinha_RecambiaParteDaLetraESomaAoDocumento()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);

            var doc = host.Cct.Recambios.AdicionaLinha(NovoRecambio(host), "000", "M", "LET", "A", letra, 60);

            var linha = doc.LinhasRecambio.GetEdita(1);
            Assert.Equal((letra, "PEN", "CCC"), (linha.NumDocOrigInt, linha.Estado, linha.TipoConta));
            // Worked case: bill 100 and redraw 60 give 100 original, 60 redrawn, 40 left pending,
            // and 60 in the original currency.
            Assert.Equal((100.0, 60.0, 40.0, 60.0), (linha.ValorOrig, linha.ValorRec, linha.ValorPend, linha.ValorRecMoedaOrig));
            Assert.Equal(60, doc.ValorRec);
        }

        [Fact]
        public void AdicionaNovoPendente_GeraOPendenteDoTipoDoRecambioComOIvaProporcional()
        {
            using var host = NovoHost();
            // Bill of 123 with 23 of tax, chosen so that half of it gives round figures.
            int letra = Letras.Regista(host, 123, 23);
            var doc = host.Cct.Recambios.AdicionaLinha(NovoRecambio(host), "000", "M", "LET", "A", letra, 0);

            host.Cct.Recambios.AdicionaNovoPendente(doc, "5", Letras.DataOperacao, 61.5, Letras.DataOperacao.AddDays(30));

            var pendente = doc.PendentesGerar.GetEdita(1);
            Assert.Equal(("NDR", "A", 5, "CCC", "PEN"), (pendente.Tipodoc, pendente.Serie, pendente.NumDocInt, pendente.TipoConta, pendente.Estado));
            // Payment condition, seller and entity reach the generated item without being passed
            // to AdicionaNovoPendente.
            Assert.Equal(("30", "V1", "C1"), (pendente.CondPag, pendente.Vendedor, pendente.Entidade));
            Assert.Equal((61.5, 61.5, 11.5), (pendente.ValorTotal, pendente.ValorPendente, pendente.TotalIva));
        }

        [Fact]
        public void CalculaDataVencimento_SomaOsDiasDaCondicaoEOsDados()
        {
            using var host = NovoHost();

            // Condition "30" adds 30 days and the extra argument 5 more, giving 35 days after the
            // operation date.
            Assert.Equal(Letras.DataOperacao.AddDays(35), host.Cct.Recambios.CalculaDataVencimento(Letras.DataOperacao, "30", 5));
        }

        [Fact]
        public void Actualiza_LiquidaALetraEGravaONovoPendente()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);

            var doc = Recambia(host, letra);

            Assert.Equal("REC", host.Valor("SELECT TipoOperacao FROM CabLiq WHERE TipoDoc = 'REC' AND NumDoc = 1"));
            // The redraw's history entry carries the settled amount as a negative value.
            Assert.Equal(-100.0, host.Valor("SELECT ValorTotal FROM Historico WHERE TipoDoc = 'REC'"));
            // A bill redrawn in full leaves no pending row.
            Assert.Null(Letras.Pendente(host, "ValorPendente", letra));
            Assert.Equal(Letras.DataOperacao, host.Cct.Historico.DaValorAtributo("LET", "M", "A", "000", letra, 0, 1, "DataLiq"));
            // The whole 100 moves to the NDR item, so the customer's open amount is unchanged.
            Assert.Equal(100.0, PendenteNDR(host, "ValorPendente"));
            Assert.Equal(1, Letras.Conta(host, "SELECT COUNT(*) FROM Historico h JOIN Pendentes p ON p.IdHistorico = h.Id WHERE h.TipoDoc = 'NDR' AND h.Entidade = 'C1' AND h.ValorTotal = 100"));
            // Two settlement lines are written under the header whose id Actualiza placed in
            // doc.ID.
            Assert.Equal(2, Letras.Conta(host, "SELECT COUNT(*) FROM LinhasLiq WHERE IdCabLiq = @p1", doc.ID));
            // The REC counter advances to 1, matching the number the redraw received.
            Assert.Equal(1, Letras.Conta(host, "SELECT Numerador FROM SeriesCCT WHERE TipoDoc = 'REC'"));
        }

        [Fact]
        public void ActualizaERemove_UmMovimentoPorTipoDeContaQueARemocaoApagaTodos()
        {
            using var host = NovoHost();
            // A second account, CCD, is set up so one redraw can settle bills on two accounts.
            Letras.OutraConta(host, "REC");
            var doc = host.Cct.Recambios.AdicionaLinha(NovoRecambio(host), "000", "M", "LET", "A", Letras.Regista(host, 100), 0);
            host.Cct.Recambios.AdicionaLinha(doc, "000", "M", "LET", "A", Letras.Regista(host, 50, conta: "CCD"), 0);
            host.Cct.Recambios.AdicionaNovoPendente(doc, "1", Letras.DataOperacao, 0, Letras.DataOperacao.AddDays(30));
            host.Cct.Recambios.Actualiza(doc);

            // One movement per account, written as entity, value and index: -100 for CCC and -50
            // for CCD.
            Assert.Equal("C1 -100.0 1|C1 -50.0 2", Letras.Movimentos(host, "REC"));
            host.Cct.Recambios.Remove("000", "REC", "A", 1);
            Assert.Equal("", Letras.Movimentos(host, "REC"));
            // Removal deletes every movement and returns both bills to their full values; the NDR
            // item is gone too, since only two pending rows remain.
            Assert.Equal("100.0|50.0", host.Valor("SELECT group_concat(ValorPendente, '|') FROM Pendentes"));
        }

        [Fact]
        public void Actualiza_RecambioDeParteDaLetraDeixaORestoPendente()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);

            Recambia(host, letra, 60);

            Assert.Equal(40.0, Letras.Pendente(host, "ValorPendente", letra));
            Assert.Equal(60.0, PendenteNDR(host, "ValorPendente"));
        }

        [Fact]
        public void Actualiza_EmEdicaoRegravaORecambioComOMesmoPendenteGerado()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Recambia(host, letra);
            var doc = host.Cct.Recambios.Edita("000", "REC", "A", 1);
            doc.ContaBancaria = "BCO3";

            // Saving an edited redraw rewrites it in place: counts stay at two lines, two history
            // entries and one NDR item.
            host.Cct.Recambios.Actualiza(doc);

            Assert.Equal("BCO3", host.Valor("SELECT ContaBancaria FROM CabLiq WHERE TipoDoc = 'REC' AND NumDoc = 1"));
            Assert.Equal(2, Letras.Conta(host, "SELECT COUNT(*) FROM LinhasLiq"));
            Assert.Equal(2, Letras.Conta(host, "SELECT COUNT(*) FROM Historico WHERE TipoDoc IN ('REC', 'NDR')"));
            Assert.Null(Letras.Pendente(host, "ValorPendente", letra));
            Assert.Equal(1, Letras.Conta(host, "SELECT COUNT(*) FROM Pendentes WHERE TipoDoc = 'NDR'"));
            Assert.Equal(100.0, PendenteNDR(host, "ValorPendente"));
        }

        [Fact]
        public void Actualiza_LinhaSemPendenteERecusadaENadaFicaGravado()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            var doc = host.Cct.Recambios.AdicionaLinha(NovoRecambio(host), "000", "M", "LET", "A", letra, 0);
            // Pointing the line at a bill number that has no pending row makes it invalid.
            doc.LinhasRecambio.GetEdita(1).NumDocOrigInt = 99;

            string erro = "";
            // Validation and saving report the same code 9650, and the failed save writes no
            // header and leaves the bill at 100.
            Assert.False(host.Cct.Recambios.ValidaActualizacao(doc, ref erro));
            var ex = Assert.Throws<ExpectedException>(() => host.Cct.Recambios.Actualiza(doc));

            Assert.Contains("9650", erro);
            Assert.Contains("9650", ex.Message);
            Assert.Equal(0, Letras.Conta(host, "SELECT COUNT(*) FROM CabLiq"));
            Assert.Equal(100.0, Letras.Pendente(host, "ValorPendente", letra));
        }

        [Fact]
        public void ValidaActualizacao_NovosPendentesQueNaoSomamOValorRecambiadoSaoRecusados()
        {
            using var host = NovoHost();
            var doc = host.Cct.Recambios.AdicionaLinha(NovoRecambio(host), "000", "M", "LET", "A", Letras.Regista(host, 100), 0);
            // A new item of 90 against 100 redrawn is refused with 10049.
            host.Cct.Recambios.AdicionaNovoPendente(doc, "1", Letras.DataOperacao, 90, Letras.DataOperacao.AddDays(30));

            string erro = "";
            Assert.False(host.Cct.Recambios.ValidaActualizacao(doc, ref erro));

            Assert.Contains("10049", erro);
        }

        [Fact]
        public void Edita_LeOsDocumentosLiquidadosEOsPendentesGerados()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Recambia(host, letra);

            var doc = host.Cct.Recambios.Edita("000", "REC", "A", 1);

            // NumDoc is read back as the string "1" and ValorRec as the sum of the lines.
            Assert.Equal(("C1", "1", 100.0), (doc.Entidade, doc.NumDoc, doc.ValorRec));
            Assert.Equal((1, letra, 100.0), (doc.LinhasRecambio.NumItens, doc.LinhasRecambio.GetEdita(1).NumDocOrigInt, doc.LinhasRecambio.GetEdita(1).ValorRec));
            Assert.Equal((1, "NDR", 1), (doc.PendentesGerar.NumItens, doc.PendentesGerar.GetEdita(1).Tipodoc, doc.PendentesGerar.GetEdita(1).NumDocInt));
        }

        [Fact]
        public void Existe_SoParaORecambioGravado()
        {
            using var host = NovoHost();
            Recambia(host, Letras.Regista(host, 100));

            Assert.True(host.Cct.Recambios.Existe("000", "REC", "A", 1));
            Assert.False(host.Cct.Recambios.Existe("000", "REC", "A", 2));
        }

        [Fact]
        public void ExisteRecambio_EPendenteGeradoComRecambio_DistinguemALetraDoPendenteGerado()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Recambia(host, letra);

            // The redrawn bill is found as redrawn but not as generated, and the NDR item is found
            // as generated but not as redrawn.
            Assert.True(host.Cct.Recambios.ExisteRecambio("000", "M", "LET", "A", letra, "C"));
            Assert.True(host.Cct.Recambios.ExisteRecambio("000", "M", "LET", "A", letra, "C", 1));
            Assert.False(host.Cct.Recambios.ExisteRecambio("000", "M", "NDR", "A", 1, "C"));
            Assert.True(host.Cct.Recambios.PendenteGeradoComRecambio("000", "M", "NDR", "A", 1, "C"));
            Assert.False(host.Cct.Recambios.PendenteGeradoComRecambio("000", "M", "LET", "A", letra, "C", 1));
        }

        [Fact]
        public void Remove_ApagaOPendenteGeradoEDevolveOPendenteDaLetra()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Recambia(host, letra);

            host.Cct.Recambios.Remove("000", "REC", "A", 1);

            Assert.False(host.Cct.Recambios.Existe("000", "REC", "A", 1));
            Assert.Equal(0, Letras.Conta(host, "SELECT COUNT(*) FROM LinhasLiq"));
            Assert.Equal(0, Letras.Conta(host, "SELECT COUNT(*) FROM Historico WHERE TipoDoc IN ('REC', 'NDR')"));
            Assert.Null(PendenteNDR(host, "ValorPendente"));
            // Removal puts the bill back as pending for 100 in state PEN with its bank account
            // BCO1.
            Assert.Equal((100.0, "PEN", "BCO1"), (Letras.Pendente(host, "ValorPendente", letra), Letras.Pendente(host, "Estado", letra), Letras.Pendente(host, "ContaBancaria", letra)));
        }

        // The debt of C1 (100 with the bill) stays while the bill is redrawn into the new item, and after the redraw is removed.
        [Fact]
        public void Actualiza_ERemove_DeixamODebitoDaEntidade()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);

            Recambia(host, letra);
            // Read before removal so the debt after saving and after removing can be compared.
            var gravado = host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'");
            host.Cct.Recambios.Remove("000", "REC", "A", 1);

            // Both stay 100, since the value only moves between the bill and the new item.
            Assert.Equal((100.0, 100.0), (gravado, host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'")));
        }

        [Fact]
        public void Remove_DeUmRecambioParcialSomaOValorAoPendenteQueFicou()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Recambia(host, letra, 60);

            host.Cct.Recambios.Remove("000", "REC", "A", 1);

            Assert.Equal(100.0, Letras.Pendente(host, "ValorPendente", letra));
            // The 60 is added back to the remaining bill row instead of creating a second LET row.
            Assert.Equal(1, Letras.Conta(host, "SELECT COUNT(*) FROM Pendentes WHERE TipoDoc = 'LET'"));
        }

        [Fact]
        public void Remove_NumPeriodoBloqueadoERecusadoEORecambioFica()
        {
            using var host = NovoHost();
            int letra = Letras.Regista(host, 100);
            Recambia(host, letra);
            // A blocked period for REC makes ValidaRemocao return false and Remove throw 9065; the
            // redraw and its NDR item stay.
            host.Insere("PeriodosDocumentosCCT", "Documento", "REC", "DataInicial", new DateTime(2024, 3, 1), "DataFinal", new DateTime(2024, 3, 31));

            string erro = "";
            Assert.False(host.Cct.Recambios.ValidaRemocao("000", "REC", "A", 1, ref erro));
            var ex = Assert.Throws<ExpectedException>(() => host.Cct.Recambios.Remove("000", "REC", "A", 1));

            Assert.Contains("9065", ex.Message);
            Assert.True(host.Cct.Recambios.Existe("000", "REC", "A", 1));
            Assert.Equal(100.0, PendenteNDR(host, "ValorPendente"));
        }

        [Fact]
        public void ValorAtributos_LeEActualizaCamposDoRecambio()
        {
            using var host = NovoHost();
            Recambia(host, Letras.Regista(host, 100));
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "Portes", Valor = 3.0 });
            campos.Insere(new StdBECampo { Nome = "Observacoes", Valor = "devolvida" });

            host.Cct.Recambios.ActualizaValorAtributo("REC", 1, "000", "A", "ContaBancaria", "BCO3");
            // Writes one field by name, then several at once through a StdBECampos set.
            host.Cct.Recambios.ActualizaValorAtributos("REC", 1, "000", "A", campos);

            Assert.Equal("BCO3", host.Cct.Recambios.DaValorAtributo("REC", 1, "000", "A", "ContaBancaria"));
            var lidos = host.Cct.Recambios.DaValorAtributos("REC", 1, "000", "A", "Portes", "Observacoes");
            Assert.Equal((3.0, "devolvida"), (lidos["Portes"].Valor, lidos["Observacoes"].Valor));
            // The lock variant reads the same stored values, here ValorRec 100.
            Assert.Equal(100.0, host.Cct.Recambios.DaValorAtributoLock("REC", 1, "000", "A", "ValorRec"));
        }

        [Fact]
        public void DaDefCamposUtil_DaOsCamposDoUtilizadorDosDocumentos()
        {
            using var host = NovoHost();
            // Adding one CDU_ column to CabLiq makes exactly that column the only user field
            // returned.
            host.BaseDados.Executa("ALTER TABLE CabLiq ADD COLUMN CDU_Motivo TEXT");

            Assert.Equal(new[] { "CDU_Motivo" }, host.Cct.Recambios.DaDefCamposUtil().Cast<StdBEDefCampoUtil>().Select(c => c.Nome).ToArray());
        }
    }
}
