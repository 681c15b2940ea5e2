/*
 * Exercises the CctBS transfer service against a host that each test builds fresh.
 * Documentos.Regista records the source documents, AdicionaLinha builds a transfer from their
 * pending items, and Actualiza records it. The tests then read the results back through SQL on
 * CabLiq, LinhasLiq, Pendentes, Historico, SeriesCCT and Clientes. Edita, Remove, AnulaDocumento
 * and the attribute methods all work on a transfer recorded earlier in the same test, so they
 * depend on Actualiza having run first. The refusal tests check two things: the GCP code in the
 * message, and that the tables and the series counter are left as they were.
 */
using System;
using CctBE100;
using Primavera.Platform.Collections;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    /// <summary>
    /// Transfers of pending items (CctBSTransferencias) to another state, account or entity, on documents the
    /// test records first (a history row and its pending item in state PEN of account type CCC).
    /// </summary>
    public class TransferenciasTests
    {
        /// <summary>
        /// Fixed transfer date that falls after the series start date set in NovoHost. The Edita
        /// test compares DataDoc read back with this same value, so the two must stay equal.
        /// </summary>
        private static readonly DateTime DataTrf = new DateTime(2024, 3, 10);

        // Also the dollar, customer C2, accounts CCD (customers) and CCF (suppliers), and the document type TRF that takes pending items of CCC/PEN.
        private static Host NovoHost()
        {
            var host = Documentos.NovoHost();
            // Two rounding decimals for the dollar, which only the average-rate test uses as a
            // document currency.
            host.Insere("Moedas", "Moeda", "USD", "DecArredonda", 2);
            // Second customer, in euros, with a debit total of 0. The debit theory reads this
            // total to see amounts arrive on C2.
            host.Insere("Clientes", "Cliente", "C2", "Moeda", "EUR", "TotalDeb", 0.0);
            host.Insere("TiposConta", "Conta", "CCD", "Clientes", 1);
            host.Insere("TiposConta", "Conta", "CCF", "Fornecedores", 1);
            // Accepted states per account type. CCC/COB is the default transfer destination, and
            // CCD/PEN is the destination for account transfers.
            foreach (var (conta, estado) in new[] { ("CCC", "PEN"), ("CCC", "COB"), ("CCD", "PEN") })
            {
                host.Insere("EstadosConta", "TipoConta", conta, "Estado", estado);
            }
            // Marks TRF as a transfer document type, so the service treats documents of this type
            // as transfers.
            host.Insere("DocumentosCCT", "Documento", "TRF", "TipoDocumento", (int)CctBETipos.CctTipoDocumento.ccTipoTransf);
            host.Insere("DocumentosCCContaEstado", "Documento", "TRF", "TipoConta", "CCC", "Estado", "PEN");
            // Automatic numbering for series A starts with the counter at 0. Recording a transfer
            // moves it to 1 and removing it takes it back to 0, as Numerador checks.
            host.Insere("SeriesCCT", "TipoDoc", "TRF", "Serie", "A", "Numerador", 0, "NumeracaoAutomatica", 1, "DataInicial", new DateTime(2024, 1, 1));
            return host;
        }

        /// <summary>
        /// Defaults describe a state transfer: customer C1's items move from CCC/PEN to CCC/COB at
        /// rates of 1. No destination entity is set, so the entity stays the same unless a test
        /// fills TipoEntidadeDestino and EntidadeDestino.
        /// </summary>
        private static CctBEDocumentoTransf NovaTransferencia(string tipoContaDestino = "CCC", string estadoDestino = "COB")
        {
            return new CctBEDocumentoTransf
            {
                Modulo = "M", Filial = "000", Tipodoc = "TRF", Serie = "A", DataDoc = DataTrf, TipoEntidade = "C", Entidade = "C1", TipoConta = "C",
                TipoContaDestino = tipoContaDestino, EstadoDestino = estadoDestino, Moeda = "EUR", Cambio = 1, CambioMBase = 1, CambioMAlt = 1
            };
        }

        // A transfer of valor of the pending item of document numDoc, recorded through CctBS.
        private static CctBEDocumentoTransf Transfere(Host host, int numDoc, double valor = 100, string tipoContaDestino = "CCC", string estadoDestino = "COB")
        {
            // The pending item is addressed by branch, module, type ND, series A, document number
            // and state PEN, and valor is the amount taken from it. Actualiza then fills NumDoc
            // and ID on the returned document, which later tests read.
            var doc = host.Cct.Transferencias.AdicionaLinha(NovaTransferencia(tipoContaDestino, estadoDestino), "000", "M", "ND", "A", numDoc, 1, "PEN", 0, valor);
            host.Cct.Transferencias.Actualiza(doc);
            return doc;
        }

        /// <summary>
        /// The column name is concatenated into the SQL and only ever comes from these tests.
        /// NumTransferencia 0 is the item as Regista recorded it, and an account transfer creates a
        /// row with 1. With no matching row the result is null, which the tests use to show an item
        /// has moved away.
        /// </summary>
        private static object Pendente(Host host, string coluna, string estado, int numDoc = 1, int numTransferencia = 0)
        {
            return host.Valor("SELECT " + coluna + " FROM Pendentes WHERE TipoDoc = 'ND' AND NumDocInt = @p1 AND Estado = @p2 AND NumTransferencia = @p3", numDoc, estado, numTransferencia);
        }

        private static long Numerador(Host host)
        {
            // Reads the series counter as a long, so the assertions compare against 0L and 1L.
            return Convert.ToInt64(host.Valor("SELECT Numerador FROM SeriesCCT WHERE TipoDoc = 'TRF' AND Serie = 'A'"));
        }

        [Fact]
        public void AdicionaLinha_SugereALinhaDoPendente()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);

            // Transfers 60 of a 100 pending item, so the suggested line should carry both figures:
            // ValorRec 60 and ValorOrig 100.
            var doc = host.Cct.Transferencias.AdicionaLinha(NovaTransferencia(), "000", "M", "ND", "A", 1, 1, "PEN", 0, 60);

            // Lines are read from index 1, and with a single line that index is the first and only
            // one.
            var linha = doc.DocumentosTransferir.GetEdita(1);
            Assert.Equal(1, doc.DocumentosTransferir.NumItens);
            Assert.Equal(("ND", 1, "A", "PEN", "CCC"), (linha.TipoDocOrig, linha.NumDocOrigInt, linha.SerieOrig, linha.Estado, linha.TipoConta));
            // H1 is the history row Regista recorded for document 1. The removal tests delete it
            // and check for it again.
            Assert.Equal(("C", "C1", "H1"), (linha.TipoEntidadeOrigem, linha.EntidadeOrigem, linha.IDHistorico));
            Assert.Equal((60.0, 100.0, "EUR"), (linha.ValorRec, linha.ValorOrig, linha.MoedaDocOrig));
        }

        [Fact]
        public void AdicionaLinha_RecusaUmPendenteQueNaoExiste()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);

            // Document 1 has no pending item in state COB, so the lookup fails with GCP 9690
            // before any amount is needed. That is why the amount argument is left out here.
            var erro = Assert.Throws<ExpectedException>(() => host.Cct.Transferencias.AdicionaLinha(NovaTransferencia(), "000", "M", "ND", "A", 1, 1, "COB", 0));

            Assert.Contains("GCP 9690", erro.Message);
        }

        [Theory]
        [InlineData("CCC", true)]
        [InlineData("CCD", false)]
        public void TransferenciaEstado_SoQuandoTodasAsLinhasMudamDeEstadoNaMesmaConta(string tipoContaDestino, bool esperado)
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            Documentos.Regista(host, 2, 50);
            // With destination CCC both lines only change state within the same account, so the
            // flag is true. With CCD the account changes, so it is false.
            var doc = host.Cct.Transferencias.AdicionaLinha(NovaTransferencia(tipoContaDestino, "COB"), "000", "M", "ND", "A", 1, 1, "PEN", 0, 100);
            host.Cct.Transferencias.AdicionaLinha(doc, "000", "M", "ND", "A", 2, 1, "PEN", 0, 50);

            Assert.Equal(esperado, host.Cct.Transferencias.TransferenciaEstado(doc));
        }

        [Fact]
        public void CalculaCambioMedio_PesaOsCambiosDasLinhasPelosValores()
        {
            using var host = NovoHost();
            var doc = NovaTransferencia();
            doc.Moeda = "USD";
            doc.TotalDoc = 300;
            // No pending item is registered in this test, so the rates come only from the two
            // lines built here.
            doc.DocumentosTransferir.Insere(new CctBELinhaTransf { ValorRec = 100, CambioDocOrig = 2, CambioMBaseDocOrig = 1, CambioMAltDocOrig = 1 });
            doc.DocumentosTransferir.Insere(new CctBELinhaTransf { ValorRec = 200, CambioDocOrig = 4, CambioMBaseDocOrig = 1, CambioMAltDocOrig = 1 });

            host.Cct.Transferencias.CalculaCambioMedio(doc);

            // The expected 3 equals TotalDoc 300 divided by 100/2 + 200/4 = 100, while 100 × 2 +
            // 200 × 4 over 300 would give about 3.33. The base and alternative rates are all 1, so
            // their averages stay at 1.
            Assert.Equal((3.0, 1.0, 1.0), (doc.Cambio, doc.CambioMBase, doc.CambioMAlt));
        }

        [Fact]
        public void Actualiza_TransfereDeEstado_GravaODocumentoEMoveOPendente()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);

            var doc = Transfere(host, 1);

            // NumDoc comes from the series counter, which moves from 0 to 1.
            Assert.Equal("1", doc.NumDoc);
            // The header stores the destination state COB and flags a state transfer because the
            // only line stays in account CCC.
            Assert.Equal(1L, Documentos.Conta(host, "CabLiq WHERE TipoDoc = 'TRF' AND NumDoc = 1 AND EstadoDestino = 'COB' AND TransferenciaEstado = 1 AND Id = @p1", doc.ID));
            // One transfer line is written for the source item (PendenteGerado 0, state PEN) and
            // another for the item it generates (PendenteGerado 1, state COB).
            Assert.Equal(1L, Documentos.Conta(host, "LinhasLiq WHERE IdCabLiq = @p1 AND PendenteGerado = 0 AND Estado = 'PEN' AND ValorRec = 100", doc.ID));
            Assert.Equal(1L, Documentos.Conta(host, "LinhasLiq WHERE IdCabLiq = @p1 AND PendenteGerado = 1 AND Estado = 'COB'", doc.ID));
            Assert.Null(Pendente(host, "ValorPendente", "PEN"));
            Assert.Equal(100.0, Pendente(host, "ValorPendente", "COB"));
            // The item in COB keeps the source document's history id H1.
            Assert.Equal("H1", Pendente(host, "IdHistorico", "COB"));
            // The transfer's own history row for C1 holds the moved 100 as a negative total.
            Assert.Equal(-100.0, host.Valor("SELECT ValorTotal FROM Historico WHERE IdDoc = @p1 AND TipoDoc = 'TRF' AND Entidade = 'C1'", doc.ID));
            Assert.Equal(1L, Numerador(host));
        }

        [Fact]
        public void Actualiza_TransferenciaParcial_DeixaORestoELevaAsRetencoesTransferidas()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100, retencao: 10);
            var doc = host.Cct.Transferencias.AdicionaLinha(NovaTransferencia(), "000", "M", "ND", "A", 1, 1, "PEN", 0, 40);
            var linha = doc.DocumentosTransferir.GetEdita(1);
            // The line's withholding is set by hand to 4 of the 10, in the same proportion as 40
            // of 100.
            linha.ValorRetencao = 4;
            linha.ValorRetTransfMoedaOrig = 4;

            host.Cct.Transferencias.Actualiza(doc);

            // 100 − 40 leaves 60 pending in PEN, with withholding 10 − 4 = 6 both in total and
            // still pending.
            Assert.Equal((60.0, 6.0, 6.0), ((double)Pendente(host, "ValorPendente", "PEN"), (double)Pendente(host, "ValorRetencao", "PEN"), (double)Pendente(host, "ValorRetencaoPendente", "PEN")));
            Assert.Equal((40.0, 4.0, 4.0), ((double)Pendente(host, "ValorPendente", "COB"), (double)Pendente(host, "ValorRetencao", "COB"), (double)Pendente(host, "ValorRetencaoPendente", "COB")));
        }

        [Fact]
        public void Actualiza_TransfereDeConta_CriaOPendenteNaContaDeDestino()
        {
            using var host = NovoHost();
            // Lets TRF also take items in CCD/PEN, the destination of this account transfer.
            host.Insere("DocumentosCCContaEstado", "Documento", "TRF", "TipoConta", "CCD", "Estado", "PEN");
            Documentos.Regista(host, 1, 100);

            Transfere(host, 1, 100, "CCD", "PEN");

            Assert.Null(Pendente(host, "ValorPendente", "PEN"));
            // After the move the source row with NumTransferencia 0 is gone, and the item in
            // account CCD is a new row numbered 1.
            Assert.Equal(100.0, Pendente(host, "ValorPendente", "PEN", numTransferencia: 1));
            Assert.Equal("CCD", Pendente(host, "TipoConta", "PEN", numTransferencia: 1));
            // A history row for ND 1 with NumTransferencia 1 is also written, in the destination
            // account.
            Assert.Equal("CCD", host.Valor("SELECT TipoConta FROM Historico WHERE TipoDoc = 'ND' AND NumDocInt = 1 AND NumTransferencia = 1"));
        }

        [Theory]
        [InlineData("pendente", "GCP 9983")]
        [InlineData("conta", "GCP 9886")]
        [InlineData("retencao", "GCP 9974")]
        public void ValidaActualizacao_RecusaLinhaSemPendenteContaOuEstadoDeDestinoInvalidos(string defeito, string mensagem)
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            var doc = host.Cct.Transferencias.AdicionaLinha(NovaTransferencia(), "000", "M", "ND", "A", 1, 1, "PEN", 0, 100);
            // Each case breaks one condition. "pendente" removes every pending item, "retencao"
            // moves a line with withholding to another entity, and the default sends customer C2's
            // item to the supplier account CCF.
            switch (defeito)
            {
                case "pendente": host.BaseDados.ExecutaParametros("DELETE FROM Pendentes"); break;
                // An entity transfer whose line carries a withholding.
                case "retencao": doc.TipoEntidadeDestino = "C"; doc.EntidadeDestino = "C2"; doc.DocumentosTransferir.GetEdita(1).ValorRetencao = 4; break;
                default: doc.TipoEntidadeDestino = "C"; doc.EntidadeDestino = "C2"; doc.TipoContaDestino = "CCF"; break;
            }
            string erro = "";

            // ValidaActualizacao reports the refusal through its return value and the ref message
            // rather than by throwing.
            Assert.False(host.Cct.Transferencias.ValidaActualizacao(doc, ref erro));
            Assert.Contains(mensagem, erro);
        }

        [Fact]
        public void Actualiza_RecusadaNaoGravaNada()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            var doc = host.Cct.Transferencias.AdicionaLinha(NovaTransferencia(), "000", "M", "ND", "A", 1, 1, "PEN", 0, 100);
            // XXX is not a state of CCC in EstadosConta, which should make Actualiza refuse with
            // GCP 9961.
            doc.EstadoDestino = "XXX";

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.Transferencias.Actualiza(doc));

            Assert.Contains("GCP 9961", erro.Message);
            // After the refusal nothing is written: there is no header, the source item is whole,
            // and the counter is still 0.
            Assert.Equal(0L, Documentos.Conta(host, "CabLiq"));
            Assert.Equal(100.0, Pendente(host, "ValorPendente", "PEN"));
            Assert.Equal(0L, Numerador(host));
        }

        [Fact]
        public void Edita_EditaID_Existe_CarregamODocumentoGravado()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            var gravado = Transfere(host, 1);

            // Edita loads the transfer by branch, type, series and number, while EditaID loads it
            // by the ID Actualiza assigned.
            var doc = host.Cct.Transferencias.Edita("000", "TRF", "A", 1);
            var porId = host.Cct.Transferencias.EditaID(gravado.ID);

            Assert.True(host.Cct.Transferencias.Existe("000", "TRF", "A", 1));
            Assert.False(host.Cct.Transferencias.Existe("000", "TRF", "A", 2));
            Assert.Equal((gravado.ID, "COB", "CCC", DataTrf, true), (doc.ID, doc.EstadoDestino, doc.TipoContaDestino, doc.DataDoc, doc.EmModoEdicao));
            Assert.Equal(2, doc.DocumentosTransferir.NumItens);
            Assert.Equal(("ND", 1, 100.0, false), (doc.DocumentosTransferir.GetEdita(1).TipoDocOrig, doc.DocumentosTransferir.GetEdita(1).NumDocOrigInt, doc.DocumentosTransferir.GetEdita(1).ValorRec, doc.DocumentosTransferir.GetEdita(1).PendenteGerado));
            Assert.Equal("1", porId.NumDoc);
        }

        [Fact]
        public void Remove_DesfazATransferenciaERepoeOPendente()
        {
            using var host = NovoHost();
            // Registers document 1 with a withholding of 10, so the test can check that removal
            // restores it as well.
            Documentos.Regista(host, 1, 100, retencao: 10);
            var doc = Transfere(host, 1);

            Assert.True(host.Cct.Transferencias.Remove("000", "TRF", "A", 1));

            Assert.Equal(0L, Documentos.Conta(host, "CabLiq"));
            Assert.Equal(0L, Documentos.Conta(host, "LinhasLiq"));
            Assert.Equal(0L, Documentos.Conta(host, "Historico WHERE IdDoc = @p1", doc.ID));
            Assert.Null(Pendente(host, "ValorPendente", "COB"));
            // Removal restores the PEN item in full: amount 100, withholding 10 and history id H1.
            Assert.Equal((100.0, 10.0, "H1"), ((double)Pendente(host, "ValorPendente", "PEN"), (double)Pendente(host, "ValorRetencao", "PEN"), Pendente(host, "IdHistorico", "PEN")));
            // Removing the only transfer takes the series counter back to 0.
            Assert.Equal(0L, Numerador(host));
        }

        [Fact]
        public void Remove_DeUmaTransferenciaDeConta_RepoeOPendenteNaContaDeOrigem()
        {
            using var host = NovoHost();
            host.Insere("DocumentosCCContaEstado", "Documento", "TRF", "TipoConta", "CCD", "Estado", "PEN");
            Documentos.Regista(host, 1, 100);
            Transfere(host, 1, 100, "CCD", "PEN");

            Assert.True(host.Cct.Transferencias.Remove("000", "TRF", "A", 1));

            // The restored item sits in account CCC again, and every row with NumTransferencia 1
            // is deleted.
            Assert.Equal((100.0, "CCC"), ((double)Pendente(host, "ValorPendente", "PEN"), Pendente(host, "TipoConta", "PEN")));
            Assert.Equal(0L, Documentos.Conta(host, "Pendentes WHERE NumTransferencia = 1"));
            Assert.Equal(0L, Documentos.Conta(host, "Historico WHERE NumTransferencia = 1"));
        }

        [Fact]
        public void Remove_RecusaSemOHistoricoDoDocumentoDeOrigem()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            Transfere(host, 1);
            // Deleting the source document's history row is what makes removal refuse with GCP
            // 9867.
            host.BaseDados.ExecutaParametros("DELETE FROM Historico WHERE Id = 'H1'");
            string mensagem = "";

            // ValidaRemocao gives the same GCP code through its ref message that Remove raises as
            // an exception.
            Assert.False(host.Cct.Transferencias.ValidaRemocao(host.Cct.Transferencias.Edita("000", "TRF", "A", 1), ref mensagem));
            var erro = Assert.Throws<ExpectedException>(() => host.Cct.Transferencias.Remove("000", "TRF", "A", 1));

            Assert.Contains("GCP 9867", mensagem);
            Assert.Contains("GCP 9867", erro.Message);
            // The refused removal leaves the header in place and the item still in COB.
            Assert.Equal(1L, Documentos.Conta(host, "CabLiq"));
            Assert.Equal(100.0, Pendente(host, "ValorPendente", "COB"));
        }

        [Fact]
        public void AnulaDocumento_MarcaOAnuladoComOMotivoERepoeOPendente()
        {
            using var host = NovoHost();
            host.Insere("MotivosEstorno", "Motivo", "ERR", "Descricao", "Engano");
            Documentos.Regista(host, 1, 100);
            Transfere(host, 1);
            host.Erp.DSO.LogActivo = true;

            // Cancels the transfer with reason ERR and a free text, which ends up in the header's
            // Observacoes.
            host.Cct.Transferencias.AnulaDocumento("000", "TRF", "A", 1, "ERR", "Pedido do cliente");

            // Unlike Remove, cancelling keeps the CabLiq header and marks it as cancelled, with
            // the reason stored.
            Assert.Equal(true, host.Valor("SELECT Anulado FROM CabLiq WHERE NumDoc = 1"));
            Assert.Equal("ERR", host.Valor("SELECT MotivoAnulacao FROM CabLiq WHERE NumDoc = 1"));
            Assert.Contains("Pedido do cliente", (string)host.Valor("SELECT Observacoes FROM CabLiq WHERE NumDoc = 1"));
            Assert.Null(Pendente(host, "ValorPendente", "COB"));
            Assert.Equal(100.0, Pendente(host, "ValorPendente", "PEN"));
        }

        // The debit totals of C1 and C2: a state transfer within C1 (both states count) leaves them, a transfer to C2 moves the amount
        // off C1 onto C2; removing or cancelling the transfer (also one of a due-date sheet, whose items it generated) gives back what it moved.
        [Theory]
        [InlineData("", false)]
        [InlineData("", true)]
        [InlineData("C2", false)]
        [InlineData("C2", true)]
        [InlineData("C2", true, 1)]
        public void Actualiza_RemoveEAnula_MovemEDevolvemODebitoDasEntidades(string destino, bool anula, int folhaVenc = 0)
        {
            using var host = NovoHost();
            // Only the reason code is inserted, without a description, and AnulaDocumento accepts
            // it.
            host.Insere("MotivosEstorno", "Motivo", "ERR");
            Documentos.Regista(host, 1, 200);
            Documentos.Regista(host, 2, 80);
            // Takes 120 of document 1 and all 80 of document 2, which together make the 200 that
            // moves between the customers.
            var doc = host.Cct.Transferencias.AdicionaLinha(NovaTransferencia(), "000", "M", "ND", "A", 1, 1, "PEN", 0, 120);
            host.Cct.Transferencias.AdicionaLinha(doc, "000", "M", "ND", "A", 2, 1, "PEN", 0, 80);
            // An empty destination leaves the destination entity type empty, so the transfer stays
            // within C1.
            doc.TipoEntidadeDestino = destino == "" ? "" : "C";
            doc.EntidadeDestino = destino;
            doc.FolhaVenc = folhaVenc;
            // Reads both debit totals together, once after recording and once after undoing.
            Func<(object, object)> debitos = () => (host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'"), host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C2'"));

            host.Cct.Transferencias.Actualiza(doc);
            var gravada = debitos();
            // The anula flag picks the way the transfer is undone: cancelling or removing it.
            if (anula) host.Cct.Transferencias.AnulaDocumento("000", "TRF", "A", 1, "ERR", ""); else host.Cct.Transferencias.Remove("000", "TRF", "A", 1);

            // With C2 as destination, 200 leaves C1 and reaches C2. Without a destination both
            // totals stay at 0.
            Assert.Equal(destino == "" ? (0.0, 0.0) : (-200.0, 200.0), gravada);
            Assert.Equal((0.0, 0.0), debitos());
        }

        [Fact]
        public void ActualizaEstadosTrf_PoeOsPendentesNoEstadoDado()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            Documentos.Regista(host, 2, 50);
            // Ordered list of history ids. Only H1 is listed, so only document 1's item should
            // move.
            var registos = new PrimaveraOrderedDictionary();
            registos.Add("H1");

            Assert.True(host.Cct.Transferencias.ActualizaEstadosTrf(registos, "COB", "C"));

            Assert.Equal(100.0, Pendente(host, "ValorPendente", "COB", 1));
            // Document 2's item, which is not in the list, stays in PEN with its 50.
            Assert.Equal(50.0, Pendente(host, "ValorPendente", "PEN", 2));
        }

        [Fact]
        public void Atributos_LeEGravamCamposPorChaveEPorID()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            var doc = Transfere(host, 1);
            var t = host.Cct.Transferencias;

            // Writes one field by key, then writes Utilizador through a field collection.
            t.ActualizaValorAtributo("000", "TRF", "A", 1, "Observacoes", "Nota");
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "Utilizador", Valor = "rui" });
            t.ActualizaValorAtributos("000", "TRF", "A", 1, campos);

            Assert.Equal("Nota", t.DaValorAtributo("000", "TRF", "A", 1, "Observacoes"));
            // EstadoDestino was never written through the attribute methods, yet it reads COB, the
            // value Actualiza stored.
            Assert.Equal("COB", t.DaValorAtributoLock("000", "TRF", "A", 1, "EstadoDestino"));
            Assert.Equal("Nota", t.DaValorAtributoID(doc.ID, "Observacoes"));
            Assert.Equal("rui", t.DaValorAtributoIDLock(doc.ID, "Utilizador"));
            // Reads that ask for several fields return a collection indexed by field name.
            Assert.Equal("rui", t.DaValorAtributos("000", "TRF", "A", 1, "Utilizador", "Observacoes")["Utilizador"].Valor);
            Assert.Equal("Nota", t.DaValorAtributosLock("000", "TRF", "A", 1, "Observacoes")["Observacoes"].Valor);
            Assert.Equal("CCC", t.DaValorAtributosID(doc.ID, "TipoContaDestino")["TipoContaDestino"].Valor);
            Assert.Equal("C1", t.DaValorAtributosIDLock(doc.ID, "Entidade")["Entidade"].Valor);
        }

        [Fact]
        public void ActualizaValorAtributos_RecusaUmaListaNula()
        {
            using var host = NovoHost();

            // No transfer is recorded in this host, and the call is still expected to raise GCP
            // 8868 for the null list.
            var erro = Assert.Throws<ExpectedException>(() => host.Cct.Transferencias.ActualizaValorAtributos("000", "TRF", "A", 1, null));

            Assert.Contains("GCP 8868", erro.Message);
        }

        [Fact]
        public void DaDefCamposUtil_DoCabecalhoEDasLinhas()
        {
            using var host = NovoHost();
            // Adds a CDU_ column to the header table and another to the lines table.
            host.BaseDados.Executa("ALTER TABLE CabLiq ADD CDU_Referencia TEXT");
            host.BaseDados.Executa("ALTER TABLE LinhasLiq ADD CDU_Peso FLOAT");

            var cab = host.Cct.Transferencias.DaDefCamposUtil();
            var linhas = host.Cct.Transferencias.DaDefCamposUtilLinhas();

            // Each call returns just the one column added to its own table: the header call does
            // not see CDU_Peso, nor the lines call CDU_Referencia.
            Assert.Equal(1, cab.NumItens);
            Assert.Equal("CDU_Referencia", cab.GetEdita(1).Nome);
            Assert.Equal(1, linhas.NumItens);
            Assert.Equal("CDU_Peso", linhas.GetEdita(1).Nome);
        }
    }
}
