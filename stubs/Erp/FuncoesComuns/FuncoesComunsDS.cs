// Stands in for the namespace FuncoesComunsDS of the ERP's common data functions: the module-wide helpers without an instance.
namespace FuncoesComunsDS
{
    public static class FuncoesUtilsDS
    {
        /// <summary>The currency filter that means every currency.</summary>
        public const string MoedasTodas = "***";

        /// <summary>Nature factor of a document type, through the helpers of the module set going last.</summary>
        public static int DaFactorNaturezaDoc(string Modulo, string TipoDoc)
        {
            return FuncoesComuns100.FuncoesDS.Actual.DaFactorNaturezaDoc(Modulo, TipoDoc);
        }
    }
}
