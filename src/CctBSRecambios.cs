/*
 * Declares the grouping record that the recambio service fills when it sums received values per
 * account type, entity type and entity before writing history.
 */
using System;
using ICctBS100;
using Microsoft.VisualBasic;
using PrimaveraSupportNetSupport.PInvoke.SafeNative;
using UpgradeHelpers.Helpers;
using static CctBS100.STDPriAPIDivisas;

namespace CctBS100
{
    public partial class CctBSRecambios : CctBSBaseService, ICctBSRecambios
    {
        /// <summary>
        /// Holds one aggregated group: the three key strings, the summed received value and the
        /// transfer number, which is the group's slot index in the aggregation array.
        /// </summary>
        private struct TLinhaAgregada
        {
            public string TipoConta;
            public string TipoEntidade;
            public string Entidade;
            public double TotalRecebido;
            public short NumTransferencia;

            /// <summary>
            /// Gives the three key strings an empty value instead of null; the total and transfer
            /// number keep their zero defaults.
            /// </summary>
            public static TLinhaAgregada CreateInstance()
            {
                TLinhaAgregada result = new TLinhaAgregada();
                result.TipoConta = String.Empty;
                result.TipoEntidade = String.Empty;
                result.Entidade = String.Empty;
                return result;
            }
        }
    }
}
