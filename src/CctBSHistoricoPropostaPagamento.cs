/*
 * Exposes the approval history of payment proposals as a business service. Most reads go straight
 * to the data layer under ErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento, while
 * keyed attribute reads go through a cache object. ErpBSO must be assigned first, because its
 * setter creates and configures the cache that Edita, Existe and the attribute methods use.
 * Approval and rejection build a new history row with PreencheBEOHistoricoPropostaPagamento and
 * save it through Actualiza, inside a transaction that locks the proposal's rows. Writes roll back
 * on any exception, then retry or rethrow depending on whether the platform reports a lock error.
 */
namespace CctBS100
{
    using System;
    using System.Data;
    using ErpBS100;
    using StdBE100;
    using CctBE100;
    using Primavera.Platform.Exceptions;
    using CctBS100.Properties;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Service for payment proposal history rows. It holds an ERP business object and a cache, both
    /// set through the ErpBSO property, and all of its public methods depend on that assignment
    /// having happened.
    /// </summary>
    public class CctBSHistoricoPropostaPagamento : CctBSBaseService, ICctBS100.ICctBSHistoricoPropostaPagamento
    {
        #region Membros Privados

        /// <summary>
        /// ERP entry point used for transactions, record locks, SQL queries and data-layer calls;
        /// it stays null until ErpBSO is set.
        /// </summary>
        private ErpBS100.ErpBusiness m_objErpBSO = null;

        /// <summary>
        /// Cache bound to the history data engine. Its key is set with AddKey before each
        /// Interface_ call, so each call works on the record for the key added just before it.
        /// </summary>
        [Obsolete("@REFACTOR_BAS", false)]
        private clsBasCache m_objCache = null;

        #endregion Membros Privados

        #region Destrutor

        /// <summary>
        /// The finalizer only drops the two references and releases nothing else.
        /// </summary>
        ~CctBSHistoricoPropostaPagamento()
        {
            m_objErpBSO = null;
            m_objCache = null;
        }

        #endregion

        #region Propriedades Internas

        /// <summary>
        /// Write-only property. The cache is created and configured on the first assignment only,
        /// so later assignments change m_objErpBSO but leave the cache bound to the first ERP
        /// object.
        /// </summary>
        internal ErpBS100.ErpBusiness ErpBSO
        {
            set
            {
                m_objErpBSO = value;

                if (m_objCache == null)
                {
                    m_objCache = new clsBasCache();
                    m_objCache.ErpBSO = value;
                    // The cache reads and writes through the same history data engine that the
                    // direct DSO calls in this class use.
                    m_objCache.MotorDS = value.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento;
                    // The bag name is "CCT" followed by the runtime class name, so a subclass gets
                    // its own cache bag.
                    m_objCache.CacheBag = "CCT" + this.GetType().Name;
                    m_objCache.CacheItem = this.GetType().Name;
                    m_objCache.Cache = CacheType.StaticCache;
                }
            }
        }

        #endregion

        #region Actualiza

        /// <summary>
        /// Saves a history row inside a locked transaction and retries the whole sequence when the
        /// failure is a lock error. Any other failure is rolled back, passed to the cache's error
        /// handler and rethrown.
        /// </summary>
        public void Actualiza(CctBE100.CctBEHistoricoPropostaPagamento cctBEHistoricoPropostaPagamento)
        {
            string strErro = string.Empty;

            // The loop exits only through the break after a commit or through the rethrow in the
            // catch block.
            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    // Locks the history row by its own Id, so concurrent saves of the same row end
                    // in a lock error, which triggers a retry below.
                    m_objErpBSO.BloqueiaRegistos("HistoricoPropostaPagamento", new object[] { "Id", cctBEHistoricoPropostaPagamento.ID });

                    // Validation only checks that IdCabLiq exists as a bank remittance; on failure
                    // strErro holds the message used in the exception below.
                    if (ValidaActualizacao(cctBEHistoricoPropostaPagamento, ref strErro))
                    {
                        // Read before the row is written, so the check reflects the proposal's
                        // state before this history entry exists.
                        bool bEstaEmAprovacao = ExisteEmAprovacao(cctBEHistoricoPropostaPagamento.IdCabLiq);
                        //Adiciona Linha em Histórico
                        m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.Actualiza(cctBEHistoricoPropostaPagamento);

                        // Only proposals already in approval get the same-state pending check and
                        // the state update of pending documents.
                        if (bEstaEmAprovacao)
                        {
                            //Permite Aprovar/Rejeitar Todos os Outros Pendentes do Mesmo Estado
                            if (ExistePendenteEstadoProposta(cctBEHistoricoPropostaPagamento.IdCabLiq, cctBEHistoricoPropostaPagamento.EstadoDestino))
                            {
                                // Thrown inside the try, so the transaction is rolled back and,
                                // unless it is reported as a lock error, the exception reaches the
                                // caller.
                                throw new ExpectedException(3000, string.Empty, Resources.RES_JaExistemPendentesParciaisEstado);
                            }
                            //Atualiza o Estado apenas dos Documentos com o Último Histórico da Conta Remetente
                            m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.AtualizaContaEstado_PendentesHistorico(cctBEHistoricoPropostaPagamento);
                        }
                    }
                    else
                    {
                        throw new ExpectedException(3000, string.Empty, strErro);
                    }

                    // Commits and then clears the cache, so later keyed reads do not return values
                    // from before this change.
                    m_objErpBSO.TerminaTransaccao();
                    m_objCache.CacheClear();

                    break;
                }
                catch (Exception ex)
                {
                    // Rolls back on every exception, including the validation exceptions thrown
                    // above.
                    m_objErpBSO.DesfazTransaccao();

                    // A true result means the failure was a lock conflict; the exception is
                    // swallowed and the loop starts again with a new transaction.
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        m_objCache.TrataErro(null);
                        throw;
                    }
                }
            }
        }
        #endregion Actualiza

        #region Aprovar/Rejeitar Proposta de Pagamento

        /// <summary>
        /// Método que deverá ser chamado para executar a Aprovação de uma Proposta Pagamento
        /// </summary>
        /// <param name="idProposta">Id da Proposta</param>
        /// <param name="tipoDoc">Tipo de Documento da Proposta</param>
        public void AprovarPropostaPagamento(string idProposta, string tipoDoc)
        {
            // Approval reuses the shared routine with blnRejeitar left false, so the new history
            // row takes the destination state configured for tipoDoc.
            AprovarRejeitarPropostaPagamento(idProposta, tipoDoc);
        }

        /// <summary>
        /// Método que deverá ser chamado para Rejeitar uma proposta de Pagamento
        /// </summary>
        /// <param name="idProposta">Id da Proposta</param>
        /// <param name="tipoDoc">Tipo de Documento da Proposta</param>
        public void RejeitarPropostaPagamento(string idProposta, string tipoDoc, string strJustificacao)
        {
            // Rejection requires a justification; null, empty or whitespace-only text is refused
            // before any transaction is opened.
            if (string.IsNullOrWhiteSpace(strJustificacao))
            {
                throw new ExpectedException(3000, "_RejeitarPropostaPagamento", Resources.RES_ERRO_JustificacaoRejeicao);
            }

            // The justification ends up in MotivoRejeicao of the new history row.
            AprovarRejeitarPropostaPagamento(idProposta, tipoDoc, true, strJustificacao);
        }

        #endregion Aprovar/Rejeitar Proposta de Pagamento

        #region Motor Generalizado

        [Obsolete("@REFACTOR_BAS", false)]
        public void ActualizaValorAtributoId(string id, string atributo, object valor)
        {
            // Sets the cache key to id, then writes the attribute through the cache for that
            // record.
            m_objCache.AddKey(id);
            m_objCache.Interface_ActualizaValorAtributo(atributo, valor);
        }

        [Obsolete("@REFACTOR_BAS", false)]
        public void ActualizaValorAtributosId(string id, StdBECampos atributos)
        {
            m_objCache.AddKey(id);
            m_objCache.Interface_ActualizaValorAtributos(atributos);
        }

        /// <summary>
        /// Returns the user-field definitions from RubricasCCT when the base service reports
        /// database extensibility, and an empty definition object otherwise.
        /// </summary>
        public StdBEDefCamposUtil DaDefCamposUtil()
        {
            if (this.PossuiExtensibilidadeBD())
            {
                return this.m_objErpBSO.DSO.PagamentosRecebimentos.RubricasCCT.DaDefCamposUtil();
            }
            else
            {
                return new StdBEDefCamposUtil();
            }
        }

        [Obsolete("@REFACTOR_BAS", false)]
        public object DaValorAtributoId(string id, string atributo)
        {
            m_objCache.AddKey(id);
            return m_objCache.Interface_DaValorAtributo(atributo);
        }

        [Obsolete("@REFACTOR_BAS", false)]
        public StdBECampos DaValorAtributosId(string id, string[] atributos)
        {
            m_objCache.AddKey(id);
            return m_objCache.Interface_DaValorAtributos(atributos);
        }


        public CctBEHistoricoPropostaPagamento Edita(string id)
        {
            m_objCache.AddKey(id);

            // Loads the history row for the key just added through the cache and casts it to the
            // history entity type.
            return (CctBE100.CctBEHistoricoPropostaPagamento)m_objCache.Interface_Edita(true);
        }

        public bool Existe(string IdProposta)
        {
            // Existence is answered by the cache for the key just added.
            m_objCache.AddKey(IdProposta);

            return m_objCache.Interface_Existe();
        }

        /// <summary>
        /// Delegates to the data layer; Actualiza and the shared approve/reject routine both use it
        /// to decide whether a proposal is in approval.
        /// </summary>
        public bool ExisteEmAprovacao(string IdProposta)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.ExisteEmAprovacao(IdProposta);
        }

        /// <summary>
        /// Returns the data layer's answer and passes back its out values for the proposal's
        /// document type, number and series.
        /// </summary>
        public bool DocumentoEmAprovacao(string strModuloOrig, string strTipoDocOrig, int intNumDocOrig, string strSerieOrig,
                        string strFilialOrig, int intNumPrestacaoOrig, int intNumTransferenciaOrig, out string strTipoDoc, out int intNumDoc, out string strSerie)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.DocumentoEmAprovacao(strModuloOrig, strTipoDocOrig, intNumDocOrig, strSerieOrig, strFilialOrig, intNumPrestacaoOrig,
                                                                                                            intNumTransferenciaOrig, out strTipoDoc, out intNumDoc, out strSerie);
        }

        /// <summary>
        /// Both list methods pass the history ids through unchanged and return the data layer's
        /// table.
        /// </summary>
        public DataTable DocumentosEmPropostaPagamento(List<string> IDsHistorico)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.DocumentosEmPropostaPagamento(IDsHistorico);
        }

        public DataTable DocumentosEmAprovacao(List<string> IDsHistorico)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.DocumentosEmAprovacao(IDsHistorico);
        }

        /// <summary>
        /// Follows the same locked, retrying transaction pattern as Actualiza, with the lock and
        /// the removal keyed by the history row id.
        /// </summary>
        public void Remove(string id)
        {
            string strErro = string.Empty;

            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.BloqueiaRegistos("HistoricoPropostaPagamento", new object[] { "Id", id });

                    if (ValidaRemocao(id, strErro))
                    {
                        m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.Remove(id);
                    }
                    else
                    {
                        throw new ExpectedException(3000, string.Empty, strErro);
                    }

                    m_objErpBSO.TerminaTransaccao();
                    m_objCache.CacheClear();

                    break;
                }
                catch (Exception ex)
                {
                    // As in Actualiza, a lock error restarts the loop and any other error is
                    // handled and rethrown.
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        m_objCache.TrataErro(null);
                        throw;
                    }
                }
            }
        }
        #endregion

        #region Métodos de Leitura Histórico

        public StdBELista DaHistorico(string strIdProposta)
        {
            return (m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.DaHistorico(strIdProposta));
        }

        /// <summary>
        /// The first and last transfer readers are keyed by the proposal id; the last one supplies
        /// the account and transfer number for new rows built below.
        /// </summary>
        public CctBEHistoricoPropostaPagamento EditaUltimoNumTranferencia(string stridCabLiq)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.EditaUltimoNumTranferencia(stridCabLiq);
        }

        public CctBEHistoricoPropostaPagamento EditaPrimeiroNumTranferencia(string IdCabLiq)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.EditaPrimeiroNumTranferencia(IdCabLiq);
        }
        #endregion

        public StdBECampos DaValorAtributos(string idCabLiq, string[] atributos)
        {
            // Uses the same cache path as DaValorAtributosId: the value passed becomes the cache
            // key before the attributes are read.
            m_objCache.AddKey(idCabLiq);
            return m_objCache.Interface_DaValorAtributos(atributos);
        }

        public object DaValorAtributo(string idCabLiq, string atributo)
        {
            m_objCache.AddKey(idCabLiq);
            return m_objCache.Interface_DaValorAtributo(atributo);
        }

        #region Funções Privadas

        /// <summary>
        /// Método que deve ser invocado para gerar o BEO do Histórico da Proposta de Pagamento
        /// </summary>
        /// <param name="idProposta"></param>
        /// <param name="blnRejeitar"></param>
        /// <returns></returns>
        public CctBEHistoricoPropostaPagamento PreencheBEOHistoricoPropostaPagamento(string idProposta, string tipoDoc, bool blnRejeitar = false, string strJustificacao = "")
        {
            // Builds a history row for an approval or a rejection without saving it; saving is
            // left to Actualiza.
            var obj = new CctBEHistoricoPropostaPagamento();
            // The last history row for the proposal, or null when none exists yet. It decides
            // which account is carried forward and what the next transfer number is.
            var obj_Ult = m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.EditaUltimoNumTranferencia(idProposta);

            // The current-account settings of the document type give the default account, the
            // approval state and whether the previous account is kept.
            var obj_CCorrente = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributos(tipoDoc, new[] { "TipoConta", "Estado", "ManterTipoContaOrigem" });
            var tipoConta = m_objErpBSO.DSO.Plat.Utils.FStr(obj_CCorrente["TipoConta"]);
            var estado = m_objErpBSO.DSO.Plat.Utils.FStr(obj_CCorrente["Estado"]);
            var blnManterTipoContaOrigem = m_objErpBSO.DSO.Plat.Utils.FBool(obj_CCorrente["ManterTipoContaOrigem"]);

            // For example, if the last row had ContaDestino X and ManterTipoContaOrigem is set, X
            // is kept. With no previous row, or with the flag off, the TipoConta of tipoDoc is
            // used.
            if (obj_Ult != null && blnManterTipoContaOrigem)
            {
                obj.ContaDestino = obj_Ult.ContaDestino;
            }
            else
            {
                obj.ContaDestino = tipoConta;
            }

            var strEstadoRejeicao = string.Empty;

            //Se Rejeita a Conta Origem é a Conta Destino
            if (blnRejeitar)
            {
                // Local copy of the account, which can be filled from the remittance lines when
                // the row has none.
                var strContaDestino = obj.ContaDestino;
                if (string.IsNullOrWhiteSpace(strContaDestino))
                {
                    // Without an account, the proposal is loaded as a bank remittance, and the
                    // accounts of its lines that have a generated pending entry and a non-blank
                    // account are collected.
                    var remBancBE = m_objErpBSO.PagamentosRecebimentos.RemessasBancarias.EditaID(idProposta);
                    if (remBancBE != null)
                    {
                        var listTiposContas = new List<string>();
                        for (int iLinha = 1; iLinha <= remBancBE.Documentos.NumItens; iLinha++)
                        {
                            var linhaRemessaBE = remBancBE.Documentos.GetEdita(iLinha);
                            if (linhaRemessaBE.PendenteGerado && !string.IsNullOrWhiteSpace(linhaRemessaBE.TipoConta))
                                listTiposContas.Add(linhaRemessaBE.TipoConta);
                        }

                        //Se Existir Mais que um tipo de conta entra aqui para mostar uma msg a indicar para avançar
                        if (listTiposContas.Distinct().Count() > 1 || listTiposContas.Distinct().Count() == 0)
                        {
                            // With zero or several distinct accounts, the rejection state comes
                            // from the state table instead. For example, lines with A, A and B
                            // give two distinct accounts. Only states flagged for remittance
                            // rejection on lines with a generated pending entry are considered.
                            DataTable dtEstado = m_objErpBSO.DSO.ConsultaDataTable(m_objErpBSO.DSO.Plat.Sql.FormatSQL(
                                    @"    SELECT DISTINCT (E.Estado) AS [EstadoRejeicao]
                                                                                                                                FROM        CabLiq			C WITH (NOLOCK)
                                                                                                                                INNER JOIN	LinhasLiq       L WITH (NOLOCK)		ON	C.Id							= L.IdCabLiq
                                                                                                                                LEFT JOIN   EstadosConta    E WITH (NOLOCK)     ON  E.TipoConta                     = L.TipoConta
												                                                                                                                                AND ISNULL(E.RejeicaoRemessa, 0)    = 1
                                                                                                                                WHERE   C.TipoDoc           = '@1@'
                                                                                                                                AND     C.NumDoc            = @2@
                                                                                                                                AND     C.Serie             = '@3@'
                                                                                                                                AND     L.PendenteGerado    = 1
                                                                                                                                AND		E.Estado            IS NOT NULL ",
                                    remBancBE.Tipodoc, remBancBE.NumDoc.ToString(), remBancBE.Serie));

                            // Exactly one distinct state must come back; zero or several states
                            // raise the error below.
                            if (dtEstado.Rows.Count == 1)
                            {
                                //Assume o que é devolvido pelo SELECT
                                strEstadoRejeicao = m_objErpBSO.DSO.Plat.Utils.FStr(dtEstado.Rows[0]["EstadoRejeicao"]);
                            }
                            else
                            {
                                throw new ExpectedException(3000, string.Empty, Resources.RES_ERRO_PropPag_SemContaDefinidaParaDeterminarEstado);
                            }
                        }
                        //Apenas Existe uma Conta nas Linhas da Remessa
                        else if (listTiposContas.Distinct().Count() == 1)
                        {
                            //Assume apenas a 1ª conta para proceder
                            strContaDestino = listTiposContas.FirstOrDefault();
                        }
                    }
                }

                // The state is still empty when an account was known or a single account was found
                // on the lines, so it is looked up for that account.
                if (string.IsNullOrWhiteSpace(strEstadoRejeicao))
                {
                    // Exactly one state marked RejeicaoRemessa = 1 must exist for the account;
                    // otherwise the error names the account.
                    DataTable dtEstadoReje = m_objErpBSO.DSO.ConsultaDataTable(m_objErpBSO.DSO.Plat.Sql.FormatSQL(" SELECT Estado FROM EstadosConta WITH (NOLOCK) WHERE TipoConta = '@1@' AND RejeicaoRemessa = 1 ", strContaDestino));

                    if (dtEstadoReje.Rows.Count == 1 && string.IsNullOrWhiteSpace(strEstadoRejeicao))
                    {
                        strEstadoRejeicao = m_objErpBSO.DSO.Plat.Utils.FStr(dtEstadoReje.Rows[0]["Estado"]);
                    }
                    else
                    {
                        throw new ExpectedException(3000, string.Empty, m_objErpBSO.DSO.Plat.Strings.Formata(Resources.RES_FaltaEstadoRejeicaoParaTipoConta, strContaDestino));
                    }
                }

                obj.MotivoRejeicao = strJustificacao;
            }

            // A new GUID is created on each call, so every approval or rejection adds a separate
            // history row.
            obj.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
            obj.IdCabLiq = idProposta;
            obj.EmModoEdicao = false;
            // A rejection uses the state resolved above; an approval uses the state configured on
            // the document type.
            obj.EstadoDestino = blnRejeitar ? strEstadoRejeicao : estado;
            obj.Utilizador = m_objErpBSO.Contexto.UtilizadorActual;
            obj.DataGravacao = DateTime.Now;
            obj.EmAprovacao = true;
            // Transfer numbers start at 0 and rise by one per row: a last row with 3 gives 4.
            obj.NumTranferencia = obj_Ult != null ? obj_Ult.NumTranferencia + 1 : 0;
            return obj;
        }

        #region Reports

        /// <summary>
        /// The report readers below delegate to the data layer without extra logic.
        /// </summary>
        public string DaEstadoAtualProposta(string Filial, string TipoDoc, int NumDoc, string Serie)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.DaEstadoAtualProposta(Filial, TipoDoc, NumDoc, Serie);
        }

        public StdBELista DaHistoricoLinhas(string IdProposta, string IdHistoricoPendente)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.DaHistoricoLinhas(IdProposta, IdHistoricoPendente);
        }

        public bool PropostaRejeitada(string IdProposta)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.PropostaRejeitada(IdProposta);
        }

        public bool PropostaAprovada(string IdProposta)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.PropostaAprovada(IdProposta);
        }
        #endregion Reports

        /// <summary>
        /// Used by Actualiza to block a save when pending entries already exist in the destination
        /// state.
        /// </summary>
        public bool ExistePendenteEstadoProposta(string IdProposta, string Estado)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.ExistePendenteEstadoProposta(IdProposta, Estado);
        }

        public CctBEHistoricoPropostaPagamento EditaUltimoNumTranferenciaContaEstado(string IsProposta, string TipoConta, string Estado)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.HistoricoPropostaPagamento.EditaUltimoNumTranferenciaContaEstado(IsProposta, TipoConta, Estado);
        }
        #endregion Funções Privadas

        /// <summary>
        /// Shared approve/reject path. It locks all history rows of the proposal by IdCabLiq,
        /// requires the proposal to be in approval, builds the new row and saves it through
        /// Actualiza.
        /// </summary>
        private void AprovarRejeitarPropostaPagamento(string idProposta, string tipoDoc, bool blnRejeitar = false, string strJustificacao = "")
        {
            try
            {
                m_objErpBSO.IniciaTransaccao();
                m_objErpBSO.BloqueiaRegistos("HistoricoPropostaPagamento", new object[] { "IdCabLiq", idProposta });

                // A proposal not yet submitted for approval cannot be approved or rejected.
                if (ExisteEmAprovacao(idProposta))
                {
                    CctBE100.CctBEHistoricoPropostaPagamento cctBEHistoricoPropostaPagamento = PreencheBEOHistoricoPropostaPagamento(idProposta, tipoDoc, blnRejeitar, strJustificacao);
                    // Actualiza runs its own IniciaTransaccao/TerminaTransaccao sequence and retry
                    // loop while this transaction is open.
                    Actualiza(cctBEHistoricoPropostaPagamento);
                }
                else
                {
                    throw new ExpectedException(3000, "AprovarPropostaPagamento", Resources.RES_ERRO_PropostaAindaNaoSubmetidaParaAprovacao);
                }

                m_objErpBSO.TerminaTransaccao();
                m_objCache.CacheClear();
            }
            catch (Exception ex)
            {
                // Unlike Actualiza there is no retry here. The exception is always rethrown, and
                // the cache error handler runs only for non-lock errors.
                m_objErpBSO.DesfazTransaccao();
                if (!m_objErpBSO.VerificaErroLock())
                {
                    m_objCache.TrataErro(null);
                }
                throw;
            }
        }

        private bool ValidaRemocao(string id, string strErro)
        {
            return true;
        }

        /// <summary>
        /// strErro is reset first, so the result depends only on this call. The message is followed
        /// by a line break and padding, and any non-empty text means failure.
        /// </summary>
        private bool ValidaActualizacao(CctBEHistoricoPropostaPagamento cctBEHistoricoPropostaPagamento, ref string strErro)
        {
            strErro = "";

            if (!m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.ExisteID(cctBEHistoricoPropostaPagamento.IdCabLiq))
            {
                strErro = string.Format(@"{0}
                    ", Resources.RES_PropPag_NaoExiste);
            }

            return (strErro.Length == 0);
        }
    }
}
