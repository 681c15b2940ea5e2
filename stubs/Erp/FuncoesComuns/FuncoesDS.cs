// Stands in for the ERP's common data functions of a module (FuncoesComuns100.FuncoesDS): document nature, accounting link state.
using System;
using System.Data;

namespace FuncoesComuns100
{
    public class FuncoesDS
    {
        // The helpers of the last module set going, reached by FuncoesComunsDS.FuncoesUtilsDS without an instance.
        internal static clsFuncoesUtilsDS Actual { get; private set; }

        public FuncoesDS(ErpDS100.ErpDSO objDSO, string Modulo)
        {
            FuncoesUtilsDS = new clsFuncoesUtilsDS(objDSO);
            Actual = FuncoesUtilsDS;
        }

        public clsFuncoesUtilsDS FuncoesUtilsDS { get; private set; }
    }

    public class clsFuncoesUtilsDS
    {
        private readonly ErpDS100.ErpDSO m_objDSO;

        public clsFuncoesUtilsDS(ErpDS100.ErpDSO objDSO)
        {
            m_objDSO = objDSO;
        }

        /// <summary>The currency filter that means every currency.</summary>
        public string MoedasTodas
        {
            get { return FuncoesComunsDS.FuncoesUtilsDS.MoedasTodas; }
        }

        public int DaFactorNaturezaDoc(string Modulo, string TipoDoc)
        {
            int controlo = -1;
            return DaFactorNaturezaDoc(Modulo, TipoDoc, ref controlo, "");
        }

        /// <summary>+1 for a debit document, -1 for a credit one; ControloModulo carries a factor already found (-1 when none).</summary>
        public int DaFactorNaturezaDoc(string Modulo, string TipoDoc, ref int ControloModulo, string IdMovCBL)
        {
            if (ControloModulo != -1)
            {
                return ControloModulo;
            }
            string strNatureza = DaNaturezaDoc(Modulo, TipoDoc, IdMovCBL);
            ControloModulo = strNatureza == "C" ? -1 : 1;
            return ControloModulo;
        }

        /// <summary>Nature ("D" debit, "C" credit) of a document type of a module; "" when it has none.</summary>
        public string DaNaturezaDoc(string Modulo, string TipoDoc, string IdMovCBL)
        {
            DataTable dt;
            switch (Modulo)
            {
                case "M":
                    dt = m_objDSO.BaseDados.ConsultaParametros("SELECT Natureza FROM DocumentosCCT WHERE Documento = @p1", TipoDoc);
                    break;
                case "V":
                    dt = m_objDSO.BaseDados.ConsultaParametros("SELECT Natureza FROM DocumentosVenda WHERE Documento = @p1", TipoDoc);
                    break;
                case "C":
                    dt = m_objDSO.BaseDados.ConsultaParametros("SELECT Natureza FROM DocumentosCompra WHERE Documento = @p1", TipoDoc);
                    break;
                default:
                    if (string.IsNullOrEmpty(IdMovCBL))
                    {
                        return "";
                    }
                    dt = m_objDSO.BaseDados.ConsultaParametros("SELECT Natureza FROM Movimentos WHERE Id = @p1", IdMovCBL);
                    break;
            }
            return dt.Rows.Count == 0 ? "" : Convert.ToString(dt.Rows[0][0]);
        }

        /// <summary>1 when the document's accounting movement is posted and not cancelled, otherwise 0.</summary>
        public byte DevolveEstadoLigCBL(string IdCabecMovCBL, string Diario, string NumDiario, byte MovContab)
        {
            if (MovContab == 0)
            {
                return 0;
            }
            DataTable dt;
            if (!string.IsNullOrEmpty(IdCabecMovCBL))
            {
                dt = m_objDSO.BaseDados.ConsultaParametros("SELECT 1 FROM CabecMovCBL WHERE ID = @p1 AND IFNULL(Anulado, 0) = 0", IdCabecMovCBL);
            }
            else
            {
                dt = m_objDSO.BaseDados.ConsultaParametros("SELECT 1 FROM CabecMovCBL WHERE Diario = @p1 AND NumDiario = @p2 AND IFNULL(Anulado, 0) = 0", Diario, m_objDSO.Plat.Utils.FInt(NumDiario));
            }
            return (byte)(dt.Rows.Count > 0 ? 1 : 0);
        }
    }
}
