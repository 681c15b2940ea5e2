using ErpBS100;
using PrimaveraSupportNetSupport;
using PrimaveraSupportNetSupport.PInvoke;
using Primavera.Platform.Helpers;
using System;
using u2lcalc100 = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lcalc100;

namespace CctBS100
{
    /// <summary>
    /// Thin wrappers that pass document lines to the native tax calculator and read tax codes back
    /// from its structures.
    /// </summary>
    internal static class LogPRIAPIs
    {
        #region Documentos e Stocks

        public const int NUM_TAXAS_IVA = 8;
        /// <summary>
        /// Variavel para inicializar o MAX_Iva = V07_NumTaxasIva() *4 +8
        /// </summary>
        public const int NUM_POSICOES_ARRAY_IVA = 40;

        /// <summary>
        /// Número máximo de categorias de IEC do Sistema
        /// </summary>
        public const int NUM_CATEGORIAS_IEC = 8;
        /// <summary>
        /// Variavel para inicializar o MaxIECCateg = V07_NumCategoriasIEC() * 4 + 8
        /// </summary>
        public const int NUM_POSICOES_ARRAY_IEC = 40;


        /// <summary>
        /// Adiciona uma linha ao motor de calculo do Documento
        /// </summary>
        /// <param name="Apontador">ponter para a classe que contém o Objecto do Documento</param>
        /// <param name="TipoLinha">Tipo de Linha do Documento (P- Produto, O- Opcional, A- Afixação, X- Comentário, E- Extrato</param>
        /// <param name="Iva">Taxa de IVA</param>
        /// <param name="PrUnit">Preço Unitário</param>
        /// <param name="DescArt">Desconto de Artigo (em %)</param>
        /// <param name="Qnt">Quantidade</param>
        /// <param name="CodigoIva">Código de IVA</param>
        /// <param name="DespesasAdicionais">Despesas Adicionais (em valor absoluto)</param>
        /// <param name="SujeitoRetencao">Sujeito a Retenção na Fonte (1 - Sim, 0 - Não)</param>
        /// <param name="TaxaRecargo">Taxa de Recargo de Equivalência</param>
        /// <param name="PercIncidencia">Percentagem de Incidência de Recargo de Equivalência</param>
        /// <param name="NumLinha">Linha do Documento</param>
        /// <returns>0 - Operação efectuada com Sucesso</returns>
        internal static int V10_InsereLinha(nuint Apontador, int TipoLinha, double Iva, double PrUnit, double DescArt, double Qnt,
            string CodigoIva, double DespesasAdicionais, int SujeitoRetencao, double TaxaRecargo, double PercIncidencia, int NumLinha,
            double PercIvaDedutivel, double TaxaProRata, double Ecovalor, string CodIvaEcovalor, double TaxaIvaEcovalor, int IvaRegraCalculo,
            double IEC, double BaseCalculoIncidenciaIVA, int RegraCalculoIncidencia, bool IsentoRegimeMargem, string Versao = "")
        {
            // The native routine takes the margin-scheme exemption as a short, 1 for exempt and 0
            // otherwise.
            int L;
            if (IsentoRegimeMargem == true)
            {
                L = 1;
            }
            else
            {
                L = 0;
            }

            // An empty version, or any version that sorts at or after "08.01" by ordinal
            // comparison, uses the newer entry point. The comparison is character by character, so
            // versions must keep the zero-padded "NN.NN" form for the ordering to hold.
            if (string.IsNullOrEmpty(Versao) || string.CompareOrdinal(Versao, "08.01") >= 0)
            {
                // CodigoIva and CodIvaEcovalor are passed by ref, so the native side may rewrite
                // these local copies. The caller's strings are never changed.
                return u2lcalc100.V10_InsereLinha801(Apontador, TipoLinha, Iva, PrUnit, DescArt, Qnt, ref CodigoIva, DespesasAdicionais, (short)SujeitoRetencao, TaxaRecargo, PercIncidencia, NumLinha, PercIvaDedutivel, TaxaProRata, Ecovalor, ref CodIvaEcovalor, TaxaIvaEcovalor, (short)IvaRegraCalculo, IEC, BaseCalculoIncidenciaIVA, (short)RegraCalculoIncidencia, (short)L);
            }
            else
            {
                // The older entry point takes no margin-scheme flag, so IsentoRegimeMargem has no
                // effect for versions before "08.01".
                return u2lcalc100.V10_InsereLinha700(Apontador, TipoLinha, Iva, PrUnit, DescArt, Qnt, ref CodigoIva, DespesasAdicionais, (short)SujeitoRetencao, TaxaRecargo, PercIncidencia, NumLinha, PercIvaDedutivel, TaxaProRata, Ecovalor, ref CodIvaEcovalor, TaxaIvaEcovalor, (short)IvaRegraCalculo, IEC, BaseCalculoIncidenciaIVA, (short)RegraCalculoIncidencia);
            }
        }

        /// <summary>
        /// Copies the tax code for rate slot NumTaxa (1 to 8) out of the structure and returns true
        /// only when that code is non-empty. For any other NumTaxa the incoming CodIva is kept and
        /// still goes through the C-string conversion.
        /// </summary>
        internal static bool CodIvaResumoPreenchido(ref string CodIva, int NumTaxa, UnsafeNative.Structures.StructCodigosIva arrCodsIva)
        {
            if (NumTaxa == 1)
            {
                CodIva = arrCodsIva.CodigoIva1;
            }
            else if (NumTaxa == 2)
            {
                CodIva = arrCodsIva.CodigoIva2;
            }
            else if (NumTaxa == 3)
            {
                CodIva = arrCodsIva.CodigoIva3;
            }
            else if (NumTaxa == 4)
            {
                CodIva = arrCodsIva.CodigoIva4;
            }
            else if (NumTaxa == 5)
            {
                CodIva = arrCodsIva.CodigoIva5;
            }
            else if (NumTaxa == 6)
            {
                CodIva = arrCodsIva.CodigoIva6;
            }
            else if (NumTaxa == 7)
            {
                CodIva = arrCodsIva.CodigoIva7;
            }
            else if (NumTaxa == 8)
            {
                CodIva = arrCodsIva.CodigoIva8;
            }

            // The slot holds a C-style buffer, so it is converted before the emptiness test. A
            // padded but blank slot must not count as filled.
            CodIva = StdSub32.StringFromC(ref CodIva);

            return (!string.IsNullOrEmpty(CodIva));
        }

        #endregion Documentos e Stocks
    }
}
