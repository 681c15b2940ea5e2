// Stand-in for the native euro routines: conversions between base, alternative, working, original and special
// currencies through the euro (fixed euro rates for euro-zone currencies), then rounding.
namespace PrimaveraSupportNetSupport.PInvoke.SafeNative
{
    public static class u2leuro
    {
        private const int SemArredondamento = -1;

        private static double txMBaseEuro = 1;
        private static double txMAltEuro = 1;
        private static int decValorMBase = SemArredondamento;
        private static int decIvaMBase = SemArredondamento;
        private static int decValorMAlt = SemArredondamento;
        private static int decIvaMAlt = SemArredondamento;
        private static int decPrecUnitMBase = SemArredondamento;
        private static int moedaVis = 0;

        public static void X_InicializaMoedasExt2(ref string DescMBase, short MBase_UEM, double Tx_Conv_MB_EURO, short DecArredonda_MB, short DecArredondaIva_MB,
            ref string DescMTrb, short MTrb_UEM, double Tx_Conv_MT_EURO, short DecArredonda_MT, short DecArredondaIva_MT,
            short DecPrecUnitMBase, short DecPrecUnitMAlt, ref string DescValores)
        {
            txMBaseEuro = Tx_Conv_MB_EURO == 0 ? 1 : Tx_Conv_MB_EURO;
            decValorMBase = DecArredonda_MB;
            decIvaMBase = DecArredondaIva_MB;
            txMAltEuro = Tx_Conv_MT_EURO == 0 ? 1 : Tx_Conv_MT_EURO;
            decValorMAlt = DecArredonda_MT;
            decIvaMAlt = DecArredondaIva_MT;
            decPrecUnitMBase = DecPrecUnitMBase;
        }

        public static void X_SetMoedaVisualizacao(short MoedaVis) { moedaVis = MoedaVis; }

        public static double X_ConverteMBaseMTrb(double Valor)
        {
            return moedaVis == 0 ? Arredonda(Valor, decValorMBase) : X_ConverteMBaseMAlt(Valor);
        }

        public static double X_ConverteMTrbMBase(double Valor)
        {
            return moedaVis == 0 ? Arredonda(Valor, decValorMBase) : X_ConverteMAltMBase(Valor);
        }

        public static double X_ConverteMTrbMAlt(double Valor)
        {
            return moedaVis == 0 ? X_ConverteMBaseMAlt(Valor) : Arredonda(Valor, decValorMAlt);
        }

        public static double X_ConverteMAltMTrb(double Valor)
        {
            return moedaVis == 0 ? X_ConverteMAltMBase(Valor) : Arredonda(Valor, decValorMAlt);
        }

        public static double X_ConverteMBaseMAlt(double Valor)
        {
            return Arredonda(BaseParaAlt(Valor), decValorMAlt);
        }

        public static double X_ConverteMAltMBase(double Valor)
        {
            return Arredonda(AltParaBase(Valor), decValorMBase);
        }

        public static double X_ConverteIvaMBaseMTrb(double Valor)
        {
            return moedaVis == 0 ? Arredonda(Valor, decIvaMBase) : Arredonda(BaseParaAlt(Valor), decIvaMAlt);
        }

        public static double X_ConverteIvaMTrbMBase(double Valor)
        {
            return moedaVis == 0 ? Arredonda(Valor, decIvaMBase) : Arredonda(AltParaBase(Valor), decIvaMBase);
        }

        public static double X_ConverteMOrigMBase(double Valor, double Cambio, short MoedaUEM)
        {
            return Arredonda(OrigParaBase(Valor, Cambio, MoedaUEM), decValorMBase);
        }

        public static double X_ConverteMOrigMBasePALOPS(double Valor, ref string Moeda, double Cambio, short MoedaUEM)
        {
            return Arredonda(OrigParaBase(Valor, Cambio, MoedaUEM), decValorMBase);
        }

        public static double X_ConverteMOrigMTrb(double Valor, double Cambio, short MoedaUEM)
        {
            return moedaVis == 0 ? X_ConverteMOrigMBase(Valor, Cambio, MoedaUEM) : X_ConverteMOrigMAlt(Valor, Cambio, MoedaUEM);
        }

        public static double X_ConverteMOrigMAlt(double Valor, double Cambio, short MoedaUEM)
        {
            return Arredonda(BaseParaAlt(OrigParaBase(Valor, Cambio, MoedaUEM)), decValorMAlt);
        }

        public static double X_ConverteIvaMOrigMBase(double Valor, double Cambio, short MoedaUEM)
        {
            return Arredonda(OrigParaBase(Valor, Cambio, MoedaUEM), decIvaMBase);
        }

        public static double X_ConverteIvaMOrigMTrb(double Valor, double Cambio, short MoedaUEM)
        {
            double valorBase = OrigParaBase(Valor, Cambio, MoedaUEM);
            return moedaVis == 0 ? Arredonda(valorBase, decIvaMBase) : Arredonda(BaseParaAlt(valorBase), decIvaMAlt);
        }

        public static double X_ConverteMOrigMEsp(double Valor, double CmbOrig, short MOrigUEM, double CmbEsp, short MEspUEM, short ArredMEsp)
        {
            return u2lpri.Arredonda(BaseParaEsp(OrigParaBase(Valor, CmbOrig, MOrigUEM), CmbEsp, MEspUEM), ArredMEsp);
        }

        public static double X_ConverteMBaseMEsp(double Valor, double Cambio, short MoedaUEM, short Arredonda)
        {
            return u2lpri.Arredonda(BaseParaEsp(Valor, Cambio, MoedaUEM), Arredonda);
        }

        public static short X_CasasDecimaisPrecUnitMBase()
        {
            return (short)decPrecUnitMBase;
        }

        // Euro-zone currencies carry their fixed rate per euro; any other currency carries its rate per unit of the base currency.
        private static double OrigParaBase(double valor, double cambio, short moedaUEM)
        {
            if (cambio == 0) cambio = 1;
            return moedaUEM != 0 ? valor / cambio * txMBaseEuro : valor / cambio;
        }

        private static double BaseParaEsp(double valorBase, double cambio, short moedaUEM)
        {
            if (cambio == 0) cambio = 1;
            return moedaUEM != 0 ? valorBase / txMBaseEuro * cambio : valorBase * cambio;
        }

        private static double BaseParaAlt(double valorBase)
        {
            return valorBase / txMBaseEuro * txMAltEuro;
        }

        private static double AltParaBase(double valorAlt)
        {
            return valorAlt / txMAltEuro * txMBaseEuro;
        }

        private static double Arredonda(double valor, int casas)
        {
            return casas == SemArredondamento ? valor : u2lpri.Arredonda(valor, casas);
        }
    }
}
