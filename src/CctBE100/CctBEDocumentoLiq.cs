// Settlement document: header, its settlement lines and the pending document it may generate.
namespace CctBE100
{
    public class CctBEDocumentoLiq
    {
        public string TipoEntidade { get; set; } = "";
        public string Entidade { get; set; } = "";
        public CctBEPendente PendenteGerar { get; set; } = new CctBEPendente();
        public CctBELinhasLiq LinhasLiquidacao { get; set; } = new CctBELinhasLiq();
    }
}
