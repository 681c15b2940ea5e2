// Stand-in for the migration library's string helper: numeric conversion that never throws.
namespace UpgradeHelpers.Helpers
{
    using System;
    using System.Globalization;

    public static class StringsHelper
    {
        public static double ToDoubleSafe(object valor)
        {
            if (valor == null || valor is DBNull)
                return 0;
            if (valor is IConvertible && !(valor is string))
            {
                try { return Convert.ToDouble(valor, CultureInfo.InvariantCulture); }
                catch (Exception) { return 0; }
            }
            return StdPlatBS100.StdBSUtils.TextoParaDouble(Convert.ToString(valor, CultureInfo.InvariantCulture));
        }
    }
}
