/*
 * Tests the factoring-contract service at host.Cct.ContratosFactoring, with each test getting its
 * own Host. Rows are seeded with host.Insere, and results are checked through the service and
 * through direct SQL. Novo builds an unsaved contract object, while InsereContrato writes a
 * contract row straight to the table. Configuracao and then InserePendente must run before
 * CancelarContrato or TransfereCompraParaFactoring can succeed, because those need the currency,
 * the document types, the series, the parameters and an open pending row. The validation tests
 * break several rules in one input and check that one call reports every message.
 */
using System;
using System.Linq;
using CctBE100;
using CmpBE100;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    public class ContratosFactoringTests
    {
        /// <summary>
        /// The 2024 contract term shared by Novo and by InsereContrato's default year, so dates
        /// read back can be compared against these two values.
        /// </summary>
        private static readonly DateTime Inicio = new DateTime(2024, 1, 1);
        private static readonly DateTime Fim = new DateTime(2024, 12, 31);

        /// <summary>
        /// Builds an unsaved contract for supplier F1 with factor FAC1 over all of 2024, the same
        /// values InsereContrato writes, so it matches a seeded row except where a test changes it.
        /// </summary>
        private static CctBEContratoFactoring Novo(string contrato)
        {
            return new CctBEContratoFactoring
            {
                Contrato = contrato, TipoEntidade = "F", Entidade = "F1", TipoEntidadeFactor = "F", EntidadeFactor = "FAC1",
                DataInicialPrazo = Inicio, DataFinalPrazo = Fim
            };
        }

        /// <summary>
        /// Inserts a contract row directly, without the service's validation; each optional
        /// argument changes one attribute. Example: ano 2023 gives a term from 2023-01-01 to
        /// 2023-12-31, which the date 2024-06-01 falls outside.
        /// </summary>
        private static void InsereContrato(Host host, string contrato, string entidadeFactor = "FAC1", bool inativo = false, int ano = 2024)
        {
            host.Insere("ContratosFactoring", "Contrato", contrato, "TipoEntidade", "F", "Entidade", "F1", "TipoEntidadeFactor", "F", "EntidadeFactor", entidadeFactor,
                "DataInicialPrazo", new DateTime(ano, 1, 1), "DataFinalPrazo", new DateTime(ano, 12, 31), "Inativo", inativo);
        }

        /// <summary>
        /// Four contracts for F1, each differing from C1 in one way: C2 is inactive, C3 has a 2023
        /// term, C4 has factor FAC2; at a mid-2024 date only C1 passes every filter.
        /// </summary>
        private static void InsereContratosDaEntidade(Host host)
        {
            InsereContrato(host, "C1");
            InsereContrato(host, "C2", inativo: true);
            InsereContrato(host, "C3", ano: 2023);
            InsereContrato(host, "C4", entidadeFactor: "FAC2");
        }

        // The company's setup for moving purchases to and from the factor: entities, currency, document types and parameters.
        private static void Configuracao(Host host)
        {
            // EUR is also the currency InserePendente gives the history and pending rows, so the
            // transfers run in the base currency unless a test changes it.
            host.Erp.Contexto.MoedaBase = "EUR";
            host.Insere("Filiais", "Filial", "000", "Local", 1);
            host.Insere("Moedas", "Moeda", "EUR", "DecArredonda", 2, "Compra", 1.0, "Venda", 1.0);
            host.Insere("Fornecedores", "Fornecedor", "F1", "Moeda", "EUR");
            host.Insere("Fornecedores", "Fornecedor", "FAC1", "Moeda", "EUR");
            host.Insere("TiposConta", "Conta", "CF", "Fornecedores", 1);
            host.Insere("EstadosConta", "TipoConta", "CF", "Estado", "PEND");
            host.Insere("EstadosConta", "TipoConta", "CF", "Estado", "FACT");
            host.Insere("DocumentosCompra", "Documento", "VFA", "TipoDocumento", 4, "LigaCC", 1, "TipoConta", "CF", "Estado", "PEND");
            // TF and RF mirror each other: TF takes an account from state PEND to FACT, and RF
            // takes it from FACT back to PEND; the origin state goes to DocumentosCCContaEstado
            // and the destination to DocumentosCCT.
            foreach (var (documento, estadoOrigem, estadoDestino) in new[] { ("TF", "PEND", "FACT"), ("RF", "FACT", "PEND") })
            {
                host.Insere("DocumentosCCT", "Documento", documento, "TipoDocumento", (int)CctBETipos.CctTipoDocumento.ccTipoTransf, "TipoConta", "CF", "Estado", estadoDestino, "Fornecedores", 1);
                host.Insere("DocumentosCCContaEstado", "Documento", documento, "TipoConta", "CF", "Estado", estadoOrigem);
                // Each series starts at numerator 0 with automatic numbering, so the first
                // document issued is number 1, which the tests read in keys TF/1/2024 and
                // RF/1/2024.
                host.Insere("SeriesCCT", "TipoDoc", documento, "Serie", "2024", "Numerador", 0, "NumeracaoAutomatica", 1, "SeriePorDefeito", 1,
                    "DataInicial", new DateTime(2000, 1, 1), "DataFinal", new DateTime(2099, 12, 31));
            }
            // Without this update the factoring document types are undefined, which is the message
            // the validation tests expect when they skip Configuracao.
            host.BaseDados.ExecutaParametros("UPDATE ParametrosCCT SET TipoDocTransfFactoring = 'TF', TipoDocReversaoFactoring = 'RF'");
        }

        // An open purchase invoice VFA 2024/1 of 200, in the state given, held by the entity given.
        private static void InserePendente(Host host, string entidade, string estado, string contrato = "", string modulo = "C", string idPlano = "")
        {
            // The history row and the pending row share Id H1 and document VFA 2024/1; only the
            // pending row carries the holder, state, contract and plan that the tests vary.
            host.Insere("Historico", "Id", "H1", "Modulo", modulo, "TipoDoc", "VFA", "Serie", "2024", "NumDocInt", 1, "NumDoc", "1", "Filial", "000",
                "TipoEntidade", "F", "Entidade", "F1", "TipoConta", "CF", "Moeda", "EUR", "Cambio", 1.0, "CambioMBase", 1.0, "CambioMAlt", 1.0,
                "DataDoc", new DateTime(2024, 3, 15), "DataVenc", new DateTime(2024, 4, 15), "ValorTotal", 200.0);
            host.BaseDados.ExecutaParametros("DELETE FROM Pendentes"); // the one the database made for a purchase's history row: the test's own follows
            host.Insere("Pendentes", "IdHistorico", "H1", "Modulo", modulo, "TipoDoc", "VFA", "Serie", "2024", "NumDocInt", 1, "NumDoc", "1", "Filial", "000",
                "NumPrestacao", 0, "NumTransferencia", 0, "Estado", estado, "TipoConta", "CF", "TipoEntidade", "F", "Entidade", entidade,
                "ContratoFactoring", contrato, "IdPlano", idPlano, "Moeda", "EUR", "Cambio", 1.0, "CambioMBase", 1.0, "CambioMAlt", 1.0,
                "DataDoc", new DateTime(2024, 3, 15), "DataVenc", new DateTime(2024, 4, 15), "ValorTotal", 200.0, "ValorPendente", 200.0);
        }

        /// <summary>
        /// Matches the VFA 2024/1 rows of InserePendente; the date is the caller's, so a test can
        /// place the purchase inside or outside the contract term.
        /// </summary>
        private static CmpBEDocumentoCompra Compra(DateTime data)
        {
            return new CmpBEDocumentoCompra { ID = "D1", Filial = "000", Tipodoc = "VFA", Serie = "2024", NumDoc = 1, TipoEntidade = "F", Entidade = "F1", DataDoc = data, Moeda = "EUR" };
        }

        /// <summary>
        /// Writes through Actualiza and reads back once by raw SQL and once through Edita, so both
        /// the stored column and the loaded object are checked.
        /// </summary>
        [Fact]
        public void Actualiza_GravaContrato()
        {
            using var host = new Host();

            host.Cct.ContratosFactoring.Actualiza(Novo("C1"));

            Assert.Equal("FAC1", host.Valor("SELECT EntidadeFactor FROM ContratosFactoring WHERE Contrato = 'C1'"));
            Assert.Equal(Fim, host.Cct.ContratosFactoring.Edita("C1").DataFinalPrazo);
        }

        /// <summary>
        /// C1 already exists, so Actualiza edits it; a start date in 2025, after the 2024 end date,
        /// and the inactive flag each add a message to the single exception, and the stored start
        /// date stays 2024-01-01, so nothing was written.
        /// </summary>
        [Fact]
        public void Actualiza_RecusaContratoInvalido()
        {
            using var host = new Host();
            InsereContrato(host, "C1");
            CctBEContratoFactoring contrato = Novo("C1");
            contrato.DataInicialPrazo = new DateTime(2025, 1, 1);
            contrato.Inativo = true;

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.ContratosFactoring.Actualiza(contrato));

            Assert.Contains("GCP 14613: C1", erro.Message);
            Assert.Contains("GCP 5017:", erro.Message);
            Assert.Contains("O contrato C1 está inativo.", erro.Message);
            Assert.Equal(Inicio, host.Cct.ContratosFactoring.Edita("C1").DataInicialPrazo);
        }

        /// <summary>
        /// A history row naming C1 counts as a movement; changing both the factor and the end date
        /// gets one message per kind of change, and the stored factor stays FAC1.
        /// </summary>
        [Fact]
        public void Actualiza_RecusaAlterarEntidadesEDatasDeContratoComMovimentos()
        {
            using var host = new Host();
            InsereContrato(host, "C1");
            host.Insere("Historico", "Id", "H1", "ContratoFactoring", "C1");
            CctBEContratoFactoring contrato = host.Cct.ContratosFactoring.Edita("C1");
            contrato.EntidadeFactor = "FAC2";
            contrato.DataFinalPrazo = new DateTime(2025, 12, 31);

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.ContratosFactoring.Actualiza(contrato));

            Assert.Contains("O contrato C1 tem movimentos: não é possível alterar as entidades.", erro.Message);
            Assert.Contains("O contrato C1 tem movimentos: não é possível alterar as datas.", erro.Message);
            Assert.Equal("FAC1", host.Cct.ContratosFactoring.DaValorAtributo("C1", "EntidadeFactor"));
        }

        /// <summary>
        /// The row is inserted with inativo true, so this also checks that the flag is loaded and
        /// not defaulted.
        /// </summary>
        [Fact]
        public void Edita_CarregaContrato()
        {
            using var host = new Host();
            InsereContrato(host, "C1", inativo: true);

            CctBEContratoFactoring contrato = host.Cct.ContratosFactoring.Edita("C1");

            Assert.True(contrato.EmModoEdicao);
            Assert.True(contrato.Inativo);
            Assert.Equal("FAC1", contrato.EntidadeFactor);
            Assert.Equal(Inicio, contrato.DataInicialPrazo);
        }

        [Fact]
        public void Existe_DizSeOContratoExiste()
        {
            using var host = new Host();
            InsereContrato(host, "C1");

            Assert.True(host.Cct.ContratosFactoring.Existe("C1"));
            Assert.False(host.Cct.ContratosFactoring.Existe("C2"));
        }

        /// <summary>
        /// The contract has no history rows, so the removal goes through.
        /// </summary>
        [Fact]
        public void Remove_ApagaContrato()
        {
            using var host = new Host();
            InsereContrato(host, "C1");

            host.Cct.ContratosFactoring.Remove("C1");

            Assert.False(host.Cct.ContratosFactoring.Existe("C1"));
        }

        /// <summary>
        /// The single history row for C1 blocks removal; the exception leaves the contract in
        /// place.
        /// </summary>
        [Fact]
        public void Remove_RecusaContratoComMovimentos()
        {
            using var host = new Host();
            InsereContrato(host, "C1");
            host.Insere("Historico", "Id", "H1", "ContratoFactoring", "C1");

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.ContratosFactoring.Remove("C1"));

            Assert.Contains("O contrato C1 tem movimentos.", erro.Message);
            Assert.True(host.Cct.ContratosFactoring.Existe("C1"));
        }

        /// <summary>
        /// ValidaRemocao returns false and reports the reason through the ref string instead of
        /// throwing.
        /// </summary>
        [Fact]
        public void ValidaRemocao_RecusaContratoInexistente()
        {
            using var host = new Host();
            string erro = "";

            Assert.False(host.Cct.ContratosFactoring.ValidaRemocao("C9", ref erro));

            Assert.Contains("O contrato C9 não existe.", erro);
        }

        /// <summary>
        /// C2 is inserted before C1, yet the first row read is C1, so the list comes back ordered
        /// by contract.
        /// </summary>
        [Fact]
        public void LstContratos_ListaTodosOsContratos()
        {
            using var host = new Host();
            InsereContrato(host, "C2");
            InsereContrato(host, "C1");

            StdBELista lista = host.Cct.ContratosFactoring.LstContratos();

            Assert.Equal(2, lista.NumLinhas());
            Assert.Equal("C1", lista.Valor("Contrato"));
        }

        /// <summary>
        /// At 2024-06-01 the default drops C2 (inactive) and C3 (2023 term); adding factor F FAC1
        /// also drops C4 (FAC2); IncluiInativos brings C2 back, but C3 still fails the date.
        /// </summary>
        [Fact]
        public void ListaContratosFactoringEntidade_FiltraPorPrazoFactorEInativos()
        {
            using var host = new Host();
            InsereContratosDaEntidade(host);
            DateTime data = new DateTime(2024, 6, 1);

            Assert.Equal(new[] { "C1", "C4" }, host.Cct.ContratosFactoring.ListaContratosFactoringEntidade("F", "F1", data).Select(c => c.Contrato).ToArray());
            Assert.Equal(new[] { "C1" }, host.Cct.ContratosFactoring.ListaContratosFactoringEntidade("F", "F1", data, "F", "FAC1").Select(c => c.Contrato).ToArray());
            Assert.Equal(new[] { "C1", "C2", "C4" }, host.Cct.ContratosFactoring.ListaContratosFactoringEntidade("F", "F1", data, IncluiInativos: true).Select(c => c.Contrato).ToArray());
        }

        /// <summary>
        /// With only an inactive 2024 contract and an active 2023 one, no contract qualifies at
        /// 2024-06-01 but C3 does at 2023-06-01, so a contract must be both active and in term on
        /// the date.
        /// </summary>
        [Fact]
        public void EntidadeTemContratosDeFactoring_SoComContratoActivoNaData()
        {
            using var host = new Host();
            InsereContrato(host, "C2", inativo: true);
            InsereContrato(host, "C3", ano: 2023);

            Assert.False(host.Cct.ContratosFactoring.EntidadeTemContratosDeFactoring("F", "F1", new DateTime(2024, 6, 1)));
            Assert.True(host.Cct.ContratosFactoring.EntidadeTemContratosDeFactoring("F", "F1", new DateTime(2023, 6, 1)));
        }

        /// <summary>
        /// C1 and C4 qualify, the same set the unfiltered listing returns.
        /// </summary>
        [Fact]
        public void DaNumeroContratosDeFactoringDaEntidade_ContaOsContratosNaData()
        {
            using var host = new Host();
            InsereContratosDaEntidade(host);

            Assert.Equal(2, host.Cct.ContratosFactoring.DaNumeroContratosDeFactoringDaEntidade("F", "F1", new DateTime(2024, 6, 1)));
        }

        /// <summary>
        /// Rows are matched on ContratoFactoring alone; H3 belongs to C2 and is not counted for C1.
        /// </summary>
        [Fact]
        public void DaNumeroMovimentosEPendentesDoContrato_ContaOsDoContrato()
        {
            using var host = new Host();
            host.Insere("Historico", "Id", "H1", "ContratoFactoring", "C1");
            host.Insere("Historico", "Id", "H2", "ContratoFactoring", "C1");
            host.Insere("Historico", "Id", "H3", "ContratoFactoring", "C2");
            host.Insere("Pendentes", "IdHistorico", "H1", "ContratoFactoring", "C1");

            Assert.Equal(2, host.Cct.ContratosFactoring.DaNumeroMovimentosDoContrato("C1"));
            Assert.Equal(1, host.Cct.ContratosFactoring.DaNumeroPendentesDoContrato("C1"));
        }

        /// <summary>
        /// T1 is newer but cancelled, so T2 is returned; document number 2 matches no line and
        /// gives an empty string rather than null.
        /// </summary>
        [Fact]
        public void DaIDTransferenciaFactoring_DaATransferenciaNaoAnulada()
        {
            using var host = new Host();
            host.Insere("CabLiq", "Id", "T1", "ContratoFactoring", "C1", "Anulado", 1, "DataDoc", new DateTime(2024, 5, 1));
            host.Insere("CabLiq", "Id", "T2", "ContratoFactoring", "C1", "Anulado", 0, "DataDoc", new DateTime(2024, 4, 1));
            foreach (string id in new[] { "T1", "T2" })
            {
                host.Insere("LinhasLiq", "Id", "L" + id, "IdCabLiq", id, "ModuloOrig", "C", "FilialOrig", "000", "TipoDocOrig", "VFA", "NumDocOrigInt", 1, "SerieOrig", "2024", "NumPrestacao", 1);
            }

            Assert.Equal("T2", host.Cct.ContratosFactoring.DaIDTransferenciaFactoring("C", "000", "VFA", 1, "2024"));
            Assert.Equal("", host.Cct.ContratosFactoring.DaIDTransferenciaFactoring("C", "000", "VFA", 2, "2024"));
        }

        /// <summary>
        /// One pending row breaks four rules at once: module M, holder F1 rather than the factor
        /// FAC1, a payment plan reported by its number 7, and no reversal type, since Configuracao
        /// is not run.
        /// </summary>
        [Fact]
        public void ValidaCancelarContrato_RecusaPendentesQueNaoSePodemReverter()
        {
            using var host = new Host();
            InsereContrato(host, "C1");
            host.Insere("CabecPlanosPagamentos", "Id", "P1", "NumPlano", 7);
            InserePendente(host, "F1", "PEND", "C1", "M", "P1");
            string erro = "";

            Assert.False(host.Cct.ContratosFactoring.ValidaCancelarContrato("C1", ref erro));

            Assert.Contains("O pendente VFA 1/2024 não tem um módulo válido para a reversão.", erro);
            Assert.Contains("O pendente VFA 1/2024 é de F F1 e não do factor do contrato de F F1.", erro);
            Assert.Contains("A prestação 0 do pendente VFA 1/2024 está no plano de pagamentos 7.", erro);
            Assert.Contains("O tipo de documento de reversão de factoring não está definido nos parâmetros.", erro);
        }

        /// <summary>
        /// The pending row is held by the factor FAC1 in state FACT; cancelling issues RF/1/2024,
        /// returns the row to F1 in PEND with no contract, and marks C1 inactive.
        /// </summary>
        [Fact]
        public void CancelarContrato_DevolveOsPendentesAEntidadeEInativaOContrato()
        {
            using var host = new Host();
            Configuracao(host);
            InsereContrato(host, "C1");
            InserePendente(host, "FAC1", "FACT", "C1");
            string avisos = "";

            Assert.True(host.Cct.ContratosFactoring.CancelarContrato("C1", ref avisos, out string chave, false));

            Assert.Equal("RF/1/2024", chave);
            Assert.Equal(true, host.Cct.ContratosFactoring.DaValorAtributo("C1", "Inativo"));
            // Reading only rows with ValorPendente <> 0 limits the check to open rows; IFNULL
            // makes a null contract compare equal to the empty string.
            var pendente = host.BaseDados.ConsultaParametros("SELECT Entidade, Estado, IFNULL(ContratoFactoring, ''), ValorPendente FROM Pendentes WHERE ValorPendente <> 0").Rows;
            Assert.Single(pendente.Cast<System.Data.DataRow>());
            Assert.Equal(new object[] { "F1", "PEND", "", 200.0 }, pendente[0].ItemArray);
            Assert.Equal(0, host.Cct.ContratosFactoring.DaNumeroPendentesDoContrato("C1"));
        }

        /// <summary>
        /// History and pending rows are switched to USD after insertion; the RF header must carry
        /// USD, and the 200 returned to F1 is unchanged because the USD rates are 1.
        /// </summary>
        [Fact]
        public void CancelarContrato_ReverteNaMoedaDosPendentes()
        {
            using var host = new Host();
            Configuracao(host);
            host.Insere("Moedas", "Moeda", "USD", "DecArredonda", 2, "Compra", 1.0, "Venda", 1.0);
            InsereContrato(host, "C1");
            InserePendente(host, "FAC1", "FACT", "C1");
            host.BaseDados.ExecutaParametros("UPDATE Historico SET Moeda = 'USD'");
            host.BaseDados.ExecutaParametros("UPDATE Pendentes SET Moeda = 'USD'");
            string avisos = "";

            Assert.True(host.Cct.ContratosFactoring.CancelarContrato("C1", ref avisos, out string chave, false));

            Assert.Equal(("USD", 200.0), (host.Valor("SELECT Moeda FROM CabLiq WHERE TipoDoc = 'RF'"), host.Valor("SELECT ValorPendente FROM Pendentes WHERE Entidade = 'F1' AND Estado = 'PEND'")));
        }

        /// <summary>
        /// Each field is set to break a different rule: inactive contract, entity F2, a 2025 date
        /// outside the 2024 term, document type 1 with LigaCC 0, a withholding line, and no
        /// transfer type because Configuracao is not run.
        /// </summary>
        [Fact]
        public void ValidaTransferenciaDeCompraParaFactoring_RecusaCompraForaDoContrato()
        {
            using var host = new Host();
            host.Insere("DocumentosCompra", "Documento", "VFA", "TipoDocumento", 1, "LigaCC", 0);
            CctBEContratoFactoring contrato = Novo("C1");
            contrato.Inativo = true;
            CmpBEDocumentoCompra compra = Compra(new DateTime(2025, 2, 1));
            compra.Entidade = "F2";
            compra.Retencoes = new CctBEResumoRetencoes { new CctBEResumoRetencao { Valor = 1 } };
            string erro = "";

            Assert.False(host.Cct.ContratosFactoring.ValidaTransferenciaDeCompraParaFactoring(contrato, compra, ref erro));

            Assert.Contains("O contrato de factoring C1 está inativo.", erro);
            Assert.Contains("A entidade do documento (F F2) não corresponde à entidade do contrato (F F1).", erro);
            Assert.Contains("A data do documento de compra não está dentro do período do contrato de factoring.", erro);
            Assert.Contains("O tipo de documento VFA não é financeiro.", erro);
            Assert.Contains("O tipo de documento VFA não liga a contas correntes.", erro);
            Assert.Contains("O documento de compra tem retenções.", erro);
            Assert.Contains("O tipo de documento de transferência para factoring não está definido nos parâmetros.", erro);
        }

        /// <summary>
        /// The pending row starts with F1 in PEND and no contract; after TF/1/2024 it is held by
        /// FAC1 in FACT under C1, and that counts as one movement. The purchase date has a time of
        /// day but is still inside the term.
        /// </summary>
        [Fact]
        public void TransfereCompraParaFactoring_PassaOsPendentesParaOFactor()
        {
            using var host = new Host();
            Configuracao(host);
            InsereContrato(host, "C1");
            InserePendente(host, "F1", "PEND");
            string avisos = "";

            Assert.True(host.Cct.ContratosFactoring.TransfereCompraParaFactoring(host.Cct.ContratosFactoring.Edita("C1"), Compra(new DateTime(2024, 3, 15, 10, 30, 0)), ref avisos, out string chave, false));

            Assert.Equal("TF/1/2024", chave);
            var pendente = host.BaseDados.ConsultaParametros("SELECT Entidade, Estado, ContratoFactoring, ValorPendente FROM Pendentes WHERE ValorPendente <> 0").Rows;
            Assert.Single(pendente.Cast<System.Data.DataRow>());
            Assert.Equal(new object[] { "FAC1", "FACT", "C1", 200.0 }, pendente[0].ItemArray);
            Assert.Equal(1, host.Cct.ContratosFactoring.DaNumeroPendentesDoContrato("C1"));
            Assert.Equal(1, host.Cct.ContratosFactoring.DaNumeroMovimentosDoContrato("C1"));
            // The transfer header found from the VFA 1/2024 document must itself name C1.
            string id = host.Cct.ContratosFactoring.DaIDTransferenciaFactoring("C", "000", "VFA", 1, "2024");
            Assert.Equal("C1", host.Valor("SELECT ContratoFactoring FROM CabLiq WHERE Id = @p1", id));
        }

        /// <summary>
        /// Single and multiple setters write columns by name; the later reads, including the Lock
        /// variants, must see both writes.
        /// </summary>
        [Fact]
        public void DaValorAtributos_LeEActualizaCampos()
        {
            using var host = new Host();
            InsereContrato(host, "C1");

            host.Cct.ContratosFactoring.ActualizaValorAtributo("C1", "Inativo", true);
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "EntidadeFactor", Valor = "FAC2" });
            host.Cct.ContratosFactoring.ActualizaValorAtributos("C1", campos);

            Assert.Equal(true, host.Cct.ContratosFactoring.DaValorAtributo("C1", "Inativo"));
            Assert.Equal("FAC2", host.Cct.ContratosFactoring.DaValorAtributos("C1", "EntidadeFactor", "Entidade")["EntidadeFactor"].Valor);
            Assert.Equal("F1", host.Cct.ContratosFactoring.DaValorAtributoLock("C1", "Entidade"));
            Assert.Equal(Fim, host.Cct.ContratosFactoring.DaValorAtributosLock("C1", "DataFinalPrazo")["DataFinalPrazo"].Valor);
        }

        /// <summary>
        /// Adding a CDU_ column to ContratosFactoring is enough for both user-field listings to
        /// report it.
        /// </summary>
        [Fact]
        public void DaCamposUtil_DaCamposEDefinicoesDoUtilizador()
        {
            using var host = new Host();
            host.BaseDados.Executa("ALTER TABLE ContratosFactoring ADD COLUMN CDU_Taxa FLOAT");

            Assert.Equal(new[] { "CDU_Taxa" }, host.Cct.ContratosFactoring.DaCamposUtil().Cast<StdBECampo>().Select(c => c.Nome).ToArray());
            Assert.Equal(new[] { "CDU_Taxa" }, host.Cct.ContratosFactoring.DaDefCamposUtil().Cast<StdBEDefCampoUtil>().Select(c => c.Nome).ToArray());
        }
    }
}
