/*
 * Tests of CctBS's bank remittance service, each on its own in-memory database that NovoHost fills
 * with the rows remittances need. A test records ND documents with Documentos.Regista, builds a
 * remittance with NovaRemessa, adds lines with Adiciona (AdicionaLinha, then edits the line just
 * added) and saves with Actualiza. It then reads CabLiq, LinhasLiq, Pendentes, Historico and the
 * counters through host.Valor. The tests cover how lines are suggested, how remittances are
 * numbered by bank account, how pending items move between states, validations identified by their
 * GCP codes, removal that puts items back, SEPA mandates, and payment proposals sent for approval.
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
    /// Bank remittances (CctBSRemessasBanc) of pending items of customer documents, on documents the test
    /// records first (history rows and pending items in state PEN of account type CCC, a bank account BCO1).
    /// </summary>
    public class RemessasBancariasTests
    {
        /// <summary>
        /// The document date of every remittance NovaRemessa builds; the Edita test expects the
        /// reloaded DataDoc to equal it.
        /// </summary>
        private static readonly DateTime DataRem = new DateTime(2024, 3, 10);

        // Also account CCD, the document type REM (remittances, in the file format given) that takes pending items of CCC/PEN and
        // CCC/REM, payment proposals (PP) and the bank account BCO1 whose last remittance is 4.
        private static Host NovoHost(string formato = "")
        {
            // Builds on Documentos.NovoHost: branch 000, the euro, customer C1, account CCC,
            // document type ND of nature D and current user ana.
            var host = Documentos.NovoHost();
            // CCD is the destination the TransferenciaEstado theory uses to differ from the lines'
            // own account CCC.
            host.Insere("TiposConta", "Conta", "CCD", "Clientes", 1);
            // REM is the default destination state, and COB is the destination of the later
            // remittance in Remove_RecusaComUmaRemessaPosteriorDosMesmosDocumentos.
            foreach (var estado in new[] { "PEN", "REM", "COB" })
            {
                host.Insere("EstadosConta", "TipoConta", "CCC", "Estado", estado);
            }
            // Formato comes from the argument: "SEPA-SDD" in the mandate tests, empty otherwise.
            // The "natureza" validation case turns RespeitaNaturezaRemessa off and expects GCP
            // 9573.
            host.Insere("DocumentosCCT", "Documento", "REM", "TipoDocumento", 5, "RemessaBancaria", 1, "Natureza", "D", "RespeitaNaturezaRemessa", 1, "Formato", formato);
            host.Insere("DocumentosCCContaEstado", "Documento", "REM", "TipoConta", "CCC", "Estado", "PEN");
            // Accepting CCC/REM as well as CCC/PEN is what lets a second remittance take an item
            // that is already remitted, as the removal-refusal test does.
            host.Insere("DocumentosCCContaEstado", "Documento", "REM", "TipoConta", "CCC", "Estado", "REM");
            // With Numerador 0 the first REM document gets NumDoc "1" and leaves the series
            // counter at 1, as Actualiza_GravaARemessa checks.
            host.Insere("SeriesCCT", "TipoDoc", "REM", "Serie", "A", "Numerador", 0, "NumeracaoAutomatica", 1, "DataInicial", new DateTime(2024, 1, 1));
            // Adds the states PRO, APR and REJ and the PP type, which Documentos.RegistaProposta
            // needs.
            Documentos.TipoProposta(host);
            // Counter 4: a remittance with no number asked becomes 5, asking for 4 fails with GCP
            // 17000, and a refused save leaves the counter at 4.
            host.Insere("ContasBancarias", "Banco", "BCO1", "NumeradorRemessas", 4);
            return host;
        }

        /// <summary>
        /// Header of a REM remittance in series A on bank account BCO1, entity type C, destination
        /// account CCC. It is only built, not saved.
        /// </summary>
        private static CctBERemessaBanc NovaRemessa(string estadoDestino = "REM")
        {
            return new CctBERemessaBanc
            {
                Filial = "000", Tipodoc = "REM", Serie = "A", DataDoc = DataRem, ContaBancaria = "BCO1", TipoConta = "C", TipoContaDestino = "CCC",
                EstadoDestino = estadoDestino, Moeda = "EUR", Cambio = 1, CambioMBase = 1, CambioMAlt = 1
            };
        }

        // Adds the pending item of document numDoc in state estado (valor of it) to the remittance, with its due date and mandate.
        private static CctBELinhaRemessaBanc Adiciona(Host host, CctBERemessaBanc rem, int numDoc, double valor, string estado = "PEN", string mandato = "")
        {
            // Takes installment 1 of ND numDoc in the given state. The last argument is the value
            // of the line: AdicionaLinha_SugereALinhaDoPendente shows 60 of a pending 100 becoming
            // ValorRec 60.
            host.Cct.RemessasBancarias.AdicionaLinha(rem, "000", "M", "ND", "A", numDoc, 1, estado, 0, valor);
            // The line just added is the last one. Indexes start at 1, since the first test reads
            // its only line with GetEdita(1).
            var linha = rem.Documentos.GetEdita(rem.Documentos.NumItens);
            // The same due date Documentos.Regista gives the pending item.
            linha.DataVenc = Documentos.DataOrig.AddDays(30);
            // "M1" matches the row InsereMandato writes. "M9" has no row, which the SEPA
            // validation test expects to be refused with GCP 17963.
            linha.Mandato = mandato;
            return linha;
        }

        /// <summary>
        /// Records one remittance from PEN to REM with a line per (numDoc, valor) pair. The
        /// remittance it answers carries the ID, NumDoc and NumeroRemessa the save filled in.
        /// </summary>
        private static CctBERemessaBanc Regista(Host host, params (int numDoc, double valor)[] docs)
        {
            var rem = NovaRemessa();
            foreach (var (numDoc, valor) in docs) Adiciona(host, rem, numDoc, valor);
            host.Cct.RemessasBancarias.Actualiza(rem);
            return rem;
        }

        /// <summary>
        /// Mandate M1 of C1, active, with the SEPA state, limit and validity given. A limit of 0 is
        /// used where the limit plays no part; 80 against a line of 100 gives the excess of 20 that
        /// the limit test expects.
        /// </summary>
        private static void InsereMandato(Host host, string estado, double valorLimite, DateTime validade)
        {
            host.Insere("Mandatos", "Mandato", "M1", "TipoEntidade", "C", "Entidade", "C1", "IBAN", "PT50000100000000000000001", "Estado", estado,
                "ValorLimite", valorLimite, "Activo", 1, "DataValidade", validade);
        }

        /// <summary>
        /// Null when ND numDoc has no pending item in that state, because host.Valor answers null
        /// on no rows. The tests use this to show that an item left a state altogether.
        /// </summary>
        private static object Pendente(Host host, string coluna, string estado, int numDoc = 1)
        {
            return host.Valor("SELECT " + coluna + " FROM Pendentes WHERE TipoDoc = 'ND' AND NumDocInt = @p1 AND Estado = @p2", numDoc, estado);
        }

        /// <summary>
        /// A one-field collection for ActualizaValorAtributos and ActualizaValorAtributosID.
        /// </summary>
        private static StdBECampos Campos(string nome, object valor)
        {
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = nome, Valor = valor });
            return campos;
        }

        private static int NumeradorRemessas(Host host)
        {
            // The counter of BCO1's remittances, which NovoHost starts at 4.
            return Convert.ToInt32(host.Valor("SELECT NumeradorRemessas FROM ContasBancarias WHERE Banco = 'BCO1'"));
        }

        [Fact]
        public void AdicionaLinha_SugereALinhaDoPendente()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            var rem = NovaRemessa();

            // AdicionaLinha answers the same remittance object it was given.
            Assert.Same(rem, host.Cct.RemessasBancarias.AdicionaLinha(rem, "000", "M", "ND", "A", 1, 1, "PEN", 0, 60));

            // The line is filled from the pending item of history row H1: account, entity,
            // currency and rate. Its value is the 60 asked, not the 100 pending.
            var linha = rem.Documentos.GetEdita(1);
            Assert.Equal(1, rem.Documentos.NumItens);
            Assert.Equal(("ND", 1, "A", "1", "M"), (linha.Tipodoc, linha.NumDocInt, linha.Serie, linha.NumDoc, linha.Modulo));
            Assert.Equal(("PEN", "CCC", "C", "C1", "H1"), (linha.Estado, linha.TipoConta, linha.TipoEntidade, linha.Entidade, linha.IDHistorico));
            Assert.Equal((60.0, "EUR", 1.0), (linha.ValorRec, linha.Moeda, linha.Cambio));
        }

        [Fact]
        public void AdicionaLinha_RecusaUmPendenteQueNaoExiste()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);

            // Only a PEN item of ND 1 exists, so asking for it in state REM throws.
            var erro = Assert.Throws<ExpectedException>(() => host.Cct.RemessasBancarias.AdicionaLinha(NovaRemessa(), "000", "M", "ND", "A", 1, 1, "REM", 0));

            Assert.Contains("GCP 9690", erro.Message);
        }

        [Theory]
        [InlineData("CCC", true)]
        [InlineData("CCD", false)]
        public void TransferenciaEstado_SoQuandoTodasAsLinhasFicamNaMesmaConta(string tipoContaDestino, bool esperado)
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            Documentos.Regista(host, 2, 50);
            var rem = NovaRemessa();
            // TransferenciaEstado is expected to be true only when the destination account is CCC,
            // the account of both lines.
            rem.TipoContaDestino = tipoContaDestino;
            Adiciona(host, rem, 1, 100);
            Adiciona(host, rem, 2, 50);

            Assert.Equal(esperado, host.Cct.RemessasBancarias.TransferenciaEstado(rem));
        }

        [Fact]
        public void CalculaCambioMedio_PesaOsCambiosDasLinhasPelosValores()
        {
            using var host = NovoHost();
            host.Insere("Moedas", "Moeda", "USD", "DecArredonda", 2);
            var rem = NovaRemessa();
            rem.Moeda = "USD";
            rem.TotalDoc = 300;
            // The lines are inserted directly, with no pending items behind them.
            rem.Documentos.Insere(new CctBELinhaRemessaBanc { ValorRec = 100, Cambio = 2, CambioMBase = 1, CambioMAlt = 1 });
            rem.Documentos.Insere(new CctBELinhaRemessaBanc { ValorRec = 200, Cambio = 4, CambioMBase = 1, CambioMAlt = 1 });

            host.Cct.RemessasBancarias.CalculaCambioMedio(rem);

            // The expected 3 is TotalDoc over the lines' values divided by their rates: 300 /
            // (100/2 + 200/4) = 300 / 100 = 3. Weighting the rates by value instead would give
            // (200 + 800) / 300 ≈ 3.33.
            Assert.Equal((3.0, 1.0, 1.0), (rem.Cambio, rem.CambioMBase, rem.CambioMAlt));
        }

        [Fact]
        public void DaValoresContaDomiciliacao_DaOIbanEOMandatoActivoDaConta()
        {
            using var host = NovoHost();
            // The account DOM1 of C1 has the same IBAN as the mandate M1 below.
            host.Insere("ContasBancariasEntidades", "TipoEntidade", "C", "Entidade", "C1", "Conta", "DOM1", "IBAN", "PT50000100000000000000001", "SWIFT", "BANKPTPL");
            InsereMandato(host, "RCUR", 0, new DateTime(2026, 12, 31));
            string iban = "", swift = "", mandato = "", estado = "";

            Assert.True(host.Cct.RemessasBancarias.DaValoresContaDomiciliacao("C", "C1", "DOM1", ref iban, ref swift, ref mandato, ref estado));
            Assert.Equal(("PT50000100000000000000001", "BANKPTPL", "M1", "RCUR"), (iban, swift, mandato, estado));
            // DOM2 has no row, so the call answers false.
            Assert.False(host.Cct.RemessasBancarias.DaValoresContaDomiciliacao("C", "C1", "DOM2", ref iban, ref swift, ref mandato, ref estado));
        }

        [Fact]
        public void Actualiza_GravaARemessaEMoveOsPendentesParaOEstadoDeDestino()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            Documentos.Regista(host, 2, 50);

            var rem = Regista(host, (1, 100), (2, 50));

            // NumDoc "1" comes from the series counter (0 + 1) and remittance 5 from BCO1's
            // counter (4 + 1).
            Assert.Equal(("1", 5), (rem.NumDoc, rem.NumeroRemessa));
            Assert.Equal(1L, Documentos.Conta(host, "CabLiq WHERE Id = @p1 AND TipoDoc = 'REM' AND NumDoc = 1 AND NumRemessa = 5 AND TipoEntidade = 'B' AND Entidade = 'BCO1' AND TipoOperacao = 'REM'", rem.ID));
            // Each of the two items gives two lines: one for the origin item (PendenteGerado 0,
            // state PEN) and one for the item it generates (PendenteGerado 1, state REM).
            Assert.Equal(2L, Documentos.Conta(host, "LinhasLiq WHERE IdCabLiq = @p1 AND PendenteGerado = 0 AND Estado = 'PEN'", rem.ID));
            Assert.Equal(2L, Documentos.Conta(host, "LinhasLiq WHERE IdCabLiq = @p1 AND PendenteGerado = 1 AND Estado = 'REM'", rem.ID));
            // The whole item moved, so no PEN row is left for ND 1.
            Assert.Null(Pendente(host, "ValorPendente", "PEN"));
            Assert.Equal(100.0, Pendente(host, "ValorPendente", "REM"));
            Assert.Equal(("BCO1", "5"), (Pendente(host, "ContaBancaria", "REM", 2), Pendente(host, "NumRemessa", "REM", 2)));
            // The remittance's own history row holds the sum of its lines, 100 + 50, with a
            // negative sign.
            Assert.Equal(-150.0, host.Valor("SELECT ValorTotal FROM Historico WHERE IdDoc = @p1", rem.ID));
            Assert.Equal((5, 1), (NumeradorRemessas(host), Convert.ToInt32(host.Valor("SELECT Numerador FROM SeriesCCT WHERE TipoDoc = 'REM' AND Serie = 'A'"))));
        }

        [Fact]
        public void Actualiza_RemessaParcial_DeixaORestoNoEstadoDeOrigem()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);

            // Remits 40 of the 100, splitting the item into 60 left in PEN and 40 in REM.
            Regista(host, (1, 40));

            Assert.Equal((60.0, 40.0), ((double)Pendente(host, "ValorPendente", "PEN"), (double)Pendente(host, "ValorPendente", "REM")));

            // The rest joins the pending item already in the destination state, with the line's domiciliation account.
            var rem = NovaRemessa();
            // Remitting the remaining 60 brings the REM item to 40 + 60 = 100, and it takes DOM1
            // from the line.
            Adiciona(host, rem, 1, 60).ContaDomiciliacao = "DOM1";
            host.Cct.RemessasBancarias.Actualiza(rem);
            Assert.Equal((100.0, "DOM1"), ((double)Pendente(host, "ValorPendente", "REM"), Pendente(host, "ContaDomiciliacao", "REM")));
        }

        [Fact]
        public void Actualiza_NumeraAsRemessasPelaContaBancariaSemRecuarONumerador()
        {
            using var host = NovoHost();
            for (int numDoc = 1; numDoc <= 3; numDoc++) Documentos.Regista(host, numDoc, 10);
            // Saves one remittance of a single document, asking for the number given.
            CctBERemessaBanc Com(int numDoc, int numero)
            {
                var rem = NovaRemessa();
                rem.NumeroRemessa = numero;
                Adiciona(host, rem, numDoc, 10);
                host.Cct.RemessasBancarias.Actualiza(rem);
                return rem;
            }

            // 9 is unused and above the counter (4), so it is granted.
            var dada = Com(1, 9);
            // 9 is now taken, so the second remittance gets 10.
            var usada = Com(2, 9);
            // 7 is unused, so it is granted even though it is below the counter. The counter stays
            // at 10, as the next assertion checks.
            var antiga = Com(3, 7);

            Assert.Equal((9, 10, 7), (dada.NumeroRemessa, usada.NumeroRemessa, antiga.NumeroRemessa));
            Assert.Equal(10, NumeradorRemessas(host));
        }

        [Theory]
        [InlineData("tipo", "GCP 9884")]
        [InlineData("conta", "GCP 17961")]
        [InlineData("numero", "GCP 17000: 4 BCO1")]
        [InlineData("natureza", "GCP 9573")]
        public void ValidaActualizacao_RecusaUmaRemessaInvalida(string defeito, string mensagem)
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            var rem = NovaRemessa();
            Adiciona(host, rem, 1, 100);
            // Each case breaks one thing: ND is not a remittance type, "X" is not an account type,
            // 4 equals BCO1's counter, and the REM type stops respecting nature.
            switch (defeito)
            {
                case "tipo": rem.Tipodoc = "ND"; break;
                case "conta": rem.TipoConta = "X"; break;
                case "numero": rem.NumeroRemessa = 4; break;
                default: host.BaseDados.ExecutaParametros("UPDATE DocumentosCCT SET RespeitaNaturezaRemessa = 0 WHERE Documento = 'REM'"); break;
            }
            string erro = "";

            Assert.False(host.Cct.RemessasBancarias.ValidaActualizacao(rem, ref erro));
            Assert.Contains(mensagem, erro);
        }

        [Fact]
        public void ValidaActualizacaoEX_SEPA_RecusaMandatoInexistenteEAvisaMandatoExpirado()
        {
            // The SEPA-SDD format on the REM type is what brings mandate checks into the
            // validation.
            using var host = NovoHost("SEPA-SDD");
            Documentos.Regista(host, 1, 100);
            Documentos.Regista(host, 2, 50);
            // The mandate is valid only until DataOrig, before the remittance date DataRem, so it
            // has expired.
            InsereMandato(host, "FRST", 0, Documentos.DataOrig);
            var rem = NovaRemessa();
            Adiciona(host, rem, 1, 100, mandato: "M1");
            string erros = "", avisos = "";

            // An expired mandate only warns: the call answers true and the errors stay empty. The
            // warning names the document type, series, number and mandate.
            Assert.True(host.Cct.RemessasBancarias.ValidaActualizacaoEX(rem, ref erros, ref avisos));
            Assert.Equal("", erros);
            Assert.Contains("GCP 17962: ND A 1 M1", avisos);

            // M9 has no mandate row, so this turns into an error and the validation answers false.
            Adiciona(host, rem, 2, 50, mandato: "M9");
            Assert.False(host.Cct.RemessasBancarias.ValidaActualizacaoEX(rem, ref erros, ref avisos, false));
            Assert.Contains("GCP 17963: M9 ND A 2", erros);
        }

        [Fact]
        public void Actualiza_RecusadaNaoGravaNada()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            var rem = NovaRemessa();
            Adiciona(host, rem, 1, 100);
            // XXX is not a state of any account.
            rem.EstadoDestino = "XXX";

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.RemessasBancarias.Actualiza(rem));

            Assert.Contains("GCP 9961", erro.Message);
            // After the refusal no header exists, the item still holds 100 in PEN and BCO1's
            // counter is still 4.
            Assert.Equal(0L, Documentos.Conta(host, "CabLiq"));
            Assert.Equal(100.0, Pendente(host, "ValorPendente", "PEN"));
            Assert.Equal(4, NumeradorRemessas(host));
        }

        [Fact]
        public void Actualiza_SEPA_AvisaOExcessoSobreOValorLimiteDoMandato()
        {
            using var host = NovoHost("SEPA-SDD");
            Documentos.Regista(host, 1, 100);
            // A limit of 80 against a line of 100: the expected warning names the limit, the
            // currency, the mandate and the excess of 20.
            InsereMandato(host, "FRST", 80, new DateTime(2026, 12, 31));
            var rem = NovaRemessa();
            Adiciona(host, rem, 1, 100, mandato: "M1");
            string aviso = "";

            host.Cct.RemessasBancarias.Actualiza(rem, ref aviso);

            Assert.Contains("GCP 17966: 80 EUR M1 20", aviso);
            // The header records the document type's file format.
            Assert.Equal("SEPA-SDD", host.Valor("SELECT FormatoMagnetico FROM CabLiq WHERE Id = @p1", rem.ID));
        }

        [Fact]
        public void Edita_EditaID_EditaNumRemessa_Existe_CarregamARemessaGravada()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            var gravada = Regista(host, (1, 100));
            var r = host.Cct.RemessasBancarias;

            // Loads the same remittance three ways: by branch, type, series and number, by ID, and
            // by bank account and remittance number.
            var rem = r.Edita("000", "REM", "A", 1);
            var porId = r.EditaID(gravada.ID);
            var porNumero = r.EditaNumRemessa("BCO1", 5);

            Assert.Equal((gravada.ID, "REM", "CCC", 5, DataRem, true), (rem.ID, rem.EstadoDestino, rem.TipoContaDestino, rem.NumeroRemessa, rem.DataDoc, rem.EmModoEdicao));
            Assert.Equal(2, rem.Documentos.NumItens);
            var linha = rem.Documentos.GetEdita(1);
            Assert.Equal(("ND", 1, 100.0, false, "PEN"), (linha.Tipodoc, linha.NumDocInt, linha.ValorRec, linha.PendenteGerado, linha.Estado));
            Assert.Equal((gravada.ID, gravada.ID), (porId.ID, porNumero.ID));
            Assert.True(r.Existe("000", "REM", "A", 1));
            Assert.False(r.Existe("000", "REM", "A", 2));
            Assert.True(r.ExisteID(gravada.ID));
            Assert.False(r.ExisteID("X"));
            Assert.True(r.ExisteNumRemessa("BCO1", 5));
            Assert.False(r.ExisteNumRemessa("BCO1", 6));
        }

        // By ID: Remove_DeUmaRemessaSEPAGerada_RepoeOEstadoDosMandatos.
        [Theory]
        [InlineData("chave")]
        [InlineData("numero")]
        public void Remove_DesfazARemessaERepoeOsPendentes(string como)
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            var rem = Regista(host, (1, 100));
            var r = host.Cct.RemessasBancarias;

            // Removes either by branch, type, series and number, or by bank account and remittance
            // number 5.
            bool removida = como == "chave" ? r.Remove("000", "REM", "A", 1, "") : r.RemoveNumRemessa("BCO1", 5);

            Assert.True(removida);
            Assert.Equal(0L, Documentos.Conta(host, "CabLiq"));
            Assert.Equal(0L, Documentos.Conta(host, "LinhasLiq"));
            Assert.Equal(0L, Documentos.Conta(host, "Historico WHERE IdDoc = @p1", rem.ID));
            // Removal deletes the REM item and gives the full 100 back to PEN.
            Assert.Null(Pendente(host, "ValorPendente", "REM"));
            Assert.Equal(100.0, Pendente(host, "ValorPendente", "PEN"));
        }

        // Moving items of C1 (one in part) between two states that count leaves its debt; removing the remittance leaves it too.
        [Fact]
        public void Actualiza_ERemove_DeixamODebitoDaEntidade()
        {
            using var host = NovoHost();
            // Customer C1's TotalDeb starts at 0, and Documentos.Regista writes the pending rows
            // straight into the table.
            Documentos.Regista(host, 1, 200);
            Documentos.Regista(host, 2, 120);
            // Remits 150 of the 200 and all of the 120.
            Regista(host, (1, 150), (2, 120));
            var gravada = host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'");

            host.Cct.RemessasBancarias.Remove("000", "REM", "A", 1, "");

            Assert.Equal((0.0, 0.0), (gravada, host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'")));
        }

        [Fact]
        public void Remove_DeUmaRemessaSEPAGerada_RepoeOEstadoDosMandatos()
        {
            using var host = NovoHost("SEPA-SDD");
            Documentos.Regista(host, 1, 100);
            InsereMandato(host, "FRST", 0, new DateTime(2026, 12, 31));
            var rem = NovaRemessa();
            Adiciona(host, rem, 1, 100, mandato: "M1");
            host.Cct.RemessasBancarias.Actualiza(rem);
            // Marks the remittance as having had its file generated, and ProcessaAlteracaoEstado
            // then moves M1 from FRST to RCUR.
            host.Cct.RemessasBancarias.ActualizaValorAtributoID(rem.ID, "GeradoMagnetico", true);
            host.Cct.Mandatos.ProcessaAlteracaoEstado("M1", rem.ID, "5");
            Assert.Equal("RCUR", host.Valor("SELECT Estado FROM Mandatos WHERE Mandato = 'M1'"));

            // Removing by ID is expected to put M1 back to FRST, clear HistoricoMandatos and give
            // the 100 back to PEN.
            Assert.True(host.Cct.RemessasBancarias.RemoveID(rem.ID));

            Assert.Equal("FRST", host.Valor("SELECT Estado FROM Mandatos WHERE Mandato = 'M1'"));
            Assert.Equal(0L, Documentos.Conta(host, "HistoricoMandatos"));
            Assert.Equal(100.0, Pendente(host, "ValorPendente", "PEN"));
        }

        [Fact]
        public void Remove_RecusaComUmaRemessaPosteriorDosMesmosDocumentos()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            var rem = NovaRemessa();
            Adiciona(host, rem, 1, 100);
            host.Cct.RemessasBancarias.Actualiza(rem);
            // A later remittance takes the same item out of REM into COB.
            var seguinte = NovaRemessa(estadoDestino: "COB");
            Adiciona(host, seguinte, 1, 100, "REM");
            host.Cct.RemessasBancarias.Actualiza(seguinte);
            string erro = "";

            Assert.False(host.Cct.RemessasBancarias.ValidaAnulacaoRemessa(rem.ID, ref erro));
            // The refusal names the later remittance: type REM, number 2, series A.
            Assert.Contains("GCP 5341: REM 2 A", erro);
            var excepcao = Assert.Throws<ExpectedException>(() => host.Cct.RemessasBancarias.Remove("000", "REM", "A", 1, ""));
            Assert.Contains("GCP 5341", excepcao.Message);
            // Both headers remain and the item stays in COB.
            Assert.Equal(2L, Documentos.Conta(host, "CabLiq"));
            Assert.Equal(100.0, Pendente(host, "ValorPendente", "COB"));
        }

        [Fact]
        public void ValidaRemocao_RecusaUmaRemessaQueNaoFoiCarregada()
        {
            using var host = NovoHost();
            string erro = "";

            // Remittance 9 was never recorded. Edita still answers an object, and ValidaRemocao
            // refuses it.
            Assert.False(host.Cct.RemessasBancarias.ValidaRemocao(host.Cct.RemessasBancarias.Edita("000", "REM", "A", 9), ref erro));
            Assert.Contains("GCP 9871", erro);
        }

        [Fact]
        public void SubmeterParaAprovacao_RegistaOPassoEmAprovacaoNaContaEEstadoDoDocumento()
        {
            using var host = NovoHost();
            // The proposal (PP, to PRO) is saved but not yet submitted.
            var proposta = Documentos.RegistaProposta(host);

            host.Cct.RemessasBancarias.SubmeterParaAprovacao(proposta);

            // The proposal has no bank account and keeps remittance number 0.
            Assert.Equal(0, proposta.NumeroRemessa);
            // The history row takes its account and state from the PP type (CCC/APR) and the user
            // from the context.
            Assert.Equal(1L, Documentos.Conta(host, "HistoricoPropostaPagamento WHERE IdCabLiq = @p1 AND NumTranferencia = 0 AND EmAprovacao = 1 AND ContaDestino = 'CCC' AND EstadoDestino = 'APR' AND Utilizador = 'ana'", proposta.ID));
            Assert.Equal(100.0, Pendente(host, "ValorPendente", "PRO"));
        }

        [Fact]
        public void PodeSubmeterParaAprovacao_NaoEnquantoEmAprovacao_SoDepoisDeRejeitada()
        {
            using var host = NovoHost();
            var proposta = Documentos.RegistaProposta(host);
            // After the submission the proposal is reloaded, and both a second submission and a
            // save are refused while it is under approval.
            host.Cct.RemessasBancarias.SubmeterParaAprovacao(proposta);
            var carregada = host.Cct.RemessasBancarias.EditaID(proposta.ID);

            Assert.False(host.Cct.RemessasBancarias.PodeSubmeterParaAprovacao(carregada));
            var erro = Assert.Throws<ExpectedException>(() => host.Cct.RemessasBancarias.SubmeterParaAprovacao(carregada));
            Assert.Contains("já foi submetida para aprovação", erro.Message);
            erro = Assert.Throws<ExpectedException>(() => host.Cct.RemessasBancarias.Actualiza(carregada));
            Assert.Contains("já foi submetida para aprovação", erro.Message);
            Assert.Equal(1L, Documentos.Conta(host, "HistoricoPropostaPagamento"));
            // The same state in another account type, where it does not reject.
            host.Insere("EstadosConta", "TipoConta", "CCA", "Estado", "REJ");

            // The rejection is expected to use CCC's REJ, the state flagged RejeicaoRemessa,
            // rather than the REJ of CCA.
            host.Cct.HistoricoPropostaPagamento.RejeitarPropostaPagamento(proposta.ID, "PP", "Valor errado");

            // Once rejected, the proposal can be submitted again.
            Assert.True(host.Cct.RemessasBancarias.PodeSubmeterParaAprovacao(carregada));
        }

        [Fact]
        public void ActualizaObservacoesProposta_GravaAsNotasSemSubmeter()
        {
            using var host = NovoHost();
            var proposta = Documentos.RegistaProposta(host);
            var notas = new CctBEHistoricoPropostaPagamentoLinhas();
            // A note for the line whose history row is H1.
            notas.Insere(new CctBEHistoricoPropostaPagamentoLinha { IdHistoricoPendente = "H1", Observacoes = "Pagar em abril" });

            host.Cct.RemessasBancarias.ActualizaObservacoesProposta(proposta, notas);

            // The notes are stored in a history row that is not under approval, with one line per
            // pending item.
            string id = (string)host.Valor("SELECT Id FROM HistoricoPropostaPagamento WHERE IdCabLiq = @p1 AND EmAprovacao = 0", proposta.ID);
            Assert.Equal("Pagar em abril", host.Valor("SELECT Observacoes FROM HistoricoPropostaPagamentoLinhas WHERE IdHistoricoProposta = @p1 AND IdHistoricoPendente = 'H1'", id));
            Assert.False(host.Cct.HistoricoPropostaPagamento.ExisteEmAprovacao(proposta.ID));
        }

        [Fact]
        public void Actualiza_DeUmaPropostaComNotas_GravaDeNovoERefazOHistorico()
        {
            using var host = NovoHost();
            var proposta = Documentos.RegistaProposta(host);
            var notas = new CctBEHistoricoPropostaPagamentoLinhas();
            notas.Insere(new CctBEHistoricoPropostaPagamentoLinha { IdHistoricoPendente = "H1", Observacoes = "Pagar em abril" });
            host.Cct.RemessasBancarias.ActualizaObservacoesProposta(proposta, notas);
            string idAntigo = (string)host.Valor("SELECT Id FROM HistoricoPropostaPagamento");
            var carregada = host.Cct.RemessasBancarias.EditaID(proposta.ID);
            // Removes the generated lines from the last one down, so that each removal leaves the
            // indexes still to visit in place.
            for (int i = carregada.Documentos.NumItens; i >= 1; i--)
            {
                if (carregada.Documentos.GetEdita(i).PendenteGerado) carregada.Documentos.Remove(i);
            }
            // Only the origin line is left, now asking for 70 of the 100.
            carregada.Documentos.GetEdita(1).ValorRec = 70;

            // The save rebuilds the history: a single row under a new Id, still carrying the note.
            host.Cct.RemessasBancarias.Actualiza(carregada);

            string idNovo = (string)host.Valor("SELECT Id FROM HistoricoPropostaPagamento WHERE IdCabLiq = @p1", proposta.ID);
            Assert.Equal(1L, Documentos.Conta(host, "HistoricoPropostaPagamento"));
            Assert.NotEqual(idAntigo, idNovo);
            Assert.Equal("Pagar em abril", host.Valor("SELECT Observacoes FROM HistoricoPropostaPagamentoLinhas WHERE IdHistoricoProposta = @p1", idNovo));
            // 70 moves to PRO and 30 stays in PEN, under the same header ID.
            Assert.Equal((30.0, 70.0), ((double)Pendente(host, "ValorPendente", "PEN"), (double)Pendente(host, "ValorPendente", "PRO")));
            Assert.Equal(1L, Documentos.Conta(host, "CabLiq WHERE Id = @p1", proposta.ID));
        }

        [Fact]
        public void Atributos_LeEGravamCamposPorChaveEPorID()
        {
            using var host = NovoHost();
            Documentos.Regista(host, 1, 100);
            var rem = Regista(host, (1, 100));
            var r = host.Cct.RemessasBancarias;

            // Writes one field by key, several by key, one by ID and several by ID. The reads
            // below cover both the plain and the Lock forms.
            r.ActualizaValorAtributo("000", "REM", "A", 1, "Observacoes", "Nota");
            r.ActualizaValorAtributos("000", "REM", "A", 1, Campos("Utilizador", "rui"));
            r.ActualizaValorAtributoID(rem.ID, "EntidadeFinanceira", "");
            r.ActualizaValorAtributosID(rem.ID, Campos("IDDocB2B", "B2B7"));

            Assert.Equal("Nota", r.DaValorAtributo("000", "REM", "A", 1, "Observacoes"));
            Assert.Equal("REM", r.DaValorAtributoLock("000", "REM", "A", 1, "EstadoDestino"));
            Assert.Equal("rui", r.DaValorAtributoID(rem.ID, "Utilizador"));
            Assert.Equal("B2B7", r.DaValorAtributoIDLock(rem.ID, "IDDocB2B"));
            // The multi-field reads answer a collection indexed by field name.
            Assert.Equal("rui", r.DaValorAtributos("000", "REM", "A", 1, "Utilizador", "Observacoes")["Utilizador"].Valor);
            Assert.Equal("Nota", r.DaValorAtributosLock("000", "REM", "A", 1, "Observacoes")["Observacoes"].Valor);
            // NumRemessa reads 5, the number the save gave.
            Assert.Equal(5, r.DaValorAtributosID(rem.ID, "NumRemessa")["NumRemessa"].Valor);
            Assert.Equal("BCO1", r.DaValorAtributosIDLock(rem.ID, "ContaBancaria")["ContaBancaria"].Valor);
        }

        [Fact]
        public void DaDefCamposUtil_DoCabecalhoEDasLinhas()
        {
            using var host = NovoHost();
            // Adds a CDU_ column to the header table and one to the lines table.
            host.BaseDados.Executa("ALTER TABLE CabLiq ADD CDU_Lote TEXT");
            host.BaseDados.Executa("ALTER TABLE LinhasLiq ADD CDU_Referencia TEXT");

            // Expects exactly the added column in each list, with the header's and the lines' kept
            // apart.
            Assert.Equal(new[] { "CDU_Lote" }, host.Cct.RemessasBancarias.DaDefCamposUtil().Select(c => c.Nome).ToArray());
            Assert.Equal(new[] { "CDU_Referencia" }, host.Cct.RemessasBancarias.DaDefCamposUtilLinhas().Select(c => c.Nome).ToArray());
        }
    }
}
