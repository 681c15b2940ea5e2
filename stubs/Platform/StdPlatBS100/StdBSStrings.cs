// Stand-in for the platform's text formatting (Plat.Strings): fills the @1@, @2@, ... placeholders of a message.
namespace StdPlatBS100
{
    using System.Globalization;
    using System.Text.RegularExpressions;

    public class StdBSStrings
    {
        private static readonly Regex Marcador = new Regex("@([0-9]+)@");
        private static readonly StdBSUtils Utils = new StdBSUtils();

        // Placeholders without a value are removed.
        public string Formata(string texto, params object[] valores)
        {
            valores = valores ?? new object[0];
            return Marcador.Replace(texto ?? "", m =>
            {
                int indice = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                return indice >= 1 && indice <= valores.Length ? Utils.FStr(valores[indice - 1]) : "";
            });
        }
    }
}
