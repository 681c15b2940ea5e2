// Stand-in for the platform's tax constants: SAF-T (PT) document types.
namespace ConstantesPrimavera100
{
    public static class Fiscal
    {
        // SAF-T type of a receipt issued under the cash VAT scheme.
        public const string SAFTDocumentoLiquidacaoIvaCaixa = "RC";
    }
}
