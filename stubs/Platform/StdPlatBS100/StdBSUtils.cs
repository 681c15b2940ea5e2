// Stand-in for the platform's value conversions (Plat.Utils): late-bound values to string, number, boolean or date.
namespace StdPlatBS100
{
    using System;
    using System.Globalization;
    using StdBE100;

    public class StdBSUtils
    {
        public static readonly DateTime DataVazia = new DateTime(1899, 12, 30);

        private static object Simples(object valor)
        {
            if (valor is StdBECampo campo)
                valor = (object)campo.Valor;
            return valor is DBNull ? null : valor;
        }

        public string FStr(object valor)
        {
            valor = Simples(valor);
            return valor == null ? "" : Convert.ToString(valor, CultureInfo.CurrentCulture);
        }

        public double FDbl(object valor)
        {
            valor = Simples(valor);
            switch (valor)
            {
                case null: return 0;
                case string texto: return TextoParaDouble(texto);
                case bool logico: return logico ? 1 : 0;
                case DateTime data: return data.ToOADate();
                case IConvertible convertivel: return convertivel.ToDouble(CultureInfo.InvariantCulture);
                default: return 0;
            }
        }

        public int FInt(object valor)
        {
            valor = Simples(valor);
            if (valor is Enum)
                return Convert.ToInt32(valor, CultureInfo.InvariantCulture);
            return (int)Math.Round(FDbl(valor), MidpointRounding.ToEven);
        }

        public bool FBool(object valor)
        {
            valor = Simples(valor);
            switch (valor)
            {
                case null: return false;
                case bool logico: return logico;
                case string texto:
                    texto = texto.Trim();
                    if (bool.TryParse(texto, out bool resultado))
                        return resultado;
                    return TextoParaDouble(texto) != 0;
                default: return FDbl(valor) != 0;
            }
        }

        public DateTime FData(object valor, bool soData = false)
        {
            valor = Simples(valor);
            DateTime data = DataVazia;
            switch (valor)
            {
                case DateTime d:
                    data = d;
                    break;
                case string texto:
                    texto = texto.Trim();
                    if (texto.Length == 0)
                        break;
                    if (!DateTime.TryParse(texto, CultureInfo.CurrentCulture, DateTimeStyles.None, out data)
                        && !DateTime.TryParse(texto, CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
                        data = DataVazia;
                    break;
                case null:
                case bool _:
                    break;
                case IConvertible convertivel:
                    data = DateTime.FromOADate(convertivel.ToDouble(CultureInfo.InvariantCulture));
                    break;
            }
            return soData ? data.Date : data;
        }

        internal static double TextoParaDouble(string texto)
        {
            texto = texto.Trim();
            if (texto.Length == 0)
                return 0;
            if (double.TryParse(texto, NumberStyles.Any, CultureInfo.CurrentCulture, out double numero))
                return numero;
            if (double.TryParse(texto, NumberStyles.Any, CultureInfo.InvariantCulture, out numero))
                return numero;
            return 0;
        }
    }
}
