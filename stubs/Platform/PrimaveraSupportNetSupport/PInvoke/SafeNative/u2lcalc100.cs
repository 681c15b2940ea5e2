// Stand-in for the native document calculator: takes the lines of a document (identified by a pointer) and answers
// success; no routine that reads a calculation back is called by the module.
namespace PrimaveraSupportNetSupport.PInvoke.SafeNative
{
    public static class u2lcalc100
    {
        public static int V10_InsereLinha801(nuint Apontador, int TipoLinha, double Iva, double PrUnit, double DescArt, double Qnt, ref string CodigoIva,
            double DespesasAdicionais, short SujeitoRetencao, double TaxaRecargo, double PercIncidencia, int NumLinha, double PercIvaDedutivel,
            double TaxaProRata, double Ecovalor, ref string CodIvaEcovalor, double TaxaIvaEcovalor, short IvaRegraCalculo, double IEC,
            double BaseCalculoIncidenciaIVA, short RegraCalculoIncidencia, short IsentoRegimeMargem)
        {
            return 0;
        }

        public static int V10_InsereLinha700(nuint Apontador, int TipoLinha, double Iva, double PrUnit, double DescArt, double Qnt, ref string CodigoIva,
            double DespesasAdicionais, short SujeitoRetencao, double TaxaRecargo, double PercIncidencia, int NumLinha, double PercIvaDedutivel,
            double TaxaProRata, double Ecovalor, ref string CodIvaEcovalor, double TaxaIvaEcovalor, short IvaRegraCalculo, double IEC,
            double BaseCalculoIncidenciaIVA, short RegraCalculoIncidencia)
        {
            return V10_InsereLinha801(Apontador, TipoLinha, Iva, PrUnit, DescArt, Qnt, ref CodigoIva, DespesasAdicionais, SujeitoRetencao, TaxaRecargo,
                PercIncidencia, NumLinha, PercIvaDedutivel, TaxaProRata, Ecovalor, ref CodIvaEcovalor, TaxaIvaEcovalor, IvaRegraCalculo, IEC,
                BaseCalculoIncidenciaIVA, RegraCalculoIncidencia, 0);
        }
    }
}
