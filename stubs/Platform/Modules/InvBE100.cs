// Stand-in for the Inventory module's entity types (origin types of documents).
namespace InvBE100
{
    public class InvBETipoOrigem
    {
        public string CodigoCenario { get; set; } = "";
    }
}
