// Stand-in for the Purchases module's entity types (purchase documents, purchase document types).
namespace CmpBE100
{
    using System;

    public class CmpBEDocumentoCompra
    {
        public string ID { get; set; } = "";
        public string Filial { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        public string Serie { get; set; } = "";
        public int NumDoc { get; set; }
        public string TipoEntidade { get; set; } = "";
        public string Entidade { get; set; } = "";
        public DateTime DataDoc { get; set; } = new DateTime(1899, 12, 30);
        public string Moeda { get; set; } = "";
        public object Retencoes { get; set; }
    }

    public class CmpBETabCompra
    {
        public string TipoConta { get; set; } = "";
        public string Estado { get; set; } = "";
    }
}
