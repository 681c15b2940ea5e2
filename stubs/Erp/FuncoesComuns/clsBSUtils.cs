// Stands in for the ERP's common utility functions (FuncoesBS.Utils): fields to update, signs, exchange rates, lock SQL.
using System;
using StdBE100;

namespace FuncoesComuns100
{
    public class clsBSUtils
    {
        private readonly ErpBS100.ErpBusiness m_objErpBSO;
        private readonly clsBSEntidades m_objEntidades;
        private readonly clsFuncoesUtilsDS m_objUtilsDS;

        public clsBSUtils(ErpBS100.ErpBusiness objErpBSO, clsBSEntidades objEntidades)
        {
            m_objErpBSO = objErpBSO;
            m_objEntidades = objEntidades;
            m_objUtilsDS = new clsFuncoesUtilsDS(objErpBSO.DSO);
        }

        /// <summary>A field with its new value, to update an entity's attributes.</summary>
        public StdBECampo DaCampoAActualizar(string Nome, object Valor, StdBETipos.EnumTipoCampo Tipo)
        {
            return new StdBECampo { Nome = Nome, Valor = Valor, Tipo = Tipo };
        }

        /// <summary>Turns the amounts of a pending item to the sign of its document's nature (a credit document's negative amounts become positive).</summary>
        public void ActualizaSinalValoresPendente(CctBE100.CctBEPendente Pendente)
        {
            int intFactor = m_objUtilsDS.DaFactorNaturezaDoc(Pendente.Modulo, Pendente.Tipodoc);
            Pendente.ValorTotal = intFactor * Pendente.ValorTotal;
            Pendente.ValorPendente = intFactor * Pendente.ValorPendente;
            Pendente.TotalIva = intFactor * Pendente.TotalIva;
            Pendente.ValorRetencao = intFactor * Pendente.ValorRetencao;
            Pendente.ValorRetencaoPendente = intFactor * Pendente.ValorRetencaoPendente;
            Pendente.ValorRetencaoGarantia = intFactor * Pendente.ValorRetencaoGarantia;
            Pendente.ValorRetencaoGarantiaPendente = intFactor * Pendente.ValorRetencaoGarantiaPendente;
        }

        /// <summary>Whether the entity's documents take the exchange rate of the document date.</summary>
        public bool Trata_CambioADataDoc(string TipoEntidade, string Entidade)
        {
            return m_objErpBSO.DSO.Plat.Utils.FBool(m_objEntidades.DaValorEntidade(TipoEntidade, Entidade, "CambioADataDoc"));
        }

        /// <summary>Rate of a currency at a date: selling for sales and debit documents, buying for purchases and credit documents.</summary>
        public double DaCambio(string Moeda, string Modulo, string TipoDoc, DateTime Data)
        {
            bool blnVenda = Modulo == "V" || (Modulo != "C" && m_objUtilsDS.DaFactorNaturezaDoc(Modulo, TipoDoc) == 1);
            return blnVenda ? m_objErpBSO.Base.Moedas.DaCambioVenda(Moeda, Data) : m_objErpBSO.Base.Moedas.DaCambioCompra(Moeda, Data);
        }

        /// <summary>The T-SQL that locks the row of a table with these field/value pairs (it rewrites the key onto itself).</summary>
        public string BloqueiaRegistos(string Tabela, object[] CamposValores)
        {
            string strCampo = Convert.ToString(CamposValores[0]);
            string strSql = "UPDATE [" + Tabela + "] SET [" + strCampo + "] = [" + strCampo + "] WHERE ";
            object[] valores = new object[CamposValores.Length / 2];
            for (int i = 0; i < valores.Length; i++)
            {
                strSql += (i > 0 ? " AND " : "") + "[" + Convert.ToString(CamposValores[2 * i]) + "] = @" + (i + 1) + "@";
                valores[i] = CamposValores[2 * i + 1];
            }
            return m_objErpBSO.DSO.Plat.Sql.FormatSQLExt(strSql, valores);
        }
    }
}
