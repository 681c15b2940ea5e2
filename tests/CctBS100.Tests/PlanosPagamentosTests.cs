/*
 * Tests for the payment-plan service, which spreads the pending amounts of debit-note documents
 * over new instalments. The usual path runs in this order. AdicionaDocPlanoPagamentos gathers
 * documents into a CctBEPlanoPagamentos, and CalculaPagamentosDocumento builds its lines with
 * their pending items. Actualiza records the plan and links the documents' history rows, and
 * Processar replaces each document's pending item with the plan's instalments. Remove and RemoveID
 * undo that. Tests seed documents with Documento, chain the service calls through NovoPlano,
 * Calcula and Processado, then check both the plan object and the tables.
 */
using System;
using System.Linq;
using CctBE100;
using ICctBS100;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    public class PlanosPagamentosTests
    {
        /// <summary>
        /// The first due date of the calculated plans. It is a month end, so the monthly tests show
        /// month ends being kept (29 Feb, 31 Mar).
        /// </summary>
        private static readonly DateTime Primeira = new DateTime(2024, 1, 31);

        private static Host NovoHost()
        {
            var host = new Host();
            host.Insere("Moedas", "Moeda", "EUR", "DecArredonda", 2);
            // The ND document type with state PEN, which the documents made by Documento refer to.
            host.Insere("DocumentosCCT", "Documento", "ND", "Natureza", "D", "Estado", "PEN");
            return host;
        }

        // A debit note's first instalment (of the current account, or of the module given): its history row (id "H<numDoc>", document "DOC<numDoc>")
        // and its pending item (the database makes that of another module's row).
        private static void Documento(Host host, int numDoc, double valor, double? pendente = null, string modulo = "M")
        {
            // The due date is 30 days after 10 Jan, which is 9 Feb 2024. The treasury afectation
            // test expects that date on every line.
            var data = new DateTime(2024, 1, 10);
            host.Insere("Historico", "Id", "H" + numDoc, "IdDoc", "DOC" + numDoc, "Filial", "000", "Modulo", modulo, "TipoDoc", "ND", "Serie", "2024",
                "NumDocInt", numDoc, "NumDoc", numDoc.ToString(), "NumPrestacao", 1, "NumTransferencia", 0, "TipoEntidade", "C", "Entidade", "C1",
                "Moeda", "EUR", "TipoConta", "CCC", "EstadoActual", "PEN", "ValorTotal", valor, "DataDoc", data, "DataVenc", data.AddDays(30), "ModoPag", "TRF");
            // The pendente argument lets a test start with part of the document already settled,
            // for example a 300 total with 250 pending.
            if (modulo == "M") host.Insere("Pendentes", "IdHistorico", "H" + numDoc, "Filial", "000", "Modulo", "M", "TipoDoc", "ND", "Serie", "2024", "NumDocInt", numDoc,
                "NumDoc", numDoc.ToString(), "NumPrestacao", 1, "NumTransferencia", 0, "TipoEntidade", "C", "Entidade", "C1", "Moeda", "EUR", "TipoConta", "CCC",
                "Estado", "PEN", "ValorTotal", valor, "ValorPendente", pendente ?? valor, "DataDoc", data, "DataVenc", data.AddDays(30), "DataPrevTes", data.AddDays(30), "ModoPag", "TRF");
        }

        private static double Num(Host host, string sql, params object[] valores)
        {
            return Convert.ToDouble(host.Valor(sql, valores));
        }

        private static CctBEPlanoPagamentos NovoPlano(ICctBSPlanosPagamentos servico, params string[] idsHistorico)
        {
            var plano = new CctBEPlanoPagamentos();
            foreach (string id in idsHistorico)
            {
                // Passes the plan by ref and adds the documents in the order given. That order
                // decides which document's amount the lines take first.
                servico.AdicionaDocPlanoPagamentos(ref plano, id, "PEN");
            }
            return plano;
        }

        private static CctBEPlanoPagamentos Calcula(ICctBSPlanosPagamentos servico, int ocorrencias, params string[] idsHistorico)
        {
            // Monthly recurrence, dates set by due date, Primeira as the first date, and the given
            // number of occurrences.
            return servico.CalculaPagamentosDocumento(NovoPlano(servico, idsHistorico), Primeira, CctBETipos.EnumTipoAfectacaoPlanoPagamentos.DataVencimento, CctBETipos.EnumRecorrenciaPlanoPagamentos.Mensal, ocorrencias);
        }

        // Records and processes a plan over the documents; answers the plan as saved.
        private static CctBEPlanoPagamentos Processado(ICctBSPlanosPagamentos servico, int ocorrencias, params string[] idsHistorico)
        {
            var plano = Calcula(servico, ocorrencias, idsHistorico);
            string avisos = "";
            servico.Actualiza(plano, true, ref avisos);
            return plano;
        }

        private static double[] Pendentes(Host host, int numDoc)
        {
            // Pending values of every row with that document number, in instalment order, whatever
            // their module or history id.
            return host.BaseDados.ConsultaParametros("SELECT ValorPendente FROM Pendentes WHERE NumDocInt = @p1 ORDER BY NumPrestacao", numDoc).Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToDouble(r[0])).ToArray();
        }

        [Fact]
        public void AdicionaDocPlanoPagamentos_PorIdHistoricoTrazOPendenteDoDocumento()
        {
            using var host = NovoHost();
            Documento(host, 1, 300, 250);
            Documento(host, 2, 100);
            var servico = host.Cct.PlanosPagamentos;
            // H1 brings in 250, its pending value, not its 300 total.
            var plano = Calcula(servico, 2, "H1");

            // Adding a document after the calculation drops the lines already built and adds H2's
            // 100, so the total becomes 250 + 100 = 350.
            servico.AdicionaDocPlanoPagamentos(ref plano, "H2", "PEN");

            Assert.Equal(("C", "C1", "EUR", 350.0), (plano.TipoEntidade, plano.Entidade, plano.Moeda, plano.Total));
            Assert.Equal(0, plano.Linhas.NumItens);
            var doc = plano.Documentos.GetEdita(1);
            Assert.Equal(("DOC1", "H1", 1, "CCC", 300.0, 250.0), (doc.IdDocumento, doc.IdHistorico, doc.NumPrestacao, doc.TipoConta, doc.ValorTotal, doc.ValorPendente));
        }

        [Fact]
        public void AdicionaDocPlanoPagamentos_PelaChaveDoPendente()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var plano = new CctBEPlanoPagamentos();

            // The key is module, branch, document type, series, number, instalment 1, transfer 0
            // and account type, followed by the state.
            host.Cct.PlanosPagamentos.AdicionaDocPlanoPagamentos(ref plano, "M", "000", "ND", "2024", 1, 1, 0, "CCC", "PEN");

            Assert.Equal("H1", plano.Documentos.Single().IdHistorico);
            Assert.Equal(300, plano.Total);
        }

        [Fact]
        public void AdicionaDocPlanoPagamentos_RecusaDocumentoNoutroPlano()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            // Saving the plan links H1's history row to it, which is what the next add checks.
            servico.Actualiza(Calcula(servico, 1, "H1"));
            var plano = new CctBEPlanoPagamentos();

            // The add is refused with a plain Exception naming plan 1, and nothing is added to the
            // new plan.
            var erro = Assert.Throws<Exception>(() => servico.AdicionaDocPlanoPagamentos(ref plano, "H1", "PEN"));

            Assert.Equal("O documento encontra-se em Pagamento / Recebimento (1)", erro.Message);
            Assert.Equal(0, plano.Documentos.NumItens);
        }

        [Fact]
        public void PreecheDocsPlanoPagamentos_TrocaOsDocumentosPelosPedidos()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            Documento(host, 2, 100);
            Documento(host, 3, 50);
            var servico = host.Cct.PlanosPagamentos;

            // The given document list replaces H1, and the total is H2's 100 plus H3's 50, which
            // is 150.
            var plano = servico.PreecheDocsPlanoPagamentos(NovoPlano(servico, "H1"), new[] { "H2", "H3" }, new[] { "PEN", "PEN" });

            Assert.Equal(new[] { "H2", "H3" }, plano.Documentos.Select(d => d.IdHistorico).ToArray());
            Assert.Equal(150, plano.Total);
        }

        [Fact]
        public void RemoveDocPlanoPagamento_TiraODocumentoEAsLinhas()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            Documento(host, 2, 100);
            var servico = host.Cct.PlanosPagamentos;
            var plano = Calcula(servico, 2, "H1", "H2");

            // Returns true when it removes H1 and false for an id that is not in the plan.
            Assert.True(servico.RemoveDocPlanoPagamento(ref plano, "H1"));
            Assert.False(servico.RemoveDocPlanoPagamento(ref plano, "H9"));

            Assert.Equal("H2", plano.Documentos.Single().IdHistorico);
            Assert.Equal(100, plano.Total);
            // Removing a document also clears the calculated lines.
            Assert.Equal(0, plano.Linhas.NumItens);
        }

        [Fact]
        public void CalculaPagamentosDocumento_DivideEmPrestacoesIguaisMensais()
        {
            using var host = NovoHost();
            Documento(host, 1, 100);

            var plano = Calcula(host.Cct.PlanosPagamentos, 3, "H1");

            var linhas = plano.Linhas.ToList();
            Assert.Equal(new[] { 1, 2, 3 }, linhas.Select(l => l.NumPagamento).ToArray());
            // The month-end of the first instalment comes back after February.
            Assert.Equal(new[] { Primeira, new DateTime(2024, 2, 29), new DateTime(2024, 3, 31) }, linhas.Select(l => l.DataVenc).ToArray());
            Assert.Equal(linhas.Select(l => l.DataVenc), linhas.Select(l => l.DataPrevTes));
            var pendentes = linhas.Select(l => l.Pendentes.Single()).ToList();
            // 100 / 3 rounds to 33.33 twice, and the last line takes the rest: 100 − 66.66 =
            // 33.34.
            Assert.Equal(new[] { 33.33, 33.33, 33.34 }, pendentes.Select(p => Math.Round(p.ValorTotal, 2)).ToArray());
            // The new instalments follow the document's last one.
            Assert.Equal(new[] { 2, 3, 4 }, pendentes.Select(p => p.NumPrestacao).ToArray());
            // Each new item points back to the document's instalment 1.
            Assert.All(pendentes, p => Assert.Equal(1, p.NumPrestacaoAnt));
            Assert.All(linhas, l => Assert.Equal("TRF", l.ModoPag));
        }

        [Fact]
        public void CalculaPagamentosDocumento_ValorFixoPassaDeUmDocumentoAoSeguinte()
        {
            using var host = NovoHost();
            Documento(host, 1, 30);
            Documento(host, 2, 220);

            // A fixed value of 100, weekly, with 0 occurrences. The number of lines comes from the
            // total of 30 + 220 = 250, which makes three lines.
            var plano = host.Cct.PlanosPagamentos.CalculaPagamentosDocumento(NovoPlano(host.Cct.PlanosPagamentos, "H1", "H2"), Primeira,
                CctBETipos.EnumTipoAfectacaoPlanoPagamentos.DataVencimento, CctBETipos.EnumRecorrenciaPlanoPagamentos.Semanal, 0, 100);

            var partes = plano.Linhas.Select(l => string.Join(" ", l.Pendentes.Select(p => p.IdDocumento + "=" + p.ValorTotal))).ToArray();
            Assert.Equal(new[] { "DOC1=30 DOC2=70", "DOC2=100", "DOC2=50" }, partes);
            Assert.Equal(new[] { Primeira, Primeira.AddDays(7), Primeira.AddDays(14) }, plano.Linhas.Select(l => l.DataVenc).ToArray());
            // Each piece of DOC2 gets its own instalment number, 2 to 4, following its instalment
            // 1.
            Assert.Equal(new[] { 2, 3, 4 }, plano.Linhas.SelectMany(l => l.Pendentes).Where(p => p.IdDocumento == "DOC2").Select(p => p.NumPrestacao).ToArray());
        }

        [Theory]
        [InlineData(CctBETipos.EnumRecorrenciaPlanoPagamentos.Trimestral, 2024, 4, 30)]
        [InlineData(CctBETipos.EnumRecorrenciaPlanoPagamentos.Semestral, 2024, 7, 31)]
        [InlineData(CctBETipos.EnumRecorrenciaPlanoPagamentos.Anual, 2025, 1, 31)]
        public void CalculaPagamentosDocumento_SegundaPrestacaoSegueARecorrencia(CctBETipos.EnumRecorrenciaPlanoPagamentos recorrencia, int ano, int mes, int dia)
        {
            using var host = NovoHost();
            Documento(host, 1, 100);

            var plano = host.Cct.PlanosPagamentos.CalculaPagamentosDocumento(NovoPlano(host.Cct.PlanosPagamentos, "H1"), Primeira,
                CctBETipos.EnumTipoAfectacaoPlanoPagamentos.DataVencimento, recorrencia, 2);

            // 31 Jan plus 3 months falls on 30 Apr, the last day of that month. Plus 6 months
            // gives 31 Jul, and plus a year gives 31 Jan 2025.
            Assert.Equal(new DateTime(ano, mes, dia), plano.Linhas.GetEdita(2).DataVenc);
        }

        [Fact]
        public void CalculaPagamentosDocumento_AfectandoATesourariaMantemOVencimentoDoDocumento()
        {
            using var host = NovoHost();
            Documento(host, 1, 100);

            // With afectation value 1 the plan's dates go into DataPrevTes only.
            var plano = host.Cct.PlanosPagamentos.CalculaPagamentosDocumento(NovoPlano(host.Cct.PlanosPagamentos, "H1"), Primeira,
                (CctBETipos.EnumTipoAfectacaoPlanoPagamentos)1, CctBETipos.EnumRecorrenciaPlanoPagamentos.Mensal, 2);

            Assert.Equal(new[] { Primeira, new DateTime(2024, 2, 29) }, plano.Linhas.Select(l => l.DataPrevTes).ToArray());
            // DataVenc stays at the document's 10 Jan + 30 days, which is 9 Feb, on every line.
            Assert.All(plano.Linhas, l => Assert.Equal(new DateTime(2024, 2, 9), l.DataVenc));
        }

        [Fact]
        public void Actualiza_GravaPlanoELigaOHistoricoDosDocumentos()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            var plano = Calcula(servico, 3, "H1");

            servico.Actualiza(plano);

            Assert.Equal(1, plano.NumPlano);
            Assert.Equal(1, Num(host, "SELECT Estado FROM CabecPlanosPagamentos WHERE Id = @p1", plano.Id));
            Assert.Equal(300, Num(host, "SELECT Total FROM CabecPlanosPagamentos WHERE Id = @p1", plano.Id));
            Assert.Equal(100, Num(host, "SELECT Valor FROM LinhasPlanosPagamentos WHERE IdPlano = @p1 AND NumPagamento = 2", plano.Id));
            // There is one PendentesPlanosPagamentos row per planned instalment, three here.
            Assert.Equal(3, Num(host, "SELECT COUNT(*) FROM PendentesPlanosPagamentos WHERE IdPlano = @p1", plano.Id));
            Assert.Equal(plano.Id, host.Valor("SELECT IdPlano FROM Historico WHERE Id = 'H1'"));
            // Only recorded: the document's pending item is as it was.
            Assert.Equal(new[] { 300.0 }, Pendentes(host, 1));
        }

        [Fact]
        public void Actualiza_NumeroJaUsadoPassaAoSeguinteComAviso()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            Documento(host, 2, 100);
            var servico = host.Cct.PlanosPagamentos;
            servico.Actualiza(Calcula(servico, 1, "H1"));
            var plano = Calcula(servico, 1, "H2");
            // Forces a number that the first plan already holds.
            plano.NumPlano = 1;
            string avisos = "";

            // Instead of failing, Actualiza moves to the next free number and reports it as
            // warning GCP 16861 with that number.
            servico.Actualiza(plano, ref avisos);

            Assert.Equal(2, plano.NumPlano);
            Assert.Equal("GCP 16861: 2", avisos.Trim());
            // Attribute reads by number 2 now reach this plan.
            Assert.Equal(plano.Id, servico.DaValorAtributo(2, "Id"));
        }

        [Fact]
        public void ValidaActualizacao_RecusaPlanoSemLinhas()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            var plano = NovoPlano(servico, "H1");
            string erros = "";

            // A plan with documents but no lines fails validation with this message in erros.
            // Actualiza throws the same text and writes no header.
            Assert.False(servico.ValidaActualizacao(plano, ref erros));
            Assert.Equal("Não é possível gravar um plano de pagamentos sem linhas.", erros.Trim());
            var erro = Assert.Throws<ExpectedException>(() => servico.Actualiza(plano));
            Assert.Contains("sem linhas", erro.Message);
            Assert.Equal(0, Num(host, "SELECT COUNT(*) FROM CabecPlanosPagamentos"));
        }

        [Fact]
        public void ValidaActualizacao_RecusaPlanoProcessado()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            Processado(servico, 2, "H1");
            var plano = servico.Edita(1);
            plano.Linhas.GetEdita(1).ModoPag = "CHQ";
            string erros = "";

            // A processed plan is refused even when the only change is a line's payment mode.
            Assert.False(servico.ValidaActualizacao(plano, ref erros));

            Assert.Equal("O plano de pagamentos já foi processado e não pode ser alterado.", erros.Trim());
        }

        [Fact]
        public void ValidaActualizacao_RecusaDocumentoJaNoutroPlano()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            var primeiro = Calcula(servico, 1, "H1");
            var segundo = Calcula(servico, 2, "H1");
            // Both plans are calculated before either is saved. Saving the first makes H1 belong
            // to plan 1, so the second fails validation and names that plan.
            servico.Actualiza(primeiro);
            string erros = "";

            Assert.False(servico.ValidaActualizacao(segundo, ref erros));

            Assert.Equal("O documento encontra-se em Pagamento / Recebimento (1)", erros.Trim());
        }

        [Fact]
        public void ValidaActualizacao_RecusaDocumentoComPagamentos()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            // A payment header linked to DOC1 is enough to refuse the plan. The message names the
            // document by its type ND and series/number 2024/1.
            host.Insere("CabecDocPagamentos", "DocID", "DOC1");
            var servico = host.Cct.PlanosPagamentos;
            string erros = "";

            Assert.False(servico.ValidaActualizacao(Calcula(servico, 1, "H1"), ref erros));

            Assert.Equal("O documento ND 2024/1 não tem pagamentos associados.", erros.Trim());
        }

        [Fact]
        public void ValidaActualizacao_RecusaNumeroDePagamentoRepetido()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            var plano = Calcula(servico, 2, "H1");
            plano.Linhas.GetEdita(2).NumPagamento = 1;
            string erros = "";

            Assert.False(servico.ValidaActualizacao(plano, ref erros));

            // The line that repeats the number (2) names the line that had it first (1).
            Assert.StartsWith("GCP 20016: 2 1", erros);
            // Actualiza runs the same validation, throws, and leaves no header row.
            Assert.Throws<ExpectedException>(() => servico.Actualiza(plano));
            Assert.Equal(0, Num(host, "SELECT COUNT(*) FROM CabecPlanosPagamentos"));
        }

        [Fact]
        public void Processar_GeraOsPendentesDoPlanoETiraODoDocumento()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            // Records the plan without processing it; Processar then runs on the plan read back by
            // number.
            servico.Actualiza(Calcula(servico, 3, "H1"));
            var plano = servico.Edita(1);
            string avisos = "";

            servico.Processar(plano, ref avisos);

            // After processing, the header state is 3.
            Assert.Equal(3, Num(host, "SELECT Estado FROM CabecPlanosPagamentos WHERE NumPlano = 1"));
            // Three pending items of 100 replace the document's single item of 300.
            Assert.Equal(new[] { 100.0, 100.0, 100.0 }, Pendentes(host, 1));
            // They are instalments 2 to 4, dated as the plan's lines, all in state PEN and tagged
            // with the plan id.
            Assert.Equal(new[] { "2 2024-01-31 PEN", "3 2024-02-29 PEN", "4 2024-03-31 PEN" },
                host.BaseDados.ConsultaParametros("SELECT NumPrestacao, DataVenc, Estado FROM Pendentes WHERE IdPlano = @p1 ORDER BY NumPrestacao", plano.Id).Rows.Cast<System.Data.DataRow>()
                    .Select(r => $"{r[0]} {Convert.ToDateTime(r[1]):yyyy-MM-dd} {r[2]}"));
            // The document's original history row H1 is deleted, and every planned item's history
            // id points to a row that still exists.
            Assert.Equal(0, Num(host, "SELECT COUNT(*) FROM Historico WHERE Id = 'H1'"));
            Assert.Equal(0, Num(host, "SELECT COUNT(*) FROM PendentesPlanosPagamentos p WHERE NOT EXISTS (SELECT 1 FROM Historico h WHERE h.Id = p.IdHistorico)"));
        }

        [Fact]
        public void Processar_RecusaPlanoSemLinhas()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            string avisos = "";

            // Processar on an unsaved plan without lines throws and leaves the 300 pending as it
            // was.
            var erro = Assert.Throws<ExpectedException>(() => host.Cct.PlanosPagamentos.Processar(NovoPlano(host.Cct.PlanosPagamentos, "H1"), ref avisos));

            Assert.Equal("O plano de pagamentos não tem linhas.", erro.Message.Trim());
            Assert.Equal(new[] { 300.0 }, Pendentes(host, 1));
        }

        [Fact]
        public void Processar_DocumentoParcialmenteLiquidadoGuardaOLiquidadoNoHistorico()
        {
            using var host = NovoHost();
            Documento(host, 1, 300, 200);

            Processado(host.Cct.PlanosPagamentos, 2, "H1");

            // The document was 300 with 200 pending, so 100 had already been settled. H1 stays
            // with a ValorTotal of 100 for that settled part.
            Assert.Equal(100, Num(host, "SELECT ValorTotal FROM Historico WHERE Id = 'H1'"));
            // The 200 still pending is split into two items of 100, and H1 keeps no pending item.
            Assert.Equal(new[] { 100.0, 100.0 }, Pendentes(host, 1));
        }

        [Fact]
        public void Processar_DivideAsRetencoesPelosNovosPendentes()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            Retencao(host);
            // A second withholding of the same type, by another entity.
            host.Insere("ResumoRetencao", "IdHistorico", "H1", "EntidadeRetencao", "E2", "TipoEntidadeRetencao", "R", "TipoRendimento", "B", "Valor", 15.0, "Percentagem", 5.0, "Incidencia", 300.0, "TipoRetencao", 0);

            // The withholdings are E1's 30 (10 % of 300) and E2's 15 (5 % of 300).
            var plano = Processado(host.Cct.PlanosPagamentos, 3, "H1");

            Assert.Equal(0, Num(host, "SELECT COUNT(*) FROM ResumoRetencao WHERE IdHistorico = 'H1'"));
            // Each of the three new items gets a third of each withholding: 30 / 3 = 10 and 15 / 3
            // = 5. H1's summary lines are gone.
            Assert.Equal(new[] { 5.0, 5.0, 5.0, 10.0, 10.0, 10.0 }, host.BaseDados.ConsultaParametros("SELECT r.Valor FROM ResumoRetencao r INNER JOIN PendentesPlanosPagamentos p ON p.IdHistorico = r.IdHistorico WHERE p.IdPlano = @p1 ORDER BY r.Valor", plano.Id)
                .Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToDouble(r[0])).ToArray());
            // The pending withholding across all items adds up to 30 + 15 = 45.
            Assert.Equal(45, Num(host, "SELECT SUM(ValorRetencaoPendente) FROM Pendentes"));
        }

        private static void Retencao(Host host)
        {
            // Sets the history and pending withholding to the summary's 30, so the three records
            // agree.
            host.Insere("ResumoRetencao", "IdHistorico", "H1", "EntidadeRetencao", "E1", "TipoEntidadeRetencao", "R", "TipoRendimento", "B", "Valor", 30.0, "Percentagem", 10.0, "Incidencia", 300.0, "TipoRetencao", 0);
            host.BaseDados.ExecutaParametros("UPDATE Historico SET ValorRetencao = 30 WHERE Id = 'H1'");
            host.BaseDados.ExecutaParametros("UPDATE Pendentes SET ValorRetencao = 30, ValorRetencaoPendente = 30 WHERE IdHistorico = 'H1'");
        }

        [Fact]
        public void ExistemLiquidacoesPlano_VeLiquidacoesDosPendentesDoPlano()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            Processado(servico, 2, "H1");
            // A REC settlement document type and a settlement header that is not cancelled, but
            // with no lines yet, so there is still no settlement.
            host.Insere("DocumentosCCT", "Documento", "REC", "TipoDocumento", 1);
            host.Insere("CabLiq", "Id", "L1", "Anulado", 0);
            Assert.False(servico.ExistemLiquidacoesPlano(1));

            // A settlement line on instalment 3, the plan's second generated item, is enough for
            // settlements to be reported.
            host.Insere("LinhasLiq", "Id", "LL1", "IdCabLiq", "L1", "TipoDoc", "REC", "ModuloOrig", "M", "TipoDocOrig", "ND", "NumDocOrigInt", 1, "FilialOrig", "000",
                "SerieOrig", "2024", "NumPrestacao", 3, "NumTransferencia", 0, "PendenteGerado", 0);

            Assert.True(servico.ExistemLiquidacoesPlano(1));
        }

        [Fact]
        public void Edita_CarregaOPlanoComDocumentosLinhasEPendentes()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            var gravado = Calcula(servico, 3, "H1");
            servico.Actualiza(gravado);

            var plano = servico.Edita(1);

            Assert.Equal((gravado.Id, "C1", 300.0), (plano.Id, plano.Entidade, plano.Total));
            Assert.Equal("H1", plano.Documentos.Single().IdHistorico);
            Assert.Equal(new[] { 1, 2, 3 }, plano.Linhas.Select(l => l.NumPagamento).ToArray());
            Assert.Equal((4, 100.0, new DateTime(2024, 3, 31)), (plano.Linhas.GetEdita(3).Pendentes.Single().NumPrestacao, plano.Linhas.GetEdita(3).Valor, plano.Linhas.GetEdita(3).DataVenc));
            // EditaID with the plan id loads the same plan.
            Assert.Equal(1, servico.EditaID(gravado.Id).NumPlano);
        }

        [Fact]
        public void Existe_PorNumeroEPorIdEProximoNumero()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            // With no plan saved, the next number is 1.
            Assert.Equal(1, servico.DaProximoNumPlano());
            var plano = Calcula(servico, 1, "H1");
            servico.Actualiza(plano);

            Assert.True(servico.Existe(1));
            Assert.False(servico.Existe(2));
            Assert.True(servico.ExisteID(plano.Id));
            Assert.False(servico.ExisteID("X"));
            Assert.Equal(2, servico.DaProximoNumPlano());
        }

        [Fact]
        public void PlanoDoDocumento_NumeroEExistencia()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            Documento(host, 2, 100);
            var servico = host.Cct.PlanosPagamentos;
            servico.Actualiza(Calcula(servico, 1, "H1"));

            // Document 1 is in plan 1; document 2 is in no plan, which comes back as -1.
            Assert.Equal((1, -1), (servico.DaPlanoPagamentosDoc("000", "M", "ND", "2024", 1, 1), servico.DaPlanoPagamentosDoc("000", "M", "ND", "2024", 2, 1)));
            Assert.Equal((true, false), (servico.ExistePlanoPagamentosDoc("000", "M", "ND", "2024", 1), servico.ExistePlanoPagamentosDoc("000", "M", "ND", "2024", 2)));
            Assert.Equal((true, false), (servico.ExistePlanoPagamentosDocId("DOC1"), servico.ExistePlanoPagamentosDocId("DOC2")));
            // There is no processed plan yet, so the answer is -1 until Processar runs.
            Assert.Equal(-1, servico.DaNumPlanoPagamentosProcessadoDoc("000", "M", "ND", "2024", 1));

            string avisos = "";
            servico.Processar(servico.Edita(1), ref avisos);

            Assert.Equal(1, servico.DaNumPlanoPagamentosProcessadoDoc("000", "M", "ND", "2024", 1));
        }

        [Fact]
        public void ProcessarERemove_PlanoDeUmaFacturaDeVendas()
        {
            using var host = NovoHost();
            host.Insere("DocumentosVenda", "Documento", "ND", "Estado", "PEN");
            // DocumentosVenda holds the ND type for the sales module V.
            Documento(host, 1, 400, modulo: "V");
            var servico = host.Cct.PlanosPagamentos;
            servico.Actualiza(Calcula(servico, 2, "H1"));
            string avisos = "";

            servico.Processar(servico.Edita(1), ref avisos);

            // The 400 is split into instalments 2 and 3 of 200, each with DataPrevTes set to the
            // plan's dates.
            Assert.Equal(new[] { "2 200 2024-01-31", "3 200 2024-02-29" }, host.BaseDados.ConsultaParametros("SELECT NumPrestacao, ValorPendente, DataPrevTes FROM Pendentes ORDER BY NumPrestacao")
                .Rows.Cast<System.Data.DataRow>().Select(r => $"{r[0]} {r[1]} {Convert.ToDateTime(r[2]):yyyy-MM-dd}"));
            Assert.Equal(0, Num(host, "SELECT COUNT(*) FROM Historico WHERE Id = 'H1'"));

            // Removing the processed plan by number restores a single pending item of 400 and one
            // history row.
            servico.Remove(1);

            Assert.Equal(new[] { 400.0 }, Pendentes(host, 1));
            Assert.Equal(1, Num(host, "SELECT COUNT(*) FROM Historico"));
        }

        [Fact]
        public void Valores_PendenteELiquidadoDoPlanoEDosDocumentos()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            var plano = Processado(servico, 3, "H1");
            // A settlement of 40 on the plan's second instalment (the document's instalment 3).
            host.BaseDados.ExecutaParametros("UPDATE Pendentes SET ValorPendente = 60 WHERE NumPrestacao = 3");

            // The plan's item for instalment 3 reads the 60 just written to Pendentes.
            Assert.Equal(60, servico.DaValorPendenteDocPlano("DOC1", plano.Id, 0, 3));
            // Counted from instalment 1, the document still has 300 minus the 40 settled, which is
            // 260.
            Assert.Equal(260, servico.DaValorPendenteDocPlanoAnterior("DOC1", plano.Id, 0, 1));
            // The plan's own totals still show 300 pending and 0 settled; they do not follow the
            // direct update to Pendentes.
            Assert.Equal((300.0, 0.0), (servico.DaValorPendentePlanoPagamento(plano.Id), servico.DaValorLiquidadoPlanoPagamento(plano.Id)));

            // Recording 60 for instalment 3 moves the plan's totals to 260 pending and 300 − 260 =
            // 40 settled.
            servico.ActualizaValorPendenteDocPlano("DOC1", plano.Id, 0, 3, 60);

            Assert.Equal((260.0, 40.0), (servico.DaValorPendentePlanoPagamento(plano.Id), servico.DaValorLiquidadoPlanoPagamento(plano.Id)));
        }

        [Fact]
        public void Remove_PlanoPorProcessarSoDesligaOHistorico()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            servico.Actualiza(Calcula(servico, 3, "H1"));

            // For an unprocessed plan, its document and item rows are deleted, H1's IdPlano
            // becomes an empty string, and the 300 pending is untouched.
            servico.Remove(1);

            Assert.False(servico.Existe(1));
            Assert.Equal(0, Num(host, "SELECT COUNT(*) FROM PendentesPlanosPagamentos") + Num(host, "SELECT COUNT(*) FROM DocsPlanosPagamentos"));
            Assert.Equal("", host.Valor("SELECT IdPlano FROM Historico WHERE Id = 'H1'"));
            Assert.Equal(new[] { 300.0 }, Pendentes(host, 1));
        }

        [Fact]
        public void RemoveID_PlanoProcessadoRepoeOPendenteEAsRetencoesDoDocumento()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            Retencao(host);
            var servico = host.Cct.PlanosPagamentos;
            var plano = Processado(servico, 3, "H1");

            // RemoveID rebuilds the document's history, so the test reads the row's Id instead of
            // assuming H1.
            servico.RemoveID(plano.Id);

            Assert.False(servico.ExisteID(plano.Id));
            var historico = host.BaseDados.ConsultaParametros("SELECT Id, NumPrestacao, ValorTotal, ValorRetencao FROM Historico").Rows.Cast<System.Data.DataRow>().Single();
            // The document is back to instalment 1, total 300 and withholding 30. It has a PEN
            // item with 300 pending and 30 of pending withholding, and one summary line of 30 on
            // 300.
            Assert.Equal((1, 300.0, 30.0), (Convert.ToInt32(historico["NumPrestacao"]), Convert.ToDouble(historico["ValorTotal"]), Convert.ToDouble(historico["ValorRetencao"])));
            Assert.Equal("PEN", host.Valor("SELECT Estado FROM Pendentes WHERE IdHistorico = @p1", historico["Id"]));
            Assert.Equal((300.0, 30.0), (Num(host, "SELECT ValorPendente FROM Pendentes"), Num(host, "SELECT ValorRetencaoPendente FROM Pendentes")));
            Assert.Equal((30.0, 300.0, 1.0), (Num(host, "SELECT Valor FROM ResumoRetencao WHERE IdHistorico = @p1", historico["Id"]), Num(host, "SELECT Incidencia FROM ResumoRetencao"), Num(host, "SELECT COUNT(*) FROM ResumoRetencao")));
        }

        [Fact]
        public void RemoveID_ComPrestacaoLiquidadaEmParteGuardaOLiquidadoEDevolveORestoAoDocumento()
        {
            using var host = NovoHost();
            Documento(host, 1, 300, 200);
            var servico = host.Cct.PlanosPagamentos;
            var plano = Processado(servico, 2, "H1");
            // The plan split the 200 pending into instalments 2 and 3 of 100; instalment 2 then
            // has 40 settled, leaving 60.
            host.BaseDados.ExecutaParametros("UPDATE Pendentes SET ValorPendente = 60 WHERE NumPrestacao = 2");

            servico.RemoveID(plano.Id);

            // H1's total is back to 300, and its pending item holds what was not settled: 60 + 100
            // = 160.
            Assert.Equal((300.0, 160.0), (Num(host, "SELECT ValorTotal FROM Historico WHERE Id = 'H1'"), Num(host, "SELECT ValorPendente FROM Pendentes WHERE IdHistorico = 'H1'")));
            // The settled 40 stays in a history row for instalment 2.
            Assert.Equal(40, Num(host, "SELECT ValorTotal FROM Historico WHERE NumPrestacao = 2"));
            Assert.Equal(new[] { 160.0 }, Pendentes(host, 1));
        }

        [Fact]
        public void RemoveID_CancelarGuardaOPlanoCanceladoERepoeOPendente()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            var plano = Processado(servico, 3, "H1");

            // With true the plan is kept and marked cancelled, and the document's 300 pending is
            // restored.
            servico.RemoveID(plano.Id, true);

            Assert.True(servico.ExisteID(plano.Id));
            Assert.Equal(1, Num(host, "SELECT Cancelado FROM CabecPlanosPagamentos"));
            Assert.Equal(new[] { 300.0 }, Pendentes(host, 1));
            // DaPlanoPagamentosDoc ignores cancelled plans and answers -1, unless its last
            // argument is true, when it answers 1.
            Assert.Equal((-1, 1), (servico.DaPlanoPagamentosDoc("000", "M", "ND", "2024", 1, 1), servico.DaPlanoPagamentosDoc("000", "M", "ND", "2024", 1, 1, true)));
        }

        [Fact]
        public void ValidaRemocaoID_RecusaPlanoComPlanoPosterior()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            var primeiro = Processado(servico, 2, "H1");
            // The item for instalment 3, made when the first plan was processed, becomes the
            // document of a second plan.
            string gerado = Convert.ToString(host.Valor("SELECT IdHistorico FROM Pendentes WHERE NumPrestacao = 3"));
            var segundo = servico.CalculaPagamentosDocumento(NovoPlano(servico, gerado), Primeira, CctBETipos.EnumTipoAfectacaoPlanoPagamentos.DataVencimento, CctBETipos.EnumRecorrenciaPlanoPagamentos.Mensal, 2);
            servico.Actualiza(segundo);
            string erros = "";

            // The first plan can't be removed while a later plan uses its items. The second plan's
            // document records the first plan in IdPlanoAnt.
            Assert.False(servico.ValidaRemocaoID(primeiro.Id, ref erros));

            Assert.StartsWith("GCP 16892:", erros);
            Assert.Equal(primeiro.Id, segundo.Documentos.Single().IdPlanoAnt);
        }

        [Fact]
        public void RemoveID_RecusaPlanoExecutadoENaoMudaNada()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            var plano = Processado(servico, 2, "H1");
            servico.ActualizaValorAtributoID(plano.Id, "Estado", (int)CctBEPlanoPagamentos.EstadoPlanoPagamento.EPlanoPagamentoExecutado);

            // RemoveID throws, and the plan and its two items of 150 stay.
            var erro = Assert.Throws<ExpectedException>(() => servico.RemoveID(plano.Id));

            Assert.Equal("Não é possível remover planos de pagamentos processados com liquidações.", erro.Message.Trim());
            Assert.True(servico.ExisteID(plano.Id));
            Assert.Equal(new[] { 150.0, 150.0 }, Pendentes(host, 1));
        }

        [Fact]
        public void RemoveChequesDocTesouraria_DesligaOsChequesDasLinhas()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            var plano = Calcula(servico, 2, "H1");
            plano.Linhas.GetEdita(1).IdLinhaTesChq = "LT1";
            plano.Linhas.GetEdita(1).NumeroChq = "1234";
            servico.Actualiza(plano);
            host.Insere("LinhasTesouraria", "Id", "LT1", "IdCabecTesouraria", "CT1");

            // Clears the cheque data of the plan lines whose treasury line belongs to CT1.
            servico.RemoveChequesDocTesouraria("CT1");

            var linha = servico.EditaID(plano.Id).Linhas.GetEdita(1);
            Assert.Equal(("", ""), (linha.IdLinhaTesChq, linha.NumeroChq));
        }

        [Fact]
        public void Atributos_DoPlanoPorNumeroEPorId()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            var plano = Calcula(servico, 1, "H1");
            servico.Actualiza(plano);
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "Utilizador", Valor = "ana" });

            // Attributes can be written and read by plan number or by id, and the Lock reads
            // return the same values.
            servico.ActualizaValorAtributo(1, "Total", 250.0);
            servico.ActualizaValorAtributosID(plano.Id, campos);

            Assert.Equal(250.0, servico.DaValorAtributo(1, "Total"));
            Assert.Equal(250.0, servico.DaValorAtributoLock(1, "Total"));
            Assert.Equal("ana", servico.DaValorAtributoID(plano.Id, "Utilizador"));
            Assert.Equal("ana", servico.DaValorAtributoIDLock(plano.Id, "Utilizador"));
            Assert.Equal("C1", servico.DaValorAtributos(1, "Entidade")["Entidade"].Valor);
            Assert.Equal("C1", servico.DaValorAtributosLock(1, "Entidade")["Entidade"].Valor);
            Assert.Equal(1, servico.DaValorAtributosID(plano.Id, "NumPlano")["NumPlano"].Valor);
            Assert.Equal(1, servico.DaValorAtributosIDLock(plano.Id, "NumPlano")["NumPlano"].Valor);

            // Changes the same field collection and writes it by number.
            campos["Utilizador"].Valor = "rui";
            servico.ActualizaValorAtributos(1, campos);
            servico.ActualizaValorAtributoID(plano.Id, "Moeda", "USD");

            Assert.Equal(("rui", "USD"), (host.Valor("SELECT Utilizador FROM CabecPlanosPagamentos"), host.Valor("SELECT Moeda FROM CabecPlanosPagamentos")));
        }

        [Fact]
        public void Atributos_DaLinhaDoDocumentoEDoPendenteDoPlano()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            var plano = Calcula(servico, 2, "H1");
            servico.Actualiza(plano);
            Assert.Equal("TRF", servico.EditaID(plano.Id).Linhas.GetEdita(1).ModoPag);
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "NumeroChq", Valor = "77" });

            // Line attributes are keyed by plan id and line number. Document attributes add the
            // document id, instalment and transfer, and pending attributes add the line, document,
            // instalment and transfer.
            servico.ActualizaValorAtributoIDLinha(plano.Id, 1, "ModoPag", "CHQ");
            servico.ActualizaValorAtributosIDLinha(plano.Id, 2, campos);
            servico.ActualizaValorAtributoIDDoc(plano.Id, "DOC1", 1, 0, "ModoPag", "NUM");
            servico.ActualizaValorAtributoIDPendente(plano.Id, 2, "DOC1", 3, 0, "Estado", "ATR");

            var lido = servico.EditaID(plano.Id);
            Assert.Equal(("CHQ", "77", "NUM", "ATR"), (lido.Linhas.GetEdita(1).ModoPag, lido.Linhas.GetEdita(2).NumeroChq, lido.Documentos.Single().ModoPag, lido.Linhas.GetEdita(2).Pendentes.Single().Estado));
        }

        [Fact]
        public void DaDefCamposUtil_DoPlanoDasLinhasEDosPendentes()
        {
            using var host = NovoHost();
            host.BaseDados.Executa("ALTER TABLE CabecPlanosPagamentos ADD COLUMN CDU_Contrato TEXT");
            host.BaseDados.Executa("ALTER TABLE LinhasPlanosPagamentos ADD COLUMN CDU_Banco TEXT");
            host.BaseDados.Executa("ALTER TABLE PendentesPlanosPagamentos ADD COLUMN CDU_Nota TEXT");
            var servico = host.Cct.PlanosPagamentos;

            // Each table's CDU_ column is reported only by that table's own definition call.
            Assert.Equal(new[] { "CDU_Contrato" }, servico.DaDefCamposUtil().Cast<StdBEDefCampoUtil>().Select(c => c.Nome).ToArray());
            Assert.Equal(new[] { "CDU_Banco" }, servico.DaDefCamposUtilLinhas().Cast<StdBEDefCampoUtil>().Select(c => c.Nome).ToArray());
            Assert.Equal(new[] { "CDU_Nota" }, servico.DaDefCamposUtilPendentes().Cast<StdBEDefCampoUtil>().Select(c => c.Nome).ToArray());
        }

        [Fact]
        public void Actualiza_ORestoDoArredondamentoFicaPendenteNaUltimaPrestacao()
        {
            using var host = NovoHost();
            Documento(host, 1, 1000);
            var servico = host.Cct.PlanosPagamentos;
            // 1000 over 3 gives 333.33, 333.33 and 333.34.
            var plano = Calcula(servico, 3, "H1");

            servico.Actualiza(plano);

            // The plan's pending total is the full 1000 with nothing settled, so the 0.01 left by
            // rounding sits in the last instalment.
            Assert.Equal((1000.0, 0.0), (servico.DaValorPendentePlanoPagamento(plano.Id), servico.DaValorLiquidadoPlanoPagamento(plano.Id)));
        }

        [Fact]
        public void Processar_DocumentoLibertadoPorRemoverPlanoEntraNoutroPlano()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            // Processing and then removing restores the document's history row, whose Id is read
            // below instead of assuming H1.
            servico.RemoveID(Processado(servico, 3, "H1").Id);

            // The freed document takes a new plan of two instalments: 300 / 2 = 150 each.
            Processado(servico, 2, Convert.ToString(host.Valor("SELECT Id FROM Historico")));

            Assert.Equal(new[] { 150.0, 150.0 }, Pendentes(host, 1));
        }

        [Fact]
        public void ValidaActualizacao_LinhaSemModoPagamentoSoDizIsso()
        {
            using var host = NovoHost();
            Documento(host, 1, 300);
            var servico = host.Cct.PlanosPagamentos;
            var plano = Calcula(servico, 2, "H1");
            plano.Linhas.GetEdita(1).ModoPag = "";
            string erros = "";

            Assert.False(servico.ValidaActualizacao(plano, ref erros));

            Assert.Equal("GCP 20014: 1", erros.Trim());
        }
    }
}
