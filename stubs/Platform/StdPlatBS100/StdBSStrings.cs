// Stand-in for the platform's text formatting (Plat.Strings): fills the @1@, @2@, ... and {0}, {1}, ... placeholders of a message.
namespace StdPlatBS100
{
    using System.Globalization;
    using System.Text.RegularExpressions;

    public class StdBSStrings
    {
        private static readonly Regex Marcador = new Regex(@"@([0-9]+)@|\{([0-9]+)\}");
        private static readonly StdBSUtils Utils = new StdBSUtils();

        // Placeholders without a value are removed.
        public string Formata(string texto, params object[] valores)
        {
            return Marcador.Replace(texto, m =>
            {
                int indice = m.Groups[1].Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) + 1;
                return indice >= 1 && indice <= valores.Length ? Utils.FStr(valores[indice - 1]) : "";
            });
        }
    }
}
