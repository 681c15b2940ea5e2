// Stand-in for the Sales module's entity types (sales documents).
namespace VndBE100
{
    public class VndBEDocumentoVenda
    {
        public string ID { get; set; } = "";
        public string TipoEntidade { get; set; } = "";
        public string Entidade { get; set; } = "";
        public string Moeda { get; set; } = "";
        public object Retencoes { get; set; }
    }
}
