/*
 * Exercises the bill service reached as host.Cct.Titulos against a host that NovoHost seeds and
 * that tests extend with Insere and raw SQL. Each test builds its own host, records bills through
 * Novo and Regista, then reads back rows in Pendentes, Historico, SeriesCCT and Clientes with
 * Valor and Conta. Liquida adds settlement lines that point back at a bill, so the removal rules
 * can be tried. Every value is entered positive. Because the LET type has nature D, those values
 * come back negated in the tables and on loaded bills.
 */
using System;
using System.Linq;
using CctBE100;
using Primavera.Platform.Exceptions;
using StdBE100;
using Xunit;

namespace CctBS100.Tests
{
    public class TitulosTests
    {
        /// <summary>
        /// Fixed document date, so due dates in the assertions are exact. Novo sets DataVenc 60
        /// days after it, past the 30-day payment term.
        /// </summary>
        private static readonly DateTime Data = new DateTime(2024, 3, 1);

        // The local branch 000, the euro, customer C1 (terms 30 days), account CCC with state PEN, the bill type LET (nature D) with series A numbered automatically.
        private static Host NovoHost()
        {
            var host = new Host();
            host.Erp.Contexto.MoedaBase = "EUR";
            host.Insere("Filiais", "Filial", "000", "Local", 1);
            host.Insere("Moedas", "Moeda", "EUR", "DecArredonda", 2, "Compra", 1.0, "Venda", 1.0, "PertenceUEM", 1);
            // TotalDeb starts at zero. It is the running customer debt that the tests read after
            // each write or removal.
            host.Insere("Clientes", "Cliente", "C1", "Moeda", "EUR", "ModoPag", "NUM", "CondPag", "30", "TotalDeb", 0.0);
            host.Insere("CondPag", "CondPag", "30", "Dias", 30);
            host.Insere("TiposConta", "Conta", "CCC", "Clientes", 1);
            host.Insere("EstadosConta", "TipoConta", "CCC", "Estado", "PEN");
            host.Insere("DocumentosCCT", "Documento", "LET", "TipoDocumento", 1, "Natureza", "D", "Clientes", 1, "TipoConta", "CCC", "Estado", "PEN");
            host.Insere("DocumentosCCContaEstado", "Documento", "LET", "TipoConta", "CCC", "Estado", "PEN");
            // Numerador 4 is the last number used, so the first bill recorded in a test gets 5, as
            // several assertions expect.
            host.Insere("SeriesCCT", "TipoDoc", "LET", "Serie", "A", "Numerador", 4, "NumeracaoAutomatica", 1, "SeriePorDefeito", 1, "TipoLancamento", "001");
            return host;
        }

        /// <summary>
        /// Builds a complete bill for C1 in the seeded branch, type and series, with the positive
        /// value in both totals. NumDocInt stays at its default, so Actualiza draws the number from
        /// the series.
        /// </summary>
        private static CctBETitulo Novo(double valor)
        {
            return new CctBETitulo
            {
                Modulo = "M", Filial = "000", Tipodoc = "LET", Serie = "A", NumPrestacao = 1, TipoEntidade = "C", Entidade = "C1", TipoConta = "CCC", Estado = "PEN",
                DataDoc = Data, DataVenc = Data.AddDays(60), Moeda = "EUR", Cambio = 1, CambioMBase = 1, CambioMAlt = 1, MoedaDaUEM = true,
                ValorTotal = valor, ValorPendente = valor
            };
        }

        // Records a bill through CctBS and answers its number.
        private static int Regista(Host host, double valor)
        {
            CctBETitulo titulo = Novo(valor);
            // Actualiza writes the assigned number back into the bill, which is why it is read
            // only after the call.
            host.Cct.Titulos.Actualiza(titulo);
            return titulo.NumDocInt;
        }

        /// <summary>
        /// Valor answers an object, so counts and numerators are converted to long to compare
        /// against literals such as 5L.
        /// </summary>
        private static long Conta(Host host, string sql, params object[] valores)
        {
            return Convert.ToInt64(host.Valor(sql, valores));
        }

        // A settlement LIQ/1 whose line settles (or, as a generated pending item, comes from) the bill's instalment and transfer.
        private static void Liquida(Host host, int numDoc, int transferencia = 0, string tipoDoc = "LIQ", bool pendenteGerado = false)
        {
            host.Insere("CabLiq", "Id", "CL" + tipoDoc, "Filial", "000", "TipoDoc", tipoDoc, "Serie", "A", "NumDoc", 1, "Anulado", 0);
            // The Orig columns, NumPrestacao and NumTransferencia tie the line to the bill. They
            // match Novo's branch, module, type, series and instalment 1.
            host.Insere("LinhasLiq", "Id", "LL" + tipoDoc, "IdCabLiq", "CL" + tipoDoc, "TipoDoc", tipoDoc, "Serie", "A", "NumDoc", 1, "FilialOrig", "000", "ModuloOrig", "M",
                "TipoDocOrig", "LET", "SerieOrig", "A", "NumDocOrigInt", numDoc, "NumPrestacao", 1, "NumTransferencia", transferencia, "PendenteGerado", pendenteGerado ? 1 : 0);
        }

        /// <summary>
        /// Traces one bill of 100. The series at 4 gives number 5, and the pending item and its
        /// history share the bill's ID. Nature D stores -100 in both. The series passes
        /// TipoLancamento 001 into the history, and the customer's debt moves from 0 to -100.
        /// </summary>
        [Fact]
        public void Actualiza_GravaTituloComHistoricoNumeroDaSerieESinalDaNatureza()
        {
            using var host = NovoHost();
            CctBETitulo titulo = Novo(100);

            host.Cct.Titulos.Actualiza(titulo);

            Assert.Equal(5, titulo.NumDocInt);
            Assert.Equal("5", titulo.NumDoc);
            Assert.Equal(titulo.ID, host.Valor("SELECT IdHistorico FROM Pendentes WHERE TipoDoc = 'LET' AND NumDocInt = 5"));
            Assert.Equal(titulo.ID, host.Valor("SELECT IdDoc FROM Historico WHERE Id = @p1", titulo.ID));
            Assert.Equal(-100.0, host.Valor("SELECT ValorPendente FROM Pendentes WHERE IdHistorico = @p1", titulo.ID));
            Assert.Equal(-100.0, host.Valor("SELECT ValorTotal FROM Historico WHERE Id = @p1", titulo.ID));
            Assert.Equal("001", host.Valor("SELECT TipoLancamento FROM Historico WHERE Id = @p1", titulo.ID));
            Assert.Equal(5L, Conta(host, "SELECT Numerador FROM SeriesCCT WHERE TipoDoc = 'LET' AND Serie = 'A'"));
            Assert.Equal(-100.0, host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'"));
        }

        /// <summary>
        /// A zero value, an unknown customer and a due date before DataDoc are all reported in one
        /// message, with C9 named after code 4750. Validation fails first and then Actualiza
        /// throws. No table gains a row, and the series stays at 4.
        /// </summary>
        [Fact]
        public void Actualiza_RecusaTituloInvalidoSemGravar()
        {
            using var host = NovoHost();
            CctBETitulo titulo = Novo(0);
            titulo.Entidade = "C9";
            titulo.DataVenc = Data.AddDays(-1);
            string erro = "";

            Assert.False(host.Cct.Titulos.ValidaActualizacao(titulo, ref erro));
            var excepcao = Assert.Throws<ExpectedException>(() => host.Cct.Titulos.Actualiza(titulo));

            Assert.Contains("GCP 9705:", excepcao.Message);
            Assert.Contains("GCP 4750: C9", excepcao.Message);
            Assert.Contains("GCP 9698:", excepcao.Message);
            Assert.Equal(0L, Conta(host, "SELECT COUNT(*) FROM Pendentes"));
            Assert.Equal(0L, Conta(host, "SELECT COUNT(*) FROM Historico"));
            Assert.Equal(4L, Conta(host, "SELECT Numerador FROM SeriesCCT WHERE TipoDoc = 'LET'"));
        }

        /// <summary>
        /// Edita answers the stored bill with its values already signed. Saving it unchanged must
        /// therefore leave pending at -80 and debt at -80 rather than adding another -80. Setting
        /// -100 then moves the debt by only the -20 difference.
        /// </summary>
        [Fact]
        public void Actualiza_TituloCarregadoGravaIgualEMoveSoADiferenca()
        {
            using var host = NovoHost();
            int numero = Regista(host, 80);
            CctBETitulo titulo = host.Cct.Titulos.Edita("000", "LET", "A", numero, "C");

            host.Cct.Titulos.Actualiza(titulo);
            Assert.Equal(-80.0, host.Valor("SELECT ValorPendente FROM Pendentes WHERE NumDocInt = @p1", numero));
            Assert.Equal(-80.0, host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'"));

            // Assigned already negative because the loaded bill carries the stored sign, not the
            // positive input that Novo uses.
            titulo.ValorTotal = titulo.ValorPendente = -100;
            host.Cct.Titulos.Actualiza(titulo);
            Assert.Equal(-100.0, host.Valor("SELECT ValorTotal FROM Historico WHERE NumDocInt = @p1", numero));
            Assert.Equal(-100.0, host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'"));
        }

        /// <summary>
        /// With a limit of 150 and the default limit operation, a first bill of 100 passes. A
        /// second would bring the debt to 200, so validation fails with the limit in the message
        /// and Actualiza throws, leaving the debt at -100.
        /// </summary>
        [Fact]
        public void Actualiza_RecusaTituloAcimaDoLimiteDeCredito()
        {
            using var host = NovoHost();
            host.BaseDados.ExecutaParametros("UPDATE Clientes SET LimiteCredito = @p1", 150.0);
            Regista(host, 100);
            string erro = "";

            Assert.False(host.Cct.Titulos.ValidaActualizacao(Novo(100), ref erro));
            Assert.Contains("(150)", erro);
            Assert.Throws<ExpectedException>(() => Regista(host, 100));
            Assert.Equal(-100.0, host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'"));
        }

        /// <summary>
        /// Under the warn operation the same 200-over-150 case is written anyway. The first call
        /// leaves avisos empty and the second adds the limit to it. Both bills reach both tables,
        /// and the debt becomes -200.
        /// </summary>
        [Fact]
        public void Actualiza_AvisaAcimaDoLimiteDeCreditoEGrava()
        {
            using var host = NovoHost();
            host.BaseDados.ExecutaParametros("UPDATE Clientes SET LimiteCredito = @p1, OperacaoLimiteCredito = @p2", 150.0, ConstantesPrimavera100.LimitesCredito.Operacao_Avisar);
            string avisos = "";
            // This overload collects the limit message in avisos instead of throwing when the
            // operation is set to warn.
            host.Cct.Titulos.Actualiza(Novo(100), ref avisos);
            Assert.Equal("", avisos);

            host.Cct.Titulos.Actualiza(Novo(100), ref avisos);

            Assert.Contains("(150)", avisos);
            Assert.Equal(2L, Conta(host, "SELECT COUNT(*) FROM Pendentes"));
            Assert.Equal(2L, Conta(host, "SELECT COUNT(*) FROM Historico"));
            Assert.Equal(-200.0, host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'"));
        }

        /// <summary>
        /// Giving a new bill the number just recorded makes validation fail, naming type, number
        /// and series, e.g. "LET 5 A".
        /// </summary>
        [Fact]
        public void ValidaActualizacao_RecusaNumeroJaUsado()
        {
            using var host = NovoHost();
            int numero = Regista(host, 100);
            CctBETitulo titulo = Novo(50);
            titulo.NumDocInt = numero;
            string erro = "";

            Assert.False(host.Cct.Titulos.ValidaActualizacao(titulo, ref erro));
            Assert.Contains("GCP 9688: LET " + numero + " A", erro);
        }

        /// <summary>
        /// Condition 30 holds Dias 30, so the due date is Data plus 30 days, not counted from the
        /// customer's own setting.
        /// </summary>
        [Fact]
        public void CalculaDataVenc_SomaOsDiasDaCondicao()
        {
            using var host = NovoHost();

            Assert.Equal(Data.AddDays(30), host.Cct.Titulos.CalculaDataVenc(Data, "30", "C", "C1"));
        }

        /// <summary>
        /// From only type and entity, the fill takes defaults from the series (A, next number 5),
        /// from the document type (CCC, PEN) and from the customer (NUM, EUR, rate 1). With no
        /// DataDoc set, the 30 days of the term are counted from today.
        /// </summary>
        [Fact]
        public void PreencheDadosRelacionados_PreencheSerieNumeroContaEntidadeEVencimento()
        {
            using var host = NovoHost();
            var titulo = new CctBETitulo { Tipodoc = "LET", TipoEntidade = "C", Entidade = "C1" };

            host.Cct.Titulos.PreencheDadosRelacionados(titulo);

            Assert.Equal("M", titulo.Modulo);
            Assert.Equal("000", titulo.Filial);
            Assert.Equal("A", titulo.Serie);
            Assert.Equal(1, titulo.NumPrestacao);
            Assert.Equal(5, titulo.NumDocInt);
            Assert.Equal("5", titulo.NumDoc);
            Assert.Equal("CCC", titulo.TipoConta);
            Assert.Equal("PEN", titulo.Estado);
            Assert.Equal("NUM", titulo.ModoPag);
            Assert.Equal("EUR", titulo.Moeda);
            Assert.Equal(1, titulo.Cambio);
            Assert.Equal(DateTime.Today.AddDays(30), titulo.DataVenc);

            // A fixed-asset supplier is read from the other third parties.
            host.Insere("OutrosTerceiros", "Terceiro", "I1", "TipoEntidade", "I", "Moeda", "EUR", "ModoPag", "TRF", "CondPag", "30");
            var imobilizado = new CctBETitulo { Tipodoc = "LET", TipoEntidade = "I", Entidade = "I1" };
            host.Cct.Titulos.PreencheDadosRelacionados(imobilizado);
            Assert.Equal(("TRF", "30", "EUR"), (imobilizado.ModoPag, imobilizado.CondPag, imobilizado.Moeda));
        }

        /// <summary>
        /// A bill with no document type stops the fill with code 9058 instead of returning a partly
        /// filled bill.
        /// </summary>
        [Fact]
        public void PreencheDadosRelacionados_RecusaSemTipoDeDocumento()
        {
            using var host = NovoHost();
            int preenche = -1;

            var erro = Assert.Throws<ExpectedException>(() => host.Cct.Titulos.PreencheDadosRelacionados(new CctBETitulo(), ref preenche));

            Assert.Contains("GCP 9058:", erro.Message);
        }

        /// <summary>
        /// Existe and Edita find only the recorded number; the next number gives false and null.
        /// The loaded bill is in edit mode and keeps the signed pending value and the due date that
        /// Novo set.
        /// </summary>
        [Fact]
        public void EditaEExiste_CarregamOTituloGravado()
        {
            using var host = NovoHost();
            int numero = Regista(host, 100);

            CctBETitulo titulo = host.Cct.Titulos.Edita("000", "LET", "A", numero, "C");

            Assert.True(host.Cct.Titulos.Existe("000", "LET", "A", numero, "C"));
            Assert.False(host.Cct.Titulos.Existe("000", "LET", "A", numero + 1, "C"));
            Assert.Equal("C1", titulo.Entidade);
            Assert.Equal(-100, titulo.ValorPendente);
            Assert.Equal(Data.AddDays(60), titulo.DataVenc);
            Assert.False(string.IsNullOrEmpty(titulo.ID));
            Assert.True(titulo.EmModoEdicao);
            Assert.Null(host.Cct.Titulos.Edita("000", "LET", "A", numero + 1, "C"));
        }

        /// <summary>
        /// NumDoc 77 is the external number, while the internal one still comes from the series as
        /// 5. NumInterno maps 77 to 5 and answers -1 for an external number never recorded.
        /// </summary>
        [Fact]
        public void NumInterno_DaONumeroInternoDoNumeroExterno()
        {
            using var host = NovoHost();
            CctBETitulo titulo = Novo(100);
            titulo.NumDoc = "77";
            host.Cct.Titulos.Actualiza(titulo);

            Assert.Equal(5, host.Cct.Titulos.NumInterno("000", "LET", "A", 77, "C", "C1"));
            Assert.Equal(-1, host.Cct.Titulos.NumInterno("000", "LET", "A", 78, "C", "C1"));
        }

        /// <summary>
        /// Removal deletes both rows and undoes the bill's effect on the debt, taking it from -100
        /// back to 0.
        /// </summary>
        [Fact]
        public void Remove_ApagaTituloEHistoricoERepoeODebito()
        {
            using var host = NovoHost();
            int numero = Regista(host, 100);
            string erro = "";

            Assert.True(host.Cct.Titulos.ValidaRemocao("000", "LET", "A", numero, "C", ref erro));
            host.Cct.Titulos.Remove("000", "LET", "A", numero, "C", "C1");

            Assert.Equal(0L, Conta(host, "SELECT COUNT(*) FROM Pendentes"));
            Assert.Equal(0L, Conta(host, "SELECT COUNT(*) FROM Historico"));
            Assert.Equal(0.0, host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'"));
        }

        /// <summary>
        /// A settlement line pointing at the bill's instalment blocks removal with code 9825 naming
        /// the bill. The bill stays stored.
        /// </summary>
        [Fact]
        public void Remove_RecusaTituloLiquidado()
        {
            using var host = NovoHost();
            int numero = Regista(host, 100);
            Liquida(host, numero);
            string erro = "";

            Assert.False(host.Cct.Titulos.ValidaRemocao("000", "LET", "A", numero, "C", ref erro));
            var excepcao = Assert.Throws<ExpectedException>(() => host.Cct.Titulos.Remove("000", "LET", "A", numero, "C", "C1"));

            Assert.Contains("GCP 9825: LET " + numero, excepcao.Message);
            Assert.True(host.Cct.Titulos.Existe("000", "LET", "A", numero, "C"));
        }

        /// <summary>
        /// Blank branch and series fail validation with two codes in one message. A full key with
        /// no stored bill makes Remove throw 9815 naming "LET 999 A".
        /// </summary>
        [Fact]
        public void Remove_RecusaTituloInexistenteOuSemChaves()
        {
            using var host = NovoHost();
            string erro = "";

            Assert.False(host.Cct.Titulos.ValidaRemocao("", "LET", "", 5, "C", ref erro));
            Assert.Contains("GCP 9818:", erro);
            Assert.Contains("GCP 3734:", erro);
            var excepcao = Assert.Throws<ExpectedException>(() => host.Cct.Titulos.Remove("000", "LET", "A", 999, "C", "C1"));
            Assert.Contains("GCP 9815: LET 999 A", excepcao.Message);
        }

        /// <summary>
        /// A line of a type-6 document marked PendenteGerado is reported as code 16418 naming that
        /// document. It is not counted as a settlement, so 9825 is absent.
        /// </summary>
        [Fact]
        public void ValidaRemocao_RecusaTituloComPendenteDeDebitoDeEncargos()
        {
            using var host = NovoHost();
            int numero = Regista(host, 100);
            host.Insere("DocumentosCCT", "Documento", "DEN", "TipoDocumento", 6);
            Liquida(host, numero, tipoDoc: "DEN", pendenteGerado: true);
            string erro = "";

            Assert.False(host.Cct.Titulos.ValidaRemocao("000", "LET", "A", numero, "C", ref erro));
            Assert.Contains("GCP 16418: DEN 1 A", erro);
            Assert.DoesNotContain("GCP 9825:", erro);
        }

        /// <summary>
        /// Validation is asked for instalment 1 and transfer 0, which match the bill Regista
        /// recorded. Removal then drops bill and history and restores the debt to 0.
        /// </summary>
        [Fact]
        public void RemoveTituloGerado_ApagaOTituloDaTransferencia()
        {
            using var host = NovoHost();
            int numero = Regista(host, 100);
            string erro = "";

            Assert.True(host.Cct.Titulos.ValidaRemocaoTitGerado("000", "M", "LET", "A", numero, "C", ref erro, 1, 0));
            host.Cct.Titulos.RemoveTituloGerado("000", "LET", "A", numero, "C", "C1", 0);

            Assert.False(host.Cct.Titulos.Existe("000", "LET", "A", numero, "C"));
            Assert.Equal(0L, Conta(host, "SELECT COUNT(*) FROM Historico"));
            Assert.Equal(0.0, host.Valor("SELECT TotalDeb FROM Clientes WHERE Cliente = 'C1'"));
        }

        /// <summary>
        /// Removing a number that was never recorded must not throw and must close what it opened.
        /// The bill recorded next must survive even though the zero-value record after it throws.
        /// </summary>
        [Fact]
        public void RemoveTituloGerado_DeTituloInexistenteTerminaATransaccao()
        {
            using var host = NovoHost();
            host.Cct.Titulos.RemoveTituloGerado("000", "LET", "A", 999, "C", "C1", 0);
            int numero = Regista(host, 100);

            // Value 0 fails validation, as the invalid-bill test shows, so this record throws.
            Assert.Throws<ExpectedException>(() => Regista(host, 0));
            Assert.True(host.Cct.Titulos.Existe("000", "LET", "A", numero, "C"));
        }

        /// <summary>
        /// A settlement against transfer 2 blocks removal of the bill generated for transfer 2 with
        /// code 9817, and the bill stays.
        /// </summary>
        [Fact]
        public void RemoveTituloGerado_RecusaTituloLiquidado()
        {
            using var host = NovoHost();
            int numero = Regista(host, 100);
            Liquida(host, numero, transferencia: 2);

            var excepcao = Assert.Throws<ExpectedException>(() => host.Cct.Titulos.RemoveTituloGerado("000", "LET", "A", numero, "C", "C1", 2));

            Assert.Contains("GCP 9817:", excepcao.Message);
            Assert.True(host.Cct.Titulos.Existe("000", "LET", "A", numero, "C"));
        }

        /// <summary>
        /// The generated line sits on instalment 1 and transfer 1. The check is therefore false for
        /// transfer 0 and true for transfer 1, and the true call fills erro with the naming
        /// message. The generated-bill validation for that same transfer then fails.
        /// </summary>
        [Fact]
        public void PendenteGeradoComDebitoEncargos_NomeiaODocumentoDeEncargos()
        {
            using var host = NovoHost();
            int numero = Regista(host, 100);
            host.Insere("DocumentosCCT", "Documento", "DEN", "TipoDocumento", 6);
            Liquida(host, numero, transferencia: 1, tipoDoc: "DEN", pendenteGerado: true);
            string erro = "";

            Assert.False(host.Cct.Titulos.PendenteGeradoComDebitoEncargos("000", "M", "LET", "A", numero, 1, 0, ref erro));
            Assert.True(host.Cct.Titulos.PendenteGeradoComDebitoEncargos("000", "M", "LET", "A", numero, 1, 1, ref erro));
            Assert.Contains("GCP 16418: DEN 1 A", erro);
            Assert.False(host.Cct.Titulos.ValidaRemocaoTitGerado("000", "M", "LET", "A", numero, "C", ref erro, 1, 1));
        }

        /// <summary>
        /// Sets Observacoes alone and ModoPag through a field collection on instalment 1, transfer
        /// 0. It then reads them back through both the plain and the Lock readers.
        /// </summary>
        [Fact]
        public void Campos_LidosEActualizados()
        {
            using var host = NovoHost();
            int numero = Regista(host, 100);
            var campos = new StdBECampos();
            campos.Insere(new StdBECampo { Nome = "ModoPag", Valor = "TRF" });

            host.Cct.Titulos.ActualizaValorAtributo("M", "C", "LET", numero, 1, "A", "000", 0, "Observacoes", "nota");
            host.Cct.Titulos.ActualizaValorAtributos("M", "C", "LET", numero, 1, "A", "000", 0, campos);

            Assert.Equal("nota", host.Cct.Titulos.DaValorAtributo("M", "C", "LET", numero, 1, "A", "000", 0, "Observacoes"));
            Assert.Equal("nota", host.Cct.Titulos.DaValorAtributoLock("M", "C", "LET", numero, 1, "A", "000", 0, "Observacoes"));
            // The collection readers answer fields indexed by name. ValorPendente comes back
            // signed as -100.
            Assert.Equal("TRF", host.Cct.Titulos.DaValorAtributos("M", "C", "LET", numero, 1, "A", "000", 0, "ModoPag")["ModoPag"].Valor);
            Assert.Equal(-100.0, host.Cct.Titulos.DaValorAtributosLock("M", "C", "LET", numero, 1, "A", "000", 0, "ValorPendente")["ValorPendente"].Valor);
        }

        /// <summary>
        /// A CDU_Ref column added to Pendentes is the only definition listed, so the table's own
        /// columns are left out.
        /// </summary>
        [Fact]
        public void DaDefCamposUtil_DaOsCamposDoUtilizadorDosTitulos()
        {
            using var host = NovoHost();
            host.BaseDados.Executa("ALTER TABLE Pendentes ADD COLUMN CDU_Ref TEXT");

            Assert.Equal(new[] { "CDU_Ref" }, host.Cct.Titulos.DaDefCamposUtil().Cast<StdBEDefCampoUtil>().Select(c => c.Nome).ToArray());
        }
    }
}
