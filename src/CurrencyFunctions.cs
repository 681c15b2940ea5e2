/*
 * Keeps one static copy of the currency settings and forwards each conversion to the native
 * u2leuro routines. InicializaMoedasExt stores the settings, sends them once and marks the class
 * initialised. After that, every public method runs Init first, which re-sends the full settings
 * and the stored visualisation value before its own native call. ActualizaMoedasExt and the
 * visualisation setters only change stored values, which reach the native layer at the next Init.
 * Before initialisation, Init does nothing.
 */
using Microsoft.VisualBasic.CompilerServices;
using Primavera.Platform.Helpers;
using PrimaveraSupportNetSupport.PInvoke;
using System;
using u2leuro = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2leuro;

namespace CctBS100
{
    internal static class CurrencyFunctions
    {
        /// <summary>
        /// Set only by InicializaMoedasExt and never cleared; while false, Init sends nothing.
        /// </summary>
        private static bool mInit = false;
        private static int mMoedaVis = 0;
        private static string mDescMBase = "";
        private static int mMBase_UEM = 0;
        private static double mTx_Conv_MB_EURO = 0;
        private static int mDecArredonda_MB = 0;
        private static int mDecArredondaIva_MB = 0;
        private static string mDescMTrb = "";
        private static int mMTrb_UEM = 0;
        private static double mTx_Conv_MT_EURO = 0;
        private static int mDecArredonda_MT = 0;
        private static int mDecArredondaIva_MT = 0;
        private static int mDecPrecUnitMBase = 0;
        private static int mDecPrecUnitMAlt = 0;

        /// <summary>
        /// Written only by InicializaMoedasExt, so ActualizaMoedasExt keeps the last value given
        /// there.
        /// </summary>
        private static string mDescValores = "";

        /// <summary>
        /// Once initialised, replays the stored settings and then the visualisation value on every
        /// call. The string fields go by ref, so any value the native call writes back replaces the
        /// stored one.
        /// </summary>
        private static void Init()
        {
            if (mInit == true)
            {
                StdLoggingHandler.FileTraceOnlyOnVerbose("U2leuro.X_InicializaMoedasExt2");
                u2leuro.X_InicializaMoedasExt2(ref mDescMBase, (short) mMBase_UEM, mTx_Conv_MB_EURO, (short) mDecArredonda_MB, (short) mDecArredondaIva_MB, ref mDescMTrb, (short) mMTrb_UEM, mTx_Conv_MT_EURO, (short) mDecArredonda_MT, (short) mDecArredondaIva_MT, (short) mDecPrecUnitMBase, (short) mDecPrecUnitMAlt, ref mDescValores);
                StdLoggingHandler.FileTraceOnlyOnVerbose("U2leuro.X_SetMoedaVisualizacao");
                u2leuro.X_SetMoedaVisualizacao((short) mMoedaVis);
            }
        }

        /// <summary>
        /// Stores all settings and sends them to the native layer, and only then sets mInit. From
        /// that point the Init calls made by the other methods start replaying the settings.
        /// </summary>
        internal static void InicializaMoedasExt(string DescMBase, int MBase_UEM, double Tx_Conv_MB_EURO, int DecArredonda_MB, int DecArredondaIva_MB, string DescMTrb, int MTrb_UEM, double Tx_Conv_MT_EURO, int DecArredonda_MT, int DecArredondaIva_MT, int DecPrecUnitMBase, int DecPrecUnitMAlt, string DescValores = "")
        {
            mDescMBase = DescMBase;
            mMBase_UEM = MBase_UEM;
            mTx_Conv_MB_EURO = Tx_Conv_MB_EURO;
            mDecArredonda_MB = DecArredonda_MB;
            mDecArredondaIva_MB = DecArredondaIva_MB;
            mDescMTrb = DescMTrb;
            mMTrb_UEM = MTrb_UEM;
            mTx_Conv_MT_EURO = Tx_Conv_MT_EURO;
            mDecArredonda_MT = DecArredonda_MT;
            mDecArredondaIva_MT = DecArredondaIva_MT;
            mDecPrecUnitMBase = DecPrecUnitMBase;
            mDecPrecUnitMAlt = DecPrecUnitMAlt;

            mDescValores = DescValores;

            // Resets visualisation to 0 without sending it here; the native layer gets 0 at the
            // next Init, which runs before any later conversion.
            mMoedaVis = 0;

            StdLoggingHandler.FileTraceOnlyOnVerbose("U2leuro.X_InicializaMoedasExt2");
            // Each int is narrowed to short for the native signature.
            u2leuro.X_InicializaMoedasExt2(ref mDescMBase, (short)mMBase_UEM, mTx_Conv_MB_EURO, (short)mDecArredonda_MB, (short)mDecArredondaIva_MB, ref mDescMTrb, (short)mMTrb_UEM, mTx_Conv_MT_EURO, (short)mDecArredonda_MT, (short)mDecArredondaIva_MT, (short)mDecPrecUnitMBase, (short)mDecPrecUnitMAlt, ref mDescValores);
            mInit = true;
        }

        /// <summary>
        /// Replaces the same settings as InicializaMoedasExt except mDescValores and the
        /// visualisation value, which keep their earlier values. The settings are sent only through
        /// Init, so nothing is sent if InicializaMoedasExt has not run yet.
        /// </summary>
        internal static void ActualizaMoedasExt(string DescMBase, int MBase_UEM, double Tx_Conv_MB_EURO, int DecArredonda_MB, int DecArredondaIva_MB, string DescMTrb, int MTrb_UEM, double Tx_Conv_MT_EURO, int DecArredonda_MT, int DecArredondaIva_MT, int DecPrecUnitMBase, int DecPrecUnitMAlt)
        {
            mDescMBase = DescMBase;
            mMBase_UEM = MBase_UEM;
            mTx_Conv_MB_EURO = Tx_Conv_MB_EURO;
            mDecArredonda_MB = DecArredonda_MB;
            mDecArredondaIva_MB = DecArredondaIva_MB;
            mDescMTrb = DescMTrb;
            mMTrb_UEM = MTrb_UEM;
            mTx_Conv_MT_EURO = Tx_Conv_MT_EURO;
            mDecArredonda_MT = DecArredonda_MT;
            mDecArredondaIva_MT = DecArredondaIva_MT;
            mDecPrecUnitMBase = DecPrecUnitMBase;
            mDecPrecUnitMAlt = DecPrecUnitMAlt;

            Init();
        }

        internal static void SetMoedaVisualizacao(int MoedaVis)
        {
            mMoedaVis = MoedaVis;
            // When initialised, Init has already sent the new value, so the call below repeats it;
            // before initialisation it is the only place the value is sent.
            Init();
            StdLoggingHandler.FileTraceOnlyOnVerbose("U2leuro.X_SetMoedaVisualizacao");
            u2leuro.X_SetMoedaVisualizacao((short) MoedaVis);
        }

        internal static void TrocaMoedaVisualizacao()
        {
            // Abs(v - 1) swaps 0 and 1 (0 gives 1, 1 gives 0), while other values do not toggle: 3
            // gives 2. The new value is sent only through Init, so before initialisation it is
            // just stored.
            mMoedaVis = Convert.ToInt32(System.Math.Abs(mMoedaVis - 1));
            Init();
        }

        /// <summary>
        /// Every conversion follows one pattern: Init replays the settings, then the native result
        /// is returned unchanged.
        /// </summary>
        internal static double ConverteMBaseMTrb(double Valor)
        {
            Init();
            return u2leuro.X_ConverteMBaseMTrb(Valor);
        }

        internal static double ConverteMTrbMBase(double Valor)
        {
            Init();
            return u2leuro.X_ConverteMTrbMBase(Valor);
        }

        internal static double ConverteMTrbMAlt(double Valor)
        {
            Init();
            return u2leuro.X_ConverteMTrbMAlt(Valor);
        }

        /// <summary>
        /// MoedaUEM is narrowed to short; Valor and Cambio pass through as given.
        /// </summary>
        internal static double ConverteMOrigMBase(double Valor, double Cambio, int MoedaUEM)
        {
            Init();
            return u2leuro.X_ConverteMOrigMBase(Valor, Cambio, (short) MoedaUEM);
        }

        /// <summary>
        /// Moeda goes by ref to the native call, but any value written back there lands only in the
        /// local parameter and is not returned to the caller.
        /// </summary>
        internal static double ConverteMOrigMBasePALOPS(double Valor, string Moeda, double Cambio, int MoedaUEM)
        {
            Init();
            return u2leuro.X_ConverteMOrigMBasePALOPS(Valor, ref Moeda, Cambio, (short) MoedaUEM);
        }

        internal static double ConverteMOrigMTrb(double Valor, double Cambio, int MoedaUEM)
        {
            Init();
            return u2leuro.X_ConverteMOrigMTrb(Valor, Cambio, (short) MoedaUEM);
        }

        internal static double ConverteMOrigMAlt(double Valor, double Cambio, int MoedaUEM)
        {
            Init();
            return u2leuro.X_ConverteMOrigMAlt(Valor, Cambio, (short) MoedaUEM);
        }

        internal static double ConverteMAltMTrb(double Valor)
        {
            Init();
            return u2leuro.X_ConverteMAltMTrb(Valor);
        }

        internal static double ConverteMBaseMAlt(double Valor)
        {
            Init();
            return u2leuro.X_ConverteMBaseMAlt(Valor);
        }

        internal static double ConverteMAltMBase(double Valor)
        {
            Init();
            return u2leuro.X_ConverteMAltMBase(Valor);
        }

        internal static double ConverteIvaMBaseMTrb(double Valor)
        {
            Init();
            return u2leuro.X_ConverteIvaMBaseMTrb(Valor);
        }

        internal static double ConverteIvaMTrbMBase(double Valor)
        {
            Init();
            return u2leuro.X_ConverteIvaMTrbMBase(Valor);
        }

        internal static double ConverteIvaMOrigMBase(double Valor, double Cambio, int MoedaUEM)
        {
            Init();
            return u2leuro.X_ConverteIvaMOrigMBase(Valor, Cambio, (short) MoedaUEM);
        }

        internal static double ConverteIvaMOrigMTrb(double Valor, double Cambio, int MoedaUEM)
        {
            Init();
            return u2leuro.X_ConverteIvaMOrigMTrb(Valor, Cambio, (short)MoedaUEM);
        }

        /// <summary>
        /// Both UEM values and ArredMEsp are narrowed to short; no rounding is applied in this
        /// class.
        /// </summary>
        internal static double ConverteMOrigMEsp(double Valor, double CmbOrig, int MOrigUEM, double CmbEsp, int MEspUEM, int ArredMEsp)
        {
            Init();
            return u2leuro.X_ConverteMOrigMEsp(Valor, CmbOrig, (short)MOrigUEM, CmbEsp, (short)MEspUEM, (short)ArredMEsp);
        }

        internal static double ConverteMBaseMEsp(double Valor, double Cambio, int MoedaUEM, int Arredonda)
        {
            Init();
            return u2leuro.X_ConverteMBaseMEsp(Valor, Cambio, (short)MoedaUEM, (short) Arredonda);
        }

        /// <summary>
        /// Returns the native value as double after replaying the settings.
        /// </summary>
        internal static double CasasDecimaisPrecUnitMBase()
        {
            Init();
            return u2leuro.X_CasasDecimaisPrecUnitMBase();
        }
    }
}
