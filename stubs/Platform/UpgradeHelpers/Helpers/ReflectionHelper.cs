// Stand-in for the migration library's value helper: turns a late-bound value into a primitive or enum value.
namespace UpgradeHelpers.Helpers
{
    using System;
    using System.Globalization;

    public static class ReflectionHelper
    {
        public static object GetPrimitiveValue(object valor)
        {
            return valor is StdBE100.StdBECampo campo ? (object)campo.Valor : valor;
        }

        public static T GetPrimitiveValue<T>(object valor)
        {
            valor = GetPrimitiveValue(valor);
            if (valor == null || valor is DBNull)
                return default(T);
            Type tipo = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (valor is T pronto)
                return pronto;
            if (tipo.IsEnum)
            {
                if (valor is string texto && !double.TryParse(texto, NumberStyles.Any, CultureInfo.InvariantCulture, out _))
                    return (T)Enum.Parse(tipo, texto, true);
                object numero = Convert.ChangeType(valor, Enum.GetUnderlyingType(tipo), CultureInfo.InvariantCulture);
                return (T)Enum.ToObject(tipo, numero);
            }
            return (T)Convert.ChangeType(valor, tipo, CultureInfo.InvariantCulture);
        }
    }
}
