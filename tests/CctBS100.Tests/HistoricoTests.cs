/*
 * Tests the current-account history service Cct.Historico: recording entries, loading them by key
 * or by ID, removing them, summing document totals, reading and writing single fields, and
 * building the account statement. Entries are built by Novo with fixed dates and rates and stored
 * through Grava, which reads back the ID that Actualiza sets on the object. Results are checked
 * through the service's own queries or through raw SQL with Conta and host.Valor. Unless a test
 * changes them, keys are branch 000, module M, series A, installment 1 and transfer 0.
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
    /// Each test builds and disposes its own host, so the counts it asserts cover only the rows
    /// that test wrote.
    /// </summary>
    public class HistoricoTests
    {
        /// <summary>
        /// Base date of every entry: DataDoc and DataExtracto, with due date 30 days later. The
        /// statement tests place entries before or after their date range relative to it.
        /// </summary>
        private static readonly DateTime Data = new DateTime(2024, 3, 1);

        // The euro and the dollar, customers C1 and C2, the series A of FA (launch type 001) and of ND (none), the base launch type 000.
        private static Host NovoHost()
        {
            // USD is given rates of 2 against the base currency EUR, so the statement tests can
            // show conversion, for example 40 USD becoming 20.
            var host = new Host();
            host.Erp.Contexto.MoedaBase = "EUR";
            host.Insere("Moedas", "Moeda", "EUR", "DecArredonda", 2, "Compra", 1.0, "Venda", 1.0);
            host.Insere("Moedas", "Moeda", "USD", "DecArredonda", 2, "Compra", 2.0, "Venda", 2.0);
            host.Insere("Clientes", "Cliente", "C1", "Moeda", "EUR");
            host.Insere("Clientes", "Cliente", "C2", "Moeda", "EUR");
            // FA series A names launch type 001 and ND series A names none, so ND entries fall
            // back to the base launch type 000 of ParametrosCBL.
            host.Insere("SeriesCCT", "TipoDoc", "FA", "Serie", "A", "TipoLancamento", "001");
            host.Insere("SeriesCCT", "TipoDoc", "ND", "Serie", "A");
            host.Insere("ParametrosCBL", "TipoLancamentoBase", "000");
            return host;
        }

        /// <summary>
        /// NumDoc is "E" plus the number, which ExisteDocExterno and the IDDoc reads look up. The
        /// sign of valor is kept as given, so a negative value records a credit-side entry.
        /// </summary>
        private static CctBEHistorico Novo(int numDoc, double valor, int prestacao = 1, string tipoDoc = "FA", string entidade = "C1")
        {
            return new CctBEHistorico
            {
                Filial = "000", Modulo = "M", Tipodoc = tipoDoc, Serie = "A", NumDocInt = numDoc, NumDoc = "E" + numDoc, NumPrestacao = prestacao,
                TipoEntidade = "C", Entidade = entidade, TipoConta = "CCC", Moeda = "EUR", Cambio = 1, CambioMBase = 1, CambioMAlt = 1,
                DataDoc = Data, DataExtracto = Data, DataVenc = Data.AddDays(30), ValorTotal = valor
            };
        }

        private static long Conta(Host host, string sql, params object[] valores)
        {
            return Convert.ToInt64(host.Valor(sql, valores));
        }

        // Records the entry through CctBS and answers its ID.
        private static string Grava(Host host, CctBEHistorico historico)
        {
            // Actualiza fills historico.ID on the same object, so reading it after the call gives
            // the stored key.
            host.Cct.Historico.Actualiza(historico);
            return historico.ID;
        }

        /// <summary>
        /// With no IDDoc given, the entry's IdDoc equals its own ID. The launch type comes from
        /// series FA (001), and the test expects TipoMov D for this value of -150 together with a
        /// DataUltimaActualizacao stamp.
        /// </summary>
        [Fact]
        public void Actualiza_GravaDocumentoComIdTipoLancamentoDaSerieETipoMov()
        {
            using var host = NovoHost();
            CctBEHistorico historico = Novo(1, -150);

            Assert.True(host.Cct.Historico.ValidaActualizacao(historico, ""));
            string id = Grava(host, historico);

            Assert.False(string.IsNullOrEmpty(id));
            Assert.Equal(id, host.Valor("SELECT IdDoc FROM Historico WHERE Id = @p1", id));
            Assert.Equal("001", host.Valor("SELECT TipoLancamento FROM Historico WHERE Id = @p1", id));
            Assert.Equal("D", host.Valor("SELECT TipoMov FROM Historico WHERE Id = @p1", id));
            Assert.Equal(-150.0, host.Valor("SELECT ValorTotal FROM Historico WHERE Id = @p1", id));
            Assert.NotNull(host.Valor("SELECT DataUltimaActualizacao FROM Historico WHERE Id = @p1", id));
        }

        /// <summary>
        /// Series ND has no launch type, so the base 000 is used. This positive entry of 80 gets
        /// TipoMov C.
        /// </summary>
        [Fact]
        public void Actualiza_SemTipoLancamentoNaSerieUsaOBaseDaContabilidade()
        {
            using var host = NovoHost();

            string id = Grava(host, Novo(1, 80, tipoDoc: "ND"));

            Assert.Equal("000", host.Valor("SELECT TipoLancamento FROM Historico WHERE Id = @p1", id));
            Assert.Equal("C", host.Valor("SELECT TipoMov FROM Historico WHERE Id = @p1", id));
        }

        /// <summary>
        /// For module V the launch type 002 comes from SeriesVendas, not from the SeriesCCT value
        /// 001, and saving also creates a pending row for the whole 100.
        /// </summary>
        [Fact]
        public void Actualiza_DeVendasTiraOTipoLancamentoDaSerieDeVendasEGanhaOPendente()
        {
            using var host = NovoHost();
            host.Insere("SeriesVendas", "TipoDoc", "FA", "Serie", "A", "TipoLancamento", "002");
            CctBEHistorico historico = Novo(1, 100);
            historico.Modulo = "V";

            string id = Grava(host, historico);

            Assert.Equal("002", host.Valor("SELECT TipoLancamento FROM Historico WHERE Id = @p1", id));
            Assert.Equal(100.0, host.Valor("SELECT ValorPendente FROM Pendentes WHERE IdHistorico = @p1", id));
        }

        /// <summary>
        /// An entry loaded with EditaID is in edit mode, so Actualiza overwrites the row: the count
        /// stays at 1 and the new values 120 and "revisto" replace the old ones.
        /// </summary>
        [Fact]
        public void Actualiza_EmModoEdicaoReescreveORegisto()
        {
            using var host = NovoHost();
            string id = Grava(host, Novo(1, 100));
            CctBEHistorico historico = host.Cct.Historico.EditaID(id);

            historico.Observacoes = "revisto";
            historico.ValorTotal = 120;
            host.Cct.Historico.Actualiza(historico);

            Assert.Equal(1L, Conta(host, "SELECT COUNT(*) FROM Historico"));
            Assert.Equal("revisto", host.Valor("SELECT Observacoes FROM Historico WHERE Id = @p1", id));
            Assert.Equal(120.0, host.Valor("SELECT ValorTotal FROM Historico WHERE Id = @p1", id));
        }

        /// <summary>
        /// Key order is branch, module, type, series, number, installment, transfer. Only
        /// installment 2 was saved, so asking for installment 1 gives null.
        /// </summary>
        [Fact]
        public void Edita_CarregaPorChaveEPorId()
        {
            using var host = NovoHost();
            string id = Grava(host, Novo(7, 100, prestacao: 2));

            CctBEHistorico porChave = host.Cct.Historico.Edita("000", "M", "FA", "A", 7, 2, 0);
            CctBEHistorico porId = host.Cct.Historico.EditaID(id);

            Assert.Equal(id, porChave.ID);
            Assert.Equal("E7", porChave.NumDoc);
            Assert.Equal(100, porChave.ValorTotal);
            Assert.Equal(Data, porChave.DataDoc);
            Assert.True(porChave.EmModoEdicao);
            Assert.Equal(2, porId.NumPrestacao);
            Assert.Equal("C1", porId.Entidade);
            Assert.Null(host.Cct.Historico.Edita("000", "M", "FA", "A", 7, 1, 0));
        }

        /// <summary>
        /// ExisteDocExterno matches on the external number together with entity type and entity, so
        /// E3 is found for C1 but not for C2.
        /// </summary>
        [Fact]
        public void Existe_PorChaveIdDocumentoEDocExterno()
        {
            using var host = NovoHost();
            string id = Grava(host, Novo(3, 100));

            Assert.True(host.Cct.Historico.Existe("000", "M", "FA", "A", 3, 1, 0));
            Assert.False(host.Cct.Historico.Existe("000", "M", "FA", "A", 4, 1, 0));
            Assert.True(host.Cct.Historico.ExisteID(id));
            Assert.False(host.Cct.Historico.ExisteID("X"));
            Assert.True(host.Cct.Historico.ExisteDocumento("M", "FA"));
            Assert.False(host.Cct.Historico.ExisteDocumento("M", "ND"));
            Assert.True(host.Cct.Historico.ExisteDocExterno("000", "M", "FA", "A", "E3", "C", "C1"));
            Assert.False(host.Cct.Historico.ExisteDocExterno("000", "M", "FA", "A", "E3", "C", "C2"));
        }

        /// <summary>
        /// When validation succeeds, the error text passed by ref is left empty.
        /// </summary>
        [Fact]
        public void Remove_ApagaODocumentoValidado()
        {
            using var host = NovoHost();
            Grava(host, Novo(1, 100));
            string erro = "";

            Assert.True(host.Cct.Historico.ValidaRemocao("000", "M", "FA", "A", 1, 1, 0, ref erro));
            host.Cct.Historico.Remove("000", "M", "FA", "A", 1, 1, 0);

            Assert.False(host.Cct.Historico.Existe("000", "M", "FA", "A", 1, 1, 0));
            Assert.Equal("", erro);
        }

        /// <summary>
        /// The test checks only that the error text carries the code GCP 9598.
        /// </summary>
        [Fact]
        public void ValidaRemocao_RecusaDocumentoInexistente()
        {
            using var host = NovoHost();
            string erro = "";

            Assert.False(host.Cct.Historico.ValidaRemocao("000", "M", "FA", "A", 9, 1, 0, ref erro));
            Assert.Contains("GCP 9598:", erro);
        }

        [Fact]
        public void RemoveID_ApagaSoOsRegistoDoId()
        {
            using var host = NovoHost();
            string id = Grava(host, Novo(1, 100));
            string outro = Grava(host, Novo(2, 100));

            host.Cct.Historico.RemoveID(id);

            Assert.False(host.Cct.Historico.ExisteID(id));
            Assert.True(host.Cct.Historico.ExisteID(outro));
        }

        /// <summary>
        /// The second installment takes the first's IdDoc, which equals the first's own ID, so both
        /// belong to one document. The pending rows are inserted by hand because the assertions
        /// need them. RemoveDocsGerados deletes both entries and their pending row but leaves
        /// document 2 and its pending row.
        /// </summary>
        [Fact]
        public void RemoveDocsGerados_ApagaOsRegistosEPendentesDoDocumento()
        {
            using var host = NovoHost();
            CctBEHistorico primeira = Novo(1, 60);
            string idDoc = Grava(host, primeira);
            CctBEHistorico segunda = Novo(1, 40, prestacao: 2);
            segunda.IDDoc = idDoc;
            string idSegunda = Grava(host, segunda);
            string outro = Grava(host, Novo(2, 100));
            host.Insere("Pendentes", "IdHistorico", idSegunda, "Filial", "000", "Modulo", "M", "TipoDoc", "FA", "Serie", "A", "NumDocInt", 1, "NumPrestacao", 2, "ValorPendente", 40.0);
            host.Insere("Pendentes", "IdHistorico", outro, "Filial", "000", "Modulo", "M", "TipoDoc", "FA", "Serie", "A", "NumDocInt", 2, "NumPrestacao", 1, "ValorPendente", 100.0);

            host.Cct.Historico.RemoveDocsGerados(idDoc);

            Assert.Equal(0L, Conta(host, "SELECT COUNT(*) FROM Historico WHERE IdDoc = @p1", idDoc));
            Assert.Equal(0L, Conta(host, "SELECT COUNT(*) FROM Pendentes WHERE IdHistorico = @p1", idSegunda));
            Assert.True(host.Cct.Historico.ExisteID(outro));
            Assert.Equal(1L, Conta(host, "SELECT COUNT(*) FROM Pendentes WHERE IdHistorico = @p1", outro));
        }

        /// <summary>
        /// Worked example: DaTotalDoc adds installments 1 and 2 of document 1, 60 + 63 = 123. The
        /// transfer row (NumTransferencia 1, 60) and document 2 (500) are left out. The deductible
        /// VAT likewise sums 11.22 + 11.78 = 23 and ignores the transfer's 11.22. Both are compared
        /// to 6 decimal places.
        /// </summary>
        [Fact]
        public void DaTotalDocEIvaDedutivel_SomamAsPrestacoesDoDocumento()
        {
            using var host = NovoHost();
            CctBEHistorico primeira = Novo(1, 60);
            primeira.TotalIva = 11.22;
            string idDoc = Grava(host, primeira);
            CctBEHistorico segunda = Novo(1, 63, prestacao: 2);
            segunda.IDDoc = idDoc;
            segunda.TotalIva = 11.78;
            Grava(host, segunda);
            CctBEHistorico transferencia = Novo(1, 60);
            transferencia.IDDoc = idDoc;
            transferencia.NumTransferencia = 1;
            transferencia.TotalIva = 11.22;
            Grava(host, transferencia);
            Grava(host, Novo(2, 500));

            Assert.Equal(123, host.Cct.Historico.DaTotalDoc("M", "FA", 1, "A", "000"), 6);
            Assert.Equal(23, host.Cct.Historico.DaValorIvaDedutivel(idDoc), 6);
        }

        /// <summary>
        /// Document 1 has rows for transfer 0 and transfer 1, and the answer is T1, the external
        /// number of the transfer 1 row.
        /// </summary>
        [Fact]
        public void DaUltimoNumDocExterno_DaONumeroDoUltimoRegisto()
        {
            using var host = NovoHost();
            Grava(host, Novo(1, 100));
            CctBEHistorico transferencia = Novo(1, 100);
            transferencia.NumTransferencia = 1;
            transferencia.NumDoc = "T1";
            Grava(host, transferencia);

            Assert.Equal("T1", host.Cct.Historico.DaUltimoNumDocExterno("000", "M", "FA", "A", 1));
        }

        /// <summary>
        /// The liquidation line L1 of LQ1 points at the entry, so its TipoTerceiro T01 is returned.
        /// A liquidation with no lines gives an empty string, not null.
        /// </summary>
        [Fact]
        public void DaTipoTerceiroOrigem_DaOTipoDeTerceiroDoDocumentoLiquidado()
        {
            using var host = NovoHost();
            CctBEHistorico historico = Novo(1, 100);
            historico.TipoTerceiro = "T01";
            string id = Grava(host, historico);
            host.Insere("LinhasLiq", "Id", "L1", "IdCabLiq", "LQ1", "IdHistorico", id);

            Assert.Equal("T01", host.Cct.Historico.DaTipoTerceiroOrigem("LQ1"));
            Assert.Equal("", host.Cct.Historico.DaTipoTerceiroOrigem("LQ2"));
        }

        /// <summary>
        /// Worked example: 100 + 25.5 = 125.5. The liquidation date is read back as DataLiq by ID.
        /// </summary>
        [Fact]
        public void IncrementaValorTotalEActualizaDataLiquidacao_MudamORegisto()
        {
            using var host = NovoHost();
            string id = Grava(host, Novo(1, 100));

            host.Cct.Historico.IncrementaValorTotal("000", "M", "FA", "A", 1, 1, 0, 25.5);
            host.Cct.Historico.ActualizaDataLiquidacao("000", "M", "FA", "A", 1, 1, 0, new DateTime(2024, 4, 15));

            CctBEHistorico historico = host.Cct.Historico.EditaID(id);
            Assert.Equal(125.5, historico.ValorTotal);
            Assert.Equal(new DateTime(2024, 4, 15), Convert.ToDateTime(host.Cct.Historico.DaValorAtributoID(id, "DataLiq")));
        }

        /// <summary>
        /// These overloads take the document type first and the branch fourth, unlike Edita. The
        /// Lock variants return the same values as the plain reads.
        /// </summary>
        [Fact]
        public void Campos_PorChaveLidosEActualizados()
        {
            using var host = NovoHost();
            Grava(host, Novo(1, 100));
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "Observacoes", Valor = "nota" });
            campos.Insere(new StdBECampo { Nome = "ModoPag", Valor = "TRF" });

            host.Cct.Historico.ActualizaValorAtributo("FA", "M", "A", "000", 1, 0, 1, "Vendedor", "V9");
            host.Cct.Historico.ActualizaValorAtributos("FA", "M", "A", "000", 1, 0, 1, campos);

            Assert.Equal("V9", host.Cct.Historico.DaValorAtributo("FA", "M", "A", "000", 1, 0, 1, "Vendedor"));
            Assert.Equal("V9", host.Cct.Historico.DaValorAtributoLock("FA", "M", "A", "000", 1, 0, 1, "Vendedor"));
            StdBECampos lidos = host.Cct.Historico.DaValorAtributos("FA", "M", "A", "000", 1, 0, 1, "Observacoes", "ModoPag");
            Assert.Equal("nota", lidos["Observacoes"].Valor);
            Assert.Equal("TRF", host.Cct.Historico.DaValorAtributosLock("FA", "M", "A", "000", 1, 0, 1, "ModoPag")["ModoPag"].Valor);
        }

        /// <summary>
        /// The number after the ID in the IDDoc reads selects the row within the document: 1
        /// matches the saved entry and 2 matches nothing, giving null. ValorTotal comes back as a
        /// double.
        /// </summary>
        [Fact]
        public void Campos_PorIdEPorIdDocLidosEActualizados()
        {
            using var host = NovoHost();
            string id = Grava(host, Novo(1, 100));
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "ModoPag", Valor = "CHQ" });

            host.Cct.Historico.ActualizaValorAtributoID(id, "Observacoes", "por id");
            host.Cct.Historico.ActualizaValorAtributosID(id, campos);

            Assert.Equal("por id", host.Cct.Historico.DaValorAtributoID(id, "Observacoes"));
            Assert.Equal("por id", host.Cct.Historico.DaValorAtributoIDLock(id, "Observacoes"));
            Assert.Equal("CHQ", host.Cct.Historico.DaValorAtributosID(id, "ModoPag")["ModoPag"].Valor);
            Assert.Equal("CHQ", host.Cct.Historico.DaValorAtributosIDLock(id, "ModoPag")["ModoPag"].Valor);
            Assert.Equal("E1", host.Cct.Historico.DaValorAtributoIDDoc(id, 1, "NumDoc"));
            Assert.Equal("E1", host.Cct.Historico.DaValorAtributoIDDocLock(id, 1, "NumDoc"));
            Assert.Equal("CHQ", host.Cct.Historico.DaValorAtributosIDDoc(id, 1, "ModoPag")["ModoPag"].Valor);
            Assert.Equal(100.0, host.Cct.Historico.DaValorAtributosIDDocLock(id, 1, "ValorTotal")["ValorTotal"].Valor);
            Assert.Null(host.Cct.Historico.DaValorAtributoIDDoc(id, 2, "NumDoc"));
        }

        [Fact]
        public void DaDefCamposUtil_DaOsCamposDoUtilizadorDoHistorico()
        {
            using var host = NovoHost();
            host.BaseDados.Executa("ALTER TABLE Historico ADD COLUMN CDU_Obs TEXT");

            Assert.Equal(new[] { "CDU_Obs" }, host.Cct.Historico.DaDefCamposUtil().Cast<StdBEDefCampoUtil>().Select(c => c.Nome).ToArray());
        }

        /// <summary>
        /// A null field list is refused with an ExpectedException that carries the code GCP 8868.
        /// </summary>
        [Fact]
        public void ActualizaValorAtributos_RecusaListaNula()
        {
            using var host = NovoHost();
            Grava(host, Novo(1, 100));

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.Historico.ActualizaValorAtributos("FA", "M", "A", "000", 1, 0, 1, null));

            Assert.Contains("GCP 8868:", erro.Message);
        }

        /// <summary>
        /// Worked example: only C1's EUR entries count. Entry 1 (100, January 10) falls before the
        /// range start of February 1, so it goes into the opening balance saldos[0] = 100. In the
        /// range are 50 (balance 150, nature D) and -30 (balance 120, nature C). C2's 999 and the
        /// USD entry are filtered out. The test also expects saldos[8] = 50, saldos[9] = 30,
        /// saldos[10] = 50 - 30 = 20 and saldos[18] = 120. The empty array is replaced through ref,
        /// since those indices are read afterwards.
        /// </summary>
        [Fact]
        public void LstExtracto_UmaMoedaDaLinhasSaldoETotais()
        {
            using var host = NovoHost();
            CctBEHistorico anterior = Novo(1, 100);
            anterior.DataDoc = anterior.DataExtracto = new DateTime(2024, 1, 10);
            Grava(host, anterior);
            Grava(host, Novo(2, 50));
            CctBEHistorico credito = Novo(3, -30);
            credito.DataDoc = credito.DataExtracto = Data.AddDays(5);
            Grava(host, credito);
            Grava(host, Novo(4, 999, entidade: "C2"));
            CctBEHistorico dolares = Novo(5, 40);
            dolares.Moeda = "USD";
            Grava(host, dolares);
            double[] saldos = new double[0];

            StdBELista lista = host.Cct.Historico.LstExtracto("C", "C1", "C1", "", "EUR", "", 0, new DateTime(2024, 2, 1), new DateTime(2024, 12, 31), "EUR", 0, ref saldos);

            Assert.Equal(2, lista.NumLinhas());
            Assert.Equal("D", lista.Valor("Natureza"));
            Assert.Equal(150.0, double.Parse(lista.Valor("Saldo")));
            lista.Seguinte();
            Assert.Equal("C", lista.Valor("Natureza"));
            Assert.Equal(120.0, double.Parse(lista.Valor("Saldo")));
            Assert.Equal(100, saldos[0]);
            Assert.Equal(50, saldos[8]);
            Assert.Equal(30, saldos[9]);
            Assert.Equal(20, saldos[10]);
            Assert.Equal(120, saldos[18]);
        }

        /// <summary>
        /// "***" takes every currency and converts it to the working currency EUR. The USD entry of
        /// 40 at rate 2 shows as 20, so the balance is 100 + 20 = 120, and saldos[8] holds that
        /// 120.
        /// </summary>
        [Fact]
        public void LstExtracto_TodasAsMoedasConverteParaAMoedaDeTrabalho()
        {
            using var host = NovoHost();
            Grava(host, Novo(1, 100));
            CctBEHistorico dolares = Novo(2, 40);
            dolares.Moeda = "USD";
            dolares.Cambio = 2;
            Grava(host, dolares);
            double[] saldos = new double[0];

            StdBELista lista = host.Cct.Historico.LstExtracto("C", "C1", "C1", "", "***", "", 0, new DateTime(2024, 1, 1), new DateTime(2024, 12, 31), "EUR", 0, ref saldos);

            Assert.Equal(2, lista.NumLinhas());
            lista.Seguinte();
            Assert.Equal("USD", lista.Valor("Moeda"));
            Assert.Equal(20.0, double.Parse(lista.Valor("ValorExtracto")));
            Assert.Equal(120.0, double.Parse(lista.Valor("Saldo")));
            Assert.Equal(120, saldos[8]);
        }

        /// <summary>
        /// With USD as the working currency, the expected balance is 18.5: the 20 that 40 at rate 2
        /// gives, minus the exchange difference of 1.5. That difference also appears in the
        /// DifCambio column and in saldos[19].
        /// </summary>
        [Fact]
        public void LstExtracto_TodasAsMoedasNoutraMoedaDeTrabalhoDescontaADiferencaDeCambio()
        {
            using var host = NovoHost();
            CctBEHistorico dolares = Novo(1, 40);
            dolares.Moeda = "USD";
            dolares.Cambio = 2;
            dolares.DifCambio = 1.5;
            Grava(host, dolares);
            double[] saldos = new double[0];

            StdBELista lista = host.Cct.Historico.LstExtracto("C", "C1", "C1", "", "***", "", 0, new DateTime(2024, 1, 1), new DateTime(2024, 12, 31), "USD", 0, ref saldos);

            Assert.Equal(1.5, double.Parse(lista.Valor("DifCambio")));
            Assert.Equal(18.5, double.Parse(lista.Valor("Saldo")));
            Assert.Equal(1.5, saldos[19]);
        }
    }
}
