// Stand-in for the native rounding routine: rounds a value to a number of decimal places, halves away from zero.
namespace PrimaveraSupportNetSupport.PInvoke.SafeNative
{
    using System;

    public static class u2lpri
    {
        public static double Arredonda(double valor, int casasDecimais)
        {
            if (double.IsNaN(valor) || double.IsInfinity(valor))
                return valor;
            // Through decimal, so that a value such as 2.675 rounds its written half up.
            return (double)Math.Round((decimal)valor, casasDecimais, MidpointRounding.AwayFromZero);
        }
    }
}
