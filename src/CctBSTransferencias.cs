using System.Collections.Generic;
using ErpBS100;
using ErpDS100;
using StdBE100;
using StdPlatBS100;
using ICctBS100;
using VndBE100;
using Primavera.Platform.Exceptions;

namespace CctBS100
{
    #region CLASSE PRINCIPAL CctBSTransferencias
    /// <summary>
    /// Serviço Transferencias aplicacional
    /// </summary>
    public partial class CctBSTransferencias : CctBSBaseService, ICctBSTransferencias
    {
        #region Variáveis Privadas
        #endregion Variáveis Privadas

        #region Destrutor
        /// <summary>
        /// Destrutor
        /// </summary>
        ~CctBSTransferencias()
        {
            // Drops the reference to the company instance when this object is finalized. It does
            // not close or dispose that instance.
            m_objErpBSO = null;
        }
        #endregion
        #region Propriedades
        /// <summary>
        /// Propriedade responsável por recolher a instância da empresa
        /// </summary>
        internal ErpBS100.ErpBusiness ErpBSO
        {
            set
            {
                // Sets the company instance that every method here delegates to. It must be set
                // before any read or removal is made.
                m_objErpBSO = value;
            }
        }
        #endregion Propriedades

        #region Funções
        /// <summary>
        /// Devolve o valor de um atributo de um documento em bloco.
        /// O campo id identifica univocamente o documento.
        /// </summary>
        public object DaValorAtributoIDLock(string Id, string Atributo)
        {
            // m_objErpBSO is assigned only through the ErpBSO setter. If the setter has not run,
            // or the finalizer has cleared the field, this line and every other method throws
            // NullReferenceException.
            return m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.DaValorAtributoIDLock(Id, Atributo);
        }

        /// <summary>
        /// Devolve o valor de um atributo de um documento em bloco
        /// </summary>
        public object DaValorAtributoLock(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.DaValorAtributoLock(Filial, TipoDoc, Serie, Numdoc, Atributo);
        }

        /// <summary>
        /// Devolve os valores dos atributos pretendidos de um documento em bloco. 
        /// O campo id identifica univocamente o documento
        /// </summary>
        public StdBECampos DaValorAtributosIDLock(string Id, params string[] Atributos)
        {
            // Atributos is forwarded as given. Calling with no names passes an empty array, not
            // null.
            return m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.DaValorAtributosIDLock(Id, Atributos);
        }

        /// <summary>
        /// Devolve os valores dos atributos pretendidos de um documento em bloco
        /// </summary>
        public StdBECampos DaValorAtributosLock(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.DaValorAtributosLock(Filial, TipoDoc, Serie, Numdoc, Atributos);
        }

        /// <summary>
        /// Eliminar Documentos
        /// </summary>
        public bool Remove(string Filial, string TipoDoc, string strSerie, int Numdoc, string StrAviso = "")
        {
            // Forwards to the overload that also takes a bool, passing false. StrAviso is passed
            // by value, so any warning that overload sets never reaches the caller of this method.
            return this.Remove(Filial, TipoDoc, strSerie, Numdoc, false, StrAviso);
        }
        #endregion Funções
    }
    #endregion CLASSE PRINCIPAL CctBSTransferencias
}
