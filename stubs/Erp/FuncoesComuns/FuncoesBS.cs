// Stands in for the ERP's common business functions of a module (FuncoesComuns100.FuncoesBS): entities, documents, utilities, projects.
using System;
using System.Data;

namespace FuncoesComuns100
{
    public class FuncoesBS
    {
        private readonly ErpBS100.ErpBusiness m_objErpBSO;

        public FuncoesBS(ErpBS100.ErpBusiness objErpBSO, string Modulo)
        {
            m_objErpBSO = objErpBSO;
            Entidades = new clsBSEntidades(objErpBSO);
            Utils = new clsBSUtils(objErpBSO, Entidades);
            Documentos = new clsBSDocumentos(objErpBSO, Entidades);
        }

        public clsBSEntidades Entidades { get; private set; }

        public clsBSDocumentos Documentos { get; private set; }

        public clsBSUtils Utils { get; private set; }

        /// <summary>A new project validator of this engine.</summary>
        public clsBSProjectos Instancia_Projectos
        {
            get { return new clsBSProjectos(m_objErpBSO); }
        }

        /// <summary>The official chart of accounts of the company, as set in the accounting parameters.</summary>
        public string PlanoOficialEAP
        {
            get
            {
                DataTable dt = m_objErpBSO.DSO.BaseDados.ConsultaParametros("SELECT PlanoOficial FROM ParametrosCBL LIMIT 1");
                return dt.Rows.Count == 0 ? "" : Convert.ToString(dt.Rows[0][0]);
            }
        }
    }
}
