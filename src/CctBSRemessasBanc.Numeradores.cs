/*
 * Manages numbering for bank remittances: it advances a document series counter only forward,
 * checks whether a remittance number is already used for a bank account, and computes an average
 * exchange rate through clsCambios. The two numbering helpers read and write through the shared
 * m_objErpBSO engine.
 */
using System;
using Microsoft.VisualBasic;
using CctBE100;
using BasBE100;
using ErpBS100;
using StdBE100;

namespace CctBS100
{
    public partial class CctBSRemessasBanc : CctBSBaseService, ICctBS100.ICctBSRemessasBanc
    {

        #region Campos

        

        #endregion

        #region Metodos Privados


        #region ActualizaNumeradorDocumentos
        /// <summary>
        /// Actualiza o Numerador de documentos
        /// </summary>
        /// <param name="tipoDoc">Tipo Documento.</param>
        /// <param name="serie">Serie.</param>
        /// <param name="numDoc">Número documento a associar na série.</param>
        /// <param name="dataDoc">Data documento.</param>
        private void ActualizaNumeradorDocumentos(string TipoDoc, string Serie, int Numdoc, DateTime DataDoc)
        {
            // Reads the series' current "Numerador" attribute and converts it to an integer with
            // FInt.
            int numerador = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Series.DaValorAtributo("M", TipoDoc, Serie, "Numerador"));

            // The counter only moves forward. With a counter of 10, Numdoc 8 leaves it unchanged
            // and Numdoc 12 sets it to 12.
            if (Numdoc > numerador)
            {
                m_objErpBSO.Base.Series.ActualizaNumerador("M", TipoDoc, Serie, Numdoc, DataDoc);
            }
        }

        #endregion

        #region ExisteNumRemessa

        /// <summary>
        /// Verifica se o numero da remessa existe
        /// </summary>
        /// <param name="ContaBancaria">Conta Bancária</param> 
        /// <param name="NumRemessa">Número Remessa</param> 
        private bool ExisteNumRemessa(string ContaBancaria, int NumRemessa)
        {
            bool ExisteNumRemessa; 
            string Sql; 
            StdBELista objListCons; //'* OBJECTO
            // Doubles single quotes so the account can sit inside a SQL string literal; a null
            // account becomes an empty string.
            string contaSql = (ContaBancaria ?? "").Replace("'", "''");

            ExisteNumRemessa = false;

            // First check: the account's own remittance counter already equals this number.
            Sql = "SELECT Banco FROM ContasBancarias WHERE Banco='" + contaSql + "' And NumeradorRemessas = " + NumRemessa.ToString();

            objListCons = m_objErpBSO.Consulta(Sql);
            if (objListCons != null)
            {
                if (objListCons.NumLinhas() > 0)
                {
                    ExisteNumRemessa = true;
                }
            }

            // Second check: a settlement header for this bank entity already carries the number.
            // Both queries always run, and either match makes the result true.
            Sql = "SELECT Top 1 1 FROM CabLiq WHERE Entidade='" + contaSql + "' AND TipoEntidade = 'B' And NumRemessa = " + NumRemessa.ToString();

            objListCons = m_objErpBSO.Consulta(Sql);
            if (objListCons !=null)
            {
                if (objListCons.NumLinhas() > 0)
                {
                    ExisteNumRemessa = true;
                }
            }

            objListCons = null;

            return ExisteNumRemessa;
        }

        #endregion

        #endregion

        #region CalculaCambioMedio

        public CctBERemessaBanc CalculaCambioMedio(CctBERemessaBanc RemessaBanc)
        {
            clsCambios objCambios;

            // The helper needs the shared functions and engine set before CalculaCambioMedio is
            // called.
            objCambios = new clsCambios
            {
                FuncoesComunsDS = this.FuncoesComunsDS,
                Motor = this.m_objErpBSO
            };
            // The helper's result is cast back to CctBERemessaBanc.
            return (CctBERemessaBanc)objCambios.CalculaCambioMedio(RemessaBanc, (BasBETiposGcp.TE_DocCCorrentes)1);
        }
        #endregion
    }
}
