/*
 * Holds static currency settings, including a separate stock pair, and forwards each conversion to
 * the native u2ldivis routines. InicializaDivisas stores and sends the main settings, sets
 * mCambioHist to 1 and visualisation to 0, and marks the class initialised; InicializaDivisasStk
 * does the same for the stock pair. Once either has run, each public method first calls Init. Init
 * re-sends the main settings, the stock pair, the visualisation value and mCambioHist, in that
 * order, before the method's own native call. Setters and ActualizaDivisas change stored values
 * that reach the native layer through that replay.
 */
using Primavera.Platform.Helpers;
using PrimaveraSupportNetSupport.PInvoke;
using System;
using u2ldivis = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2ldivis;

namespace CctBS100
{
    internal static class STDPriAPIDivisas
    {
        /// <summary>
        /// Set by both InicializaDivisas and InicializaDivisasStk and never cleared; while false,
        /// Init sends nothing.
        /// </summary>
        private static bool mInit = false;
        private static int mMoedaVis = 0;
        private static string mDescMBase = "";
        private static double mTx_Conv_MB_EURO = 0;
        private static int mDecArredonda_MB = 0;
        private static int mDecArredondaIva_MB = 0;
        private static string mDescMTrb = "";
        private static double mTx_Conv_MT_EURO = 0;
        private static int mDecArredonda_MT = 0;
        private static int mDecArredondaIva_MT = 0;
        private static int mDecPrecUnitMBase = 0;
        private static int mDecPrecUnitMAlt = 0;
        /// <summary>
        /// Set only by InicializaDivisas; ActualizaDivisas has no matching parameter, so it keeps
        /// that value.
        /// </summary>
        private static string mDescMRef = "";
        /// <summary>
        /// Starts at 0 but InicializaDivisas sets it to 1; only SetCambioHistorico changes it
        /// afterwards.
        /// </summary>
        private static int mCambioHist = 0;
        private static int mSentidoCambios = 0;

        /// <summary>
        /// The stock pair is written only by InicializaDivisasStk and stays 0 in every Init replay
        /// until that method runs.
        /// </summary>
        private static int mMoedaStk = 0;
        private static int mDecArredondaPCM = 0;

        /// <summary>
        /// Makes four native calls in fixed order on each invocation once initialised. The string
        /// fields go by ref, so any value written back by the native call replaces the stored one.
        /// </summary>
        private static void Init()
        {
            if (mInit == true)
            {
                u2ldivis.X_InicializaDivisas(ref mDescMBase, mTx_Conv_MB_EURO, (short)mDecArredonda_MB,
                    (short)mDecArredondaIva_MB, ref mDescMTrb, mTx_Conv_MT_EURO, (short)mDecArredonda_MT, (short)mDecArredondaIva_MT,
                    (short)mDecPrecUnitMBase, (short)mDecPrecUnitMAlt, ref mDescMRef, (short)mSentidoCambios);

                u2ldivis.X_InicializaDivisasStk((short) mMoedaStk, (short) mDecArredondaPCM);

                u2ldivis.X_SetDivisaVisualizacao((short)mMoedaVis);

                u2ldivis.X_SetCambioHistorico((short)mCambioHist);
            }
        }

        /// <summary>
        /// Sends only the main settings. The stock pair, mMoedaVis and mCambioHist reach the native
        /// layer at the next Init, so the first conversion after this call carries visualisation 0
        /// and mCambioHist 1.
        /// </summary>
        internal static void InicializaDivisas(string DescMBase, double Tx_Conv_MB_EURO, int DecArredonda_MB, int DecArredondaIva_MB, string DescMTrb, double Tx_Conv_MT_EURO, int DecArredonda_MT, int DecArredondaIva_MT, int DecPrecUnitMBase, int DecPrecUnitMAlt,
            string DescMRef, int SentidoCambios)
        {
            mDescMBase = DescMBase;
            mTx_Conv_MB_EURO = Tx_Conv_MB_EURO;
            mDecArredonda_MB = DecArredonda_MB;
            mDecArredondaIva_MB = DecArredondaIva_MB;
            mDescMTrb = DescMTrb;
            mTx_Conv_MT_EURO = Tx_Conv_MT_EURO;
            mDecArredonda_MT = DecArredonda_MT;
            mDecArredondaIva_MT = DecArredondaIva_MT;
            mDecPrecUnitMBase = DecPrecUnitMBase;
            mDecPrecUnitMAlt = DecPrecUnitMAlt;
            mDescMRef = DescMRef;

            mMoedaVis = 0;
            // Any earlier SetCambioHistorico value is overwritten by 1 here.
            mCambioHist = 1;
            mSentidoCambios = SentidoCambios;

            u2ldivis.X_InicializaDivisas(ref mDescMBase, mTx_Conv_MB_EURO, (short)mDecArredonda_MB,
                (short)mDecArredondaIva_MB, ref mDescMTrb, mTx_Conv_MT_EURO, (short)mDecArredonda_MT, (short)mDecArredondaIva_MT,
                (short)mDecPrecUnitMBase, (short)mDecPrecUnitMAlt, ref mDescMRef, (short)mSentidoCambios);

            mInit = true;

        }


        /// <summary>
        /// Also sets mInit. If it runs before InicializaDivisas, every Init replays the main
        /// settings with the fields' initial values until InicializaDivisas is called.
        /// </summary>
        internal static void InicializaDivisasStk(int MoedaStk, int DecArredondaPCM)
        {
            mMoedaStk = MoedaStk;
            mDecArredondaPCM = DecArredondaPCM;

            u2ldivis.X_InicializaDivisasStk((short) mMoedaStk, (short) mDecArredondaPCM);

            mInit = true;

        }


        /// <summary>
        /// Takes the same values as InicializaDivisas except DescMRef, and leaves visualisation,
        /// mCambioHist and the stock pair unchanged. It sends nothing itself, so the update reaches
        /// the native layer only if the class is already initialised.
        /// </summary>
        internal static void ActualizaDivisas(string DescMBase, double Tx_Conv_MB_EURO, int DecArredonda_MB, int DecArredondaIva_MB, string DescMTrb, double Tx_Conv_MT_EURO, int DecArredonda_MT, int DecArredondaIva_MT, int DecPrecUnitMBase, int DecPrecUnitMAlt, int SentidoCambios)
        {
            mDescMBase = DescMBase;
            mTx_Conv_MB_EURO = Tx_Conv_MB_EURO;
            mDecArredonda_MB = DecArredonda_MB;
            mDecArredondaIva_MB = DecArredondaIva_MB;
            mDescMTrb = DescMTrb;
            mTx_Conv_MT_EURO = Tx_Conv_MT_EURO;
            mDecArredonda_MT = DecArredonda_MT;
            mDecArredondaIva_MT = DecArredondaIva_MT;
            mDecPrecUnitMBase = DecPrecUnitMBase;
            mDecPrecUnitMAlt = DecPrecUnitMAlt;
            mSentidoCambios = SentidoCambios;

            Init();
        }

        internal static void SetCambioHistorico(int ACTIVA)
        {
            mCambioHist = ACTIVA;

            // When initialised, Init already sends the new value, and the explicit call then
            // repeats it; before initialisation it is the only send.
            Init();
            u2ldivis.X_SetCambioHistorico((short) ACTIVA);
        }

        internal static void SetDivisaVisualizacao(int MoedaVis)
        {
            mMoedaVis = MoedaVis;

            Init();
            u2ldivis.X_SetDivisaVisualizacao((short) MoedaVis);
        }

        internal static void TrocaDivisaVisualizacao()
        {
            // Abs(v - 1) maps 0 to 1 and 1 to 0, while other values do not toggle: 2 gives 1.
            // Nothing is sent unless the class is initialised.
            mMoedaVis = Convert.ToInt32((System.Math.Abs(mMoedaVis - 1)));
            Init();
        }

        /// <summary>
        /// Each method below calls Init first and returns the native result unchanged;
        /// MOEDASTipoArred is cast to int for the native call.
        /// </summary>
        internal static double SeleccionaValorMTrb(double ValorMBase, double ValorMAlt)
        {
            Init();
            return u2ldivis.X_SeleccionaValorMTrb(ValorMBase, ValorMAlt);
        }

        internal static double TransfMBaseMTrb(double Valor, double CambioMBase, double CambioMAlt, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMBaseMTrb(Valor, CambioMBase, CambioMAlt, (int) TipoArred);
        }

        /// <summary>
        /// CmbAct variants take no rate arguments; the native routine receives only the value and
        /// the rounding type.
        /// </summary>
        internal static double TransfMBaseMTrbCmbAct(double Valor, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMBaseMTrbCmbAct(Valor, (int) TipoArred);
        }

        internal static double TransfMTrbMBase(double Valor, double CambioMBase, double CambioMAlt, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMTrbMBase(Valor, CambioMBase, CambioMAlt, (int) TipoArred);
        }

        internal static double TransfMTrbMAlt(double Valor, double CambioMBase, double CambioMAlt, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMTrbMAlt(Valor, CambioMBase, CambioMAlt, (int) TipoArred);
        }

        internal static double TransfMOrigMBase(double Valor, double Cambio, double CambioMBase, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMOrigMBase(Valor, Cambio, CambioMBase, (int) TipoArred);
        }

        internal static double TransfMOrigMBaseCmbAct(double Valor, double Cambio, MOEDASTipoArred TipoArred)
        {
            Init();
            // For the four defined members, Convert.ToInt16 on the enum gives the same number as a
            // plain cast, which is then widened to int.
            return u2ldivis.X_TransfMOrigMBaseCmbAct(Valor, Cambio, (int) Convert.ToInt16(TipoArred));
        }

        internal static double TransfMOrigMTrb(double Valor, double Cambio, double CambioMBase, double CambioMAlt, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMOrigMTrb(Valor, Cambio, CambioMBase, CambioMAlt, (int) TipoArred);
        }

        internal static double TransfMOrigMTrbCmbAct(double Valor, double Cambio, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMOrigMTrbCmbAct(Valor, Cambio, (int) Convert.ToInt16(TipoArred));
        }

        internal static double TransfMOrigMAlt(double Valor, double Cambio, double CambioMAlt, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMOrigMAlt(Valor, Cambio, CambioMAlt, (int) TipoArred);
        }

        /// <summary>
        /// Here and in TransfMAltMBase the rate arguments come in CambioMAlt, CambioMBase order,
        /// unlike TransfMBaseMAlt, and they pass through in that order.
        /// </summary>
        internal static double TransfMAltMTrb(double Valor, double CambioMAlt, double CambioMBase, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMAltMTrb(Valor, CambioMAlt, CambioMBase, (int) TipoArred);
        }

        internal static double TransfMBaseMAlt(double Valor, double CambioMBase, double CambioMAlt, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMBaseMAlt(Valor, CambioMBase, CambioMAlt, (int) TipoArred);
        }

        internal static double TransfMBaseMAltCmbAct(double Valor, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMBaseMAltCmbAct(Valor, (int) TipoArred);
        }

        internal static double TransfMAltMBase(double Valor, double CambioMAlt, double CambioMBase, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMAltMBase(Valor, CambioMAlt, CambioMBase, (int) TipoArred);
        }

        internal static double TransfMAltMBaseCmbAct(double Valor, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMAltMBaseCmbAct(Valor, (int) TipoArred);
        }

        /// <summary>
        /// ArredMEsp is a plain int narrowed to short, not a MOEDASTipoArred value.
        /// </summary>
        internal static double TransfMOrigMEsp(double Valor, double CmbOrig, double CmbEsp, int ArredMEsp)
        {
            Init();
            return u2ldivis.X_TransfMOrigMEsp(Valor, CmbOrig, CmbEsp, (short) ArredMEsp);
        }

        internal static double TransfMBaseMEsp(double Valor, double CambioMBase, double Cambio, int ArredMEsp)
        {
            Init();
            return u2ldivis.X_TransfMBaseMEsp(Valor, CambioMBase, Cambio, (short) ArredMEsp);
        }

        /// <summary>
        /// The Ex variants pass a per-call CambioHist to the native routine, while Init still
        /// replays the stored mCambioHist before it.
        /// </summary>
        internal static double TransfMOrigMBaseEx(double Valor, double Cambio, double CambioMBase, MOEDASTipoArred TipoArred, int CambioHist)
        {
            Init();
            return u2ldivis.X_TransfMOrigMBaseEx(Valor, Cambio, CambioMBase, (int) TipoArred, (short) CambioHist);
        }

        internal static double TransfMOrigMAltEx(double Valor, double Cambio, double CambioMAlt, MOEDASTipoArred TipoArred, int CambioHist)
        {
            Init();
            return u2ldivis.X_TransfMOrigMAltEx(Valor, Cambio, CambioMAlt, (int) TipoArred, (short) CambioHist);
        }

        internal static double TransfMBaseMAltEx(double Valor, double CambioMBase, double CambioMAlt, MOEDASTipoArred TipoArred, int CambioHist)
        {
            Init();
            return u2ldivis.X_TransfMBaseMAltEx(Valor, CambioMBase, CambioMAlt, (int) TipoArred, (short) CambioHist);
        }

        internal static double TransfMAltMBaseEx(double Valor, double CambioMAlt, double CambioMBase, MOEDASTipoArred TipoArred, int CambioHist)
        {
            Init();
            return u2ldivis.X_TransfMAltMBaseEx(Valor, CambioMAlt, CambioMBase, (int) TipoArred, (short) CambioHist);
        }
        /// <summary>
        /// Stock conversions take the same rates and rounding type as the others; the stock pair
        /// itself reaches the native layer only through Init or InicializaDivisasStk.
        /// </summary>
        internal static double TransfMOrigMStk(double Valor, double Cambio, double CambioMBase, double CambioMAlt, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMOrigMStk(Valor, Cambio, CambioMBase, CambioMAlt, (int)TipoArred);
        }
        internal static double TransfMStkMTrb(double Valor, double CambioMBase, double CambioMAlt, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMStkMTrb(Valor, CambioMBase, CambioMAlt, (int)TipoArred);
        }

        internal static double TransfMStkMTrbCmbAct(double Valor, MOEDASTipoArred TipoArred)
        {
            Init();
            return u2ldivis.X_TransfMStkMTrbCmbAct(Valor, (int)TipoArred);
        }

        /// <summary>
        /// Rounding kinds passed as int to the native routines. The numbers 0 to 3 are what cross
        /// that boundary, so changing them changes what the native code receives.
        /// </summary>
        internal enum MOEDASTipoArred
        {
            MOEDAS_ArredValor = 0,
            MOEDAS_ArredIva = 1,
            MOEDAS_ArredPrecoUnit = 2,
            MOEDAS_ArredPCM = 3
        }
    }
}
