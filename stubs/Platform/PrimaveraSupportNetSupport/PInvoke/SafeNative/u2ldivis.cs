// Stand-in for the native multi-currency routines: conversions between original, base, alternative, working,
// stock and special currencies through their exchange rates against the reference currency, then rounding.
namespace PrimaveraSupportNetSupport.PInvoke.SafeNative
{
    public static class u2ldivis
    {
        private const int SemArredondamento = -1;

        private static double cambioActualMBase = 1;
        private static double cambioActualMAlt = 1;
        private static int decValorMBase = SemArredondamento;
        private static int decIvaMBase = SemArredondamento;
        private static int decValorMAlt = SemArredondamento;
        private static int decIvaMAlt = SemArredondamento;
        private static int decPrecUnitMBase = SemArredondamento;
        private static int decPrecUnitMAlt = SemArredondamento;
        private static int decPCM = SemArredondamento;
        private static int sentidoCambios = 0;
        private static int moedaStk = 0;
        private static int moedaVis = 0;
        private static int cambioHistorico = 1;

        public static void X_InicializaDivisas(ref string DescMBase, double Tx_Conv_MB_EURO, short DecArredonda_MB, short DecArredondaIva_MB,
            ref string DescMTrb, double Tx_Conv_MT_EURO, short DecArredonda_MT, short DecArredondaIva_MT,
            short DecPrecUnitMBase, short DecPrecUnitMAlt, ref string DescMRef, short SentidoCambios)
        {
            cambioActualMBase = Tx_Conv_MB_EURO;
            decValorMBase = DecArredonda_MB;
            decIvaMBase = DecArredondaIva_MB;
            cambioActualMAlt = Tx_Conv_MT_EURO;
            decValorMAlt = DecArredonda_MT;
            decIvaMAlt = DecArredondaIva_MT;
            decPrecUnitMBase = DecPrecUnitMBase;
            decPrecUnitMAlt = DecPrecUnitMAlt;
            sentidoCambios = SentidoCambios;
        }

        public static void X_InicializaDivisasStk(short MoedaStk, short DecArredondaPCM)
        {
            moedaStk = MoedaStk;
            decPCM = DecArredondaPCM;
        }

        public static void X_SetDivisaVisualizacao(short MoedaVis) { moedaVis = MoedaVis; }

        public static void X_SetCambioHistorico(short Activa) { cambioHistorico = Activa; }

        public static double X_SeleccionaValorMTrb(double ValorMBase, double ValorMAlt)
        {
            return moedaVis == 0 ? ValorMBase : ValorMAlt;
        }

        public static double X_TransfMBaseMTrb(double Valor, double CambioMBase, double CambioMAlt, int TipoArred)
        {
            return moedaVis == 0 ? ArredondaMBase(Valor, TipoArred) : X_TransfMBaseMAlt(Valor, CambioMBase, CambioMAlt, TipoArred);
        }

        public static double X_TransfMBaseMTrbCmbAct(double Valor, int TipoArred)
        {
            return X_TransfMBaseMTrb(Valor, cambioActualMBase, cambioActualMAlt, TipoArred);
        }

        public static double X_TransfMTrbMBase(double Valor, double CambioMBase, double CambioMAlt, int TipoArred)
        {
            return moedaVis == 0 ? ArredondaMBase(Valor, TipoArred) : X_TransfMAltMBase(Valor, CambioMAlt, CambioMBase, TipoArred);
        }

        public static double X_TransfMTrbMAlt(double Valor, double CambioMBase, double CambioMAlt, int TipoArred)
        {
            return moedaVis == 0 ? X_TransfMBaseMAlt(Valor, CambioMBase, CambioMAlt, TipoArred) : ArredondaMAlt(Valor, TipoArred);
        }

        public static double X_TransfMOrigMBase(double Valor, double Cambio, double CambioMBase, int TipoArred)
        {
            return X_TransfMOrigMBaseEx(Valor, Cambio, CambioMBase, TipoArred, (short)cambioHistorico);
        }

        public static double X_TransfMOrigMBaseCmbAct(double Valor, double Cambio, int TipoArred)
        {
            return ArredondaMBase(Converte(Valor, Cambio, cambioActualMBase), TipoArred);
        }

        public static double X_TransfMOrigMTrb(double Valor, double Cambio, double CambioMBase, double CambioMAlt, int TipoArred)
        {
            return moedaVis == 0 ? X_TransfMOrigMBase(Valor, Cambio, CambioMBase, TipoArred) : X_TransfMOrigMAlt(Valor, Cambio, CambioMAlt, TipoArred);
        }

        public static double X_TransfMOrigMTrbCmbAct(double Valor, double Cambio, int TipoArred)
        {
            return moedaVis == 0
                ? ArredondaMBase(Converte(Valor, Cambio, cambioActualMBase), TipoArred)
                : ArredondaMAlt(Converte(Valor, Cambio, cambioActualMAlt), TipoArred);
        }

        public static double X_TransfMOrigMAlt(double Valor, double Cambio, double CambioMAlt, int TipoArred)
        {
            return X_TransfMOrigMAltEx(Valor, Cambio, CambioMAlt, TipoArred, (short)cambioHistorico);
        }

        public static double X_TransfMAltMTrb(double Valor, double CambioMAlt, double CambioMBase, int TipoArred)
        {
            return moedaVis == 0 ? X_TransfMAltMBase(Valor, CambioMAlt, CambioMBase, TipoArred) : ArredondaMAlt(Valor, TipoArred);
        }

        public static double X_TransfMBaseMAlt(double Valor, double CambioMBase, double CambioMAlt, int TipoArred)
        {
            return X_TransfMBaseMAltEx(Valor, CambioMBase, CambioMAlt, TipoArred, (short)cambioHistorico);
        }

        public static double X_TransfMBaseMAltCmbAct(double Valor, int TipoArred)
        {
            return ArredondaMAlt(Converte(Valor, cambioActualMBase, cambioActualMAlt), TipoArred);
        }

        public static double X_TransfMAltMBase(double Valor, double CambioMAlt, double CambioMBase, int TipoArred)
        {
            return X_TransfMAltMBaseEx(Valor, CambioMAlt, CambioMBase, TipoArred, (short)cambioHistorico);
        }

        public static double X_TransfMAltMBaseCmbAct(double Valor, int TipoArred)
        {
            return ArredondaMBase(Converte(Valor, cambioActualMAlt, cambioActualMBase), TipoArred);
        }

        public static double X_TransfMOrigMEsp(double Valor, double CmbOrig, double CmbEsp, short ArredMEsp)
        {
            return u2lpri.Arredonda(Converte(Valor, CmbOrig, CmbEsp), ArredMEsp);
        }

        public static double X_TransfMBaseMEsp(double Valor, double CambioMBase, double Cambio, short ArredMEsp)
        {
            return u2lpri.Arredonda(Converte(Valor, CambioMBase, Cambio), ArredMEsp);
        }

        public static double X_TransfMOrigMBaseEx(double Valor, double Cambio, double CambioMBase, int TipoArred, short CambioHist)
        {
            return ArredondaMBase(Converte(Valor, Cambio, CambioHist != 0 ? CambioMBase : cambioActualMBase), TipoArred);
        }

        public static double X_TransfMOrigMAltEx(double Valor, double Cambio, double CambioMAlt, int TipoArred, short CambioHist)
        {
            return ArredondaMAlt(Converte(Valor, Cambio, CambioHist != 0 ? CambioMAlt : cambioActualMAlt), TipoArred);
        }

        public static double X_TransfMBaseMAltEx(double Valor, double CambioMBase, double CambioMAlt, int TipoArred, short CambioHist)
        {
            return CambioHist != 0
                ? ArredondaMAlt(Converte(Valor, CambioMBase, CambioMAlt), TipoArred)
                : ArredondaMAlt(Converte(Valor, cambioActualMBase, cambioActualMAlt), TipoArred);
        }

        public static double X_TransfMAltMBaseEx(double Valor, double CambioMAlt, double CambioMBase, int TipoArred, short CambioHist)
        {
            return CambioHist != 0
                ? ArredondaMBase(Converte(Valor, CambioMAlt, CambioMBase), TipoArred)
                : ArredondaMBase(Converte(Valor, cambioActualMAlt, cambioActualMBase), TipoArred);
        }

        public static double X_TransfMOrigMStk(double Valor, double Cambio, double CambioMBase, double CambioMAlt, int TipoArred)
        {
            return moedaStk == 0 ? X_TransfMOrigMBase(Valor, Cambio, CambioMBase, TipoArred) : X_TransfMOrigMAlt(Valor, Cambio, CambioMAlt, TipoArred);
        }

        public static double X_TransfMStkMTrb(double Valor, double CambioMBase, double CambioMAlt, int TipoArred)
        {
            if (moedaStk == 0)
                return X_TransfMBaseMTrb(Valor, CambioMBase, CambioMAlt, TipoArred);
            return X_TransfMAltMTrb(Valor, CambioMAlt, CambioMBase, TipoArred);
        }

        public static double X_TransfMStkMTrbCmbAct(double Valor, int TipoArred)
        {
            return X_TransfMStkMTrb(Valor, cambioActualMBase, cambioActualMAlt, TipoArred);
        }

        // Rates are against the reference currency: direction 0 gives units of the currency per unit of the
        // reference, direction 1 units of the reference per unit of the currency. A zero rate counts as 1.
        private static double Converte(double valor, double cambioOrigem, double cambioDestino)
        {
            if (cambioOrigem == 0) cambioOrigem = 1;
            if (cambioDestino == 0) cambioDestino = 1;
            return sentidoCambios == 0 ? valor / cambioOrigem * cambioDestino : valor * cambioOrigem / cambioDestino;
        }

        private static double ArredondaMBase(double valor, int tipoArred)
        {
            return Arredonda(valor, tipoArred == 1 ? decIvaMBase : tipoArred == 2 ? decPrecUnitMBase : tipoArred == 3 ? decPCM : decValorMBase);
        }

        private static double ArredondaMAlt(double valor, int tipoArred)
        {
            return Arredonda(valor, tipoArred == 1 ? decIvaMAlt : tipoArred == 2 ? decPrecUnitMAlt : tipoArred == 3 ? decPCM : decValorMAlt);
        }

        private static double Arredonda(double valor, int casas)
        {
            return casas == SemArredondamento ? valor : u2lpri.Arredonda(valor, casas);
        }
    }
}
