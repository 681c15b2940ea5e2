/*
 * Holds two shared string codes for SEPA bank formats and two read-only colours, Navy in
 * glbCorDebitos and Maroon in glbCorCreditos.
 */
using System.Drawing;

namespace CctBS100
{
    internal static class ConstantesPartilhadas
    {
        #region Constantes
        public const string FORMATO_BANCOS_SEPA_SDD = "SEPA-SDD";
        public const string FORMATO_BANCOS_SEPA_XML = "SEPA-XML";
        #endregion Constantes

        #region Vars. Globais

        public static readonly Color glbCorDebitos = Color.Navy;
        public static readonly Color glbCorCreditos = Color.Maroon;

        #endregion Vars. Globais

    }
}
