// Stand-in for the platform's message table (Plat.Localizacao): the table itself can't be had, so a message is a plain
// text naming its module and number and carrying the @1@.. placeholders, so a formatted message shows its values.
namespace StdPlatBS100
{
    using StdBE100;

    public class StdBSLocalizacao
    {
        private const int NumMarcadores = 8;
        private readonly StdPlatBS plataforma;

        public StdBSLocalizacao(StdPlatBS plataforma)
        {
            this.plataforma = plataforma;
        }

        public string DaResStringApl(int numero, string modulo = null)
        {
            string texto = (string.IsNullOrEmpty(modulo) ? plataforma.AbvtApl : modulo) + " " + numero + ":";
            for (int i = 1; i <= NumMarcadores; i++)
                texto += " @" + i + "@";
            return texto;
        }

        public string ConstanteLocalizada(StdBETipos.EnumConstantesGlobais constante, StdBETipos.EnumLocalizacaoSede localizacao,
            StdBETipos.EnumGlobalCultures cultura = StdBETipos.EnumGlobalCultures.INVARIANT)
        {
            return constante + " (" + localizacao + ")";
        }
    }
}
