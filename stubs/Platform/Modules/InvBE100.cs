// Stand-in for the Inventory module's entity types (origin types of documents).
namespace InvBE100
{
    public class InvBETipoOrigem
    {
        public string Origem { get; set; } = "";
        public string Modulo { get; set; } = "";
        public string TipoDocumento { get; set; } = "";
        public string CodigoCenario { get; set; } = "";
    }
}
