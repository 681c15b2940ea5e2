/*
 * Reads and writes of ImpostosSelo records, keyed by entity type, entity and bank account, are
 * passed to the data-service object at m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo. Reads
 * are plain delegations. Each write opens a transaction, locks the affected rows through
 * BloqueiaRegistos, performs the write and commits. On failure it rolls back and starts again
 * whenever VerificaErroLock reports a lock conflict; any other error is rethrown. Actualiza also
 * fires extensibility events before and after saving and checks the record with
 * ValidaActualizacao. The ErpBSO setter must be assigned before any member is called, since every
 * member dereferences m_objErpBSO.
 */
using System;
using System.Collections.Generic;
using ICctBS100;
using ErpBS100;
using StdBE100;
using CctBE100;
using Primavera.Platform.Collections;
using StdPlatBS100;
using Primavera.Platform.Exceptions;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;
using CmpBE100;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.VisualBasic;

namespace CctBS100
{
    public class CctBSImpostosSelo : CctBSBaseService, ICctBSImpostosSelo
    {

        #region Construtores

        /// <summary>
        /// Internal, so only code in this assembly creates instances, and it must then assign
        /// ErpBSO.
        /// </summary>
        internal CctBSImpostosSelo()
        {
        }

        #endregion

        #region Destrutores

        /// <summary>
        /// Only drops the reference to the shared ErpBusiness object and releases nothing else.
        /// </summary>
        ~CctBSImpostosSelo()
        {
            m_objErpBSO = null;
        }

        #endregion

        #region Propriedades


        /// <summary>
        /// Write-only, and the only way m_objErpBSO gets a value.
        /// </summary>
        internal ErpBusiness ErpBSO
        {
            set
            {
                m_objErpBSO = value;
            }
        }

        #endregion

        #region IValoresLock

        /// <summary>
        /// Passes through to the data layer's lock-variant read without opening a transaction here.
        /// </summary>
        public object DaValorAtributoLock(string TipoEntidade, string Entidade, string Conta, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.DaValorAtributoLock(TipoEntidade, Entidade, Conta, Atributo);
        }

        public StdBECampos DaValorAtributosLock(string TipoEntidade, string Entidade, string Conta, string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.DaValorAtributosLock(TipoEntidade, Entidade, Conta, Atributos);
        }

        #endregion

        #region Funcoes Publicas

        public CctBEImpostosSelo ListaImpostosSelo(string TipoEntidade, string Entidade)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.ListaImpostosSelo(TipoEntidade, Entidade);
        }

        /// <summary>
        /// The loop ends only through break after a commit or through a rethrow, and there is no
        /// retry counter, so it keeps retrying for as long as VerificaErroLock reports a lock.
        /// </summary>
        public void RemoveImpostosSelo(string TipoEntidade, string Entidade, string Conta)
        {
            //'Tratamento quando existe bloqueio dos registos

            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();

                    // The rows are locked inside the transaction before the delete, so they stay
                    // held until TerminaTransaccao commits.
                    BloqueiaRegistos(TipoEntidade, Entidade, Conta);
                    m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.RemoveImpostosSelo(TipoEntidade, Entidade, Conta);

                    m_objErpBSO.TerminaTransaccao();
                    break;
                }
                catch
                {
                    // Rollback comes first so that a retry starts with no open transaction.
                    m_objErpBSO.DesfazTransaccao();
                    //Verificar se o erro corresponde a bloqueio nos registos, de modo a efectuar nova tentativa
                    if (!m_objErpBSO.VerificaErroLock())
                        throw;
                }
            }
        }

        public void RemoveImpostosSeloEntidade(string TipoEntidade, string Entidade)
        {
            //'Tratamento quando existe bloqueio dos registos

            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();

                    // Omitting Conta lets it default to "", so every row of the entity is locked,
                    // not just one account.
                    BloqueiaRegistos(TipoEntidade, Entidade);
                    m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.RemoveImpostosSeloEntidade(TipoEntidade, Entidade);

                    m_objErpBSO.TerminaTransaccao();
                    break;
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();
                    //Verificar se o erro corresponde a bloqueio nos registos, de modo a efectuar nova tentativa
                    if (!m_objErpBSO.VerificaErroLock())
                        throw;
                }
            }
        }

        /// <summary>
        /// Uses the same lock-and-retry pattern as RemoveImpostosSelo, scoped to one account.
        /// </summary>
        public void ActualizaValorAtributo(string TipoEntidade, string Entidade, string Conta, string Atributo, object Valor)
        {
            //'Tratamento quando existe bloqueio dos registos

            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    BloqueiaRegistos(TipoEntidade, Entidade, Conta);
                    m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.ActualizaValorAtributo(TipoEntidade, Entidade, Conta, Atributo, Valor);
                    m_objErpBSO.TerminaTransaccao();
                    break;
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();
                    //Verificar se o erro corresponde a bloqueio nos registos, de modo a efectuar nova tentativa
                    if (!m_objErpBSO.VerificaErroLock())
                        throw;
                }
            }
        }

        public void ActualizaValorAtributos(string TipoEntidade, string Entidade, string Conta, StdBECampos Atributos)
        {
            //'Tratamento quando existe bloqueio dos registos

            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    BloqueiaRegistos(TipoEntidade, Entidade, Conta);
                    m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.ActualizaValorAtributos(TipoEntidade, Entidade, Conta, Atributos);
                    m_objErpBSO.TerminaTransaccao();
                    break;
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();
                    //Verificar se o erro corresponde a bloqueio nos registos, de modo a efectuar nova tentativa
                    if (!m_objErpBSO.VerificaErroLock())
                        throw;
                }
            }
        }

        public StdBEDefCamposUtil DaDefCamposUtil(string TipoEntidade)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.DaDefCamposUtil(TipoEntidade);
        }

        public object DaValorAtributo(string TipoEntidade, string Entidade, string Conta, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.DaValorAtributo(TipoEntidade, Entidade, Conta, Atributo);
        }

        public StdBECampos DaValorAtributos(string TipoEntidade, string Entidade, string Conta, string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.DaValorAtributos(TipoEntidade, Entidade, Conta, Atributos);
        }

        /// <summary>
        /// StrErro carries extension warnings into ValidaActualizacao, which adds its own messages
        /// to them.
        /// </summary>
        public void Actualiza(CctBEImpostoSelo clsImpostoSelo)
        {
            var StrErro = string.Empty;
            //'Tratamento quando existe bloqueio dos registos

            while (true)
            {
                try
                {
                    // This runs before the transaction, so it fires again on every retry. On
                    // success StrErro is replaced by the extension's warnings, which may be null.
                    using (var extRes = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", clsImpostoSelo, StrErro))
                    {
                        if (extRes.IsSuccess()) { StrErro = extRes.Result?.strAvisos; }
                    }

                    m_objErpBSO.IniciaTransaccao();

                    BloqueiaRegistos(clsImpostoSelo.TipoEntidade, clsImpostoSelo.Entidade, clsImpostoSelo.ContaBancaria);
                    // Validation runs after the lock is taken. When it fails, the
                    // ExpectedException with code 3000 goes to the catch, which rolls back and
                    // rethrows unless VerificaErroLock reports a lock.
                    if (ValidaActualizacao(clsImpostoSelo, ref StrErro))
                    {
                        m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.Actualiza(clsImpostoSelo);
                    }
                    else
                    {
                        throw new ExpectedException(3000, "GCPBSImpostosSelo.Actualiza", StrErro);
                    }

                    m_objErpBSO.TerminaTransaccao();

                    // Fires only after the commit has succeeded.
                    using (var extRes = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", clsImpostoSelo, StrErro))
                    {
                        if (extRes.IsSuccess()) { StrErro = extRes.Result?.strAvisos; }
                    }
                    break;
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();
                    //Verificar se o erro corresponde a bloqueio nos registos, de modo a efectuar nova tentativa
                    if (!m_objErpBSO.VerificaErroLock())
                        throw;
                }
            }
        }

        /// <summary>
        /// Locks only when the entity type is "C", compared case-insensitively through ToUpper;
        /// other types lock nothing. A null type throws on ToUpper. A blank or whitespace Conta
        /// locks every ImpostoSeloLetras row of the entity.
        /// </summary>
        private void BloqueiaRegistos(string strTipoEntidade, string Entidade, string Conta = "")
        {
            switch (strTipoEntidade.ToUpper())
            {
                case "C":
                    if (!string.IsNullOrWhiteSpace(Conta))
                        m_objErpBSO.BloqueiaRegistos("ImpostoSeloLetras", "TipoEntidade", strTipoEntidade, "Entidade", Entidade, "Conta", Conta);
                    else
                        m_objErpBSO.BloqueiaRegistos("ImpostoSeloLetras", "TipoEntidade", strTipoEntidade, "Entidade", Entidade);

                    break;
            }
        }

        public CctBEImpostoSelo Edita(string TipoEntidade, string Entidade, string Conta)
        {
            // Neither event runs inside a transaction, and their results are ignored.
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeEditar", TipoEntidade, Entidade, Conta);

            CctBEImpostoSelo objRetorno = m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.Edita(TipoEntidade, Entidade, Conta);
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeEditar", TipoEntidade, Entidade, Conta);

            return objRetorno;
        }

        public void Remove(string TipoEntidade, string Entidade, string Conta)
        {
            // Unlike RemoveImpostosSelo, it neither opens a transaction nor locks rows.
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnular", TipoEntidade, Entidade, Conta);
            m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.Remove(TipoEntidade, Entidade, Conta);
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnular", TipoEntidade, Entidade, Conta);
        }

        public bool Existe(string TipoEntidade, string Entidade, string Conta)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ImpostosSelo.Existe(TipoEntidade, Entidade, Conta);
        }

        /// <summary>
        /// Every rule is checked, not just the first failure, and the result is false if any rule
        /// fails. Strings.Len gives 0 for null, so a null field counts as empty. For example,
        /// ContaBancaria "ABCDEF" has length 6 and fails the first rule.
        /// </summary>
        public bool ValidaActualizacao(CctBEImpostoSelo clsImpostoSelo, ref string StrErro)
        {
            var blnRetorno = true;

            if (Strings.Len(clsImpostoSelo.ContaBancaria) > 5)
            {
                blnRetorno = false;
                // This assigns instead of appending and adds no newline, so it replaces any
                // extension warnings already in StrErro.
                StrErro = m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10033, ModuloGCP);
                //  'Conta Bancária tem mais de 5 caracteres.
            }

            if (Strings.Len(clsImpostoSelo.ContaBancaria) == 0)
            {
                blnRetorno = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10034, ModuloGCP) + Environment.NewLine;
            }
            //  '2 - Conta Bancária sem Banco

            if (Strings.Len(clsImpostoSelo.Entidade) == 0)
            {
                blnRetorno = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9969, ModuloGCP) + Environment.NewLine;
            }
            //  '2 - Entidade sem preencher

            if (Strings.Len(clsImpostoSelo.TipoEntidade) == 0)
            {
                blnRetorno = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9970, ModuloGCP) + Environment.NewLine;
            }
            //   '2 - Tipo de Entidade sem preencher

            if ((clsImpostoSelo.ImpostoSelo < 0) || (clsImpostoSelo.ImpostoSelo >= 100))
            {
                blnRetorno = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10035, ModuloGCP) + Environment.NewLine;
            }

            return blnRetorno;
        }

        /// <summary>
        /// Returns true for any input.
        /// </summary>
        public bool ValidaRemocao(string Conta, string StrErro)
        {
            return true;
        }

        #endregion

        #region Variáveis Locais
        public string ExtensibilityController = "CctBSImpostosSelo";

        /// <summary>
        /// Set through ErpBSO and cleared by the finalizer.
        /// </summary>
        private ErpBusiness m_objErpBSO = null;

        #endregion
    }
}
