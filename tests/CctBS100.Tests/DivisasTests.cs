using Xunit;
using static CctBS100.STDPriAPIDivisas;

namespace CctBS100.Tests
{
    /// <summary>
    /// The currency rules the services rest on: the module's set-up of the currency routines and
    /// the rounding each conversion asks for. Figures worked out by hand.
    /// </summary>
    public class DivisasTests
    {
        // Base currency with 2 decimals for values and 4 for VAT; alternative with 0 and 1.
        private static void Inicializa()
        {
            InicializaDivisas("EUR", 1, 2, 4, "ESC", 200.482, 0, 1, 2, 0, "EUR", 0);
        }

        [Fact]
        public void Conversao_ArredondaSegundoOTipoPedido()
        {
            Inicializa();
            Assert.Equal(3.33, TransfMOrigMBase(10, 3, 1, MOEDASTipoArred.MOEDAS_ArredValor));
            Assert.Equal(3.3333, TransfMOrigMBase(10, 3, 1, MOEDASTipoArred.MOEDAS_ArredIva));
            Assert.Equal(2005, TransfMBaseMAlt(10, 1, 200.482, CctConstantesPartilhadas.ArredondaCC));
            Assert.Equal(66.67, TransfMOrigMEsp(100, 1.5, 1, 2));
        }

        [Fact]
        public void CambioHistorico_LigadoAoInicializar_EOsEXNaoOMudam()
        {
            Inicializa();
            // Historical rate on: the document's base rate 2 is used.
            Assert.Equal(20, TransfMOrigMBase(10, 1, 2, MOEDASTipoArred.MOEDAS_ArredValor));
            // An Ex call with the flag off uses the current rate 1, for that call only.
            Assert.Equal(10, TransfMOrigMBaseEx(10, 1, 2, MOEDASTipoArred.MOEDAS_ArredValor, 0));
            Assert.Equal(20, TransfMOrigMBase(10, 1, 2, MOEDASTipoArred.MOEDAS_ArredValor));
            SetCambioHistorico(0);
            Assert.Equal(10, TransfMOrigMBase(10, 1, 2, MOEDASTipoArred.MOEDAS_ArredValor));
        }

        [Fact]
        public void DivisaVisualizacao_AlternaEVoltaABaseAoInicializar()
        {
            Inicializa();
            Assert.Equal(1, SeleccionaValorMTrb(1, 2));
            TrocaDivisaVisualizacao();
            Assert.Equal(2, SeleccionaValorMTrb(1, 2));
            Inicializa();
            Assert.Equal(1, SeleccionaValorMTrb(1, 2));
        }

        [Fact]
        public void Moedas_ConverteEntreBaseEAlternativaEArredonda()
        {
            CurrencyFunctions.InicializaMoedasExt("EUR", 1, 1, 2, 2, "ESC", 1, 200.482, 0, 0, 2, 0);
            Assert.Equal(2005, CurrencyFunctions.ConverteMBaseMAlt(10));
            Assert.Equal(9.98, CurrencyFunctions.ConverteMAltMBase(2000));
            Assert.Equal(10, CurrencyFunctions.ConverteMBaseMTrb(10));
            CurrencyFunctions.TrocaMoedaVisualizacao();
            Assert.Equal(2005, CurrencyFunctions.ConverteMBaseMTrb(10));
        }
    }
}
