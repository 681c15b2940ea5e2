// Stand-in for the native document calculator: takes the lines of a document (identified by a pointer) and
// works out each line's net value, VAT, equivalence surcharge and withholding base.
namespace PrimaveraSupportNetSupport.PInvoke.SafeNative
{
    using System.Collections.Generic;

    public static class u2lcalc100
    {
        private class LinhaCalculo
        {
            public int NumLinha;
            public int TipoLinha;
            public string CodigoIva;
            public double TaxaIva;
            public double ValorLiquido;
            public double BaseIncidenciaIva;
            public double ValorIva;
            public double ValorIvaDedutivel;
            public double ValorRecargo;
            public double ValorSujeitoRetencao;
            public double Ecovalor;
            public double ValorIvaEcovalor;
            public double IEC;
            public bool IsentoRegimeMargem;
        }

        private static readonly Dictionary<nuint, List<LinhaCalculo>> documentos = new Dictionary<nuint, List<LinhaCalculo>>();

        public static int V10_InsereLinha801(nuint Apontador, int TipoLinha, double Iva, double PrUnit, double DescArt, double Qnt, ref string CodigoIva,
            double DespesasAdicionais, short SujeitoRetencao, double TaxaRecargo, double PercIncidencia, int NumLinha, double PercIvaDedutivel,
            double TaxaProRata, double Ecovalor, ref string CodIvaEcovalor, double TaxaIvaEcovalor, short IvaRegraCalculo, double IEC,
            double BaseCalculoIncidenciaIVA, short RegraCalculoIncidencia, short IsentoRegimeMargem)
        {
            double liquido = Qnt * PrUnit * (1 - DescArt / 100) + DespesasAdicionais;
            double baseIva = RegraCalculoIncidencia != 0 ? BaseCalculoIncidenciaIVA : liquido + IEC;
            double valorIva = IsentoRegimeMargem != 0 ? 0 : baseIva * Iva / 100;
            double dedutivel = valorIva * PercIvaDedutivel / 100 * (TaxaProRata == 0 ? 1 : TaxaProRata / 100);
            var linha = new LinhaCalculo
            {
                NumLinha = NumLinha,
                TipoLinha = TipoLinha,
                CodigoIva = CodigoIva ?? "",
                TaxaIva = Iva,
                ValorLiquido = liquido,
                BaseIncidenciaIva = baseIva,
                ValorIva = valorIva,
                ValorIvaDedutivel = dedutivel,
                ValorRecargo = baseIva * PercIncidencia / 100 * TaxaRecargo / 100,
                ValorSujeitoRetencao = SujeitoRetencao != 0 ? liquido : 0,
                Ecovalor = Ecovalor * Qnt,
                ValorIvaEcovalor = Ecovalor * Qnt * TaxaIvaEcovalor / 100,
                IEC = IEC,
                IsentoRegimeMargem = IsentoRegimeMargem != 0
            };
            lock (documentos)
            {
                if (!documentos.TryGetValue(Apontador, out var linhas))
                    documentos[Apontador] = linhas = new List<LinhaCalculo>();
                linhas.Add(linha);
            }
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
