/*
 * Exercises the approval history of payment proposals against a host seeded with one proposal over
 * document ND 1. Each test builds its host through NovoHost, records the proposal with the shared
 * helpers and may submit it through Submetida. Submission writes the first history step, number 0
 * to state APR, while the pending item stays in PRO. Approval or rejection then adds step 1 and
 * moves the pending item to APR or REJ. Most assertions read the tables with SQL, so they check
 * what was stored, not only what the business objects hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CctBE100;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    /// <summary>
    /// The approval history of payment proposals (CctBSHistoricoPropostaPagamento), on a proposal the test
    /// records first: document type PP moves the pending item of document ND 1 (history row H1) of customer C1
    /// from state PEN to PRO; approval goes to the document type's state APR, rejection to the account's REJ.
    /// </summary>
    public class HistoricoPropostaPagamentoTests
    {
        /// <summary>
        /// Adds state PEN to account CCC before the proposal set-up, because the recorded pending
        /// items start in PEN and document type PP takes items from CCC/PEN. TipoProposta then adds
        /// PRO, APR and REJ.
        /// </summary>
        private static Host NovoHost()
        {
            var host = Documentos.NovoHost();
            host.Insere("EstadosConta", "TipoConta", "CCC", "Estado", "PEN");
            Documentos.TipoProposta(host);
            return host;
        }

        /// <summary>
        /// Reloads the proposal with EditaID before submitting it. After this call the history
        /// holds one step (number 0, state APR), and the pending item of ND 1 is still in PRO.
        /// </summary>
        private static string Submetida(Host host)
        {
            string id = Documentos.RegistaProposta(host).ID;
            host.Cct.RemessasBancarias.SubmeterParaAprovacao(host.Cct.RemessasBancarias.EditaID(id));
            return id;
        }

        // A history step of the proposal with a note on pending item H1.
        private static CctBEHistoricoPropostaPagamento Passo(string idProposta, int num)
        {
            // The step ID is "P" plus num and NumTranferencia is num, so P0 and P1 can be told
            // apart in the queries. The user rui differs from the context user ana, which shows
            // that Actualiza keeps the given user. EmAprovacao is left at its default, which the
            // tests read back as 0 or false.
            var passo = new CctBEHistoricoPropostaPagamento
            {
                ID = "P" + num, IdCabLiq = idProposta, NumTranferencia = num, ContaDestino = "CCC", EstadoDestino = "APR", Utilizador = "rui",
                DataGravacao = new DateTime(2024, 3, 11)
            };
            // The note points at history row H1, the one pending item the proposal covers, so
            // DaHistoricoLinhas(id, "H1") finds it.
            passo.Observacoes.Insere(new CctBEHistoricoPropostaPagamentoLinha { IdHistoricoProposta = passo.ID, IdHistoricoPendente = "H1", Observacoes = "Nota " + num });
            return passo;
        }

        /// <summary>
        /// ND 1 has the only pending item in these tests, so document type and number are enough to
        /// find it.
        /// </summary>
        private static object EstadoPendente(Host host)
        {
            return host.Valor("SELECT Estado FROM Pendentes WHERE TipoDoc = 'ND' AND NumDocInt = 1");
        }

        /// <summary>
        /// Saving a step by hand writes the header and its note, but the pending item stays in PRO;
        /// only approval and rejection move it.
        /// </summary>
        [Fact]
        public void Actualiza_GravaOPassoEAsSuasNotas()
        {
            using var host = NovoHost();
            string id = Documentos.RegistaProposta(host).ID;

            host.Cct.HistoricoPropostaPagamento.Actualiza(Passo(id, 0));

            Assert.Equal(1L, Documentos.Conta(host, "HistoricoPropostaPagamento WHERE Id = 'P0' AND IdCabLiq = @p1 AND EstadoDestino = 'APR' AND Utilizador = 'rui' AND EmAprovacao = 0", id));
            Assert.Equal("Nota 0", host.Valor("SELECT Observacoes FROM HistoricoPropostaPagamentoLinhas WHERE IdHistoricoProposta = 'P0' AND IdHistoricoPendente = 'H1'"));
            Assert.Equal("PRO", EstadoPendente(host));
        }

        /// <summary>
        /// A step whose IdCabLiq names no proposal is refused with an ExpectedException, and
        /// nothing is written.
        /// </summary>
        [Fact]
        public void Actualiza_RecusaOPassoDeUmaPropostaQueNaoExiste()
        {
            using var host = NovoHost();

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.HistoricoPropostaPagamento.Actualiza(Passo("X", 0)));

            Assert.Contains("A proposta de pagamento não existe.", erro.Message);
            Assert.Equal(0L, Documentos.Conta(host, "HistoricoPropostaPagamento"));
        }

        /// <summary>
        /// The test expects Existe to be true both for the proposal's ID and for the step's ID, and
        /// false for an unknown one. A loaded step comes back in edit mode, and its note is read at
        /// index 1.
        /// </summary>
        [Fact]
        public void Edita_Existe_CarregamOPassoGravado()
        {
            using var host = NovoHost();
            string id = Documentos.RegistaProposta(host).ID;
            host.Cct.HistoricoPropostaPagamento.Actualiza(Passo(id, 0));
            var h = host.Cct.HistoricoPropostaPagamento;

            var passo = h.Edita("P0");

            Assert.Equal((id, 0, "CCC", "APR", "rui", false, true), (passo.IdCabLiq, passo.NumTranferencia, passo.ContaDestino, passo.EstadoDestino, passo.Utilizador, passo.EmAprovacao, passo.EmModoEdicao));
            Assert.Equal(("H1", "Nota 0"), (passo.Observacoes.GetEdita(1).IdHistoricoPendente, passo.Observacoes.GetEdita(1).Observacoes));
            Assert.True(h.Existe(id));
            Assert.True(h.Existe("P0"));
            Assert.False(h.Existe("X"));
        }

        /// <summary>
        /// Two steps are saved so the test can show that removing P0 deletes only P0's header and
        /// notes and leaves P1's note.
        /// </summary>
        [Fact]
        public void Remove_ApagaOPassoEAsSuasNotas()
        {
            using var host = NovoHost();
            string id = Documentos.RegistaProposta(host).ID;
            host.Cct.HistoricoPropostaPagamento.Actualiza(Passo(id, 0));
            host.Cct.HistoricoPropostaPagamento.Actualiza(Passo(id, 1));

            host.Cct.HistoricoPropostaPagamento.Remove("P0");

            Assert.Equal(0L, Documentos.Conta(host, "HistoricoPropostaPagamento WHERE Id = 'P0'"));
            Assert.Equal(0L, Documentos.Conta(host, "HistoricoPropostaPagamentoLinhas WHERE IdHistoricoProposta = 'P0'"));
            Assert.Equal(1L, Documentos.Conta(host, "HistoricoPropostaPagamentoLinhas WHERE IdHistoricoProposta = 'P1'"));
        }

        /// <summary>
        /// Approval adds step 1 after the submission's step 0, stamped with the context user ana
        /// and EmAprovacao 1. The pending item moves to APR, the state of document type PP. The
        /// proposal is number 1 of series A, the first number the series gives out, so
        /// DaEstadoAtualProposta finds it by that key.
        /// </summary>
        [Fact]
        public void AprovarPropostaPagamento_AcrescentaUmPassoEMoveOsPendentesParaOEstadoDoDocumento()
        {
            using var host = NovoHost();
            string id = Submetida(host);
            var h = host.Cct.HistoricoPropostaPagamento;
            Assert.False(h.PropostaAprovada(id));

            h.AprovarPropostaPagamento(id, "PP");

            Assert.Equal(1L, Documentos.Conta(host, "HistoricoPropostaPagamento WHERE IdCabLiq = @p1 AND NumTranferencia = 1 AND EstadoDestino = 'APR' AND EmAprovacao = 1 AND Utilizador = 'ana'", id));
            Assert.Equal("APR", EstadoPendente(host));
            Assert.True(h.PropostaAprovada(id));
            Assert.False(h.PropostaRejeitada(id));
            Assert.Equal("APR", h.DaEstadoAtualProposta("000", "PP", 1, "A"));
        }

        /// <summary>
        /// Without submission there is no step 0, and approval is refused before it writes a step
        /// or moves the pending item.
        /// </summary>
        [Fact]
        public void AprovarPropostaPagamento_RecusaUmaPropostaQueNaoFoiSubmetida()
        {
            using var host = NovoHost();
            string id = Documentos.RegistaProposta(host).ID;

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.HistoricoPropostaPagamento.AprovarPropostaPagamento(id, "PP"));

            Assert.Contains("ainda não foi submetida para aprovação", erro.Message);
            Assert.Equal(0L, Documentos.Conta(host, "HistoricoPropostaPagamento"));
            Assert.Equal("PRO", EstadoPendente(host));
        }

        /// <summary>
        /// After one approval the pending item is already in APR, so a second approval is refused.
        /// The count of 2 is the submission step plus the first approval.
        /// </summary>
        [Fact]
        public void AprovarPropostaPagamento_RecusaComOsPendentesJaNoEstadoDeDestino()
        {
            using var host = NovoHost();
            string id = Submetida(host);
            var h = host.Cct.HistoricoPropostaPagamento;
            h.AprovarPropostaPagamento(id, "PP");
            Assert.True(h.ExistePendenteEstadoProposta(id, "APR"));
            Assert.False(h.ExistePendenteEstadoProposta(id, "PRO"));

            var erro = Assert.Throws<ExpectedException>(() => h.AprovarPropostaPagamento(id, "PP"));

            Assert.Contains("Já existem pendentes parciais neste estado.", erro.Message);
            Assert.Equal(2L, Documentos.Conta(host, "HistoricoPropostaPagamento"));
        }

        /// <summary>
        /// The rejection state REJ comes from the account's state marked RejeicaoRemessa, not from
        /// the document type. The reason is stored in MotivoRejeicao.
        /// </summary>
        [Fact]
        public void RejeitarPropostaPagamento_MoveOsPendentesParaOEstadoDeRejeicaoDaConta()
        {
            using var host = NovoHost();
            string id = Submetida(host);
            var h = host.Cct.HistoricoPropostaPagamento;

            h.RejeitarPropostaPagamento(id, "PP", "Valor errado");

            Assert.Equal(1L, Documentos.Conta(host, "HistoricoPropostaPagamento WHERE IdCabLiq = @p1 AND NumTranferencia = 1 AND EstadoDestino = 'REJ' AND MotivoRejeicao = 'Valor errado'", id));
            Assert.Equal("REJ", EstadoPendente(host));
            Assert.True(h.PropostaRejeitada(id));
            Assert.False(h.PropostaAprovada(id));
        }

        /// <summary>
        /// A blank justification of one space is refused, so only the submission step remains.
        /// </summary>
        [Fact]
        public void RejeitarPropostaPagamento_RecusaSemJustificacao()
        {
            using var host = NovoHost();
            string id = Submetida(host);

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.HistoricoPropostaPagamento.RejeitarPropostaPagamento(id, "PP", " "));

            Assert.Contains("justificação da rejeição", erro.Message);
            Assert.Equal(1L, Documentos.Conta(host, "HistoricoPropostaPagamento"));
        }

        /// <summary>
        /// Clearing RejeicaoRemessa leaves CCC with no rejection state. Rejection then fails and
        /// the pending item stays in PRO.
        /// </summary>
        [Fact]
        public void RejeitarPropostaPagamento_RecusaSemEstadoDeRejeicaoNaConta()
        {
            using var host = NovoHost();
            string id = Submetida(host);
            host.BaseDados.ExecutaParametros("UPDATE EstadosConta SET RejeicaoRemessa = 0");

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.HistoricoPropostaPagamento.RejeitarPropostaPagamento(id, "PP", "Valor errado"));

            Assert.Contains("estado de rejeição definido para a conta CCC", erro.Message);
            Assert.Equal("PRO", EstadoPendente(host));
        }

        /// <summary>
        /// With the rejection flag set, the step is built as the successor of the last one: number
        /// 1 after step 0, state REJ, the context user and EmAprovacao true. It is not in edit mode
        /// and already has an ID. The count stays at 1, so nothing is saved.
        /// </summary>
        [Fact]
        public void PreencheBEOHistoricoPropostaPagamento_ContinuaDoUltimoPassoSemGravar()
        {
            using var host = NovoHost();
            string id = Submetida(host);

            var passo = host.Cct.HistoricoPropostaPagamento.PreencheBEOHistoricoPropostaPagamento(id, "PP", true, "Falta fatura");

            Assert.Equal((id, 1, "CCC", "REJ", "Falta fatura", "ana", true, false), (passo.IdCabLiq, passo.NumTranferencia, passo.ContaDestino, passo.EstadoDestino, passo.MotivoRejeicao, passo.Utilizador, passo.EmAprovacao, passo.EmModoEdicao));
            Assert.NotEqual("", passo.ID);
            Assert.Equal(1L, Documentos.Conta(host, "HistoricoPropostaPagamento"));
        }

        /// <summary>
        /// With the account cleared on document type PP, the built step carries an empty account
        /// but still finds the rejection state REJ.
        /// </summary>
        [Fact]
        public void PreencheBEOHistoricoPropostaPagamento_SemContaNoDocumento_UsaAContaDasLinhasGeradas()
        {
            using var host = NovoHost();
            string id = Submetida(host);
            host.BaseDados.ExecutaParametros("UPDATE DocumentosCCT SET TipoConta = '' WHERE Documento = 'PP'");

            var passo = host.Cct.HistoricoPropostaPagamento.PreencheBEOHistoricoPropostaPagamento(id, "PP", true, "Falta fatura");

            Assert.Equal(("", "REJ"), (passo.ContaDestino, passo.EstadoDestino));
        }

        /// <summary>
        /// The proposal is first saved again through ActualizaObservacoesProposta without being
        /// submitted. H1 is then listed as part of the proposal but not as in approval; after
        /// submission it is in approval. DocumentoEmAprovacao also gives back the proposal's type,
        /// number and series through its out parameters.
        /// </summary>
        [Fact]
        public void DocumentosEmAprovacao_SoDepoisDeSubmetida()
        {
            using var host = NovoHost();
            string id = Documentos.RegistaProposta(host).ID;
            host.Cct.RemessasBancarias.ActualizaObservacoesProposta(host.Cct.RemessasBancarias.EditaID(id), null);
            var h = host.Cct.HistoricoPropostaPagamento;
            var ids = new List<string> { "H1" };

            Assert.False(h.ExisteEmAprovacao(id));
            Assert.Equal(id, h.DocumentosEmPropostaPagamento(ids).Rows.Cast<System.Data.DataRow>().Single()["IdCabLiq"]);
            Assert.Equal(0, h.DocumentosEmAprovacao(ids).Rows.Count);
            Assert.False(h.DocumentoEmAprovacao("M", "ND", 1, "A", "000", 1, 0, out _, out _, out _));

            host.Cct.RemessasBancarias.SubmeterParaAprovacao(host.Cct.RemessasBancarias.EditaID(id));

            Assert.True(h.ExisteEmAprovacao(id));
            Assert.Equal(1, h.DocumentosEmAprovacao(ids).Rows.Count);
            Assert.True(h.DocumentoEmAprovacao("M", "ND", 1, "A", "000", 1, 0, out string tipoDoc, out int numDoc, out string serie));
            Assert.Equal(("PP", 1, "A"), (tipoDoc, numDoc, serie));
        }

        /// <summary>
        /// The second table of the data set holds the notes of every step. It is sorted before the
        /// comparison so the row order does not matter. DaHistoricoLinhas gives the two notes on
        /// H1, exposed as ObservacoesLinha.
        /// </summary>
        [Fact]
        public void DaHistorico_DaOsPassosEAsNotasDaProposta()
        {
            using var host = NovoHost();
            string id = Documentos.RegistaProposta(host).ID;
            host.Cct.HistoricoPropostaPagamento.Actualiza(Passo(id, 0));
            host.Cct.HistoricoPropostaPagamento.Actualiza(Passo(id, 1));

            StdBELista lista = host.Cct.HistoricoPropostaPagamento.DaHistorico(id);
            StdBELista linhas = host.Cct.HistoricoPropostaPagamento.DaHistoricoLinhas(id, "H1");

            Assert.Equal(2, lista.NumLinhas());
            Assert.Equal("P0", lista.Valor("Id"));
            Assert.Equal(new[] { "P0", "P1" }, lista.DataSet.Tables[1].Rows.Cast<System.Data.DataRow>().Select(r => (string)r["IdHistoricoProposta"]).OrderBy(s => s).ToArray());
            Assert.Equal(2, linhas.NumLinhas());
            Assert.Equal("Nota 0", linhas.Valor("ObservacoesLinha"));
        }

        /// <summary>
        /// Submission gives step 0 (APR) and rejection gives step 1 (REJ). Searching by account and
        /// state finds step 0 for CCC/APR and null for CCC/PEN, since no step targets PEN.
        /// </summary>
        [Fact]
        public void EditaPrimeiroEUltimoNumTranferencia_DaOPrimeiroEOUltimoPasso()
        {
            using var host = NovoHost();
            string id = Submetida(host);
            var h = host.Cct.HistoricoPropostaPagamento;
            h.RejeitarPropostaPagamento(id, "PP", "Valor errado");

            Assert.Equal(("APR", 0), (h.EditaPrimeiroNumTranferencia(id).EstadoDestino, h.EditaPrimeiroNumTranferencia(id).NumTranferencia));
            Assert.Equal(("REJ", 1), (h.EditaUltimoNumTranferencia(id).EstadoDestino, h.EditaUltimoNumTranferencia(id).NumTranferencia));
            Assert.Equal(0, h.EditaUltimoNumTranferenciaContaEstado(id, "CCC", "APR").NumTranferencia);
            Assert.Null(h.EditaUltimoNumTranferenciaContaEstado(id, "CCC", "PEN"));
        }

        /// <summary>
        /// Attributes are written and read by step ID, one field at a time and as a list. The by-ID
        /// and plain variants read the same stored row.
        /// </summary>
        [Fact]
        public void Atributos_LeEGravamCamposDoPasso()
        {
            using var host = NovoHost();
            string id = Documentos.RegistaProposta(host).ID;
            host.Cct.HistoricoPropostaPagamento.Actualiza(Passo(id, 0));
            var h = host.Cct.HistoricoPropostaPagamento;
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "MotivoRejeicao", Valor = "Duplicada" });

            h.ActualizaValorAtributoId("P0", "Utilizador", "rui2");
            h.ActualizaValorAtributosId("P0", campos);

            Assert.Equal("rui2", h.DaValorAtributoId("P0", "Utilizador"));
            Assert.Equal("Duplicada", h.DaValorAtributosId("P0", new[] { "MotivoRejeicao" })["MotivoRejeicao"].Valor);
            Assert.Equal("APR", h.DaValorAtributo("P0", "EstadoDestino"));
            Assert.Equal(id, h.DaValorAtributos("P0", new[] { "IdCabLiq" })["IdCabLiq"].Valor);
        }

        /// <summary>
        /// The test adds a user column to RubricasCCT and expects it to be the only field
        /// DaDefCamposUtil reports, which shows the definitions are read from that table.
        /// </summary>
        [Fact]
        public void DaDefCamposUtil_DaOsCamposDoUtilizadorDasRubricas()
        {
            using var host = NovoHost();
            host.BaseDados.Executa("ALTER TABLE RubricasCCT ADD CDU_Centro TEXT");

            Assert.Equal(new[] { "CDU_Centro" }, host.Cct.HistoricoPropostaPagamento.DaDefCamposUtil().Select(c => c.Nome).ToArray());
        }
    }
}
