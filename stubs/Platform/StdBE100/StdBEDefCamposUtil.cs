// Stand-in for the platform's user-field definitions: one definition per user field of a table.
namespace StdBE100
{
    public class StdBEDefCampoUtil
    {
        public string Nome { get; set; } = "";
    }

    public class StdBEDefCamposUtil : StdBEColeccao<StdBEDefCampoUtil>
    {
    }
}
