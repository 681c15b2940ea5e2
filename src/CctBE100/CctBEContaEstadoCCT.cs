namespace CctBE100
{
    // An account type/state pair allowed for a current-account document type.
    public class CctBEContaEstadoCCT
    {
        public string Documento { get; set; } = "";
        public string Estado { get; set; } = "";
        public string TipoConta { get; set; } = "";
    }

    public class CctBEContasEstadoCCT : StdBE100.StdBEColeccao<CctBEContaEstadoCCT> { }
}
