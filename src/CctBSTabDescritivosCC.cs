/*
 * Exposes read, save, remove and attribute-update operations for descritivos records by passing
 * each call to the data layer reached through the ErpBusiness object assigned via ErpBSO. That
 * property must be set before any member runs, since every member dereferences it. Every write
 * runs inside a transaction with a table lock, in a loop that rolls back on any exception. The
 * loop retries only when VerificaErroLock reports a lock error; otherwise it rethrows. Actualiza,
 * Edita and Remove also raise extensibility events before and after their work, and Actualiza
 * checks the entity through ValidaActualizacao before saving.
 */
using System;
using Microsoft.VisualBasic;
using StdPlatBS100;
using StdBE100;
using ErpBS100;
using CctBE100;
using Primavera.Platform.Exceptions;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;

namespace CctBS100
{
    public class CctBSTabDescritivosCC : CctBSBaseService, ICctBS100.ICctBSTabDescritivosCC
    {

        /// <summary>
        /// Drops the business-object reference when the instance is finalized.
        /// </summary>
        ~CctBSTabDescritivosCC()
        {
            m_objErpBSO = null;

        }
        public string ExtensibilityController = "CctBSTabDescritivosCC";
        /// <summary>
        /// This is the only route to the data layer, and it stays null until ErpBSO is assigned, so
        /// any member called earlier throws a NullReferenceException.
        /// </summary>
        private ErpBusiness m_objErpBSO = null;
        internal CctBSTabDescritivosCC()
        {

        }
        /// <summary>
        /// This property is write-only, so callers can replace the business object but cannot read
        /// it back through this class.
        /// </summary>
        internal ErpBusiness ErpBSO
        {
            set
            {
                m_objErpBSO = value;
            }
        }

        #region DaValorAtributoLock
        /// <summary>
        /// Passes the call straight through to the data layer's lock-variant read of a single
        /// attribute.
        /// </summary>
        public object DaValorAtributoLock(string Descritivo, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabDescritivosCC.DaValorAtributoLock(Descritivo, Atributo);
        }
        #endregion DaValorAtributoLock

        #region DaValorAtributosLock
        /// <summary>
        /// Same as DaValorAtributoLock but for several attributes, which are returned together as
        /// one StdBECampos.
        /// </summary>
        public StdBECampos DaValorAtributosLock(string Descritivo, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabDescritivosCC.DaValorAtributosLock(Descritivo, Atributos);
        }
        #endregion DaValorAtributosLock
        #region Existe
        public bool Existe(string Descritivo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabDescritivosCC.Existe(Descritivo);
        }
        #endregion Existe

        #region DaDescricao
        /// <summary>
        /// Reads the "Descricao" attribute through DaValorAtributo and converts the returned object
        /// to a string with FStr.
        /// </summary>
        public string DaDescricao(string Descritivo)
        {
            return m_objErpBSO.DSO.Plat.Utils.FStr(DaValorAtributo(Descritivo, "Descricao"));
        }
        #endregion DaDescricao

        #region Actualiza
        /// <summary>
        /// Cria ou actualiza um registo
        /// </summary>
        /// <param name="clsDescritivo">entidade com as alterações</param>
        public void Actualiza(CctBETabDescritivosCC clsDescritivo, string strAvisos = "")
        {
            // Starts empty so that ValidaActualizacao can append one message line for each failed
            // rule.
            string StrErro;
            StrErro = "";
            // Only a lock error leads to another pass; success exits through break, and any other
            // error leaves through the rethrow.
            while (true)
            {
                try
                {
                    // The AntesDeGravar event fires before the transaction starts. When it
                    // succeeds, strAvisos takes the handler's value, and that value becomes null
                    // if Result is null.
                    using (
                    ExtensibilityService.ExtensibilityResult extensibilityResult = 
                                    m_objErpBSO.Extensibility.TriggerEvent(this,
                                            this.ModuloActual,
                                            "AntesDeGravar",
                                            clsDescritivo,
                                            strAvisos))
                    {
                        if (extensibilityResult.IsSuccess())
                        {
                            strAvisos = extensibilityResult.Result?.strAvisos;
                        }
                    }

                    // Locking DescritivosCC inside the transaction makes the validation and the
                    // write below run while other writers are held off.
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.BloqueiaTabelas("DescritivosCC");

                    // FromOADate(0) is the OLE Automation base date, 30 Dec 1899, and it is
                    // treated here as "not set", so such a record is stamped with the current time
                    // before it is validated.
                    if (clsDescritivo.DataUltimaActualizacao == DateTime.FromOADate(0))
                    {
                        clsDescritivo.DataUltimaActualizacao = DateAndTime.Now;
                    }
                    // Any rule failure raises an error, which the catch block below rolls back and
                    // rethrows, because a failed validation is not a lock error.
                    if (ValidaActualizacao(clsDescritivo, ref StrErro))
                    {
                        m_objErpBSO.DSO.PagamentosRecebimentos.TabDescritivosCC.Actualiza(clsDescritivo);
                    }
                    else
                    {
                        // Code 3000 carries every collected validation message, one per line.
                        throw new ExpectedException(3000, "", StrErro);
                    }
                    m_objErpBSO.TerminaTransaccao();

                    // DepoisDeGravar fires only after the commit, so its handler never sees a
                    // record that was rolled back.
                    using (
                    ExtensibilityService.ExtensibilityResult extensibilityResult =
                                   m_objErpBSO.Extensibility.TriggerEvent(this, 
                                        this.ModuloActual,
                                        "DepoisDeGravar",
                                        clsDescritivo,
                                        strAvisos))
                    {
                        if (extensibilityResult.IsSuccess())
                        {
                            strAvisos = extensibilityResult.Result?.strAvisos;
                        }
                    }
                    break;
                }
                catch
                {
                    // The rollback runs for every failure, including exceptions raised before
                    // IniciaTransaccao was reached.
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                }
            }
        }
        #endregion Actualiza
        #region ValidaActualizacao
        /// <summary>
        /// Checks every rule without stopping at the first failure. For example, an entity with
        /// both Descricao and IVA empty returns false and adds two lines to StrErro.
        /// </summary>
        public bool ValidaActualizacao(CctBETabDescritivosCC clsDescritivo, ref string StrErro)
        {
            bool functionReturnValue;
            functionReturnValue = true;
            // Strings.Len returns 0 for null as well as for "", so a missing description is
            // rejected in the same way as an empty one.
            if (Strings.Len(clsDescritivo.Descricao) == 0)
            {
                functionReturnValue = false;
                StrErro += m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10043, "GCP") + Environment.NewLine; ;
            }
            // An empty IVA code and an IVA code unknown to Base.Iva produce messages that share
            // the same prefix and differ only in the resource string at the end.
            if (Strings.Len(clsDescritivo.IVA) == 0)
            {
                functionReturnValue = false;
                StrErro += m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9115, "GCP") + m_objErpBSO.DSO.Plat.Localizacao.ConstanteLocalizada(StdBETipos.EnumConstantesGlobais.gDocs_IVAIncluido, m_objErpBSO.Contexto.LocalizacaoSede) + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9116, "GCP") + Environment.NewLine;
            }
            else
            {
                if (!m_objErpBSO.Base.Iva.Existe(clsDescritivo.IVA))
                {
                    functionReturnValue = false;
                    StrErro += m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9115, "GCP") + m_objErpBSO.DSO.Plat.Localizacao.ConstanteLocalizada(StdBETipos.EnumConstantesGlobais.gDocs_IVAIncluido, m_objErpBSO.Contexto.LocalizacaoSede) + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9119, "GCP") + Environment.NewLine;
                }
            }
            // The duplicate check applies only to new records (EmModoEdicao false). It passes the
            // Descricao value to Existe as the key to look up.
            if (!clsDescritivo.EmModoEdicao)
            {
                if (Existe(clsDescritivo.Descricao))
                {
                    functionReturnValue = false;
                    StrErro += m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10047, "GCP") + clsDescritivo.Descricao + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9105, "GCP") + Environment.NewLine;
                }
            }
            
            return functionReturnValue;
        }
        #endregion ValidaActualizacao
        #region Edita
        /// <summary>
        /// Raises AntesDeEditar and DepoisDeEditar around the data-layer read and ignores the
        /// results of both events.
        /// </summary>
        public CctBETabDescritivosCC Edita(string Descritivo)
        {
            m_objErpBSO.Extensibility.TriggerEvent(this, this.ModuloActual, "AntesDeEditar", Descritivo);
            CctBETabDescritivosCC functionReturnValue;
            functionReturnValue = m_objErpBSO.DSO.PagamentosRecebimentos.TabDescritivosCC.Edita(Descritivo);
            m_objErpBSO.Extensibility.TriggerEvent(this, this.ModuloActual, "DepoisDeEditar", Descritivo);

            return functionReturnValue;
        }
        #endregion Edita
        #region Remove
        /// <summary>
        /// Follows the same transaction and retry pattern as Actualiza, but raises AntesDeAnular
        /// inside the try block, so a failure in that event goes through the rollback in the catch
        /// block.
        /// </summary>
        public void Remove(string Descritivo)
        {
            string StrErro;
            StrErro = "";
            while (true)
            {
                try
                {
                    m_objErpBSO.Extensibility.TriggerEvent(this, this.ModuloActual, "AntesDeAnular",  Descritivo);
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.BloqueiaTabelas("Descritivos");
                    // The rejection branch below depends only on ValidaRemocao's result.
                    if (ValidaRemocao(Descritivo, StrErro))
                    {
                        m_objErpBSO.DSO.PagamentosRecebimentos.TabDescritivosCC.Remove(Descritivo);
                    }
                    else
                    {
                        throw new ExpectedException(3000, "", StrErro);
                    }
                    m_objErpBSO.TerminaTransaccao();
                    m_objErpBSO.Extensibility.TriggerEvent(this, this.ModuloActual, "DepoisDeAnular", Descritivo);

                    break;
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                }
            }
        }
        #endregion Remove
        #region ValidaRemocao
        /// <summary>
        /// Returns true for any input and leaves StrErro unchanged.
        /// </summary>
        public bool ValidaRemocao(string Descritivo, string StrErro)
        {
            return true;
        }

        #endregion ValidaRemocao
        #region ActualizaValorAtributo
        /// <summary>
        /// Writes a single attribute inside its own transaction, retrying on lock errors.
        /// </summary>
        public void ActualizaValorAtributo(string Descritivo, string Atributo, object Valor)
        {
            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.BloqueiaTabelas("Descritivos");
                    // Casting Valor to dynamic makes the data-layer overload be chosen at run time
                    // from the value's actual type instead of from object.
                    m_objErpBSO.DSO.PagamentosRecebimentos.TabDescritivosCC.ActualizaValorAtributo(Descritivo, Atributo, (dynamic)Valor);
                    m_objErpBSO.TerminaTransaccao();
                    break;
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                }
            }
        }
        #endregion ActualizaValorAtributo
        #region ActualizaValorAtributos
        public void ActualizaValorAtributos(string Descritivo, StdBECampos Atributos)
        {
            // A null collection is rejected before any transaction starts, with code 3000 and a
            // localized message.
            if (Atributos == null)
            {
                throw new ExpectedException(3000, "_CctBSDescritivosCC.ActualizaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
            }
            // An empty collection makes the call a no-op, with no transaction and no lock.
            if (Atributos.NumItens != 0)
            {

                while (true)
                {
                    try
                    {
                        m_objErpBSO.IniciaTransaccao();
                        m_objErpBSO.BloqueiaTabelas("Descritivos");
                        m_objErpBSO.DSO.PagamentosRecebimentos.TabDescritivosCC.ActualizaValorAtributos(Descritivo, Atributos);
                        m_objErpBSO.TerminaTransaccao();
                        break;
                    }
                    catch
                    {
                        m_objErpBSO.DesfazTransaccao();
                        if (!m_objErpBSO.VerificaErroLock())
                        {
                            throw;
                        }
                    }
                }
            }

        }
        #endregion ActualizaValorAtributos

        #region DaDefCamposUtil
        /// <summary>
        /// When the database has no extensibility, returns a new, empty definition object so that
        /// callers never receive null from this method.
        /// </summary>
        public StdBEDefCamposUtil DaDefCamposUtil()
        {
            if (PossuiExtensibilidadeBD() == true)
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.TabDescritivosCC.DaDefCamposUtil();
            }
            else
            {
                return new StdBEDefCamposUtil();
            }
        }

        #endregion DaDefCamposUtil
        #region DaValorAtributo
        /// <summary>
        /// Passes the read straight through to the data layer; DaDescricao builds on this method.
        /// </summary>
        public object DaValorAtributo(string Descritivo, string Atributo)
        {

            return m_objErpBSO.DSO.PagamentosRecebimentos.TabDescritivosCC.DaValorAtributo(Descritivo, Atributo);
        }
        #endregion DaValorAtributo
        #region DaValorAtributos
        /// <summary>
        /// Reads several attributes in one call and returns them together as a StdBECampos.
        /// </summary>
        public StdBECampos DaValorAtributos(string Descritivo, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabDescritivosCC.DaValorAtributos(Descritivo, Atributos);
        }
        #endregion DaValorAtributos
    }
}
