// Stand-in for the platform's field entity: a named value with its type.
namespace StdBE100
{
    public class StdBECampo
    {
        public string Nome { get; set; } = "";

        public dynamic Valor { get; set; }

        public StdBETipos.EnumTipoCampo Tipo { get; set; }
    }
}
