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
            if (casasDecimais < 0)
            {
                double factor = Math.Pow(10, -casasDecimais);
                return Math.Round(valor / factor, MidpointRounding.AwayFromZero) * factor;
            }
            if (Math.Abs(valor) < 7.9e27)
                return (double)Math.Round((decimal)valor, Math.Min(casasDecimais, 28), MidpointRounding.AwayFromZero);
            return Math.Round(valor, Math.Min(casasDecimais, 15), MidpointRounding.AwayFromZero);
        }
    }
}
