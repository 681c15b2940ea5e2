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
            Type tipo = typeof(T);
            if (tipo.IsEnum)
                return (T)Enum.ToObject(tipo, Convert.ChangeType(valor, Enum.GetUnderlyingType(tipo), CultureInfo.InvariantCulture));
            return (T)Convert.ChangeType(valor, tipo, CultureInfo.InvariantCulture);
        }
    }
}
