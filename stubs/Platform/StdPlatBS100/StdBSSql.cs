// Stand-in for the platform's SQL text formatting (Plat.Sql): fills the @1@, @2@, ... placeholders with SQL literals.
namespace StdPlatBS100
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using StdBE100;

    public class StdBSSql
    {
        private static readonly Regex Marcador = new Regex("@([0-9]+)@");

        // Values go in as SQL text; strings have their quotes doubled and are not enclosed (the SQL already quotes them).
        public string FormatSQL(string sql, params object[] valores)
        {
            return Preenche(sql, valores, false);
        }

        // Same as FormatSQL, but strings are also enclosed in quotes and missing values become NULL.
        public string FormatSQLExt(string sql, params object[] valores)
        {
            return Preenche(sql, valores, true);
        }

        private static string Preenche(string sql, object[] valores, bool comAspas)
        {
            return Marcador.Replace(sql, m =>
            {
                int indice = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                return indice >= 1 && indice <= valores.Length ? Literal(valores[indice - 1], comAspas) : "";
            });
        }

        internal static string Literal(object valor, bool comAspas)
        {
            if (valor is StdBECampo campo)
                valor = (object)campo.Valor;
            switch (valor)
            {
                case null:
                case DBNull _:
                    return comAspas ? "NULL" : "";
                case string texto:
                    texto = texto.Replace("'", "''");
                    return comAspas ? "'" + texto + "'" : texto;
                case bool logico:
                    return logico ? "1" : "0";
                case DateTime data:
                    return "'" + data.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                case Enum enumerado:
                    return Convert.ToInt64(enumerado, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case double real:
                    return real.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable numero:
                    return numero.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return Literal(Convert.ToString(valor, CultureInfo.InvariantCulture), comAspas);
            }
        }
    }
}
