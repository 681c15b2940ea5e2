/*
 * Holds one shared constant, the currency rounding mode ArredondaCC.
 */
namespace CctBS100
{
    internal static class CctConstantesPartilhadas
    {
        public const STDPriAPIDivisas.MOEDASTipoArred ArredondaCC = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
    }
}
