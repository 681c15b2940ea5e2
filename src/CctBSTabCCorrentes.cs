/*
 * Provides the business operations for CCT documents of module "M": cached reads and existence
 * checks, editing, validated saves and removals, blocked periods, and attribute access. Most
 * operations delegate to the data layer at ErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes. The
 * ErpBSO setter must run before any other member, because it stores the engine and builds the
 * cache object. Cached calls first register the document with AddKey and then invoke the matching
 * Interface_ operation. Actualiza and Remove wrap their work in extensibility events and a
 * transaction that locks three tables by document code, and they retry when the engine reports a
 * lock error. ValidaActualizacao collects every failed rule into one error string instead of
 * stopping at the first.
 */
using System;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.VisualBasic;
using ConstantesPrimavera100;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;
using Primavera.Platform.Exceptions;
using Primavera.Platform.Collections;    

namespace CctBS100
{

    /// <summary>
    /// Instances come only from the internal constructor, so creation happens inside this assembly.
    /// ErpBSO must then be assigned, because nearly every member dereferences either the engine or
    /// the cache that the setter creates.
    /// </summary>
    public class CctBSTabCCorrentes : CctBSBaseService, ICctBS100.ICctBSTabCCorrentes
    {

        #region ExtensibilityController

        public string ExtensibilityController = "CctBSTabCCorrentes";

        #endregion

        #region Cache

        /// <summary>
        /// Cache function name that DaNaturezaDoc combines with the document type key to address a
        /// document's nature. DaNaturezaDoc is the only place in this class that uses it.
        /// </summary>
        private const string CACHE_KEY_DaNatureza = "DaNatureza";

        #endregion

        //**** variaveis privadas
        private ErpBS100.ErpBusiness m_objErpBSO = null;
        //***** Cache
        private clsBasCache m_objCache = null;

        //********************************************
        //**** destrutor
        //********************************************

        ~CctBSTabCCorrentes()
        {
            // The finalizer only drops the two references; it does nothing else.
            m_objErpBSO = null;
            //***** Cache
            m_objCache = null;

        }

        //********************************************
        //**** propriedades           ****************
        //********************************************

        internal ErpBS100.ErpBusiness ErpBSO
        {
            set
            {
                // Every assignment replaces the engine used by the direct calls. The cache is
                // built only on the first assignment, so later assignments leave the cache tied to
                // the first engine and its data source.
                m_objErpBSO = value;
                //***** Cache
                if (m_objCache == null)
                {
                    m_objCache = new clsBasCache();
                    m_objCache.ErpBSO = value;
                    // The cache works on the same data-layer object that the direct calls in this
                    // class use.
                    m_objCache.MotorDS = value.DSO.PagamentosRecebimentos.TabCCorrentes;
                    // Bag and item names come from the runtime type. For this class that gives the
                    // bag "CCTCctBSTabCCorrentes" and the item "CctBSTabCCorrentes".
                    m_objCache.CacheBag = "CCT" + GetType().Name;
                    m_objCache.CacheItem = GetType().Name;
                    m_objCache.Cache = CacheType.DynamicCache;
                }
            }
        }

        //********************************************
        //**** internal

        internal CctBSTabCCorrentes()
        {
        }

        //***** Cache
        //*** esta função processa todos os pedidos de leitura com o modo de 
        //*** lock a dois ("exclusivo")
        public object DaValorAtributoLock(string Documento, string Atributo)
        {
            // The key must be added before the Interface_ call. That call takes no document
            // argument of its own, so it works on the key registered here.
            m_objCache.AddKey(Documento);
            return m_objCache.Interface_DaValorAtributoLock(Atributo);
        }
        //*** esta função processa todos os pedidos de leitura com o modo de 
        //*** lock a dois ("exclusivo")
        public StdBE100.StdBECampos DaValorAtributosLock(string Documento, params string[] Atributos)
        {
            // Same key-then-call order as the single-attribute version, returning all requested
            // attributes together in one StdBECampos.
            m_objCache.AddKey(Documento);
            return m_objCache.Interface_DaValorAtributosLock(Atributos);
        }
        //*** esta função processa todos os pedidos de existencia (venham eles
        //*** de directo ou indirecto)
        public bool Existe(string Documento)
        {
            // ValidaActualizacao uses this method for the duplicate check on new documents and for
            // the withholding settlement documents, so all of those checks share the cached path.
            m_objCache.AddKey(Documento);
            return m_objCache.Interface_Existe();
        }

        //********************************************
        //**** funções publicas standard do modulo ***
        //********************************************
        //**** docmovimentado
        public bool DocMovimentado(string Documento)
        {
            // Delegates directly to the data layer and does not go through the cache.
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.DocMovimentado(Documento);
        }

        public bool ExisteDocContaEstado(string Documento, string TipoConta, string Estado)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.ExisteDocContaEstado(Documento, TipoConta, Estado);
        }

        public CctBE100.CctBETabCCorrentes Edita(string Documento)
        {
            CctBE100.CctBETabCCorrentes tmpEdita = null;
            // AntesDeEditar fires before the cache read, so handlers run even for a document that
            // turns out not to exist.
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeEditar", Documento);
            m_objCache.AddKey(Documento);
            // When the cache returns null, the enrichment below is skipped and null is returned.
            tmpEdita = (CctBE100.CctBETabCCorrentes)m_objCache.Interface_Edita(true);

            if (!ReferenceEquals(tmpEdita, null))
            {
                // Bank costs are loaded from the treasury data layer on every edit, keyed by the
                // Documento read back into the entity.
                tmpEdita.CustosBancos = m_objErpBSO.DSO.Tesouraria.CustosBancos.ListaCustosBancos(tmpEdita.Documento);
                // Looks up the origin type registered under "CCT", "M" and this document.
                // Actualiza writes the same triple through CriaTipoOrigemDocumento, and Remove
                // deletes it with RemoveTipoDocumento.
                var clsCenario = m_objErpBSO.Inventario.TiposOrigem.DaTipoDocumento("CCT", "M", Documento);
                // A document without an origin type gets an empty scenario code rather than null.
                tmpEdita.CodigoCenario = (clsCenario == null) ? "" : clsCenario.CodigoCenario;
            }

            // DepoisDeEditar fires even when the read returned null, so handlers must cope with a
            // document that was not found.
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeEditar", Documento);

            return tmpEdita;
        }

        /// <summary>
        /// Convenience overload. The error text goes to a local and is discarded, but a failed save
        /// still surfaces as the exception thrown by the full overload. strAvisos is passed by
        /// value here, so warnings replaced by events never reach the caller.
        /// </summary>
        public void Actualiza(CctBE100.CctBETabCCorrentes clsTabCCorrente, string strAvisos = "")
        {
            string lstrErro = string.Empty;
            Actualiza(clsTabCCorrente, ref lstrErro, ref strAvisos);
        }

        public void Actualiza(CctBE100.CctBETabCCorrentes clsTabCCorrente, ref string StrErro, ref string strAvisos)
        {
            TesBE100.TesBECustoBanco tmpCustoBanco = null;

            // Retry loop. The body normally runs once and leaves through the break at its end.
            // Only a lock error caught below starts it over, which re-fires AntesDeGravar and
            // repeats validation inside a new transaction.
            while (true)
            {
                try
                {
                    // The event runs before the transaction opens. When it succeeds, its result
                    // replaces the warnings, and a null Result sets them to null.
                    using (var result = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", clsTabCCorrente, strAvisos))
                        if (result.IsSuccess())
                            strAvisos = result.Result?.strAvisos;

                    // Everything from here to TerminaTransaccao is one transaction. Logging on the
                    // data layer is then switched on for new documents and off for edits, until it
                    // is restored just before the commit.
                    m_objErpBSO.IniciaTransaccao();
                    // The three locks on document, series and bank-cost rows, all keyed by the
                    // document code, keep concurrent saves of the same document apart. A conflict
                    // shows up as the lock error that triggers the retry.
                    m_objErpBSO.BloqueiaRegistos("DocumentosCCT", "Documento", clsTabCCorrente.Documento);
                    m_objErpBSO.BloqueiaRegistos("SeriesCCT", "TipoDoc", clsTabCCorrente.Documento);
                    m_objErpBSO.BloqueiaRegistos("CustosBancosCCT", "Documento", clsTabCCorrente.Documento);

                    //**** activar e desactivar a log conforme estamos a gravar um novo ou a editar
                    m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.LogActivo = !(clsTabCCorrente.EmModoEdicao);

                    //**** validacao de campos
                    if (ValidaActualizacao(clsTabCCorrente, ref StrErro, ref strAvisos))
                    {
                        // Validation runs inside the transaction, after the locks are taken. In
                        // edit mode the existing account/state rows are deleted first, so the loop
                        // below can reinsert the full current set without leaving stale rows
                        // behind.
                        if (clsTabCCorrente.EmModoEdicao)
                        {
                            //**** remove contas e estados (serão depois inseridos de novo)
                            m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.RemoveContaEstado(clsTabCCorrente.Documento);
                        }

                        //**** actualiza o header do documento
                        m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.Actualiza(clsTabCCorrente);
                        //**** actualiza o tipo de origem
                        FuncoesComunsBS.Documentos.CriaTipoOrigemDocumento("CCT", "M", clsTabCCorrente);

                        //**** actualiza as contas/estados associados ao documento
                        foreach (CctBE100.CctBEContaEstadoCCT tmpContaEstado in clsTabCCorrente.ContasEstado)
                        {
                            // Each row is stamped with the header's document code before it is
                            // written, so every row is saved under this document whatever
                            // Documento value it arrived with.
                            tmpContaEstado.Documento = clsTabCCorrente.Documento;
                            m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.ActualizaContaEstado(tmpContaEstado);
                        }
                        //**** Apenas tem sentido existir custos bancários para algumas situações
                        if (!ReferenceEquals(clsTabCCorrente.CustosBancos, null))
                        {
                            // Bank costs are applied according to each item's change mode. Insert
                            // and update both go through Actualiza, removal deletes by ID, and
                            // items in any other mode are left untouched.
                            foreach (TesBE100.TesBECustoBanco tmpClsCustoBanco_loopVariable in clsTabCCorrente.CustosBancos)
                            {
                                tmpCustoBanco = tmpClsCustoBanco_loopVariable;

                                switch (tmpCustoBanco.ModoAlteracao)
                                {
                                    case BasBE100.BasBETiposGcp.enuModosAlteracaoObjectos.EMA_Inserir:
                                    case BasBE100.BasBETiposGcp.enuModosAlteracaoObjectos.EMA_Actualizar:
                                        m_objErpBSO.Tesouraria.CustosBancos.Actualiza(tmpCustoBanco);
                                        break;
                                    case BasBE100.BasBETiposGcp.enuModosAlteracaoObjectos.EMA_Remover:
                                        m_objErpBSO.Tesouraria.CustosBancos.Remove(tmpCustoBanco.ID);
                                        break;
                                }
                                tmpCustoBanco = null;
                            }
                        }
                    }
                    else
                    {
                        // A validation failure becomes an exception carrying the accumulated
                        // messages. The catch below rolls back, then rethrows unless the engine
                        // reports a lock error.
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "", StrErro);
                    }
                    // The log flag is set back to true before the commit, whichever value was
                    // chosen for this save.
                    m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.LogActivo = true;
                    m_objErpBSO.TerminaTransaccao();

                    // The cache is cleared only after a successful commit, so later cached reads
                    // go back to the store for the saved data.
                    m_objCache.CacheClear();

                    // DepoisDeGravar runs after the commit and, like AntesDeGravar, may replace
                    // the warnings.
                    using (var result = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", clsTabCCorrente, strAvisos))
                        if (result.IsSuccess())
                            strAvisos = result.Result?.strAvisos;

                    tmpCustoBanco = null;
                }
                catch (Exception e)
                {
                    // The exception message overwrites StrErro, replacing any validation text
                    // gathered before it.
                    StrErro = e.Message;
                    tmpCustoBanco = null;
                    // Logging is switched back on at the DSO level before the rollback.
                    m_objErpBSO.DSO.LogActivo = true;
                    m_objErpBSO.DesfazTransaccao();
                    // A lock error discards this attempt and loops again. Any other error lets the
                    // cache handle the failure and is rethrown as ExpectedException, using the VB
                    // Err number as its code.
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        m_objCache.TrataErro();
                        throw new Primavera.Platform.Exceptions.ExpectedException(Information.Err().Number, "_CctBSTabCCorrentes.Actualiza", StrErro);
                    }
                    else
                        continue;
                }

                // Reached only after a complete pass without exceptions, which ends the retry
                // loop.
                break;
            }
        }

        /// <summary>
        /// Overload for callers that do not need warnings; they are collected in a local and
        /// dropped.
        /// </summary>
        public bool ValidaActualizacao(CctBE100.CctBETabCCorrentes clsTabCCorrente, ref string StrErro)
        {
            string lstrAvisos = string.Empty;
            return ValidaActualizacao(clsTabCCorrente, ref StrErro, ref lstrAvisos);
        }
        //**** validaactualizacao
        public bool ValidaActualizacao(CctBE100.CctBETabCCorrentes clsTabCCorrente, ref string StrErro, ref string strAvisos)
        {
            // The result starts true, and each failed rule sets it to false while appending its
            // message to StrErro, so the caller receives every problem at once. The rules depend
            // on TipoDocumento compared as text with "1" to "9", on the edit flag, and on the
            // headquarters location.
            bool ValidaActualizacaoRet = default;

            StdBE100.StdBECampos tmpCampos = null;
            bool bolEncontrou = false;

            TesBE100.TesBECustoBanco tmpClsCustoBanco = null;
            int ctd = 0;

            ValidaActualizacaoRet = true;

            // Invalid characters are checked only for new documents. Because this is the first
            // rule, assigning its result directly cannot undo an earlier failure.
            if (clsTabCCorrente.EmModoEdicao == false)
            {
                //**** o documento nao pode ter caracteres invalidos
                ValidaActualizacaoRet = FuncoesComunsBS.Documentos.ValidaCaracteresInvalidos(clsTabCCorrente.Documento);
                if (!(ValidaActualizacaoRet))
                {
                    StrErro = ((StrErro) + (CctBS100.Properties.Resources.RES_TabDocumento_Codigo)) + "\n";
                }
            }

            // For any type other than 1, 2, 3, 4, 6 or 9, the reversal fields are cleared on the
            // entity itself. For example, a type 5 or 7 document loses its reversal settings, and
            // the caller's object stays changed even if validation later fails.
            if (clsTabCCorrente.TipoDocumento != (3).ToString() && clsTabCCorrente.TipoDocumento != (6).ToString() && clsTabCCorrente.TipoDocumento != (4).ToString() && clsTabCCorrente.TipoDocumento != (1).ToString() && clsTabCCorrente.TipoDocumento != (2).ToString() && clsTabCCorrente.TipoDocumento != (9).ToString())
            {
                clsTabCCorrente.PermiteEstorno = false;
                clsTabCCorrente.DocumentoEstorno = "";
                clsTabCCorrente.SerieDocEstorno = "";
            }
            //**** Valida o estorno do doc (estorna e doc estornado)
            if (!(FuncoesComunsBS.Documentos.ValidaLigaBancos(clsTabCCorrente.LigacoesBancos, ref StrErro)))
            {
                // Bank links and the two reversal checks are delegated to shared helpers, which
                // append their own messages to StrErro. This method only records that they failed.
                ValidaActualizacaoRet = false;
            }

            if (!(FuncoesComunsBS.Documentos.ValidaDocEstorno(clsTabCCorrente, ref StrErro, "M")))
            {
                ValidaActualizacaoRet = false;
            }

            if (!(FuncoesComunsBS.Documentos.ValidaDocsEstornoAssociados(clsTabCCorrente, ref StrErro, "M")))
            {
                ValidaActualizacaoRet = false;
            }

                //**** documento a preenchido
                if (Strings.Len(clsTabCCorrente.Documento) == 0)
            {
                // Strings.Len treats null as length 0, so a null Documento fails here as well.
                ValidaActualizacaoRet = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10064, "GCP") + Environment.NewLine;
            }

            //**** documento ja existe
            if (!(clsTabCCorrente.EmModoEdicao))
            {
                // The duplicate check applies only to new documents and goes through the cached
                // Existe. The message puts the document code between two localized parts.
                if (Existe(clsTabCCorrente.Documento))
                {
                    ValidaActualizacaoRet = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10062, "GCP") + clsTabCCorrente.Documento + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9105, "GCP") + Environment.NewLine;
                }
            }

            //**** tipo do documento inexistente 
            if (Convert.ToInt16(clsTabCCorrente.TipoDocumento) > 9)
            {
                // TipoDocumento is parsed with Convert.ToInt16. A value above 9 adds a message,
                // while non-numeric text throws instead of adding one. Null converts to 0 and
                // passes this rule.
                ValidaActualizacaoRet = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(15909, "GCP") + Environment.NewLine;
            }

            //**** tipo de conta
            if (clsTabCCorrente.TipoDocumento == (5).ToString() || clsTabCCorrente.TipoDocumento == (6).ToString())
            {
                // Types 5 and 6 need an existing account type unless ManterTipoContaOrigem is set.
                // In that case the account type is neither required nor checked here.
                if (!clsTabCCorrente.ManterTipoContaOrigem)
                {
                    if (Strings.Len(clsTabCCorrente.TipoConta) > 0)
                    {
                        if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.TiposConta.Existe(clsTabCCorrente.TipoConta)))
                        {
                            ValidaActualizacaoRet = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10066, "GCP") + clsTabCCorrente.TipoConta + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9119, "GCP") + Environment.NewLine;
                        }
                    }
                    else
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9691, "GCP") + Environment.NewLine;
                    }
                }
            }

            //**** Estado Novo
            if (clsTabCCorrente.TipoDocumento == (5).ToString())
            {
                // Type 5 also needs a state. Without ManterTipoContaOrigem, the state must exist
                // for the chosen account type. With it, the state only has to be filled in.
                if (!clsTabCCorrente.ManterTipoContaOrigem)
                {
                    if (Strings.Len(clsTabCCorrente.Estado) > 0)
                    {
                        if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.TiposConta.ExisteEstado(clsTabCCorrente.TipoConta, clsTabCCorrente.Estado)))
                        {
                            ValidaActualizacaoRet = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10068, "GCP") + clsTabCCorrente.Estado + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9119, "GCP") + Environment.NewLine;
                        }
                    }
                    else
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10069, "GCP") + Environment.NewLine;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(clsTabCCorrente.Estado))
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10069, "GCP") + Environment.NewLine;
                    }
                }

                // Transferring the third-party type requires a destination type to be filled in;
                // whether that type exists is not checked here.
                if (clsTabCCorrente.TransfereTipoTerceiro)
                {
                    if (Strings.Len(clsTabCCorrente.TipoTerceiroDestino) == 0)
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17608, "GCP") + Environment.NewLine;
                    }

                }
            }
            else
            {
                //**** natureza
                if (Strings.Len(clsTabCCorrente.Natureza) == 0)
                {
                    // Every type except 5, type 6 included, must have a nature of exactly "D" or
                    // "C". For example, "d" fails with a formatted message that quotes the value
                    // given.
                    ValidaActualizacaoRet = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(15803, "GCP") + Environment.NewLine;
                }
                else if (clsTabCCorrente.Natureza != "D" && clsTabCCorrente.Natureza != "C")
                {
                    ValidaActualizacaoRet = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(15804, "GCP"), clsTabCCorrente.Natureza) + Environment.NewLine;
                }
            }

            //**** Documento Pelo 
            if (clsTabCCorrente.TipoDocumento == (6).ToString())
            {
                // Type 6 needs the document to generate to exist already. This is checked through
                // the engine's business layer rather than through this instance's cache.
                if (Strings.Len(clsTabCCorrente.DocumentoAGerar) > 0)
                {
                    if (!m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.Existe(clsTabCCorrente.DocumentoAGerar))
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10062, "GCP") + clsTabCCorrente.DocumentoAGerar + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9119, "GCP") + Environment.NewLine;
                    }
                }
                else
                {
                    ValidaActualizacaoRet = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10071, "GCP") + Environment.NewLine;
                }

                // Type 6 also needs a state that is valid for the account type, and the generated
                // document must have that account type and state pair. An empty state fails
                // outright.
                if (Strings.Len(clsTabCCorrente.Estado) > 0)
                {
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.TiposConta.ExisteEstado(clsTabCCorrente.TipoConta, clsTabCCorrente.Estado)))
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10068, "GCP") + clsTabCCorrente.Estado + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9119, "GCP") + Environment.NewLine;
                    }

                    if (!m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.ExisteDocContaEstado(clsTabCCorrente.DocumentoAGerar, clsTabCCorrente.TipoConta, clsTabCCorrente.Estado))
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(15428, "GCP"), clsTabCCorrente.DocumentoAGerar, clsTabCCorrente.TipoConta, clsTabCCorrente.Estado) + Environment.NewLine;
                    }
                }
                else
                {
                    ValidaActualizacaoRet = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10069, "GCP") + Environment.NewLine;
                }
            }

            //**** Contas - Estados / Estados
            if (clsTabCCorrente.TipoDocumento != (5).ToString() && clsTabCCorrente.TipoDocumento != (6).ToString())
            {
                // For types other than 5 and 6, each account/state row is checked in two ways. The
                // document's state must exist for the row's account type. At least one entity kind
                // must be enabled both on that account type and on the document.
                foreach (CctBE100.CctBEContaEstadoCCT tmpContaEstado in clsTabCCorrente.ContasEstado)
                {
                    bolEncontrou = false;
                    tmpCampos = new StdBE100.StdBECampos();
                    // Fetches the fifteen entity flags of the row's account type in one call. The
                    // checks below index this set by the same names, so any flag checked below
                    // must also be requested here.
                    tmpCampos = m_objErpBSO.PagamentosRecebimentos.TiposConta.DaValorAtributos(tmpContaEstado.TipoConta, "Clientes", "Fornecedores", "FornecedoresImobilizado", "Funcionarios", "Independentes", "EntidadesPublicas", "Sindicatos", "CredoresSubscricoesNaoLiberadas", "SubscritoresCapital", "Consultores", "Obrigacionistas", "OutrosCredores", "Bancos", "OutrosDevedores", "Socios");

                    //**** estado
                    if (Strings.Len(clsTabCCorrente.Estado) > 0)
                    {
                        // The state tested is the document-level Estado, not the row's own. A
                        // filled-in document state must therefore fit every account type listed.
                        if (!m_objErpBSO.PagamentosRecebimentos.TiposConta.ExisteEstado(tmpContaEstado.TipoConta, clsTabCCorrente.Estado))
                        {
                            ValidaActualizacaoRet = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10074, "GCP") + clsTabCCorrente.Estado + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10076, "GCP") + tmpContaEstado.TipoConta + "]." + Environment.NewLine;
                        }
                    }

                    //**** tipos de contas quando tiver o documento como clientes
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["Clientes"].Valor) && clsTabCCorrente.Clientes)
                    {
                        // bolEncontrou is only ever set to true, so one matching entity kind is
                        // enough. For example, an account type that allows Fornecedores, on a
                        // document marked for Fornecedores, passes even when nothing else matches.
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como fornecedores
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["Fornecedores"].Valor) && clsTabCCorrente.Fornecedores)
                    {
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como fornecedores imobilizado
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["FornecedoresImobilizado"].Valor) && clsTabCCorrente.FornecedoresImobilizado)
                    {
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como funcionarios
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["Funcionarios"].Valor) && clsTabCCorrente.Funcionarios)
                    {
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como independentes
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["Independentes"].Valor) && clsTabCCorrente.Independentes)
                    {
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como entidadese publicas
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["EntidadesPublicas"].Valor) && clsTabCCorrente.EntidadesPublicas)
                    {
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como sindicatos
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["Sindicatos"].Valor) && clsTabCCorrente.Sindicatos)
                    {
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como credores subscricoes nao liberadas
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["CredoresSubscricoesNaoLiberadas"].Valor) && clsTabCCorrente.CredoresSubscricoesNaoLiberadas)
                    {
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como subscritores capital
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["SubscritoresCapital"].Valor) && clsTabCCorrente.SubscritoresCapital)
                    {
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como consultores
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["Consultores"].Valor) && clsTabCCorrente.Consultores)
                    {
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como obrigacionistas
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["Obrigacionistas"].Valor) && clsTabCCorrente.Obrigacionistas)
                    {
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como socios
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["Socios"].Valor) && clsTabCCorrente.Socios)
                    {
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como outros credores
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["OutrosCredores"].Valor) && clsTabCCorrente.OutrosCredores)
                    {
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como outros devedores
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["OutrosDevedores"].Valor) && clsTabCCorrente.OutrosDevedores)
                    {
                        bolEncontrou = true;
                    }
                    //**** tipos de contas quando tiver o documento como bancos
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(tmpCampos["Bancos"].Valor) && clsTabCCorrente.Bancos)
                    {
                        bolEncontrou = true;
                    }

                    // A row with no shared entity kind fails. The message names the row's own
                    // state and that state's description, read from the account type.
                    if (!bolEncontrou)
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10074, "GCP") + tmpContaEstado.Estado + " - " + m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.TiposConta.DaValorAtributoEstados(tmpContaEstado.TipoConta, tmpContaEstado.Estado, "Descricao")) + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10081, "GCP") + Environment.NewLine;
                    }

                    tmpCampos = null;

                }
            }
            else
            {
                //**** estado novo
                if (!clsTabCCorrente.ManterTipoContaOrigem)
                {
                    // For types 5 and 6 without ManterTipoContaOrigem, the document's state is
                    // checked against its own account type. An empty state is not reported in this
                    // branch.
                    if (Strings.Len(clsTabCCorrente.Estado) > 0)
                    {
                        if (!m_objErpBSO.PagamentosRecebimentos.TiposConta.ExisteEstado(clsTabCCorrente.TipoConta, clsTabCCorrente.Estado))
                        {
                            ValidaActualizacaoRet = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10074, "GCP") + clsTabCCorrente.Estado + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10076, "GCP") + clsTabCCorrente.TipoConta + "]." + Environment.NewLine;
                        }
                    }
                }
                else if (clsTabCCorrente.ContasEstado.NumItens > 0)
                {
                    // With ManterTipoContaOrigem, each row's account type must accept the
                    // document's state. The loop stops at the first failure, so only one such
                    // message is added.
                    foreach (CctBE100.CctBEContaEstadoCCT tmpContaEstado in clsTabCCorrente.ContasEstado)
                    {
                        if (!m_objErpBSO.PagamentosRecebimentos.TiposConta.ExisteEstado(tmpContaEstado.TipoConta, clsTabCCorrente.Estado))
                        {
                            ValidaActualizacaoRet = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10074, "GCP") + clsTabCCorrente.Estado + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10076, "GCP") + tmpContaEstado.TipoConta + "]." + Environment.NewLine;
                            break;
                        }
                    }
                }
            }

            //**** Liquidações de retenções na fonte
            if (clsTabCCorrente.TipoDocumento == (1).ToString() || clsTabCCorrente.TipoDocumento == (2).ToString())
            {
                // Types 1 and 2 only. Settling withholding at entry requires the document to be
                // subject to withholding and needs an existing settlement document, checked
                // through the cached Existe. The guarantee retention below follows the same pair
                // of rules.
                if (!clsTabCCorrente.SujeitoRetencao)
                {
                    if (clsTabCCorrente.LiquidaRetencaoIntroducao)
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10083, "GCP") + Environment.NewLine;
                    }
                }

                if (clsTabCCorrente.LiquidaRetencaoIntroducao)
                {
                    if (Strings.Len(clsTabCCorrente.DocumentoLiquidacaoRetencao) == 0)
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9478, "GCP") + Environment.NewLine;
                    }
                    else if (!Existe(clsTabCCorrente.DocumentoLiquidacaoRetencao))
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9479, "GCP") + Environment.NewLine;
                    }
                }

                if (!clsTabCCorrente.SujeitoRetencaoGarantia)
                {
                    if (clsTabCCorrente.LiquidaRetencaoGarantiaIntroducao)
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10085, "GCP") + Environment.NewLine;
                    }
                }

                if (clsTabCCorrente.LiquidaRetencaoGarantiaIntroducao)
                {
                    if (Strings.Len(clsTabCCorrente.DocumentoLiquidacaoRetencaoGarantia) == 0)
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9480, "GCP") + Environment.NewLine;
                    }
                    else if (!Existe(clsTabCCorrente.DocumentoLiquidacaoRetencaoGarantia))
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9481, "GCP") + Environment.NewLine;
                    }
                }
            }

            // Applies only when the headquarters location is POR. A document subject to captive
            // VAT needs a settlement document, and whitespace alone counts as empty.
            if (m_objErpBSO.Contexto.LocalizacaoSede == StdBE100.StdBETipos.EnumLocalizacaoSede.POR)
            {
                if (clsTabCCorrente.SujeitoIvaCativo)
                {
                    if (string.IsNullOrWhiteSpace(clsTabCCorrente.DocLiqIvaCativo))
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(18807, "GCP") + Environment.NewLine;
                    }
                }
            }

            if (!(ReferenceEquals(clsTabCCorrente.CustosBancos, null)))
            {
                // ctd numbers the bank-cost lines from 1 and advances for every line, removed ones
                // included, so each message points at the line's position in the list. For
                // example, an unknown VAT code on the third line ends its message with " 3".
                ctd = 1;
                foreach (TesBE100.TesBECustoBanco tmpClsCustoBanco_loopVariable in clsTabCCorrente.CustosBancos)
                {
                    tmpClsCustoBanco = tmpClsCustoBanco_loopVariable;
                    // Lines marked for removal skip all checks; Actualiza only deletes them by ID.
                    if (tmpClsCustoBanco.ModoAlteracao != BasBE100.BasBETiposGcp.enuModosAlteracaoObjectos.EMA_Remover)
                    {
                        // iva
                        if (Strings.Len(tmpClsCustoBanco.CodIva) > 0)
                        {
                            if (!m_objErpBSO.Base.Iva.Existe(tmpClsCustoBanco.CodIva))
                            {
                                ValidaActualizacaoRet = false;
                                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(14866, "GCP") + ": ";
                                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(14913, "GCP") + " " + ctd.ToString() + Environment.NewLine;
                            }
                        }
                        // selo
                        if (Strings.Len(tmpClsCustoBanco.Selo) > 0)
                        {
                            if (!m_objErpBSO.Contabilidade.PlanoSelo.Existe(2008, tmpClsCustoBanco.Selo))
                            {
                                ValidaActualizacaoRet = false;
                                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(14866, "GCP") + ": ";
                                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(14914, "GCP") + " " + ctd.ToString() + Environment.NewLine;
                            }
                        }
                        //rubrica
                        if (Strings.Len(tmpClsCustoBanco.Rubrica) == 0 || !(m_objErpBSO.PagamentosRecebimentos.RubricasCCT.Existe(tmpClsCustoBanco.Rubrica)))
                        {
                            // Unlike VAT and stamp, the rubric is mandatory: an empty rubric fails
                            // just as an unknown one does.
                            ValidaActualizacaoRet = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(14866, "GCP") + ": ";
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(14915, "GCP") + " " + ctd.ToString() + Environment.NewLine;
                        }

                        // valor
                        if (Strings.Len(tmpClsCustoBanco.Valor) == 0)
                        {
                            ValidaActualizacaoRet = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(14866, "GCP") + ": ";
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(14916, "GCP") + " " + ctd.ToString() + Environment.NewLine;
                        }
                    }
                    ctd = ctd + 1;
                    tmpClsCustoBanco = null;
                }

            }

            //**** Valida se o tipo de documento SAFT é valido para o documento
            int lngTipoDoc = m_objErpBSO.DSO.Plat.Utils.FInt(clsTabCCorrente.TipoDocumento);
            // The SAF-T document type check is delegated with the type as an integer, the current
            // time and the edit flag. The helper may add warnings as well as errors.
            if (!FuncoesComunsBS.Documentos.ValidaTipoDocumentoSAFT("M", clsTabCCorrente.SAFTTipoDocumento, lngTipoDoc, false, clsTabCCorrente.Natureza, clsTabCCorrente.EmModoEdicao, DateTime.Now, ref StrErro, ref strAvisos, false, true)) ValidaActualizacaoRet = false;

            //certificação
            if (FuncoesComunsBS.Documentos.LocalizacaoCertificacao())
            {
                // Under certification, a type 3 or 6 document with nature D that carries a SAF-T
                // type must be marked for Clientes or OutrosDevedores.
                if ((clsTabCCorrente.TipoDocumento == (3).ToString() || clsTabCCorrente.TipoDocumento == (6).ToString()) && clsTabCCorrente.Natureza == "D")
                {
                    if (Strings.Len(clsTabCCorrente.SAFTTipoDocumento) > 0 && (!(clsTabCCorrente.Clientes || clsTabCCorrente.OutrosDevedores)))
                    {
                        ValidaActualizacaoRet = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(16743, "GCP");
                    }


                    // When editing, a change of SAF-T type is refused if the stored type was
                    // non-empty and CabLiq already has rows for this document type. Setting a type
                    // where none was stored is allowed.
                    if (clsTabCCorrente.EmModoEdicao)
                    {
                        string strTipoDoc = "";

                        strTipoDoc = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(clsTabCCorrente.Documento, "SAFTTipoDocumento"));

                        if (Strings.Len(strTipoDoc) > 0)
                        {
                            if (clsTabCCorrente.SAFTTipoDocumento != strTipoDoc)
                            {
                                if (this.ExistemDocumentos(clsTabCCorrente.Documento))
                                {
                                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(16779, "GCP");
                                    ValidaActualizacaoRet = false;
                                }
                            }
                        }

                    }

                }

                // Still inside the certification branch and only for POR, type 1 follows the same
                // pattern for supplier-side entities. It uses the Historico table for the
                // existing-documents test.
                if (m_objErpBSO.Contexto.LocalizacaoSede == StdBE100.StdBETipos.EnumLocalizacaoSede.POR)
                    if (clsTabCCorrente.TipoDocumento == (1).ToString())
                    {
                        if (Strings.Len(clsTabCCorrente.SAFTTipoDocumento) > 0 && (!(clsTabCCorrente.Fornecedores || clsTabCCorrente.OutrosCredores || clsTabCCorrente.FornecedoresImobilizado)))
                        {
                            ValidaActualizacaoRet = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(18840, "GCP");
                        }

                        if (clsTabCCorrente.EmModoEdicao)
                        {
                            string strTipoDoc = "";

                            strTipoDoc = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(clsTabCCorrente.Documento, "SAFTTipoDocumento"));

                            if (Strings.Len(strTipoDoc) > 0)
                            {
                                if (clsTabCCorrente.SAFTTipoDocumento != strTipoDoc)
                                {
                                    if (this.ExistemDocumentosHitorico(clsTabCCorrente.Documento))
                                    {
                                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(16779, "GCP");
                                        ValidaActualizacaoRet = false;
                                    }
                                }
                            }
                        }
                    }
            }

            if (Strings.Len(clsTabCCorrente.FormatoExportacao) > 0)
            {
                // IndexOf here is case-sensitive. A format containing "SEPA" in capitals requires
                // RemessaBancaria, while "sepa" does not trigger this rule.
                if (clsTabCCorrente.FormatoExportacao.IndexOf("SEPA") >= 0 && !clsTabCCorrente.RemessaBancaria)
                {
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(16989, "GCP"), clsTabCCorrente.FormatoExportacao);
                    ValidaActualizacaoRet = false;
                }
            }
            tmpClsCustoBanco = null;

            return ValidaActualizacaoRet;
        }

        private bool ExistemDocumentos(string Documento)
        {
            bool _ExistemDocumentos = default;

            string strSQL = "";

            _ExistemDocumentos = false;

            if (Strings.Len(Documento) == 0)
                return _ExistemDocumentos;

            strSQL = "SELECT TOP 1 1 FROM CabLiq WITH (NOLOCK) WHERE TipoDoc = '@1@'";
            strSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSQL, Documento);

            _ExistemDocumentos = !m_objErpBSO.Consulta(strSQL).Vazia();

            return _ExistemDocumentos;

        }

        /// <summary>
        /// Same existence test against the Historico table, used by the type 1 SAF-T rule.
        /// </summary>
        private bool ExistemDocumentosHitorico(string Documento)
        {
            bool _ExistemDocumentosHitorico = default;

            string strSQL = "";

            _ExistemDocumentosHitorico = false;

            if (Strings.Len(Documento) == 0)
                return _ExistemDocumentosHitorico;

            strSQL = "SELECT TOP 1 1 FROM Historico WITH (NOLOCK) WHERE TipoDoc = '@1@'";
            strSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSQL, Documento);

            _ExistemDocumentosHitorico = !m_objErpBSO.Consulta(strSQL).Vazia();

            return _ExistemDocumentosHitorico;

        }

        //**** remove
        public void Remove(string Documento)
        {
            string StrErro = "";

            // Same retry pattern as Actualiza. A lock error rolls back and repeats the whole
            // removal, including AntesDeAnular, which fires inside the try before the transaction
            // opens.
            while (true)
            {
                try
                {
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnular", Documento);
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.BloqueiaRegistos("DocumentosCCT", "Documento", Documento);
                    m_objErpBSO.BloqueiaRegistos("SeriesCCT", "TipoDoc", Documento);
                    m_objErpBSO.BloqueiaRegistos("CustosBancosCCT", "Documento", Documento);

                    // Deletes, in this order, the series, the accounting document configuration,
                    // the document and its origin type, then registers the removal with
                    // Base.Filiais. Everything runs in one transaction, so a later failure undoes
                    // the earlier deletions.
                    if (ValidaRemocao(Documento, ref StrErro))
                    {
                        m_objErpBSO.Base.Series.RemoveSeries("M", Documento);
                        m_objErpBSO.DSO.Contabilidade.ConfiguracaoDocCBL.Remove("M", Documento);
                        m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.Remove(Documento);
                        m_objErpBSO.Inventario.TiposOrigem.RemoveTipoDocumento("CCT", "M", Documento);
                        m_objErpBSO.Base.Filiais.RegistaRemocao("DocumentosCCT", Documento);
                    }
                    else
                    {
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "", StrErro);
                    }

                    m_objErpBSO.TerminaTransaccao();

                    m_objCache.CacheClear();

                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnular", Documento);
                }
                catch
                {
                    // Unlike Actualiza, the original exception is rethrown unchanged. StrErro only
                    // feeds the ExpectedException raised for a failed validation.
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {

                        //***** Cache
                        m_objCache.TrataErro();
                        throw;

                    }
                    else
                        continue;
                }

                break;
            }
        }

        //**** validaremocao
        public bool ValidaRemocao(string Documento, ref string StrErro)
        {
            // A document that already appears in the module M history cannot be removed; this is
            // the only rule checked.
            bool ValidaRemocaoRet = default;

            ValidaRemocaoRet = true;
            //**** verificacoes do standard
            if (m_objErpBSO.PagamentosRecebimentos.Historico.ExisteDocumento("M", Documento))
            {
                ValidaRemocaoRet = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10062, "GCP") + Documento + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10086, "GCP") + Environment.NewLine;
            }
            return ValidaRemocaoRet;
        }

        public string DaEstadoConta(string Documento, string TipoConta)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.DaEstadoConta(Documento, TipoConta);
        }

        public string DaConta(string Documento, string TipoEntidade, bool ComAdiantamentos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.DaConta(Documento, TipoEntidade, ComAdiantamentos);
        }

        public string DaConta(string Documento, string TipoEntidade)
        {
            // Shorter overload that excludes advances by passing false.
            return DaConta(Documento, TipoEntidade, false);
        }

        //********************************************
        //**** funções publicas especificas do modulo 
        public StdBE100.StdBELista LstDocCCorrentes()
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.LstDocCCorrentes();
        }

        //**** danaturezadoc
        public string DaNaturezaDoc(string TipoDocumento)
        {
            string rsNatureza = "";
            string key = "";

            // rsNatureza starts as a fixed marker string. When the cache is active, the value
            // stored under the key built from TipoDocumento and CACHE_KEY_DaNatureza replaces it.
            rsNatureza = "{99C77fE4-2D82-4DA8-9700-E188E62A7445}";

            if (m_objErpBSO.CacheActiva)
            {
                m_objCache.AddKey(TipoDocumento);
                key = m_objErpBSO.DSO.Plat.Utils.FStr(m_objCache.DaKey(CacheFunction.Custom, CACHE_KEY_DaNatureza));
                rsNatureza = m_objErpBSO.DSO.Plat.Utils.FStr(m_objCache.GetCacheValue(key));
            }

            // If rsNatureza still equals the marker, the nature is read from the data layer. When
            // caching is active, it is then stored under the same key, so the next call for that
            // type is answered from the cache.
            if (rsNatureza == "{99C77fE4-2D82-4DA8-9700-E188E62A7445}")
            {
                rsNatureza = m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.DaNaturezaDoc(TipoDocumento);

                if (m_objErpBSO.CacheActiva)
                {
                    m_objCache.SetCacheValue(key, rsNatureza);
                }

            }

            // Keys are cleared even when the cache is inactive, so the key added above does not
            // linger into the next cached call. This also means m_objCache must exist whatever
            // CacheActiva says.
            m_objCache.ClearKeys();

            return rsNatureza;
        }


        //**** bddocligacoes
        public void BDDocLigacoes(string TipoDoc, ref bool LigaBNC, ref bool LigaCBL, ref bool MostraCBL)
        {
            m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.BDDocLigacoes(TipoDoc, ref LigaBNC, ref LigaCBL, ref MostraCBL);
        }
        public void BDDocLigacoes(string TipoDoc, ref bool LigaBNC, ref bool LigaCBL)
        {
            // Overload that discards the MostraCBL output.
            bool MostraCBL = default;
            BDDocLigacoes(TipoDoc, ref LigaBNC, ref LigaCBL, ref MostraCBL);
        }

        //**** metodos para tratar dos periodos de inaccessibilidade de um documento
        //**** existeperiodo
        public bool ExistePeriodo(string strDocumento, DateTime datDataInicial, DateTime datDataFinal)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.ExistePeriodo(strDocumento, datDataInicial, datDataFinal);
        }
        //**** removeperiodo
        public void RemovePeriodo(string strDocumento, DateTime datDataInicial, DateTime datDataFinal)
        {
            m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.RemovePeriodo(strDocumento, datDataInicial, datDataFinal);
        }

        //**** actualizaperiodo
        public void ActualizaPeriodo(string strDocumento, DateTime datDataInicial, DateTime datDataFinal)
        {
            string StrErro = "";

            try
            {
                //**** validacao de campos
                if (ValidaActualizacaoPeriodo(datDataInicial, datDataFinal, ref StrErro) == true)
                {
                    m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.ActualizaPeriodo(strDocumento, datDataInicial, datDataFinal);
                }
                else
                {
                    throw new Primavera.Platform.Exceptions.ExpectedException(3000, "", StrErro);
                }

                // The cache is cleared only after a successful write.
                m_objCache.CacheClear();

            }
            catch
            {
                //***** Cache
                m_objCache.TrataErro();
                throw;
            }
        }


        //**** validaactualizacaoperiodo
        public bool ValidaActualizacaoPeriodo(DateTime datDataInicio, DateTime datDataFim, ref string StrErro)
        {
            bool ValidaActualizacaoPeriodoRet = default;

            // Each date is checked on its own, so both messages can be appended. The order of the
            // two dates is not compared.
            ValidaActualizacaoPeriodoRet = true;

            //**** dataInicial inserida?
            if (!Information.IsDate(datDataInicio))
            {
                ValidaActualizacaoPeriodoRet = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9765, "GCP") + Environment.NewLine;
            }

            //**** dataFinal inserida?
            if (!Information.IsDate(datDataFim))
            {
                ValidaActualizacaoPeriodoRet = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9766, "GCP") + Environment.NewLine;
            }

            return ValidaActualizacaoPeriodoRet;
        }

        //**** lstperiodos
        public StdBE100.StdBELista LstPeriodos(string strDocumento)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.LstPeriodos(strDocumento);
        }
        //**** removetodosperiodos
        public void RemoveTodosPeriodos(string strDocumento)
        {
            m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.RemoveTodosPeriodos(strDocumento);
        }

        //**** bloqueado
        public bool PeriodoBloqueado(string strDocumento, DateTime datData)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.PeriodoBloqueado(strDocumento, datData);
        }

        public void ActualizaValorAtributo(string Documento, string Atributo, object Valor)
        {
            // Writes go through the cache with the same key-then-call order as reads.
            m_objCache.AddKey(Documento);
            m_objCache.Interface_ActualizaValorAtributo(Atributo, Valor);
        }

        public void ActualizaValorAtributos(string Documento, StdBE100.StdBECampos Atributos)
        {
            m_objCache.AddKey(Documento);
            m_objCache.Interface_ActualizaValorAtributos(Atributos);
        }

        public StdBE100.StdBEDefCamposUtil DaDefCamposUtil()
        {
            // Without database extensibility, an empty definition is returned and the data layer
            // is not queried.
            if (this.PossuiExtensibilidadeBD())
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.DaDefCamposUtil();
            }
            else
            {
                return new StdBE100.StdBEDefCamposUtil();
            }
        }

        public object DaValorAtributo(string Documento, string Atributo)
        {
            m_objCache.AddKey(Documento);
            return m_objCache.Interface_DaValorAtributo(Atributo);
        }

        public StdBE100.StdBECampos DaValorAtributos(string Documento, params string[] Atributos)
        {
            m_objCache.AddKey(Documento);
            return m_objCache.Interface_DaValorAtributos(Atributos);
        }

        //**** serie movimentada
        public bool SerieMovimentada(string Documento, string Serie)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.SerieMovimentada(Documento, Serie);
        }

        public bool DocTrataIvaCaixa(string Documento)
        {
            bool rv = false;
            StdBE100.StdBECampos fieldsValues = null;

            rv = false;

            // Reads the three attributes through the cache in one call; a null result leaves the
            // answer false.
            fieldsValues = DaValorAtributos(Documento, "TipoDocumento", "SAFTTipoDocumento", "Natureza");

            if (fieldsValues != null)
            {
                // True only for type 3 or 6 with nature D and a SAF-T type equal to
                // Fiscal.SAFTDocumentoLiquidacaoIvaCaixa. For example, type 6 with "D" and that
                // SAF-T type gives true, while type 3 with "C" gives false.
                rv = ( m_objErpBSO.DSO.Plat.Utils.FInt(fieldsValues["TipoDocumento"]) == 3 || m_objErpBSO.DSO.Plat.Utils.FInt(fieldsValues["TipoDocumento"]) == 6 ) &&
                        m_objErpBSO.DSO.Plat.Utils.FStr(fieldsValues["Natureza"]) == "D" &&
                        m_objErpBSO.DSO.Plat.Utils.FStr(fieldsValues["SAFTTipoDocumento"]) == Fiscal.SAFTDocumentoLiquidacaoIvaCaixa;

            }

            return rv;
        }

        public bool ExistemDocumentosCertificados(string TipoDocumento)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.ExistemDocumentosCertificados(TipoDocumento);
        }

        public bool ExistemDocumentosCertificados(string TipoDocumento, string Serie)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.ExistemDocumentosCertificados(TipoDocumento, Serie);
        }

    }
}
