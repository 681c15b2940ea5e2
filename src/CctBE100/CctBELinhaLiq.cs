// Settlement line of a settlement document, and the collection of them.
namespace CctBE100
{
    public class CctBELinhaLiq
    {
        /// <summary>
        /// Each string property starts as an empty string, so a new line holds no null until a
        /// caller sets one.
        /// </summary>
        public string TipoEntidade { get; set; } = "";
        public string Entidade { get; set; } = "";
        public string TipoConta { get; set; } = "";
        public string IDObra { get; set; } = "";
        /// <summary>
        /// The double properties have no initializer, so they start at zero.
        /// </summary>
        public double ValorRec { get; set; }
        public double CambioLiq { get; set; }
        public double CambioMBaseLiq { get; set; }
        public double CambioMAltLiq { get; set; }
    }

    /// <summary>
    /// CctBEDocumentoLiq.LinhasLiquidacao holds one of these, created empty along with the
    /// document.
    /// </summary>
    public class CctBELinhasLiq : StdBE100.StdBEColeccao<CctBELinhaLiq>
    {
    }
}
