/*
 * Manages factoring contracts: it validates, saves and removes them, and answers existence and
 * attribute reads through a per-contract cache. It also moves purchase open items to a contract's
 * factor, and back again, by building transfer documents. The ErpBSO setter must run first, since
 * it supplies both the ERP context and the cache that every keyed read uses. Saves and removals
 * fire before/after extensibility events and run in a transaction with the contract row locked;
 * they retry on lock errors and clear the cache on success. Transfer and cancellation validate
 * first, then build documents through the private helpers, save them and optionally integrate them
 * into accounting.
 */
using System;
using System.Collections.Generic;
using StdBE100;
using ErpBS100;

namespace CctBS100
{
    public class CctBSContratosFactoring : ICctBS100.ICctBSContratosFactoring
    {
        #region Constantes

        /// <summary>
        /// Table name used for the row locks in Actualiza and Remove and for recording a removal;
        /// the key column sent with it is always "Contrato".
        /// </summary>
        private const string NOME_TABELA = "ContratosFactoring";

        #endregion
        #region Variaveis Internas

        /// <summary>
        /// ERP context assigned through ErpBSO; null until then, so any public method called before
        /// that assignment throws NullReferenceException.
        /// </summary>
        private ErpBusiness m_objErpBSO = null;
        /// <summary>
        /// Created once, on the first ErpBSO assignment, and shared by every keyed read and update:
        /// each call sets the key with AddKey and then invokes the matching Interface_ method, so
        /// the two calls must stay together and in that order.
        /// </summary>
        private clsBasCache m_objCache = null;

        #endregion

        /// <summary>
        /// Finalizer that only drops the two references; nothing else is released.
        /// </summary>
        ~CctBSContratosFactoring()
        {
            m_objErpBSO = null;
            m_objCache = null;
        }

        #region Propriedades

        internal ErpBusiness ErpBSO
        {
            // Later assignments replace m_objErpBSO but leave the cache bound to the first
            // context, because the cache is built only while m_objCache is null; a null value
            // throws on the first assignment, when value.DSO is read.
            set
            {
                m_objErpBSO = value;

                //Cache
                if (m_objCache == null)
                {
                    m_objCache = new clsBasCache();
                    m_objCache.ErpBSO = value;
                    // Cache reads go to the same data-layer object that Actualiza and Remove write
                    // through, so the CacheClear after each save discards values read before it.
                    m_objCache.MotorDS = value.DSO.PagamentosRecebimentos.ContratosFactoring;
                    // For this class the bag name is "PCMCctBSContratosFactoring"; a subclass
                    // would get its own name here and in CacheItem, because GetType() returns the
                    // runtime type.
                    m_objCache.CacheBag = "PCM" + this.GetType().Name;
                    m_objCache.CacheItem = this.GetType().Name;
                    m_objCache.Cache = CacheType.StaticCache;
                }
            }
        }

        #endregion Propriedades

        #region Metodos Publicos

        /// <summary>
        /// Saves with retry: each pass fires AntesDeGravar, opens a transaction, locks the row,
        /// validates and writes, then commits, clears the cache and fires DepoisDeGravar. On any
        /// exception, including a failed validation, the transaction is undone; if VerificaErroLock
        /// reports a lock error, the whole pass repeats from the before-save event, otherwise the
        /// error goes to TrataErro and is rethrown.
        /// </summary>
        public void Actualiza(CctBE100.CctBEContratoFactoring objBEContrato)
        {
            // Messages from ValidaActualizacao accumulate here and become the text of the
            // ExpectedException when validation fails.
            string strValidacao = "";

            while (true)
            {
                try
                {
                    m_objErpBSO.Extensibility.TriggerEvent(this, "PCM", "AntesDeGravar", new object[] { objBEContrato });
                    m_objErpBSO.IniciaTransaccao();                                                                            
                    // Locking comes before validation, so the existence and movement checks in
                    // ValidaActualizacao run with the contract row already locked in this
                    // transaction.
                    m_objErpBSO.BloqueiaRegistos(NOME_TABELA, new object[]{"Contrato", objBEContrato.Contrato});                                            

                    //validacao de negocio
                    if (ValidaActualizacao(objBEContrato, ref strValidacao))
                    {
                        //Actualiza na base de dados
                        m_objErpBSO.DSO.PagamentosRecebimentos.ContratosFactoring.Actualiza(objBEContrato);
                    }
                    else
                    {
                        // Thrown inside the try, so it also passes through the catch below: the
                        // transaction is undone before the exception leaves the method.
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_CmpBSContratosFactoring.Actualiza", strValidacao);
                    }

                    // The commit precedes the cache clear and DepoisDeGravar, so after-save
                    // handlers run once the data is committed and the cache is empty.
                    m_objErpBSO.TerminaTransaccao();

                    //limpar cache
                    m_objCache.CacheClear();

                    m_objErpBSO.Extensibility.TriggerEvent(this, "PCM", "DepoisDeGravar", new object[] { objBEContrato });
                    // Leaves the retry loop; apart from a rethrown exception this is the only
                    // exit.
                    break;
                }
                catch
                {
                    // Runs for every failure, whether it comes from an extension handler, the
                    // lock, validation or the data layer.
                    m_objErpBSO.DesfazTransaccao();
                    // When this returns true the exception is dropped and the while loop starts a
                    // new pass; only a successful pass or a non-lock error ends the loop.
                    if (m_objErpBSO.VerificaErroLock() == false)
                    {
                        m_objCache.TrataErro(null);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one attribute of a contract through the cache; AddKey must come first because the
        /// Interface_ call acts on the key last set.
        /// </summary>
        public void ActualizaValorAtributo(string Contrato, string Atributo, object Valor)
        {
            m_objCache.AddKey(Contrato);
            m_objCache.Interface_ActualizaValorAtributo(Atributo, Valor);
        }

        /// <summary>
        /// Same as ActualizaValorAtributo for several fields at once, taken from the StdBECampos
        /// collection.
        /// </summary>
        public void ActualizaValorAtributos(string Contrato, StdBE100.StdBECampos Atributos)
        {
            m_objCache.AddKey(Contrato);
            m_objCache.Interface_ActualizaValorAtributos(Atributos);
        }

        /// <summary>
        /// Reads straight from the data layer, bypassing the cache.
        /// </summary>
        public StdBE100.StdBECampos DaCamposUtil()
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ContratosFactoring.DaCamposUtil();
        }

        /// <summary>
        /// Any exception from the data layer is swallowed and an empty definition is returned, so a
        /// failed read looks the same to callers as a definition with no user fields.
        /// </summary>
        public StdBE100.StdBEDefCamposUtil DaDefCamposUtil()
        {
            try
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.ContratosFactoring.DaDefCamposUtil();
            }

            catch
            {
                return new StdBE100.StdBEDefCamposUtil();
            }
        }

        /// <summary>
        /// Cached single-attribute read keyed by contract code.
        /// </summary>
        public object DaValorAtributo(string Contrato, string Atributo)
        {
            m_objCache.AddKey(Contrato);
            return m_objCache.Interface_DaValorAtributo(Atributo);
        }

        /// <summary>
        /// Lock variant of DaValorAtributo, routed to the cache's Interface_DaValorAtributoLock.
        /// </summary>
        public object DaValorAtributoLock(string Contrato, string Atributo)
        {
            m_objCache.AddKey(Contrato);
            return m_objCache.Interface_DaValorAtributoLock(Atributo);
        }

        /// <summary>
        /// Atributos is a params array, so callers can list field names inline, as in
        /// DaValorAtributos("C1", "Entidade", "Inativo").
        /// </summary>
        public StdBE100.StdBECampos DaValorAtributos(string Contrato, params string[] Atributos)
        {
            m_objCache.AddKey(Contrato);
            return m_objCache.Interface_DaValorAtributos(Atributos);
        }

        public StdBE100.StdBECampos DaValorAtributosLock(string Contrato, params string[] Atributos)
        {
            m_objCache.AddKey(Contrato);
            return m_objCache.Interface_DaValorAtributosLock(Atributos);
        }

        /// <summary>
        /// Loads a contract through the cache between AntesDeEditar and DepoisDeEditar; both events
        /// receive the contract code, not the loaded object. ValidaActualizacao, CancelarContrato
        /// and ValidaCancelarContrato call this, so those paths fire the edit events too.
        /// </summary>
        public CctBE100.CctBEContratoFactoring Edita(string Contrato)
        {
            m_objErpBSO.Extensibility.TriggerEvent(this, "PCM", "AntesDeEditar", new object[] { Contrato });

            m_objCache.AddKey(Contrato);
            CctBE100.CctBEContratoFactoring objBEContrato = (CctBE100.CctBEContratoFactoring)m_objCache.Interface_Edita(true);

            m_objErpBSO.Extensibility.TriggerEvent(this, "PCM", "DepoisDeEditar", new object[] { Contrato });

            return objBEContrato;
        }

        /// <summary>
        /// Also called inside the validations; each call moves the shared cache key to the given
        /// contract.
        /// </summary>
        public bool Existe(string Contrato)
        {
            m_objCache.AddKey(Contrato);
            return m_objCache.Interface_Existe();
        }

        /// <summary>
        /// Contract list straight from the data layer, without the cache.
        /// </summary>
        public StdBE100.StdBELista LstContratos()
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ContratosFactoring.LstContratos();
        }

        /// <summary>
        /// Deletes a contract with the same retry pattern as Actualiza, firing AntesDeAnular and
        /// DepoisDeAnular around a locked transaction.
        /// </summary>
        public void Remove(string Contrato)
        {
            string strValidacao = "";

            while (true)
            {
                try
                {
                    m_objErpBSO.Extensibility.TriggerEvent(this, "PCM", "AntesDeAnular", new object[] { Contrato });
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.BloqueiaRegistos(NOME_TABELA, new object[]{"Contrato", Contrato});

                    //validacao de negocio
                    if (ValidaRemocao(Contrato, ref strValidacao))
                    {
                        m_objErpBSO.DSO.PagamentosRecebimentos.ContratosFactoring.Remove(Contrato);
                        // Runs after the delete and before the commit, so a failure here sends
                        // control to the catch, which undoes the delete as well.
                        m_objErpBSO.Base.Filiais.RegistaRemocao(NOME_TABELA, new object[]{Contrato});
                    }
                    else
                    {
                        // Messages from ValidaRemocao become the exception text; the catch below
                        // undoes the transaction first.
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_CmpBSContratosFactoring.Remove", strValidacao);
                    }

                    m_objErpBSO.TerminaTransaccao();
                    //limpar cache
                    m_objCache.CacheClear();

                    m_objErpBSO.Extensibility.TriggerEvent(this, "PCM", "DepoisDeAnular", new object[] { Contrato });
                    break;
                }

                catch
                {
                    m_objErpBSO.DesfazTransaccao();
                    if (m_objErpBSO.VerificaErroLock() == false)
                    {
                        m_objCache.TrataErro(null);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Runs every check instead of stopping at the first failure, appending one localized line
        /// per problem to StrErro, and returns false if any check failed. Text already in StrErro
        /// is kept but does not change the result. Existe and Edita calls here move the cache key,
        /// and Edita also fires the edit events.
        /// </summary>
        public bool ValidaActualizacao(CctBE100.CctBEContratoFactoring BEContrato, ref string StrErro)
        {
            bool bRetorno = true;

            // A blank code still goes on to the remaining checks, which then query the data layer
            // with that blank code.
            if (String.IsNullOrWhiteSpace(BEContrato.Contrato))
            {
                bRetorno = false;
                StrErro += m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(14612, "GCP") + Environment.NewLine;
            }

            // ----------------------------------------------------------------
            // Contrato já existente
            // ----------------------------------------------------------------
            if (!BEContrato.EmModoEdicao && Existe(BEContrato.Contrato))
            {
                bRetorno = false;
                StrErro += m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(14613, "GCP"), BEContrato.Contrato) + Environment.NewLine;
            }

            //------------------------------------------------------------------
            // Validar se as datas estão correctas
            //-------------------------------------------------------------------
            if (BEContrato.DataInicialPrazo > BEContrato.DataFinalPrazo)
            {
                // Reached only when the start date is later than the end date; equal dates form a
                // valid one-day range.
                bRetorno = false;
                StrErro += m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(5017, "GCP") + Environment.NewLine;
            }

            // ----------------------------------------------------------------
            // Contrato Inativo
            // ----------------------------------------------------------------
            if (BEContrato.Inativo)
            {
                // Any save of a contract whose Inativo flag is set fails here, even an update that
                // changes nothing else.
                bRetorno = false;
                StrErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_Factoring_ContratoInativo, BEContrato.Contrato) + Environment.NewLine;
            }

            // ----------------------------------------------------------------
            // Contrato com movimentos
            // ----------------------------------------------------------------
            if (DaNumeroMovimentosDoContrato(BEContrato.Contrato) > 0)
            {
                // É uma actualização e só pode alterar, descrição, situação e campos utilizador
                if (Existe(BEContrato.Contrato))
                {
                    // The stored copy from Edita is the reference for the comparisons below;
                    // loading it fires the edit extensibility events during validation.
                    CctBE100.CctBEContratoFactoring objBEContratoAntes = Edita(BEContrato.Contrato);

                    // Fails when any of the four entity fields differs: the first three are
                    // grouped under one negation and the factor entity is tested on its own. For
                    // example, changing only EntidadeFactor from F1 to F2 makes the last operand
                    // true and the save is rejected.
                    if (!(objBEContratoAntes.TipoEntidade.Equals(BEContrato.TipoEntidade) &&
                        objBEContratoAntes.Entidade.Equals(BEContrato.Entidade) &&
                        objBEContratoAntes.TipoEntidadeFactor.Equals(BEContrato.TipoEntidadeFactor)) ||
                        !objBEContratoAntes.EntidadeFactor.Equals(BEContrato.EntidadeFactor))
                    {
                        bRetorno = false;
                        StrErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_Factoring_ContratoComMovimentosAlterarEntidades, BEContrato.Contrato) + Environment.NewLine;
                    }

                    // A change to either date fails, even when the new range would itself be
                    // valid.
                    if (objBEContratoAntes.DataInicialPrazo != BEContrato.DataInicialPrazo ||
                        objBEContratoAntes.DataFinalPrazo != BEContrato.DataFinalPrazo)
                    {
                        bRetorno = false;
                        StrErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_Factoring_ContratoComMovimentosAlterarDatas, BEContrato.Contrato) + Environment.NewLine;
                    }
                }
                else
                {
                    // Movements exist for a code that has no stored contract, so a new contract
                    // cannot take that code.
                    bRetorno = false;
                    StrErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_Factoring_ContratoComMovimentos, BEContrato.Contrato) + Environment.NewLine;
                }
            }

            return bRetorno;
        }

        /// <summary>
        /// Collects every failing rule into StrErro and returns false if any failed. A blank code
        /// also fails the existence check, so it yields two messages, and a third if movements are
        /// counted for it.
        /// </summary>
        public bool ValidaRemocao(string Contrato, ref string StrErro)
        {
            bool bRetorno = true;

            if (String.IsNullOrWhiteSpace(Contrato))
            {
                bRetorno = false;
                StrErro += m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(14612, "GCP") + Environment.NewLine;
            }

            // ----------------------------------------------------------------
            // Contrato inexistente
            // ----------------------------------------------------------------
            if (!Existe(Contrato))
            {
                bRetorno = false;
                StrErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_Factoring_ContratoInvalido, Contrato) + Environment.NewLine;
            }

            // ----------------------------------------------------------------
            // Contrato com movimentos
            // ----------------------------------------------------------------
            if (DaNumeroMovimentosDoContrato(Contrato) > 0)
            {
                // Any movement at all blocks removal; the count makes no distinction by movement
                // type.
                bRetorno = false;
                StrErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_Factoring_ContratoComMovimentos, Contrato) + Environment.NewLine;
            }

            return bRetorno;
        }

        //Transfere um documento de compra para o Factor
        public bool TransfereCompraParaFactoring(CctBE100.CctBEContratoFactoring CctBEContratoFactoring, dynamic cmpBEDocumentoCompra, ref string avisos, out string chaveDocTransferencia, bool integraTransferenciaCBL = true)
        {
            // Returns true or throws: every failure, including a failed transfer validation, ends
            // in an ExpectedException 3000 whose text is the transfer error resource followed by
            // the inner message. No transaction is opened here, unlike in CancelarContrato.
            bool retorno = false;
            try
            {
                // Starts empty, which matters because ValidaTransferenciaDeCompraParaFactoring
                // fails whenever this string ends non-blank.
                string strErro = string.Empty;
                                
                if (ValidaTransferenciaDeCompraParaFactoring(CctBEContratoFactoring, cmpBEDocumentoCompra, ref strErro))
                {                    
                    // The dynamic argument is bound at run time to the helper's
                    // CmpBEDocumentoCompra parameter; an object of another type fails that binding
                    // and lands in the catch below.
                    CctBE100.CctBEDocumentoTransf cctBEDocumentoTransf = this.InstanciaDocTransfFactoring(CctBEContratoFactoring, cmpBEDocumentoCompra);

                    // The same strErro is reused, so the transfers service appends its messages to
                    // the empty string that a passed validation leaves.
                    if (m_objErpBSO.PagamentosRecebimentos.Transferencias.ValidaActualizacao(cctBEDocumentoTransf, ref strErro))
                    {
                        m_objErpBSO.PagamentosRecebimentos.Transferencias.Actualiza(cctBEDocumentoTransf, "");
                        // Key read from the document after saving, as Tipodoc/NumDoc/Serie; type
                        // TF, number 15 and series A give "TF/15/A". It is assigned only on this
                        // path, which is the only one that returns.
                        chaveDocTransferencia = cctBEDocumentoTransf.Tipodoc + "/" + cctBEDocumentoTransf.NumDoc + "/" + cctBEDocumentoTransf.Serie;
                    }
                    else
                    {
                        throw new Exception(strErro);
                    }

                    // Integration runs only when requested and when LigaContab is on for this
                    // document type in the document year and system depreciation plan.
                    if (integraTransferenciaCBL)
                    {
                        if (m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.Contabilidade.ConfiguracaoDocCBL.DaValorAtributo(cctBEDocumentoTransf.DataDoc.Year, m_objErpBSO.Equipamentos.PlanosDepreciacao.DaPlanoDepreciacaoSistema(-1), "M", cctBEDocumentoTransf.Tipodoc, "LigaContab")))
                        {
                            try
                            {
                                m_objErpBSO.Base.LigacaoCBL.IntegraDocumentoLogCBL("M", cctBEDocumentoTransf.Tipodoc, cctBEDocumentoTransf.Serie, m_objErpBSO.DSO.Plat.Utils.FInt(cctBEDocumentoTransf.NumDoc), cctBEDocumentoTransf.Filial);
                            }
                            catch (Exception ex)
                            {
                                // An integration failure only adds a warning line to avisos; the
                                // saved transfer stays and the method still returns true.
                                avisos += Properties.Resources.RES_Factoring_CompraErroIntegrarTransferenciaCBL + ex.Message + Environment.NewLine;
                            }

                        }
                    }
                    retorno = true;
                }
                else
                {
                    throw new Exception(strErro);
                }
            }
            catch (Exception ex)
            {
                // Wraps every failure, including the plain Exceptions thrown above with the
                // validation text, so callers see one exception type.
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "TransfereCompraParaFactoring", Properties.Resources.RES_Factoring_CompraErroTransferencia + ex.Message);
            }

            return retorno;
        }

        /// <summary>
        /// Checks a purchase document against a contract and the module parameters, appending a
        /// line per problem. Unlike ValidaActualizacao it decides from the text: it returns false
        /// whenever strErro is non-blank at the end, so text passed in already makes it fail.
        /// </summary>
        public bool ValidaTransferenciaDeCompraParaFactoring(CctBE100.CctBEContratoFactoring cctBEContratoFactoring, dynamic cmpBEDocumentoCompra, ref string strErro)
        {
            bool blnRetorno = true;
            CctBE100.CctBEParametros cctBEParametros;

            // With no document only this message and the parameter checks are produced; every
            // document-based check sits in the else.
            if (cmpBEDocumentoCompra == null)
            {
                strErro += Properties.Resources.RES_Factoring_CompraNaoPreenchido + Environment.NewLine;
            }
            else
            {
                // A missing contract skips the inactive, entity and date checks, but the
                // document-type and retention checks still run.
                if (cctBEContratoFactoring == null)
                {
                    strErro += Properties.Resources.RES_Factoring_CompraContratoNaoDefinido + Environment.NewLine;
                }
                else
                {
                    //Valida se o Contrato Factoring está inativo
                    if (cctBEContratoFactoring.Inativo)
                    {
                        strErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_TransfFactoring_ContratoInativo, cctBEContratoFactoring.Contrato) + Environment.NewLine;
                    }
                    //Valida se a Entidade do documento de compras corresponde com a entidade do contrato 
                    var entidade = cmpBEDocumentoCompra.TipoEntidade;
                    // Both entity type and code must match; the comparison is dynamic because the
                    // document is, so it uses the runtime types of the document's properties.
                    if (entidade != cctBEContratoFactoring.TipoEntidade || (cmpBEDocumentoCompra.Entidade) != (cctBEContratoFactoring.Entidade))
                    {
                        strErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_Factoring_CompraEntidadeNaoCorresponde,cmpBEDocumentoCompra.TipoEntidade,cmpBEDocumentoCompra.Entidade, cctBEContratoFactoring.TipoEntidade, cctBEContratoFactoring.Entidade) + Environment.NewLine;
                    }

                    // -------------------------------------------------------
                    // Valida se o documento tem a data dentro do
                    // intervalo de Datas de Prazo do Factor 
                    // -------------------------------------------------------
                    if (cmpBEDocumentoCompra.DataDoc < cctBEContratoFactoring.DataInicialPrazo
                        || cmpBEDocumentoCompra.DataDoc > cctBEContratoFactoring.DataFinalPrazo)
                    {
                        // Reached only when the document date lies outside the contract range; a
                        // date equal to either bound is accepted.
                        strErro += Properties.Resources.RES_Factoring_CompraDatasErradas + Environment.NewLine;
                    }
                }

                // ------------------------------------------------------------------
                // Documento de compra com Tipo de Documento financeiro
                // ------------------------------------------------------------------
                StdBECampos Tipodoc_LigaCC = m_objErpBSO.Compras.TabCompras.DaValorAtributos(cmpBEDocumentoCompra.Tipodoc, "TipoDocumento", "LigaCC");
                // When the purchase document type cannot be read, both type checks are skipped
                // without a message.
                if (Tipodoc_LigaCC != null)
                {
                    // The two checks are independent, so one document type can add both messages.
                    if (m_objErpBSO.DSO.Plat.Utils.FInt(Tipodoc_LigaCC["TipoDocumento"].Valor) != 4) //TipoDocumento -  4 = Financeiro
                    {
                        strErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_Factoring_CompraTipoDocNaoFinanceiro, cmpBEDocumentoCompra.Tipodoc) + Environment.NewLine;
                    }
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(Tipodoc_LigaCC["LigaCC"].Valor))
                    {
                        strErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_Factoring_CompraTipoDocNaoLigaCC, cmpBEDocumentoCompra.Tipodoc) + Environment.NewLine;
                    }
                }

                //----------------------------------------------------------------------
                // O documento de compra nao pode ter retenções
                //--------------------------------------------------------------------
                if (cmpBEDocumentoCompra.Retencoes != null && cmpBEDocumentoCompra.Retencoes.NumItens > 0)
                {
                    // Any retention line blocks the transfer; a null Retencoes collection counts
                    // as none.
                    strErro += Properties.Resources.RES_Factoring_CompraComRetencoes + Environment.NewLine;
                }
            }

            // ------------------------------------------------------------------
            // Tem que ter parametrizado o documento de Transferencia para
            // Factoring
            // ------------------------------------------------------------------
            cctBEParametros = m_objErpBSO.PagamentosRecebimentos.Parametros.Edita();

            // These checks sit outside the document branches, so missing configuration is reported
            // on every call, even for a null document.
            if (cctBEParametros != null)
            {
                // Se não tiver o Tipo de Documento preenchido
                if (String.IsNullOrWhiteSpace(cctBEParametros.TipoDocTransfFactoring))
                {
                    strErro += Properties.Resources.RES_Factoring_ParametroNaoDefinido + Environment.NewLine;
                }
            }
            else
            {
                strErro += Properties.Resources.RES_Factoring_ParametrosNaoDefinidos + Environment.NewLine;
            }

            if (!String.IsNullOrWhiteSpace(strErro))
            {
                blnRetorno = false;
            }
            return blnRetorno;
        }

        /// <summary>
        /// Pass-through to the data layer; the empty factor filters and IncluiInativos=false
        /// defaults are forwarded unchanged, leaving their meaning to that layer.
        /// </summary>
        public bool EntidadeTemContratosDeFactoring(string TipoEntidade, string Entidade, DateTime Data, string TipoEntidadeFactor = "", string EntidadeFactor = "", bool IncluiInativos = false)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ContratosFactoring.EntidadeTemContratosDeFactoring(TipoEntidade, Entidade, Data, TipoEntidadeFactor, EntidadeFactor, IncluiInativos);
        }

        /// <summary>
        /// Same filters as EntidadeTemContratosDeFactoring, returning a count instead of a flag.
        /// </summary>
        public int DaNumeroContratosDeFactoringDaEntidade(string TipoEntidade, string Entidade, DateTime Data, string TipoEntidadeFactor = "", string EntidadeFactor = "", bool IncluiInativos = false)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ContratosFactoring.DaNumeroContratosDeFactoringDaEntidade(TipoEntidade, Entidade, Data, TipoEntidadeFactor, EntidadeFactor, IncluiInativos);
        }

        /// <summary>
        /// Same filters again, returning the matching contracts as business entities.
        /// </summary>
        public List<CctBE100.CctBEContratoFactoring> ListaContratosFactoringEntidade(string TipoEntidade, string Entidade, DateTime Data, string TipoEntidadeFactor = "", string EntidadeFactor = "", bool IncluiInativos = false)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ContratosFactoring.ListaContratosFactoringEntidade(TipoEntidade, Entidade, Data, TipoEntidadeFactor, EntidadeFactor, IncluiInativos);
        }

        /// <summary>
        /// Counted by the data layer; the validations in this class use
        /// DaNumeroMovimentosDoContrato instead.
        /// </summary>
        public int DaNumeroPendentesDoContrato(string Contrato)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ContratosFactoring.DaNumeroPendentesDoContrato(Contrato);
        }

        /// <summary>
        /// Used by ValidaActualizacao and ValidaRemocao: any count above zero freezes entities and
        /// dates and blocks removal.
        /// </summary>
        public int DaNumeroMovimentosDoContrato(string Contrato)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ContratosFactoring.DaNumeroMovimentosDoContrato(Contrato);
        }

        /// <summary>
        /// NumLinha defaults to 0 and is forwarded as given.
        /// </summary>
        public string DaIDTransferenciaFactoring(string Modulo, string Filial, string Tipodoc, int Numdoc, string Serie, int NumLinha = 0)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.ContratosFactoring.DaIDTransferenciaFactoring(Modulo, Filial, Tipodoc, Numdoc, Serie, NumLinha);
        }

        // Reversao
        public bool CancelarContrato(string Contrato, ref string avisos, out string chaveDocTransferencia, bool integraTransferenciaCBL = true)
        {
            // Reverses a contract: each module "C" open item linked to it is moved from the factor
            // back to the contract's entity, one reversal document per source document, and the
            // contract is marked inactive. Validation and document building happen before the
            // transaction; the saves, accounting integration and Inativo flag run inside it.
            // Returns true or throws ExpectedException 3000.
            bool retorno = false;
            // Tracks whether DesfazTransaccao is needed; failures before IniciaTransaccao have
            // nothing to undo.
            bool emTransacao = false;
            // Assigned first because an out parameter must be set, and each saved document appends
            // its key to it.
            chaveDocTransferencia = string.Empty;
            try
            {
                string strErro = string.Empty;
                if (this.ValidaCancelarContrato(Contrato, ref strErro))
                {
                    // Loaded through Edita, so the edit extensibility events fire here as well as
                    // during validation.
                    CctBE100.CctBEContratoFactoring CctBEContratoFactoring = this.Edita(Contrato);

                    // Purchase document-type settings cached by Tipodoc, so TabCompras.Edita runs
                    // once per type even when many items share it.
                    IDictionary<string, CmpBE100.CmpBETabCompra> config = new Dictionary<string, CmpBE100.CmpBETabCompra>();
                    // One reversal document per source purchase document; several installments of
                    // the same document become lines of one shared document.
                    IDictionary<string, CctBE100.CctBEDocumentoTransf> docReversao = new Dictionary<string, CctBE100.CctBEDocumentoTransf>();

                    CctBE100.CctBEPendentes cctBEPendentes = m_objErpBSO.PagamentosRecebimentos.Pendentes.EditaPendentesContratoFactoring(CctBEContratoFactoring.Contrato);

                    foreach (CctBE100.CctBEPendente cctBEPendente in cctBEPendentes)
                    {
                        // Items of other modules would already have failed ValidaCancelarContrato;
                        // this filter keeps the loop to purchase items.
                        if (cctBEPendente.Modulo == "C")
                        {
                            if (!config.ContainsKey(cctBEPendente.Tipodoc))
                            {
                                config.Add(cctBEPendente.Tipodoc, m_objErpBSO.Compras.TabCompras.Edita(cctBEPendente.Tipodoc));
                            }

                            // The key is the plain concatenation of module, branch, type, internal
                            // number and series: "C", "000", "VFA", 12 and "A" give "C000VFA12A".
                            string keyReversao = cctBEPendente.Modulo + cctBEPendente.Filial + cctBEPendente.Tipodoc + cctBEPendente.NumDocInt + cctBEPendente.Serie;
                            if (!docReversao.ContainsKey(keyReversao))
                            {
                                // Created from the first item of each source document; later items
                                // of that document only add lines.
                                docReversao.Add(keyReversao, this.InstanciaDocReversaoFactoring(CctBEContratoFactoring, config[cctBEPendente.Tipodoc]));
                            }

                            this.AdicionaLinhaReversaoFactoring(docReversao[keyReversao], cctBEPendente);
                        }
                    }

                    // The transaction starts only after every document is built, so reading open
                    // items and configuration stays outside it.
                    m_objErpBSO.IniciaTransaccao();
                    emTransacao = true;

                    foreach (CctBE100.CctBEDocumentoTransf cctBEDocumentoTransf in docReversao.Values)
                    {
                        // strErro is empty here because validation passed; a failing document
                        // throws with the service's messages, and the catch undoes every document
                        // saved so far.
                        if (m_objErpBSO.PagamentosRecebimentos.Transferencias.ValidaActualizacao(cctBEDocumentoTransf, ref strErro))
                        {
                            m_objErpBSO.PagamentosRecebimentos.Transferencias.Actualiza(cctBEDocumentoTransf, "");
                            // Keys of several documents are joined with Environment.NewLine and
                            // the first has no leading separator, so two documents give "TR/1/A"
                            // and "TR/2/A" on separate lines.
                            chaveDocTransferencia += (string.IsNullOrEmpty(chaveDocTransferencia) ? "" : Environment.NewLine)
                                + cctBEDocumentoTransf.Tipodoc + "/" + cctBEDocumentoTransf.NumDoc + "/" + cctBEDocumentoTransf.Serie;
                        }
                        else
                        {
                            throw new Exception(strErro);
                        }

                        // Integration here runs inside the transaction; its failures become
                        // warnings in avisos and do not undo the reversal.
                        if (integraTransferenciaCBL)
                        {
                            if (m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.Contabilidade.ConfiguracaoDocCBL.DaValorAtributo(cctBEDocumentoTransf.DataDoc.Year, m_objErpBSO.Equipamentos.PlanosDepreciacao.DaPlanoDepreciacaoSistema(-1), "M", cctBEDocumentoTransf.Tipodoc, "LigaContab")))
                            {
                                try
                                {
                                    m_objErpBSO.Base.LigacaoCBL.IntegraDocumentoLogCBL("M", cctBEDocumentoTransf.Tipodoc, cctBEDocumentoTransf.Serie, m_objErpBSO.DSO.Plat.Utils.FInt(cctBEDocumentoTransf.NumDoc), cctBEDocumentoTransf.Filial);
                                }
                                catch (Exception ex)
                                {
                                    avisos += Properties.Resources.RES_Factoring_ErroIntegrarReversaoCBL + ex.Message + Environment.NewLine;
                                }

                            }
                        }
                    }

                    // Set even when the contract has no purchase open items, in which case no
                    // document is saved and chaveDocTransferencia stays empty. It runs before the
                    // commit, so a failure here undoes the reversal documents too.
                    this.ActualizaValorAtributo(Contrato, "Inativo", true);

                    m_objErpBSO.TerminaTransaccao();
                    emTransacao = false;
                    retorno = true;
                }
                else
                {
                    throw new Exception(strErro);
                }
            }
            catch (Exception ex)
            {
                if (emTransacao)
                {
                    m_objErpBSO.DesfazTransaccao();
                }

                // Every failure is rethrown as ExpectedException 3000 with the cancellation error
                // resource as prefix; only the message of the original exception is kept.
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CancelarContrato", Properties.Resources.RES_Factoring_ErroCancelarContrato + ex.Message);
            }

            return retorno;
        }
        /// <summary>
        /// Uses the same text-driven rule as ValidaTransferenciaDeCompraParaFactoring: it returns
        /// false whenever strErro ends non-blank, including text passed in. Item checks run only
        /// for an existing, active contract, and one item can add up to four messages.
        /// </summary>
        public bool ValidaCancelarContrato(string Contrato, ref string strErro)
        {
            bool retorno = true;
            // Read up front because both the per-item state check and the final parameter checks
            // need it; it may be null.
            CctBE100.CctBEParametros parametros = m_objErpBSO.PagamentosRecebimentos.Parametros.Edita();

            if (!this.Existe(Contrato))
            {
                strErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_TransfFactoring_ContratoInvalido, Contrato) + Environment.NewLine;
            }
            else
            {
                CctBE100.CctBEContratoFactoring CctBEContratoFactoring = this.Edita(Contrato);

                if (CctBEContratoFactoring.Inativo)
                {
                    strErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_TransfFactoring_ContratoInativo, Contrato) + Environment.NewLine;
                }
                else
                {
                    CctBE100.CctBEPendentes cctBEPendentes = m_objErpBSO.PagamentosRecebimentos.Pendentes.EditaPendentesContratoFactoring(Contrato);

                    foreach (CctBE100.CctBEPendente cctBEPendente in cctBEPendentes)
                    {
                        if (!cctBEPendente.Modulo.Equals("C"))
                        {
                            strErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_Factoring_ReversaoModuloInvalido, cctBEPendente.Tipodoc, cctBEPendente.NumDocInt, cctBEPendente.Serie) + Environment.NewLine;
                        }

                        // Each item must currently belong to the factor, since the reversal
                        // document takes the factor as its source entity.
                        if (cctBEPendente.TipoEntidade != CctBEContratoFactoring.TipoEntidadeFactor || cctBEPendente.Entidade != CctBEContratoFactoring.EntidadeFactor)
                        {
                            strErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_Factoring_ReversaoEntidadeNaoCorresponde, cctBEPendente.Tipodoc, cctBEPendente.NumDocInt, cctBEPendente.Serie, cctBEPendente.TipoEntidade, cctBEPendente.Entidade, CctBEContratoFactoring.TipoEntidade, CctBEContratoFactoring.Entidade) + Environment.NewLine;
                        }

                        // Checked only when a reversal document type is configured; otherwise the
                        // parameter check below reports it.
                        if (parametros != null && !String.IsNullOrWhiteSpace(parametros.TipoDocReversaoFactoring))
                        {
                            // The reversal type must accept each item's current account type and
                            // state.
                            if (!m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.ExisteDocContaEstado(parametros.TipoDocReversaoFactoring, cctBEPendente.TipoConta, cctBEPendente.Estado))
                            {
                                strErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_Factoring_ReversaoTipoContaEstadoNaoCorresponde, cctBEPendente.TipoConta, cctBEPendente.Estado, cctBEPendente.Tipodoc, cctBEPendente.NumDocInt, cctBEPendente.Serie, parametros.TipoDocReversaoFactoring) + Environment.NewLine;
                            }
                        }

                        // Items tied to a payment plan cannot be reversed; the plan number is
                        // looked up only for the message.
                        if (!string.IsNullOrWhiteSpace(cctBEPendente.IdPlano))
                        {
                            string NumPlano = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.PlanosPagamentos.DaValorAtributoID(cctBEPendente.IdPlano, "NumPlano"));
                            strErro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_Factoring_ReversaoPendentePlanoPagamento, cctBEPendente.Tipodoc, cctBEPendente.NumDocInt, cctBEPendente.Serie, cctBEPendente.NumPrestacao, NumPlano) + Environment.NewLine;
                        }
                    }
                }
            }

            if (parametros != null)
            {
                if (String.IsNullOrWhiteSpace(parametros.TipoDocReversaoFactoring))
                {
                    strErro += Properties.Resources.RES_Factoring_ParametroReversaoNaoDefinido + Environment.NewLine;
                }
            }
            else
            {
                strErro += Properties.Resources.RES_Factoring_ParametrosNaoDefinidos + Environment.NewLine;
            }

            if (!string.IsNullOrWhiteSpace(strErro))
            {
                retorno = false;
            }

            return retorno;
        }

        #endregion Metodos Publicos

        #region Metodos Privados

        /// <summary>
        /// Builds, without saving, one transfer that moves every open item of a purchase document
        /// from its entity to the contract's factor. It reads the parameters again and uses
        /// TipoDocTransfFactoring directly, relying on the earlier validation having found them
        /// set.
        /// </summary>
        private CctBE100.CctBEDocumentoTransf InstanciaDocTransfFactoring(CctBE100.CctBEContratoFactoring cctBEContratoFactoring, CmpBE100.CmpBEDocumentoCompra cmpBEDocumentoCompra)
        {
            CctBE100.CctBEParametros parametros = m_objErpBSO.PagamentosRecebimentos.Parametros.Edita();
            CctBE100.CctBEDocumentoTransf cctBEDocumentoTransf = new CctBE100.CctBEDocumentoTransf();

            cctBEDocumentoTransf.ID = Guid.NewGuid().ToString();
            cctBEDocumentoTransf.EmModoEdicao = false;
            cctBEDocumentoTransf.Modulo = "M";
            cctBEDocumentoTransf.Tipodoc = parametros.TipoDocTransfFactoring;
            // A new document starts with NumDoc "0"; TransfereCompraParaFactoring reads it again
            // after saving to build its key.
            cctBEDocumentoTransf.NumDoc = "0";
            // Rebuilt from year, month and day, which drops any time of day from the purchase
            // date.
            cctBEDocumentoTransf.DataDoc = new DateTime(cmpBEDocumentoCompra.DataDoc.Year, cmpBEDocumentoCompra.DataDoc.Month, cmpBEDocumentoCompra.DataDoc.Day);
            // The default series depends on the date, so it is chosen after DataDoc is set.
            cctBEDocumentoTransf.Serie = m_objErpBSO.Base.Series.DaSerieDefeito("M", cctBEDocumentoTransf.Tipodoc, cctBEDocumentoTransf.DataDoc);

            cctBEDocumentoTransf.TipoEntidade = cmpBEDocumentoCompra.TipoEntidade;
            cctBEDocumentoTransf.Entidade = cmpBEDocumentoCompra.Entidade;
            cctBEDocumentoTransf.TipoEntidadeDestino = cctBEContratoFactoring.TipoEntidadeFactor;
            cctBEDocumentoTransf.EntidadeDestino = cctBEContratoFactoring.EntidadeFactor;
            cctBEDocumentoTransf.MantemEntidadePendentes = false;
            cctBEDocumentoTransf.TipoConta = "C";
            cctBEDocumentoTransf.Moeda = cmpBEDocumentoCompra.Moeda;
            cctBEDocumentoTransf.ContratoFactoring = cctBEContratoFactoring.Contrato;

            // Destination account type, state and related settings come from the transfer document
            // type; if that type cannot be read they are left unset.
            StdBECampos campos = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributos(cctBEDocumentoTransf.Tipodoc, "TipoConta", "Estado", "ManterTipoContaOrigem", "TipoTerceiroDestino");
            if (campos != null)
            {
                cctBEDocumentoTransf.TipoContaDestino = m_objErpBSO.DSO.Plat.Utils.FStr(campos["TipoConta"].Valor);
                cctBEDocumentoTransf.EstadoDestino = m_objErpBSO.DSO.Plat.Utils.FStr(campos["Estado"].Valor);
                cctBEDocumentoTransf.ManterTipoContaOrigem = m_objErpBSO.DSO.Plat.Utils.FBool(campos["ManterTipoContaOrigem"].Valor);
                cctBEDocumentoTransf.TipoTerceiroDestino = m_objErpBSO.DSO.Plat.Utils.FStr(campos["TipoTerceiroDestino"].Valor);
            }
            // Computed after the entities, account types and destination state are filled, since
            // it receives the whole document.
            cctBEDocumentoTransf.TransferenciaEstado = m_objErpBSO.PagamentosRecebimentos.Transferencias.TransferenciaEstado(cctBEDocumentoTransf);

            //------------------------------------------------------------------
            // Adicionar Pendentes para Transferencia
            //------------------------------------------------------------------
            CctBE100.CctBEPendentes cctBEPendentes = m_objErpBSO.PagamentosRecebimentos.Pendentes.EditaPendentesDoc("C", cmpBEDocumentoCompra.Tipodoc, cmpBEDocumentoCompra.NumDoc, cmpBEDocumentoCompra.Serie, cmpBEDocumentoCompra.Filial, false);

            // Open items are read for module "C" and the document's type, number, series and
            // branch; a document with no open items yields a transfer with no lines.
            foreach (CctBE100.CctBEPendente cctBEPendente in cctBEPendentes)
            {
                m_objErpBSO.PagamentosRecebimentos.Transferencias.AdicionaLinha(cctBEDocumentoTransf, cctBEPendente.Filial, "C", cctBEPendente.Tipodoc, cctBEPendente.Serie, cctBEPendente.NumDocInt, cctBEPendente.NumPrestacao, cctBEPendente.Estado, cctBEPendente.NumTransferencia, cctBEPendente.ValorPendente);
                // GetEdita(NumItens) addresses the line AdicionaLinha just appended, so these
                // assignments must follow it directly or they would edit another line.
                cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).ValorOrig = cctBEPendente.ValorPendente;
                cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).ValorRetencao = cctBEPendente.ValorRetencao;
                cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).ValorRetencaoGarantia = cctBEPendente.ValorRetencaoGarantia;
                cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).ValorRetencaoGarantiaPendente = cctBEPendente.ValorRetencaoGarantiaPendente;
                cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).ValorRetencaoPendente = cctBEPendente.ValorRetencaoPendente;
                cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).IDHistorico = cctBEPendente.IDHistorico;
                cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).IDObra = cctBEPendente.IDObra;
                cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).WBSItem = cctBEPendente.WBSItem;
                // Each line is tagged with the contract, matching the document header.
                cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).ContratoFactoring = cctBEContratoFactoring.Contrato;
                // TotalDoc adds each item's pending value: items of 100.00 and 50.25 add 150.25 to
                // its starting value.
                cctBEDocumentoTransf.TotalDoc += cctBEPendente.ValorPendente;
            }

            return cctBEDocumentoTransf;
        }

        /// <summary>
        /// Builds one reversal document from the factor back to the contract's entity, dated today
        /// without time. Its currency is taken from the open items added to it. It is not linked to the contract.
        /// </summary>
        private CctBE100.CctBEDocumentoTransf InstanciaDocReversaoFactoring(CctBE100.CctBEContratoFactoring cctBEContratoFactoring, CmpBE100.CmpBETabCompra config)
        {
            CctBE100.CctBEParametros parametros = m_objErpBSO.PagamentosRecebimentos.Parametros.Edita();
            CctBE100.CctBEDocumentoTransf cctBEDocumentoTransf = new CctBE100.CctBEDocumentoTransf();

            cctBEDocumentoTransf.ID = Guid.NewGuid().ToString();
            cctBEDocumentoTransf.EmModoEdicao = false;
            cctBEDocumentoTransf.Modulo = "M";
            // Uses the reversal type from the parameters; ValidaCancelarContrato has already
            // required it to be set.
            cctBEDocumentoTransf.Tipodoc = parametros.TipoDocReversaoFactoring;
            cctBEDocumentoTransf.NumDoc = "0";
            cctBEDocumentoTransf.DataDoc = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            cctBEDocumentoTransf.Serie = m_objErpBSO.Base.Series.DaSerieDefeito("M", cctBEDocumentoTransf.Tipodoc, cctBEDocumentoTransf.DataDoc);

            //---------------------------
            // Inverter Entidades
            cctBEDocumentoTransf.TipoEntidade = cctBEContratoFactoring.TipoEntidadeFactor;
            cctBEDocumentoTransf.Entidade = cctBEContratoFactoring.EntidadeFactor;
            cctBEDocumentoTransf.TipoEntidadeDestino = cctBEContratoFactoring.TipoEntidade;
            cctBEDocumentoTransf.EntidadeDestino = cctBEContratoFactoring.Entidade;
            //--------------------------

            cctBEDocumentoTransf.MantemEntidadePendentes = false;
            cctBEDocumentoTransf.TipoConta = "C"; 
            cctBEDocumentoTransf.Moeda = m_objErpBSO.Contexto.MoedaBase;

            cctBEDocumentoTransf.ContratoFactoring = String.Empty;

            // O tipo de conta e o estado de destino vêm da configuração do documento de compra
            StdBECampos campos = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributos(cctBEDocumentoTransf.Tipodoc, "TipoConta", "Estado", "ManterTipoContaOrigem", "TipoTerceiroDestino");
            // Only TipoTerceiroDestino is read from the transfer type's attributes, and the whole
            // block, config fields included, is skipped when those attributes cannot be read.
            if (campos != null)
            {
                cctBEDocumentoTransf.TipoContaDestino = config.TipoConta;
                cctBEDocumentoTransf.EstadoDestino = config.Estado;
                cctBEDocumentoTransf.ManterTipoContaOrigem = false;
                cctBEDocumentoTransf.TipoTerceiroDestino = m_objErpBSO.DSO.Plat.Utils.FStr(campos["TipoTerceiroDestino"].Valor);
            }
            // Computed before any line is added, so it sees the base currency and an empty line
            // list.
            cctBEDocumentoTransf.TransferenciaEstado = m_objErpBSO.PagamentosRecebimentos.Transferencias.TransferenciaEstado(cctBEDocumentoTransf);

            return cctBEDocumentoTransf;
        }

        /// <summary>
        /// Appends one open item to a reversal document, copying its values as
        /// InstanciaDocTransfFactoring does but with the contract link cleared. Every call
        /// overwrites the header currency, so with items in different currencies the last one added
        /// decides it.
        /// </summary>
        private void AdicionaLinhaReversaoFactoring(CctBE100.CctBEDocumentoTransf cctBEDocumentoTransf, CctBE100.CctBEPendente pendente)
        {
            cctBEDocumentoTransf.Moeda = pendente.Moeda;
            // The line keeps the item's own module rather than a fixed "C"; CancelarContrato
            // passes only module "C" items.
            m_objErpBSO.PagamentosRecebimentos.Transferencias.AdicionaLinha(cctBEDocumentoTransf, pendente.Filial, pendente.Modulo, pendente.Tipodoc, pendente.Serie, pendente.NumDocInt, pendente.NumPrestacao, pendente.Estado, pendente.NumTransferencia, pendente.ValorPendente);
            // Edits the line just appended through GetEdita(NumItens); these assignments must stay
            // right after AdicionaLinha.
            cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).ValorOrig = pendente.ValorPendente;
            cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).ValorRetencao = pendente.ValorRetencao;
            cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).ValorRetencaoGarantia = pendente.ValorRetencaoGarantia;
            cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).ValorRetencaoGarantiaPendente = pendente.ValorRetencaoGarantiaPendente;
            cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).ValorRetencaoPendente = pendente.ValorRetencaoPendente;
            cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).IDHistorico = pendente.IDHistorico;
            cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).IDObra = pendente.IDObra;
            cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).WBSItem = pendente.WBSItem;
            cctBEDocumentoTransf.DocumentosTransferir.GetEdita(cctBEDocumentoTransf.DocumentosTransferir.NumItens).ContratoFactoring = String.Empty;
            // Running total over every line of this document: installments of 40 and 60 add 100.
            cctBEDocumentoTransf.TotalDoc += pendente.ValorPendente;
        }

        #endregion

        #region Ficheiros de Extensão

        /// <summary>
        /// Public field holding the class name as a string; for this class it equals the CacheItem
        /// value the ErpBSO setter assigns.
        /// </summary>
        public string ExtensibilityController = "CctBSContratosFactoring";

        #endregion Ficheiros de Extensão
    }
}
