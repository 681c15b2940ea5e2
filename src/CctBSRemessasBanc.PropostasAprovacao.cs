/*
 * Runs the approval workflow for bank payment proposals. It decides whether a proposal may go to
 * approval, builds the approval history record for it, and saves that record under a row lock
 * inside a transaction. ActualizaObservacoesProposta and SubmeterParaAprovacao both go through
 * ActualizaProposta, which first builds the record with PreencheBEOHistoricoPropostaPagamento. It
 * then opens a transaction, locks the proposal's history rows and checks again through
 * ValidaSubmeterParaAprovacao and PodeSubmeterParaAprovacao before writing. Other helpers give a
 * line's sign from its entity, clear accounting document links from source tables, and reset
 * electronic transaction links for each communication engine. Most of these methods call through
 * m_objErpBSO, so it must hold a business engine before they run.
 */
using System;
using CctBE100;
using ICctBS100;
using StdBE100;
using ICctDS100;
using Primavera.Extensibility.BusinessEntities;
using ErpBS100;
using System.Data;
using Primavera.Platform.Collections;

namespace CctBS100
{
    public partial class CctBSRemessasBanc : CctBSBaseService, ICctBS100.ICctBSRemessasBanc
    {
        public string ExtensibilityController = "CctBSRemessasBanc";

        private int m_intDecArredonda = 0;
        private bool m_blnCalculaRetencoesEmFalta = false;
        /// <summary>
        /// Shared business engine for the transactions, locks, SQL execution and lookups in this
        /// class; it starts out null.
        /// </summary>
        private ErpBusiness m_objErpBSO = null;

        public CctBSRemessasBanc()
        {
        }

        /// <summary>
        /// Value type, so a default instance has zero totals and null strings until CreateInstance
        /// sets the strings.
        /// </summary>
        private struct TLinhaAgregada
        {
            public string EstadoOrigem;
            public string TipoContaOrigem;
            public string TipoEntidadeOrigem;
            public string EntidadeOrigem;
            public double TotalDesconto;
            public double TotalRecebido;
            public double DifCambio;
            public double DifArredondamento;
            public short NumTransferencia;
            public TipoTransferencia TipoTransferencia;
            /// <summary>
            /// Sets the four string fields to empty so callers can compare or concatenate them
            /// without null checks; the numeric and enum fields keep their zero defaults.
            /// </summary>
            public static TLinhaAgregada CreateInstance()
            {
                TLinhaAgregada result = new TLinhaAgregada();
                result.EstadoOrigem = string.Empty;
                result.TipoContaOrigem = string.Empty;
                result.TipoEntidadeOrigem = string.Empty;
                result.EntidadeOrigem = string.Empty;
                return result;
            }
        }

        #region ICctBSRemessasBanc_Members

        /// <summary>
        /// Appends one line per problem to erro, keeping any text the caller already put there, and
        /// returns false if any problem was found. When the proposal itself cannot be submitted,
        /// its documents are not checked at all.
        /// </summary>
        private bool ValidaPropostaSubmetidaParaAprovacao(CctBERemessaBanc objRemessaBanc, ref string erro)
        {
            bool returnValue = true;
            try
            {
                bool pode = PodeSubmeterParaAprovacao(objRemessaBanc);

                if (!pode)
                {
                    returnValue = false;
                    erro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_PropPag_JaSubmetidaParaAprovacao) + Environment.NewLine;
                }
                else
                {
                    // Verificar se algum documento da proposta de pagamento já está em aprovação
                    foreach (CctBELinhaRemessaBanc linha in objRemessaBanc.Documentos)
                    {
                        string _erro;
                        Int32 _Num_Transferencia;
                        string _Presteacao;
                        // Every document line is checked and none stops the loop, so a proposal
                        // with three documents already in approval adds three messages. The out
                        // values describe the approval that holds the document and go into the
                        // message.
                        if (m_objErpBSO.PagamentosRecebimentos.HistoricoPropostaPagamento.DocumentoEmAprovacao(linha.Modulo, linha.Tipodoc, linha.NumDocInt, linha.Serie, linha.Filial, linha.NumPrestacao, linha.NumTransferencia, out _erro, out _Num_Transferencia, out _Presteacao))
                        {
                            returnValue = false;
                            erro += m_objErpBSO.DSO.Plat.Strings.Formata(Properties.Resources.RES_PropostaPagamento_DocumentoEmAprovacao, linha.Tipodoc, linha.NumDocInt.ToString(), linha.Serie, linha.NumPrestacao, _erro, _Num_Transferencia.ToString(), _Presteacao) + Environment.NewLine;
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns +1 or -1. Bank entities ("B") are always +1 and never look up a nature. Other
        /// entities get +1 for nature "D" and -1 otherwise, and the sign flips when the entity's
        /// nature differs from NaturezaDoc and RespeitaNaturezaRemessa is set. Example: a "C"
        /// entity gives -1; with NaturezaDoc "D" and the flag set, the result becomes +1.
        /// </summary>
        private int FactorLinha(string TipoEntidade, string Entidade, string NaturezaDoc, bool RespeitaNaturezaRemessa)
        {
            string NaturezaEntidade = string.Empty;
            int returnValue = 0;
            if (TipoEntidade == "B")
            {
                returnValue = 1;
            }
            else
            {
                NaturezaEntidade = FuncoesComunsBS.Entidades.DaNaturezaEntidade(TipoEntidade, Entidade);
                if (NaturezaEntidade == "D")
                {
                    returnValue = 1;
                }
                else
                {
                    returnValue = -1;
                }
                // The non-short-circuit & evaluates both operands; the result matches && because
                // both are plain booleans.
                if (NaturezaEntidade != NaturezaDoc & RespeitaNaturezaRemessa) returnValue = -1 * returnValue;
            }
            return returnValue;
        }



        /// <summary>
        /// Clears IDCabecMovCBL in the module's header table and, if there is one, its second
        /// table, for every row that points to the given accounting document. Both updates share
        /// one transaction. An empty ID returns before any transaction starts.
        /// </summary>
        private void PreparaRemocaoDocCBLBD(string Modulo, string IdDocCBL)
        {
            string SQL = "";
            string Tabela = "";
            string Tabela1 = "";
            bool inicioTransaccao = false;
            try
            {
                if (string.IsNullOrEmpty(IdDocCBL))
                {
                    return;
                }

                m_objErpBSO.IniciaTransaccao();
                inicioTransaccao = true;

                Tabela = "";
                Tabela1 = "";

                // Modules not listed here leave both table names empty, so the transaction is
                // opened and committed with no updates.
                if (Modulo == "V" || Modulo == "EC")
                {
                    Tabela = "CabecDoc";
                    Tabela1 = "Historico";
                }
                else if (Modulo == "C" || Modulo == "EF")
                {
                    Tabela = "CabecCompras";
                    Tabela1 = "Historico";
                }
                else if (Modulo == "S")
                {
                    Tabela = "CabecStk";
                    Tabela1 = "FechosMesCabec";
                }
                else if (Modulo == "M")
                {
                    Tabela = "CabLiq";
                    Tabela1 = "Historico";
                }
                else if (Modulo == "B")
                {
                    Tabela = "CabecTesouraria";
                }
                else if (Modulo == "N")
                {
                    Tabela = "CabecInternos";
                }

                // Actualiza Cabeçalho de Documentos
                if (!string.IsNullOrEmpty(Tabela))
                {
                    // FormatSQL fills @1@ with the table name and @2@ with the document ID inside
                    // the quoted literal.
                    SQL = "UPDATE @1@ SET IDCabecMovCBL=NULL WHERE IDCabecMovCBL = '@2@'";
                    SQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(SQL, Tabela, IdDocCBL);
                    m_objErpBSO.DSO.ExecuteSQL(SQL);
                }
                if (!string.IsNullOrEmpty(Tabela1))
                {
                    SQL = "UPDATE @1@ SET IDCabecMovCBL=NULL WHERE IDCabecMovCBL = '@2@'";
                    SQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(SQL, Tabela1, IdDocCBL);
                    m_objErpBSO.DSO.ExecuteSQL(SQL);
                }

                m_objErpBSO.TerminaTransaccao();
                inicioTransaccao = false;
            }
            catch (Exception ex)
            {
                // Rollback happens only if IniciaTransaccao succeeded. Any error, including one
                // from the rollback path's callers, comes out as ExpectedException 3000 carrying
                // the original HResult and message.
                if (inicioTransaccao)
                {
                    m_objErpBSO.DesfazTransaccao();
                }
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_PreparaRemocaoDocCBL", ex.HResult.ToString() + " - " + ex.Message);
            }
        }

        /// <summary>
        /// For each communication engine code in objListaMotores, makes sure a communication
        /// register exists for this remittance. A missing one is created with a new GUID under
        /// module "M". For an existing one, the link to its electronic transaction may be cleared
        /// depending on the B2B states.
        /// </summary>
        private void TrataIdTTE(ref CctBERemessaBanc clsRemessa, PrimaveraOrderedDictionary objListaMotores)
        {
            string estadoRegistoComunicacao = string.Empty;
            int EstadoComunicacao = 0;
            int EstadoRegistoComunicacao = 0;
            TTEBE100.TTEBERegistoComunicacoes objRegisto = null;
            TTEBE100.TTEBERegistoComunicacao objRegistoEditar = null;
            //Por cada Motor criam-se ou alteram-se os RegistosComunicação que estão associados a este Pagamento
            for (int i = 0; i < objListaMotores.Count; i++)
            {
                objRegisto = m_objErpBSO.TransaccoesElectronicas.RegistoComunicacoes.DaListaRegistos(clsRemessa.ID, objListaMotores[i]);
                if (objRegisto == null)
                {
                    objRegistoEditar = new TTEBE100.TTEBERegistoComunicacao();
                    objRegistoEditar.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                    objRegistoEditar.IdCabec = clsRemessa.ID;
                    objRegistoEditar.CodComunicacao = objListaMotores[i];
                    objRegistoEditar.Modulo = "M";
                    m_objErpBSO.TransaccoesElectronicas.RegistoComunicacoes.Actualiza(objRegistoEditar, "");                    
                }
                else
                {
                    //Obtém o id da transação
                    objRegistoEditar = objRegisto.GetEdita(1);

                    //Se for SII não vai buscar o estado do B2B
                    if (objRegistoEditar.CodComunicacao == "SII")
                        m_objErpBSO.TransaccoesElectronicas.RegistoComunicacoes.ActualizaValorAtributo(objRegistoEditar.ID, "IdTrans", string.Empty);
                    else
                    {
                        // Both states come from B2B transaction attributes of the linked IdTrans
                        // and are converted with FInt.
                        EstadoRegistoComunicacao = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.TransaccoesElectronicas.B2BTransaccoes.DaValorAtributo(objRegistoEditar.IdTrans, "Estado"));
                        EstadoComunicacao = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.TransaccoesElectronicas.B2BTransaccoes.DaValorAtributo(objRegistoEditar.IdTrans, "UltEstadoRec"));
                    }

                    // Se o estado do registo de comunicação estiver como bloqueado e a mensagem para envio
                    //  ou se o estado do registo de comunicação estiver como fechado e a mensagem foi rececionada então
                    //  limpar o vínculo do documento da transação.
                    if (((EstadoRegistoComunicacao == 3) && (EstadoComunicacao == 1)) || ((EstadoRegistoComunicacao == 1) && (EstadoComunicacao == 0)))
                    {
                        m_objErpBSO.TransaccoesElectronicas.RegistoComunicacoes.ActualizaValorAtributo(objRegistoEditar.ID, "IdTrans", string.Empty);
                        // Clearing IDDocB2B on the remittance object makes the change visible to
                        // the caller, who holds the same instance.
                        clsRemessa.IDDocB2B = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the proposal is null, not in edit mode, or has no pending approval.
        /// With a pending approval it returns true only when the SQL below finds the latest pending
        /// transfer in a rejecting account state; otherwise it returns false.
        /// </summary>
        public bool PodeSubmeterParaAprovacao(CctBERemessaBanc objRemessaBanc)
        {
            //1-  Verificar se a proposta de pagamento não está a ser submetida
            //    para aprovação para o respectivo em outra data (EM APROVAÇÃO = FALSE)
            if (!(objRemessaBanc is null) && (objRemessaBanc.EmModoEdicao))
            {
                bool existe = m_objErpBSO.PagamentosRecebimentos.HistoricoPropostaPagamento.ExisteEmAprovacao(objRemessaBanc.ID);

                //Se registo não estiver em aprovação então retorna logo true
                if (!existe)
                {
                    return true;
                }
                else
                {
                    // The proposal ID goes inside the quoted literal with each single quote
                    // doubled, and a null ID becomes an empty string.
                    string strSQL;
                    // A pending approval blocks resubmission unless the account state of its
                    // latest transfer (highest NumTranferencia with EmAprovacao = 1) marks the
                    // remittance as rejected; only then is a row returned. An EstadosConta row
                    // matching the state alone counts only when none matches the account type.
                    strSQL = m_objErpBSO.DSO.Plat.Strings.Formata(@" SELECT *
                                                                            FROM
                                                                            (
	                                                                            SELECT TOP 1 EC.RejeicaoRemessa
	                                                                            FROM HistoricoPropostaPagamento H WITH (NOLOCK)
	                                                                            CROSS APPLY (
		                                                                            SELECT TOP 1 * 
		                                                                            FROM EstadosConta WITH(NOLOCK)
		                                                                            WHERE   (
								                                                                            TipoConta	= H.ContaDestino
				                                                                            AND Estado	    = H.EstadoDestino
			                                                                            )
			                                                                            OR Estado	= H.EstadoDestino
		                                                                            ORDER BY CASE WHEN TipoConta = H.ContaDestino THEN 0 ELSE 1 END
	                                                                            ) EC
	                                                                            WHERE IdCabLiq = '@1@' AND H.EmAprovacao = 1
	                                                                            ORDER BY NumTranferencia DESC
                                                                            ) X
                                                                            WHERE X.RejeicaoRemessa = 1"
                                                                            , (objRemessaBanc.ID ?? string.Empty).Replace("'", "''"));

                    DataTable Tabela = m_objErpBSO.ConsultaDataTable(strSQL);
                    // The outer filter keeps the single TOP 1 row only when RejeicaoRemessa is 1,
                    // so any row at all means the pending approval was rejected.
                    return Tabela.Rows.Count > 0;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Saves observations without submitting. If the proposal has a pending rejection, the
        /// record is marked as no longer in approval. Validation still applies, so a proposal with
        /// a pending, unrejected approval makes this call fail as well.
        /// </summary>
        public void ActualizaObservacoesProposta(CctBERemessaBanc Proposta, CctBEHistoricoPropostaPagamentoLinhas Observacoes)
        {
            ActualizaProposta(Proposta, Observacoes, false);
        }

        /// <summary>
        /// Passing true marks the history record as pending approval once it passes validation.
        /// </summary>
        public void SubmeterParaAprovacao(CctBERemessaBanc objRemessaBanc)
        {
            ActualizaProposta(objRemessaBanc, null, true);
        }

        /// <summary>
        ///     Actualiza toda a informação associada a 1 proposta de pagamento na base de dados associada.
        ///     Indica a pendência do processo de aprovação da respectiva proposta de pagamento.
        ///     Caso a proposta este com um processo pendente de rejeição então será alterado o estado
        ///     do processo para rejeitado.
        /// </summary>
        /// <param name="objRemessaBanc">
        ///     A última versão da proposta de pagamento
        /// </param>
        private void ActualizaProposta(CctBERemessaBanc objRemessaBanc, CctBEHistoricoPropostaPagamentoLinhas Observacoes = null, bool SubmeterParaAprovacao = false)
        {
            // The record is built before the transaction and the lock. The validation inside the
            // lock is what stops two concurrent submissions.
            bool EmTransaccao = false;

            try
            {
                //Preenche os dados de processo de aprovação
                CctBEHistoricoPropostaPagamento objRegistoAprovacao = PreencheBEOHistoricoPropostaPagamento(objRemessaBanc, Observacoes, SubmeterParaAprovacao);

                m_objErpBSO.IniciaTransaccao();
                EmTransaccao = true;

                // Locks every history row of this proposal, so a second user running the same path
                // waits here until this transaction ends.
                m_objErpBSO.BloqueiaRegistos("HistoricoPropostaPagamento", "IdCabLiq", objRegistoAprovacao.IdCabLiq);

                //2-  Validar se o objecto objHistoricoPropPagam na BD
                string strErro = "";
                if (ValidaSubmeterParaAprovacao(objRemessaBanc, ref strErro))
                {
                    //3 -   Gravar a respectiva proposta de pagamento na BD
                    m_objErpBSO.PagamentosRecebimentos.HistoricoPropostaPagamento.Actualiza(objRegistoAprovacao);
                }
                else
                {
                    // This exception is caught by the catch below, so the transaction is rolled
                    // back before it propagates.
                    throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_CctBSRemessasBanc.SubmeterParaAprovacao", strErro);
                }

                m_objErpBSO.TerminaTransaccao();
                EmTransaccao = false;
            }
            catch
            {
                //Fazer undo de tudo se as coisas tiverem correr mal
                if (EmTransaccao)
                {
                    m_objErpBSO.DesfazTransaccao();
                    EmTransaccao = false;
                }

                // When VerificaErroLock reports a lock error, the exception is not rethrown and
                // the method returns normally after the rollback.
                if (!m_objErpBSO.VerificaErroLock())
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs both checks even when the first fails, appending a message for each failure to
        /// strErro and returning false if either failed.
        /// </summary>
        private bool ValidaSubmeterParaAprovacao(CctBERemessaBanc objRemessaBanc, ref string strErro)
        {
            //1- verificar se o objecto objHistoricoPropPagam existe na BD
            bool returnValue = true;
            if (!ExisteID(objRemessaBanc.ID))
            {
                strErro += CctBS100.Properties.Resources.RES_PropPag_NaoExiste + Environment.NewLine;
                returnValue = false;
            }
            //2- Verificar se a respectiva proposta de pagamento não está a ser submetida, em simultâneo, para aprovação por 2 utilizadores
            if (!PodeSubmeterParaAprovacao(objRemessaBanc))
            {
                strErro += CctBS100.Properties.Resources.RES_PropPag_JaSubmetidaParaAprovacao + Environment.NewLine;
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Builds the history record to save. If history exists, it edits the latest transfer. If
        /// that transfer is still pending, it becomes a new transfer with the next number and a new
        /// GUID; for example, pending transfer 2 yields record 3. Without history, it starts a new
        /// record at transfer 0. Account data, user, time and observations are then filled in.
        /// </summary>
        private CctBEHistoricoPropostaPagamento PreencheBEOHistoricoPropostaPagamento(CctBERemessaBanc objRemessaBanc
                                                                                    , CctBEHistoricoPropostaPagamentoLinhas Observacoes = null
                                                                                    , bool SubmeterParaAprovacao = false)
        {
            CctBEHistoricoPropostaPagamento objRegistoAprovacao = new CctBEHistoricoPropostaPagamento();

            if (m_objErpBSO.PagamentosRecebimentos.HistoricoPropostaPagamento.Existe(objRemessaBanc.ID))
            {
                objRegistoAprovacao = m_objErpBSO.PagamentosRecebimentos.HistoricoPropostaPagamento.EditaUltimoNumTranferencia(objRemessaBanc.ID);


                // Se o processo de aprovação está pendente criar nova transferência
                if( objRegistoAprovacao.EmAprovacao)
                {
                    objRegistoAprovacao.NumTranferencia += 1;

                    // A informação da proposta de pagamento é recriada
                    objRegistoAprovacao.EmModoEdicao = false;
                    objRegistoAprovacao.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                }

                // Se o processo de aprovação está pendente rejeição da respectiva transferência ? indicar processo como rejeitado : submeter o processo para aprovação
                if (!SubmeterParaAprovacao &&
                        m_objErpBSO.PagamentosRecebimentos.HistoricoPropostaPagamento.PropostaRejeitada(objRemessaBanc.ID))
                {
                    objRegistoAprovacao.EmAprovacao = false;
                }
                else
                {
                    if (SubmeterParaAprovacao)
                    {
                        objRegistoAprovacao.EmAprovacao = SubmeterParaAprovacao;    // O estado do processo de aprovação ficará pendente
                    }
                }
            }
            else
            {
                //O id do processo de aprovação marca a transferencia para este processo de aprovação
                if (m_objErpBSO.PagamentosRecebimentos.HistoricoPropostaPagamento.Existe(objRemessaBanc.ID))
                {
                    objRegistoAprovacao = m_objErpBSO.PagamentosRecebimentos.HistoricoPropostaPagamento.EditaUltimoNumTranferencia(objRemessaBanc.ID);
                }
                else
                {
                    // A new record gets a fresh GUID. EmAprovacao is set only when submitting, and
                    // the transfer number starts at zero.
                    objRegistoAprovacao.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                }

                // O estado do processo de aprovação ficará pendente se necessário
                if (SubmeterParaAprovacao)
                {
                    objRegistoAprovacao.EmAprovacao = SubmeterParaAprovacao;
                }

                objRegistoAprovacao.NumTranferencia = 0;
            }

            //Obtém o tipo de conta e estado da conta corrente associada a esta proposta de pagamento
            StdBECampos campos = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributos(objRemessaBanc.Tipodoc, "TipoConta", "Estado");
            objRegistoAprovacao.IdCabLiq = objRemessaBanc.ID;
            objRegistoAprovacao.ContaDestino = campos.Existe("TipoConta") ? m_objErpBSO.DSO.Plat.Utils.FStr(campos["TipoConta"]) : objRemessaBanc.TipoContaDestino;
            objRegistoAprovacao.EstadoDestino = campos.Existe("Estado") ? m_objErpBSO.DSO.Plat.Utils.FStr(campos["Estado"]) : objRemessaBanc.EstadoDestino;
            objRegistoAprovacao.Utilizador = m_objErpBSO.Contexto.UtilizadorActual;
            // Each save records the current user and local time and clears any earlier rejection
            // reason.
            objRegistoAprovacao.MotivoRejeicao = string.Empty;
            objRegistoAprovacao.DataGravacao = DateTime.Now;

            // A null Observacoes keeps the observations loaded with the edited record. Otherwise
            // they are replaced wholesale, and each line is pointed at this record's ID, which is
            // the new GUID when a new transfer was created.
            if (!(Observacoes is null))
            {
                objRegistoAprovacao.Observacoes.RemoveTodos();
                foreach (CctBEHistoricoPropostaPagamentoLinha obs in Observacoes)
                {
                    obs.IdHistoricoProposta = objRegistoAprovacao.ID;
                    objRegistoAprovacao.Observacoes.Insere(obs);
                }
            }
            return objRegistoAprovacao;
        }

        #endregion ICctBSRemessasBanc_Members
    }
}
