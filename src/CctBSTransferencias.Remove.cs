/*
 * Removes a current-account transfer settlement document and undoes its effects inside one
 * database transaction, retrying the whole attempt whenever the failure is a lock conflict. Each
 * attempt reloads the document with Edita, locks its records, and checks ValidaRemocao. It then
 * removes the linked treasury document and either reverses the accounting integration (annulment)
 * or deletes the accounting entry. Next it walks every transferred line to undo liquidation rows,
 * pending items, retention amounts and entity debit totals, taking one of two paths depending on
 * TransferenciaEstado. Outside an annulment it also removes the settlement header and
 * generated-history rows and may roll back the series numerator.
 */
using CctBE100;
using System;
using System.Data.Common;
using Primavera.Platform.Exceptions;
using PrimaveraSupportNetSupport.PInvoke.SafeNative;

namespace CctBS100
{
	
	public partial class CctBSTransferencias : CctBSBaseService, ICctBS100.ICctBSTransferencias
	{

		#region Actualiza documento de Transferência

		/// <summary>
		/// Remove os dados relacionados com documtentos liquidados por transferência de contas corrente
		/// </summary>
		/// <param name="Filial">Filial do documento</param>
		/// <param name="TipoDoc">Tipo do documento</param>
		/// <param name="strSerie">Serie do documento</param>
		/// <param name="Numdoc">Numero do documento</param>
		/// <param name="Anulacao">Indica se a remoção é feita por causa de uma anulação</param>
		/// <returns>Em caso de sucesso retorna TRUE, Senão retorna FALSE</returns>
		public bool Remove(string Filial, string TipoDoc, string strSerie, int Numdoc, bool Anulacao, string StrAviso = "")
		{
			// Only set to true after every line has been processed. Any failure leaves the method
			// through an exception instead, so a normal return always carries true.
			bool bResult = false;
			string strMsgErro = "";
			// 1-based position passed to DocumentosTransferir.GetEdita. It advances once per
			// foreach pass, so it always points at the line currently being iterated.
			int NumLinha = 0;
			CctBEDocumentoTransf myCctBEDocumentoTransf = null;
			CctBEPendente myCctBEPendente = null;
			int NumTransf = 0;
			bool bExisteHistorico = false;
			bool bExistePendente = false;
			double lValorPendente = 0;
			string strQuery = "";
			double dValorRec = 0;
			// Placeholder only; the value is replaced at the start of processing by the document
			// currency's DecArredonda attribute.
			STDPriAPIDivisas.MOEDASTipoArred MoedasTipArred = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
			bool bRemessaBancaria = false;
			bool bPropostaPagamento = false;
			CctBEDocumentoTransf BETempTransf = null;
			// FromOADate(0) is the OLE Automation base date. It is a neutral value until one of
			// the branches after the line loop assigns the real numerator date.
			DateTime dataBase = DateTime.FromOADate(0);
			// Eight separate references, each holding GetEdita(NumLinha) for its own branch. All
			// are reset to null at the start of every attempt.
			CctBELinhaTransf objlinCctBELinhaTransfEdit = null;
			CctBELinhaTransf objlinCctBELinhaTransfEdit1 = null;
			CctBELinhaTransf objlinCctBELinhaTransfEdit2 = null;
			CctBELinhaTransf objlinCctBELinhaTransfEdit3 = null;
			CctBELinhaTransf objlinCctBELinhaTransfEdit4 = null;
			CctBELinhaTransf objlinCctBELinhaTransfEdit5 = null;
			CctBELinhaTransf objlinCctBELinhaTransfEdit6 = null;
			CctBELinhaTransf objlinCctBELinhaTransfEdit7 = null;
			TesBE100.TesBEDocumentoTesouraria mytesBEDocumentoTesouraria = null;
			StdBE100.StdBECampos objCampo = null;
			DbCommand objCommand = null;
			// Passed by ref to ActualizaTotalDebitoEntidade. Its sign is chosen from the entity
			// nature before each call.
			double losTotalDebitos = 0;

			// Each pass is a complete attempt. It ends with break after a successful commit,
			// restarts via continue after a lock error, or leaves by rethrowing any other error.
			while (true)
			{
				try
				{
					// Fires on every attempt, before the transaction opens, so a lock retry raises
					// AntesDeAnular again for the same document.
					m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnular", Filial, TipoDoc, strSerie, Numdoc, StrAviso);
					// Everything up to TerminaTransaccao belongs to this transaction; the catch
					// block undoes all of it with DesfazTransaccao.
					m_objErpBSO.IniciaTransaccao();
					// The document is reloaded on every attempt, so a retry works from the data as
					// it stands after the previous rollback.
					myCctBEDocumentoTransf = Edita(Filial, TipoDoc, strSerie, Numdoc);

					//Bloqueio de registos
					FuncoesComunsBS.Documentos.BloqueiaRegistosDocumentoLiquidacaoTransferencia(myCctBEDocumentoTransf);

					// Clears the per-line references so nothing from a failed attempt survives
					// into the retry.
					objlinCctBELinhaTransfEdit = null;
					objlinCctBELinhaTransfEdit1 = null;
					objlinCctBELinhaTransfEdit2 = null;
					objlinCctBELinhaTransfEdit3 = null;
					objlinCctBELinhaTransfEdit4 = null;
					objlinCctBELinhaTransfEdit5 = null;
					objlinCctBELinhaTransfEdit6 = null;
					objlinCctBELinhaTransfEdit7 = null;
					// ValidaRemocao writes its reason into strMsgErro by ref. On false, that text
					// becomes the message of the exception thrown in the else branch.
					if (ValidaRemocao(myCctBEDocumentoTransf, ref strMsgErro))
					{
						// Finds the treasury document whose original ID is this settlement in
						// module "M". A null result means there is none and the step is skipped.
						mytesBEDocumentoTesouraria = m_objErpBSO.Tesouraria.Documentos.EditaIDOriginal(myCctBEDocumentoTransf.ID, "M");

						if (mytesBEDocumentoTesouraria != null)
						{
							m_objErpBSO.Tesouraria.Documentos.Remove(mytesBEDocumentoTesouraria.Filial, mytesBEDocumentoTesouraria.Tipodoc, mytesBEDocumentoTesouraria.Serie, mytesBEDocumentoTesouraria.NumDoc);
						}
						// Accounting is touched only when the document carries an accounting
						// header ID; an empty or null ID skips both branches.
						if (! string.IsNullOrEmpty(myCctBEDocumentoTransf.IDCabecMovCbl))
						{
							// An annulment goes through AnulaIntegracaoCBL with the document's
							// full key and IDs. A plain removal deletes the accounting document
							// directly by its ID.
							if (Anulacao)
							{
								// NumDoc is held as text. int.Parse throws FormatException for
								// non-integer text, which lands in the catch and is rethrown
								// unless it counts as a lock error.
								int tmp_n = int.Parse(myCctBEDocumentoTransf.NumDoc);
								AnulaIntegracaoCBL("M", myCctBEDocumentoTransf.Filial, myCctBEDocumentoTransf.Tipodoc, myCctBEDocumentoTransf.Serie, tmp_n, myCctBEDocumentoTransf.ID, myCctBEDocumentoTransf.IDCabecMovCbl);
							}
							else
							{
								m_objErpBSO.Contabilidade.Documentos.RemoveID(myCctBEDocumentoTransf.IDCabecMovCbl, null, null);
							}
						}
                        
                        //Verifica se o Documento é de Remessa e/ou de Proposta de Pagamento.
                        objCampo = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributos(TipoDoc, "RemessaBancaria", "PropostaPagamento");
                        // When the document type returns no attributes, both flags keep their
                        // current values, which start as false, and the remittance and
                        // payment-proposal handling below stays off.
                        if (objCampo != null)
                        {
                            if (objCampo.Existe("RemessaBancaria"))
                                bRemessaBancaria = m_objErpBSO.DSO.Plat.Utils.FBool(objCampo["RemessaBancaria"]);
                            if (objCampo.Existe("PropostaPagamento"))
                                bPropostaPagamento = m_objErpBSO.DSO.Plat.Utils.FBool(objCampo["PropostaPagamento"]);
                        }

                        // Restarted at 1 on every attempt so the index stays aligned with the
                        // foreach that follows.
                        NumLinha = 1;
                        // FInt converts the currency attribute to an integer, which is cast
                        // straight to the rounding-mode enum used by every comparison and
                        // conversion in the loop.
                        MoedasTipArred = (STDPriAPIDivisas.MOEDASTipoArred)m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Moedas.DaValorAtributo(myCctBEDocumentoTransf.Moeda, "DecArredonda"));

                        //lista de Docs transferidos
                        BETempTransf = (CctBEDocumentoTransf) m_objErpBSO.DSO.Plat.FuncoesGlobais.ClonaObjecto(myCctBEDocumentoTransf, false, null);

						// Each line is reached twice, once as the foreach variable and once
						// through GetEdita(NumLinha). Both refer to the same position because
						// NumLinha advances at the end of every pass.
						foreach (CctBELinhaTransf objlinCctBELinhaTransf in myCctBEDocumentoTransf.DocumentosTransferir)
						{
							//Se o documento tem estado de pendênias actualizado então podemos tratar
							//o numero de transferência
							if (myCctBEDocumentoTransf.TransferenciaEstado != false)
							{
								// In the state-updated path, lines already marked PendenteGerado
								// are skipped entirely apart from the NumLinha increment.
								if (objlinCctBELinhaTransf.PendenteGerado == false)
								{
									objlinCctBELinhaTransfEdit = myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha);
									// NumTransf is the transfer number of the destination-side
									// pending item. The line's own NumTransferencia still
									// identifies the origin-side rows.
									NumTransf = DaNumeroTransferencia(BETempTransf, objlinCctBELinhaTransfEdit.FilialOrig, objlinCctBELinhaTransfEdit.TipoDocOrig, objlinCctBELinhaTransfEdit.SerieOrig, objlinCctBELinhaTransfEdit.NumDocOrigInt, objlinCctBELinhaTransfEdit.NumPrestacaoOrig, objlinCctBELinhaTransfEdit.NumTransferencia);
									// Only a plain removal deletes liquidation lines. An annulment
									// leaves them in place and adjusts pending amounts only.
									if (!Anulacao)
									{
										// The first call removes the origin-side row, keyed by the
										// line's own transfer number and state.
										m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.RemoveLinhaLiq(Filial, TipoDoc, strSerie, Numdoc, objlinCctBELinhaTransfEdit.FilialOrig, objlinCctBELinhaTransfEdit.TipoDocOrig, objlinCctBELinhaTransfEdit.SerieOrig, objlinCctBELinhaTransfEdit.NumDocOrigInt, objlinCctBELinhaTransfEdit.NumTransferencia, objlinCctBELinhaTransfEdit.TipoEntidadeOrigem, objlinCctBELinhaTransfEdit.Estado);
										//Quando a entidade de destino está definida vai-se remover um registo com os valores de TipoEntidadeDestino/EntidadeDestino (base de fixo) na tabela de linhas de liquidação do documento de origem, 
										//sendo que antes se tratava de um registo com os valores de TipoLinha/NumLinha base da linha de transferência
										if ((myCctBEDocumentoTransf.FolhaVenc > 0) || (objlinCctBELinhaTransf.TransfereEntidade == false))
										{
											m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.RemoveLinhaLiq(Filial, TipoDoc, strSerie, Numdoc, objlinCctBELinhaTransfEdit.FilialOrig, objlinCctBELinhaTransfEdit.TipoDocOrig, objlinCctBELinhaTransfEdit.SerieOrig, objlinCctBELinhaTransfEdit.NumDocOrigInt, NumTransf, objlinCctBELinhaTransfEdit.TipoEntidadeOrigem, myCctBEDocumentoTransf.EstadoDestino);
										}
										else
										{
											m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.RemoveLinhaLiq(Filial, TipoDoc, strSerie, Numdoc, objlinCctBELinhaTransfEdit.FilialOrig, objlinCctBELinhaTransfEdit.TipoDocOrig, objlinCctBELinhaTransfEdit.SerieOrig, objlinCctBELinhaTransfEdit.NumDocOrigInt, NumTransf, myCctBEDocumentoTransf.TipoEntidadeDestino, myCctBEDocumentoTransf.EstadoDestino);
										}

										// Strings.Len returns 0 for both null and an empty string,
										// so either case counts as having no destination entity
										// type.
										if (Microsoft.VisualBasic.Strings.Len(myCctBEDocumentoTransf.TipoEntidadeDestino) == 0)
										{
											// For remittance or payment-proposal types, a further
											// destination-state row keyed by the origin entity
											// type is removed.
											if (bRemessaBancaria || bPropostaPagamento)
											{
												m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.RemoveLinhaLiq(Filial, TipoDoc, strSerie, Numdoc, objlinCctBELinhaTransfEdit.FilialOrig, objlinCctBELinhaTransfEdit.TipoDocOrig, objlinCctBELinhaTransfEdit.SerieOrig, objlinCctBELinhaTransfEdit.NumDocOrigInt, NumTransf, objlinCctBELinhaTransfEdit.TipoEntidadeOrigem, myCctBEDocumentoTransf.EstadoDestino);
											}
										}
									}

									// The value still pending on the destination-side item, found
									// by the destination state and NumTransf. FDbl turns the
									// returned attribute into a double.
									lValorPendente = m_objErpBSO.DSO.Plat.Utils.FDbl(m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorAtributo(objlinCctBELinhaTransfEdit.ModuloOrig, objlinCctBELinhaTransfEdit.TipoDocOrig, objlinCctBELinhaTransfEdit.NumDocOrigInt, objlinCctBELinhaTransfEdit.NumPrestacaoOrig, objlinCctBELinhaTransfEdit.SerieOrig, objlinCctBELinhaTransfEdit.FilialOrig, myCctBEDocumentoTransf.EstadoDestino, NumTransf, "ValorPendente"));
									// ValorRec yields the amount this line moved, and the
									// remittance flag is passed in to it.
									dValorRec = ValorRec(bRemessaBancaria, myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha));
									if (myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha).CorreccaoMonetaria == 1)
									{
										// With monetary correction (CorreccaoMonetaria == 1), the
										// amount is converted using the document's rate and the
										// origin document's rate, rounded with the currency's
										// mode.
										dValorRec = STDPriAPIDivisas.TransfMOrigMEsp(dValorRec, myCctBEDocumentoTransf.Cambio, objlinCctBELinhaTransfEdit.CambioDocOrig, (int) MoedasTipArred);
									}

									// The item this document generated leaves the entity's debt as it is removed (below).
									bool bPendenteGerado = u2lpri.Arredonda(dValorRec, (short) MoedasTipArred) == u2lpri.Arredonda(lValorPendente, (short) MoedasTipArred) && myCctBEDocumentoTransf.FolhaVenc > 0 && (objlinCctBELinhaTransfEdit.TipoConta != myCctBEDocumentoTransf.TipoContaDestino || NumTransf > 0);
									// Both values are rounded with the same mode before comparing,
									// so differences smaller than the rounding step are ignored.
									// An equal result means the whole destination item came from
									// this line and is deleted.
									if (u2lpri.Arredonda(dValorRec, (short) MoedasTipArred) == u2lpri.Arredonda(lValorPendente, (short) MoedasTipArred))
									{
										// RemovePendenteGerado is keyed by this document as well
										// as the origin line. RemovePendente uses only the origin
										// line, the destination state and NumTransf.
										if (bPendenteGerado)
											m_objErpBSO.PagamentosRecebimentos.Pendentes.RemovePendenteGerado(myCctBEDocumentoTransf.Filial, myCctBEDocumentoTransf.Tipodoc, myCctBEDocumentoTransf.Serie, Convert.ToInt32(Double.Parse(myCctBEDocumentoTransf.NumDoc)), objlinCctBELinhaTransfEdit.FilialOrig, objlinCctBELinhaTransfEdit.ModuloOrig, objlinCctBELinhaTransfEdit.TipoDocOrig, objlinCctBELinhaTransfEdit.SerieOrig, objlinCctBELinhaTransfEdit.NumDocOrigInt, myCctBEDocumentoTransf.EstadoDestino, NumTransf, objlinCctBELinhaTransfEdit.NumPrestacaoOrig);
										else
											m_objErpBSO.PagamentosRecebimentos.Pendentes.RemovePendente(objlinCctBELinhaTransfEdit.FilialOrig, objlinCctBELinhaTransfEdit.ModuloOrig, objlinCctBELinhaTransfEdit.TipoDocOrig, objlinCctBELinhaTransfEdit.SerieOrig, objlinCctBELinhaTransfEdit.NumDocOrigInt, myCctBEDocumentoTransf.EstadoDestino, NumTransf, objlinCctBELinhaTransfEdit.NumPrestacaoOrig);
									}
									else
									{
										// A partial move reduces the destination item instead. For
										// example, 150 pending and 100 moved leaves 50.
										m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaValorPendente(objlinCctBELinhaTransfEdit.FilialOrig, objlinCctBELinhaTransfEdit.ModuloOrig, objlinCctBELinhaTransfEdit.TipoDocOrig, objlinCctBELinhaTransfEdit.SerieOrig, objlinCctBELinhaTransfEdit.NumDocOrigInt, myCctBEDocumentoTransf.EstadoDestino, NumTransf, objlinCctBELinhaTransfEdit.NumPrestacaoOrig, lValorPendente - dValorRec);
										// Retention columns change only when the line carries a
										// transferred retention or guarantee retention.
										if (objlinCctBELinhaTransfEdit.ValorRetTransfMoedaOrig != 0 || objlinCctBELinhaTransfEdit.ValorRetGarTransfMoedaOrig != 0)
										{
											if (myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha).CorreccaoMonetaria == 1)
											{
												// With monetary correction, the transferred-currency
												// retention values are subtracted. Each value is
												// passed twice so the total and pending columns drop
												// by the same amount.
												strQuery = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt("UPDATE Pendentes SET ValorRetencao = ValorRetencao-(@1@) , ValorRetencaoPendente = ValorRetencaoPendente-(@2@), ValorRetencaoGarantia = ValorRetencaoGarantia-(@3@), ValorRetencaoGarantiaPendente = ValorRetencaoGarantiaPendente-(@4@) WHERE Filial=@5@ AND Serie=@6@ AND TipoDoc=@7@ AND NumDocint=@8@ AND Modulo=@9@  AND NumPrestacao=@10@ AND NumTransferencia=@11@ AND Estado=@12@", new object[]{objlinCctBELinhaTransfEdit.ValorRetTransfMoedaOrig, objlinCctBELinhaTransfEdit.ValorRetTransfMoedaOrig, objlinCctBELinhaTransfEdit.ValorRetGarTransfMoedaOrig, objlinCctBELinhaTransfEdit.ValorRetGarTransfMoedaOrig, objlinCctBELinhaTransfEdit.FilialOrig, objlinCctBELinhaTransfEdit.SerieOrig, objlinCctBELinhaTransfEdit.TipoDocOrig, objlinCctBELinhaTransfEdit.NumDocOrigInt, objlinCctBELinhaTransfEdit.ModuloOrig, objlinCctBELinhaTransfEdit.NumPrestacaoOrig, NumTransf, myCctBEDocumentoTransf.EstadoDestino});
											}
											else
											{
												// Without correction, the line's plain ValorRetencao
												// and ValorRetencaoGarantia are subtracted instead,
												// again from both the total and the pending columns.
												strQuery = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt("UPDATE Pendentes SET ValorRetencao = ValorRetencao-(@1@) , ValorRetencaoPendente = ValorRetencaoPendente-(@2@), ValorRetencaoGarantia = ValorRetencaoGarantia-(@3@), ValorRetencaoGarantiaPendente = ValorRetencaoGarantiaPendente-(@4@) WHERE Filial=@5@ AND Serie=@6@ AND TipoDoc=@7@ AND NumDocint=@8@ AND Modulo=@9@  AND NumPrestacao=@10@ AND NumTransferencia=@11@ AND Estado=@12@", new object[]{objlinCctBELinhaTransfEdit.ValorRetencao, objlinCctBELinhaTransfEdit.ValorRetencao, objlinCctBELinhaTransfEdit.ValorRetencaoGarantia, objlinCctBELinhaTransfEdit.ValorRetencaoGarantia, objlinCctBELinhaTransfEdit.FilialOrig, objlinCctBELinhaTransfEdit.SerieOrig, objlinCctBELinhaTransfEdit.TipoDocOrig, objlinCctBELinhaTransfEdit.NumDocOrigInt, objlinCctBELinhaTransfEdit.ModuloOrig, objlinCctBELinhaTransfEdit.NumPrestacaoOrig, NumTransf, myCctBEDocumentoTransf.EstadoDestino});
											}
											// The command is built on the application database,
											// has its timeout reset, and is enlisted in the open
											// transaction, so it rolls back together with
											// everything else.
											objCommand = m_objErpBSO.DSO.BDAPL.CreateCommand();
											UpgradeHelpers.DB.DbConnectionHelper.ResetCommandTimeOut(objCommand);
											objCommand.CommandText = strQuery;
											UpgradeHelpers.DB.TransactionManager.SetCommandTransaction(objCommand);
											m_objErpBSO.DSO.Plat.Registos.ExecutaComando(objCommand);
										}
									}

									// Credit limit totals are reversed on the line's entity, which a state
									// transfer keeps, unless the removed item was generated (its removal did it);
									// the sign depends on whether its nature is "C".
									if (!bPendenteGerado && FuncoesComunsBS.Documentos.daGereLimiteCredito(objlinCctBELinhaTransfEdit.ModuloOrig, objlinCctBELinhaTransfEdit.TipoDocOrig, myCctBEDocumentoTransf.TipoContaDestino, myCctBEDocumentoTransf.EstadoDestino))
									{
										// Reverses the debit total that the transfer had moved. A
										// nature of "C" adds the amount, any other nature
										// subtracts it. The restore branch further down uses the
										// opposite signs on the origin entity.
										if (FuncoesComunsBS.Entidades.DaNaturezaEntidade(objlinCctBELinhaTransfEdit.TipoEntidadeOrigem, objlinCctBELinhaTransfEdit.EntidadeOrigem) == "C")
										{
											losTotalDebitos = ValorRec(bRemessaBancaria, myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha));
											FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(objlinCctBELinhaTransfEdit.TipoEntidadeOrigem, objlinCctBELinhaTransfEdit.EntidadeOrigem, ref losTotalDebitos, objlinCctBELinhaTransfEdit.CambioDocOrig, objlinCctBELinhaTransfEdit.CambioMBaseDocOrig, objlinCctBELinhaTransfEdit.CambioMAltDocOrig, false, false);
										}
										else
										{
											losTotalDebitos = -1 * ValorRec(bRemessaBancaria, myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha));
											FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(objlinCctBELinhaTransfEdit.TipoEntidadeOrigem, objlinCctBELinhaTransfEdit.EntidadeOrigem, ref losTotalDebitos, objlinCctBELinhaTransfEdit.CambioDocOrig, objlinCctBELinhaTransfEdit.CambioMBaseDocOrig, objlinCctBELinhaTransfEdit.CambioMAltDocOrig, false, false);
										}
									}

									// Both checks run after the destination side has been undone.
									// They decide whether the origin pending item must be
									// recreated, increased, or treated as an error.
									bExisteHistorico = ExisteHistorico(myCctBEDocumentoTransf, NumLinha);
									bExistePendente = ExistePendente(myCctBEDocumentoTransf, NumLinha, true);

									objlinCctBELinhaTransfEdit1 = myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha);
									// Recomputes the origin document's due date, passing whether
									// history exists and whether this is a remittance.
									ActualizaDataVencDocOrig(bExisteHistorico, bRemessaBancaria, objlinCctBELinhaTransfEdit1.ModuloOrig, objlinCctBELinhaTransfEdit1.TipoDocOrig, objlinCctBELinhaTransfEdit1.NumDocOrigInt, objlinCctBELinhaTransfEdit1.NumPrestacaoOrig, objlinCctBELinhaTransfEdit1.FilialOrig, objlinCctBELinhaTransfEdit1.SerieOrig, objlinCctBELinhaTransfEdit1.NumTransferencia);

									// The proposal-state correction runs only when no origin
									// pending item was found at the expected state.
									if (!bExistePendente)
									{
										//Vamos verificar se houve alteração do estado destino ao anular a transferência de conta do cliente (mediante o estado do fluxo em que a Proposta se encontra), 
										//e se houve então vamos actualizar o registo da Pendente correspondente ao Estado Atual da Proposta de Pagamento.
                                        if (bPropostaPagamento)
                                        {
                                            string State = "", EstadoAtualProposta = "";
                                            // The state the payment proposal currently holds,
                                            // taken from its history.
                                            EstadoAtualProposta = m_objErpBSO.PagamentosRecebimentos.HistoricoPropostaPagamento.DaEstadoAtualProposta(Filial, TipoDoc, Numdoc, strSerie);
                                            State = myCctBEDocumentoTransf.EstadoDestino;
                                            // A blank destination state falls back to the document
                                            // type's default "Estado" attribute.
                                            if(String.IsNullOrWhiteSpace(State))
                                                State = m_objErpBSO.Plataforma.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(TipoDoc, "Estado"));

                                            // Only when the proposal state is known and differs:
                                            // the origin pending row sitting at the proposal state
                                            // is moved to State. ExistePendente is then asked
                                            // again.
                                            if (!string.IsNullOrWhiteSpace(EstadoAtualProposta) && ! EstadoAtualProposta.Equals(State))
                                            {
                                                strQuery = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt(@"  UPDATE  Pendentes   
                                                                        SET     Estado              = @1@
                                                                        WHERE   TipoDoc             = @2@
                                                                        AND     Serie               = @3@
                                                                        AND     NumDocInt           = @4@
                                                                        AND     Modulo              = @5@
                                                                        AND     Filial              = @6@
                                                                        AND     NumPrestacao        = @7@
                                                                        AND     NumTransferencia    = @8@ 
                                                                        AND     Estado              = @9@"
                                                , new object[]{State, objlinCctBELinhaTransfEdit.TipoDocOrig, objlinCctBELinhaTransfEdit.SerieOrig, objlinCctBELinhaTransfEdit.NumDocOrigInt
                                                , objlinCctBELinhaTransfEdit.ModuloOrig, objlinCctBELinhaTransfEdit.FilialOrig
                                                , objlinCctBELinhaTransfEdit.NumPrestacaoOrig, objlinCctBELinhaTransfEdit.NumTransferencia, EstadoAtualProposta});
                                                m_objErpBSO.DSO.ExecuteSQL(strQuery);
                                            }
                                            // Re-checked so that a row just moved is increased
                                            // below instead of being created a second time.
                                            bExistePendente = ExistePendente(myCctBEDocumentoTransf, NumLinha, true);
                                        }
                                    }

									// Without history for the origin line, the else branch throws
									// error 9862 and the whole attempt rolls back.
									if (bExisteHistorico)
									{
										//nao existe uma linha pendente para ser atualizada
										if (bExistePendente == false)
										{
											// The origin pending item is rebuilt from the document
											// line and given the line's own state. It is flagged
											// not in edit mode before being saved through
											// ActualizaPendenteTransferencia.
											myCctBEPendente = CriarObjPendente(myCctBEDocumentoTransf, NumLinha, (int) MoedasTipArred, bRemessaBancaria);
											myCctBEPendente.Estado = objlinCctBELinhaTransf.Estado;
											myCctBEPendente.EmModoEdicao = false;
											m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaPendenteTransferencia(myCctBEPendente, "");
										}
										else
										{
											objlinCctBELinhaTransfEdit2 = myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha);
											// Adds the moved amount back to the existing origin
											// item, keyed by the line's state and its own transfer
											// number.
											m_objErpBSO.PagamentosRecebimentos.Pendentes.IncrementarValorPendente(objlinCctBELinhaTransfEdit2.FilialOrig, objlinCctBELinhaTransfEdit2.ModuloOrig, objlinCctBELinhaTransfEdit2.TipoDocOrig, objlinCctBELinhaTransfEdit2.SerieOrig, objlinCctBELinhaTransfEdit2.NumDocOrigInt, dValorRec, objlinCctBELinhaTransfEdit2.Estado, objlinCctBELinhaTransfEdit2.NumPrestacaoOrig, objlinCctBELinhaTransfEdit2.NumTransferencia);

											if (objlinCctBELinhaTransfEdit2.ValorRetTransfMoedaOrig != 0 || objlinCctBELinhaTransfEdit2.ValorRetGarTransfMoedaOrig != 0)
											{
												if (myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha).CorreccaoMonetaria == 1)
												{
													strQuery = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt("UPDATE Pendentes SET ValorRetencao = ValorRetencao+@1@ , ValorRetencaoPendente = CASE WHEN ABS(ValorRetencaoPendente) > (ABS(ValorRetencaoPendente) - ABS(@2@)) THEN ValorRetencaoPendente+@1@ ELSE ValorRetencaoPendente-(@2@) END , ValorRetencaoGarantia = ValorRetencaoGarantia+@3@, ValorRetencaoGarantiaPendente = CASE WHEN ABS(ValorRetencaoGarantiaPendente) > (ABS(ValorRetencaoGarantiaPendente) - ABS(@4@)) THEN ValorRetencaoGarantiaPendente+@3@ ELSE ValorRetencaoGarantiaPendente-(@4@) END WHERE Filial=@5@ AND Serie=@6@ AND TipoDoc=@7@ AND NumDocint=@8@ AND Modulo=@9@  AND NumPrestacao=@10@ AND NumTransferencia=@11@ AND Estado=@12@", new object[]{objlinCctBELinhaTransfEdit2.ValorRetTransfMoedaOrig, objlinCctBELinhaTransfEdit2.ValorRetTransfMoedaOrig, objlinCctBELinhaTransfEdit2.ValorRetGarTransfMoedaOrig, objlinCctBELinhaTransfEdit2.ValorRetGarTransfMoedaOrig, objlinCctBELinhaTransfEdit2.FilialOrig, objlinCctBELinhaTransfEdit2.SerieOrig, objlinCctBELinhaTransfEdit2.TipoDocOrig, objlinCctBELinhaTransfEdit2.NumDocOrigInt, objlinCctBELinhaTransfEdit2.ModuloOrig, objlinCctBELinhaTransfEdit2.NumPrestacaoOrig, objlinCctBELinhaTransfEdit2.NumTransferencia, objlinCctBELinhaTransfEdit2.Estado});
												}
												else
												{
													strQuery = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt("UPDATE Pendentes SET ValorRetencao = ValorRetencao+@1@ , ValorRetencaoPendente = CASE WHEN ABS(ValorRetencaoPendente) > (ABS(ValorRetencaoPendente) - ABS(@2@)) THEN ValorRetencaoPendente+@1@ ELSE ValorRetencaoPendente-(@2@) END , ValorRetencaoGarantia = ValorRetencaoGarantia+@3@, ValorRetencaoGarantiaPendente = CASE WHEN ABS(ValorRetencaoGarantiaPendente) > (ABS(ValorRetencaoGarantiaPendente) - ABS(@4@)) THEN ValorRetencaoGarantiaPendente+@3@ ELSE ValorRetencaoGarantiaPendente-(@4@) END WHERE Filial=@5@ AND Serie=@6@ AND TipoDoc=@7@ AND NumDocint=@8@ AND Modulo=@9@  AND NumPrestacao=@10@ AND NumTransferencia=@11@ AND Estado=@12@", new object[]{objlinCctBELinhaTransfEdit2.ValorRetencao, objlinCctBELinhaTransfEdit2.ValorRetencao, objlinCctBELinhaTransfEdit2.ValorRetencaoGarantia, objlinCctBELinhaTransfEdit2.ValorRetencaoGarantia, objlinCctBELinhaTransfEdit2.FilialOrig, objlinCctBELinhaTransfEdit2.SerieOrig, objlinCctBELinhaTransfEdit2.TipoDocOrig, objlinCctBELinhaTransfEdit2.NumDocOrigInt, objlinCctBELinhaTransfEdit2.ModuloOrig, objlinCctBELinhaTransfEdit2.NumPrestacaoOrig, objlinCctBELinhaTransfEdit2.NumTransferencia, objlinCctBELinhaTransfEdit2.Estado});
												}
												// Same command set-up as above: timeout reset and
												// enlisted in the current transaction before
												// execution.
												objCommand = m_objErpBSO.DSO.BDAPL.CreateCommand();
												UpgradeHelpers.DB.DbConnectionHelper.ResetCommandTimeOut(objCommand);
												objCommand.CommandText = strQuery;
												UpgradeHelpers.DB.TransactionManager.SetCommandTransaction(objCommand);
												m_objErpBSO.DSO.Plat.Registos.ExecutaComando(objCommand);
											}
											// Restores the debit total on the origin entity using
											// the line's own account type and state. The signs are
											// the reverse of the earlier reversal: nature "C"
											// subtracts here.
											if (FuncoesComunsBS.Documentos.daGereLimiteCredito(objlinCctBELinhaTransfEdit.ModuloOrig, objlinCctBELinhaTransfEdit.TipoDocOrig, objlinCctBELinhaTransfEdit.TipoConta, objlinCctBELinhaTransfEdit.Estado))
											{
												if (FuncoesComunsBS.Entidades.DaNaturezaEntidade(objlinCctBELinhaTransfEdit.TipoEntidadeOrigem, objlinCctBELinhaTransfEdit.EntidadeOrigem) == "C")
												{
													losTotalDebitos = -1 * ValorRec(bRemessaBancaria, myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha));
													FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(objlinCctBELinhaTransfEdit.TipoEntidadeOrigem, objlinCctBELinhaTransfEdit.EntidadeOrigem, ref losTotalDebitos, objlinCctBELinhaTransfEdit.CambioDocOrig, objlinCctBELinhaTransfEdit.CambioMBaseDocOrig, objlinCctBELinhaTransfEdit.CambioMAltDocOrig, false, false);
												}
												else
												{
													losTotalDebitos = ValorRec(bRemessaBancaria, myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha));
													FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(objlinCctBELinhaTransfEdit.TipoEntidadeOrigem, objlinCctBELinhaTransfEdit.EntidadeOrigem, ref losTotalDebitos, objlinCctBELinhaTransfEdit.CambioDocOrig, objlinCctBELinhaTransfEdit.CambioMBaseDocOrig, objlinCctBELinhaTransfEdit.CambioMAltDocOrig, false, false);
												}
											}
										}
									}
									else
									{
										objlinCctBELinhaTransfEdit3 = myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha);
										// Error 3000 with resource text 9862, formatted with the
										// origin document type, number and series. It is thrown
										// inside the try, so the catch rolls back.
										throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSTransferencias.Remove", m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9862, "GCP"), objlinCctBELinhaTransfEdit3.TipoDocOrig, objlinCctBELinhaTransfEdit3.NumDocOrigInt, objlinCctBELinhaTransfEdit3.SerieOrig));
									}
								}
							}
							else
							{
								//Como o documento ainda não tinha sido despachado e por isso o numero de transferência não está atualizado
								//vamos actualizar o numero de transferência com base no idDocumento que é unico
								if (myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha).PendenteGerado == false)
								{
									// The state-not-updated path: the document was not yet
									// dispatched. Amount and transfer number are derived the same
									// way as above, but the destination item is always removed as
									// a generated pending item.
									objlinCctBELinhaTransfEdit4 = myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha);
									dValorRec = ValorRec(bRemessaBancaria, myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha));
									if (myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha).CorreccaoMonetaria == 1)
									{
										dValorRec = STDPriAPIDivisas.TransfMOrigMEsp(dValorRec, myCctBEDocumentoTransf.Cambio, objlinCctBELinhaTransfEdit4.CambioDocOrig, (int) MoedasTipArred);
									}
									// Computed after the amount here. Neither result depends on
									// the other.
									NumTransf = DaNumeroTransferencia(BETempTransf, objlinCctBELinhaTransfEdit4.FilialOrig, objlinCctBELinhaTransfEdit4.TipoDocOrig, objlinCctBELinhaTransfEdit4.SerieOrig, objlinCctBELinhaTransfEdit4.NumDocOrigInt, objlinCctBELinhaTransfEdit4.NumPrestacaoOrig, objlinCctBELinhaTransfEdit4.NumTransferencia);
									if (!Anulacao)
									{
										// Up to three liquidation rows are removed: the origin
										// row, the destination-state row for remittance or
										// proposal types, and the row keyed by the destination
										// entity type.
										m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.RemoveLinhaLiq(Filial, TipoDoc, strSerie, Numdoc, objlinCctBELinhaTransfEdit4.FilialOrig, objlinCctBELinhaTransfEdit4.TipoDocOrig, objlinCctBELinhaTransfEdit4.SerieOrig, objlinCctBELinhaTransfEdit4.NumDocOrigInt, objlinCctBELinhaTransfEdit4.NumTransferencia, objlinCctBELinhaTransfEdit4.TipoEntidadeOrigem, objlinCctBELinhaTransfEdit4.Estado);
										if ((bRemessaBancaria || bPropostaPagamento))
										{
											m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.RemoveLinhaLiq(Filial, TipoDoc, strSerie, Numdoc, objlinCctBELinhaTransfEdit4.FilialOrig, objlinCctBELinhaTransfEdit4.TipoDocOrig, objlinCctBELinhaTransfEdit4.SerieOrig, objlinCctBELinhaTransfEdit4.NumDocOrigInt, NumTransf, objlinCctBELinhaTransfEdit4.TipoEntidadeOrigem, myCctBEDocumentoTransf.EstadoDestino);
										}
										m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.RemoveLinhaLiq(Filial, TipoDoc, strSerie, Numdoc, objlinCctBELinhaTransfEdit4.FilialOrig, objlinCctBELinhaTransfEdit4.TipoDocOrig, objlinCctBELinhaTransfEdit4.SerieOrig, objlinCctBELinhaTransfEdit4.NumDocOrigInt, NumTransf, myCctBEDocumentoTransf.TipoEntidadeDestino, myCctBEDocumentoTransf.EstadoDestino);
									}
									// Unlike the other path, there is no amount comparison. The
									// generated destination item is removed whatever its remaining
									// value.
									m_objErpBSO.PagamentosRecebimentos.Pendentes.RemovePendenteGerado(myCctBEDocumentoTransf.Filial, myCctBEDocumentoTransf.Tipodoc, myCctBEDocumentoTransf.Serie, Convert.ToInt32(Double.Parse(myCctBEDocumentoTransf.NumDoc)), objlinCctBELinhaTransfEdit4.FilialOrig, objlinCctBELinhaTransfEdit4.ModuloOrig, objlinCctBELinhaTransfEdit4.TipoDocOrig, objlinCctBELinhaTransfEdit4.SerieOrig, objlinCctBELinhaTransfEdit4.NumDocOrigInt, myCctBEDocumentoTransf.EstadoDestino, NumTransf, objlinCctBELinhaTransfEdit4.NumPrestacaoOrig);

									// From here on, the steps match the state-updated path: check
									// history and origin pending, fix the due date, then recreate
									// or increase the origin item.
									bExisteHistorico = ExisteHistorico(myCctBEDocumentoTransf, NumLinha);
									bExistePendente = ExistePendente(myCctBEDocumentoTransf, NumLinha, true);

									objlinCctBELinhaTransfEdit5 = myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha);
									ActualizaDataVencDocOrig(bExisteHistorico, bRemessaBancaria, objlinCctBELinhaTransfEdit5.ModuloOrig, objlinCctBELinhaTransfEdit5.TipoDocOrig, objlinCctBELinhaTransfEdit5.NumDocOrigInt, objlinCctBELinhaTransfEdit5.NumPrestacaoOrig, objlinCctBELinhaTransfEdit5.FilialOrig, objlinCctBELinhaTransfEdit5.SerieOrig, objlinCctBELinhaTransfEdit5.NumTransferencia);

									if (bExisteHistorico)
									{
										//nao existe uma linha pendente para ser atualizada
										if (bExistePendente == false)
										{
											// Rebuilds the missing origin item with the line's own
											// state, as in the other path.
											myCctBEPendente = CriarObjPendente(myCctBEDocumentoTransf, NumLinha, (int) MoedasTipArred, bRemessaBancaria);
											myCctBEPendente.Estado = objlinCctBELinhaTransf.Estado;
											myCctBEPendente.EmModoEdicao = false;
											m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaPendenteTransferencia(myCctBEPendente, "");
										}
										else
										{
											objlinCctBELinhaTransfEdit6 = myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha);
											// Adds dValorRec back to the origin item, which may be
											// the converted value when monetary correction
											// applies.
											m_objErpBSO.PagamentosRecebimentos.Pendentes.IncrementarValorPendente(objlinCctBELinhaTransfEdit6.FilialOrig, objlinCctBELinhaTransfEdit6.ModuloOrig, objlinCctBELinhaTransfEdit6.TipoDocOrig, objlinCctBELinhaTransfEdit6.SerieOrig, objlinCctBELinhaTransfEdit6.NumDocOrigInt, dValorRec, objlinCctBELinhaTransfEdit6.Estado, objlinCctBELinhaTransfEdit6.NumPrestacaoOrig, objlinCctBELinhaTransfEdit6.NumTransferencia);

											if (objlinCctBELinhaTransfEdit6.ValorRetTransfMoedaOrig != 0 || objlinCctBELinhaTransfEdit6.ValorRetGarTransfMoedaOrig != 0)
											{
												if (myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha).CorreccaoMonetaria == 1)
												{
													// Adds the retention back using the same CASE as
													// above, so the pending retention rises by the
													// line's value.
													strQuery = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt("UPDATE Pendentes SET ValorRetencao = ValorRetencao+@1@ , ValorRetencaoPendente = CASE WHEN ABS(ValorRetencaoPendente) > (ABS(ValorRetencaoPendente) - ABS(@2@)) THEN ValorRetencaoPendente+@1@ ELSE ValorRetencaoPendente-(@2@) END , ValorRetencaoGarantia = ValorRetencaoGarantia+@3@, ValorRetencaoGarantiaPendente = CASE WHEN ABS(ValorRetencaoGarantiaPendente) > (ABS(ValorRetencaoGarantiaPendente) - ABS(@4@)) THEN ValorRetencaoGarantiaPendente+@3@ ELSE ValorRetencaoGarantiaPendente-(@4@) END WHERE Filial=@5@ AND Serie=@6@ AND TipoDoc=@7@ AND NumDocint=@8@ AND Modulo=@9@  AND NumPrestacao=@10@ AND NumTransferencia=@11@ AND Estado=@12@", new object[]{objlinCctBELinhaTransfEdit6.ValorRetTransfMoedaOrig, objlinCctBELinhaTransfEdit6.ValorRetTransfMoedaOrig, objlinCctBELinhaTransfEdit6.ValorRetGarTransfMoedaOrig, objlinCctBELinhaTransfEdit6.ValorRetGarTransfMoedaOrig, objlinCctBELinhaTransfEdit6.FilialOrig, objlinCctBELinhaTransfEdit6.SerieOrig, objlinCctBELinhaTransfEdit6.TipoDocOrig, objlinCctBELinhaTransfEdit6.NumDocOrigInt, objlinCctBELinhaTransfEdit6.ModuloOrig, objlinCctBELinhaTransfEdit6.NumPrestacaoOrig, objlinCctBELinhaTransfEdit6.NumTransferencia, objlinCctBELinhaTransfEdit6.Estado});
												}
												else
												{
													strQuery = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt("UPDATE Pendentes SET ValorRetencao = ValorRetencao+@1@ , ValorRetencaoPendente = CASE WHEN ABS(ValorRetencaoPendente) > (ABS(ValorRetencaoPendente) - ABS(@2@)) THEN ValorRetencaoPendente+@1@ ELSE ValorRetencaoPendente-(@2@) END , ValorRetencaoGarantia = ValorRetencaoGarantia+@3@, ValorRetencaoGarantiaPendente = CASE WHEN ABS(ValorRetencaoGarantiaPendente) > (ABS(ValorRetencaoGarantiaPendente) - ABS(@4@)) THEN ValorRetencaoGarantiaPendente+@3@ ELSE ValorRetencaoGarantiaPendente-(@4@) END WHERE Filial=@5@ AND Serie=@6@ AND TipoDoc=@7@ AND NumDocint=@8@ AND Modulo=@9@  AND NumPrestacao=@10@ AND NumTransferencia=@11@ AND Estado=@12@", new object[]{objlinCctBELinhaTransfEdit6.ValorRetencao, objlinCctBELinhaTransfEdit6.ValorRetencao, objlinCctBELinhaTransfEdit6.ValorRetencaoGarantia, objlinCctBELinhaTransfEdit6.ValorRetencaoGarantia, objlinCctBELinhaTransfEdit6.FilialOrig, objlinCctBELinhaTransfEdit6.SerieOrig, objlinCctBELinhaTransfEdit6.TipoDocOrig, objlinCctBELinhaTransfEdit6.NumDocOrigInt, objlinCctBELinhaTransfEdit6.ModuloOrig, objlinCctBELinhaTransfEdit6.NumPrestacaoOrig, objlinCctBELinhaTransfEdit6.NumTransferencia, objlinCctBELinhaTransfEdit6.Estado});
												}
												objCommand = m_objErpBSO.DSO.BDAPL.CreateCommand();
												UpgradeHelpers.DB.DbConnectionHelper.ResetCommandTimeOut(objCommand);
												objCommand.CommandText = strQuery;
												UpgradeHelpers.DB.TransactionManager.SetCommandTransaction(objCommand);
												m_objErpBSO.DSO.Plat.Registos.ExecutaComando(objCommand);
											}
											// Restores the origin entity's debit total,
											// subtracting for nature "C" and adding otherwise.
											if (FuncoesComunsBS.Documentos.daGereLimiteCredito(objlinCctBELinhaTransfEdit6.ModuloOrig, objlinCctBELinhaTransfEdit6.TipoDocOrig, objlinCctBELinhaTransfEdit6.TipoConta, objlinCctBELinhaTransfEdit6.Estado))
											{
												if (FuncoesComunsBS.Entidades.DaNaturezaEntidade(objlinCctBELinhaTransfEdit6.TipoEntidadeOrigem, objlinCctBELinhaTransfEdit6.EntidadeOrigem) == "C")
												{
													losTotalDebitos = -1 * ValorRec(bRemessaBancaria, myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha));
													FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(objlinCctBELinhaTransfEdit6.TipoEntidadeOrigem, objlinCctBELinhaTransfEdit6.EntidadeOrigem, ref losTotalDebitos, objlinCctBELinhaTransfEdit6.CambioDocOrig, objlinCctBELinhaTransfEdit6.CambioMBaseDocOrig, objlinCctBELinhaTransfEdit6.CambioMAltDocOrig, false, false);
												}
												else
												{
													losTotalDebitos = ValorRec(bRemessaBancaria, myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha));
													FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(objlinCctBELinhaTransfEdit6.TipoEntidadeOrigem, objlinCctBELinhaTransfEdit6.EntidadeOrigem, ref losTotalDebitos, objlinCctBELinhaTransfEdit6.CambioDocOrig, objlinCctBELinhaTransfEdit6.CambioMBaseDocOrig, objlinCctBELinhaTransfEdit6.CambioMAltDocOrig, false, false);
												}
											}
										}
									}
									else
									{
										objlinCctBELinhaTransfEdit7 = myCctBEDocumentoTransf.DocumentosTransferir.GetEdita(NumLinha);
										// Same error 9862 as the other path, formatted from the
										// current line's origin key.
										throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSTransferencias.Remove", m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9862, "GCP"), objlinCctBELinhaTransfEdit7.TipoDocOrig, objlinCctBELinhaTransfEdit7.NumDocOrigInt, objlinCctBELinhaTransfEdit7.SerieOrig));
									}
								}
								else
								{
									//Desfazer a assumpção das pendências quando não foi registada a respectiva tranasferência
									string tmp_query = "";
                                    // For a line already marked PendenteGerado before dispatch,
                                    // IdMovCBLOrig is cleared on all liquidation lines of this
                                    // document's header. This applies only when the header is
                                    // flagged both Anulado and Estorno and has a module "M"
                                    // history row.
                                    tmp_query = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt(@"   UPDATE  L
                                            SET     L.IdMovCBLOrig = NULL
                                            FROM        CabLiq              C
                                            INNER JOIN  LinhasLiq           L ON C.Id = L.IdCabLiq
                                            INNER JOIN  Historico           H on c.Id = H.IdDoc AND H.Modulo = 'M'
                                            WHERE   C.TipoDoc   = @1@
                                            AND     C.Serie     = @2@
                                            AND     C.NumDoc    = @3@
                                            AND     C.Filial    = @4@
                                            AND		C.Anulado	= 1 
                                            AND		C.Estorno	= 1", new object[]{TipoDoc, strSerie, Numdoc, Filial});
									// Repeats for every such line, with the same parameters each
									// time.
									m_objErpBSO.DSO.ExecuteSQL(tmp_query);
                                }
                            }
                            // Advances for every line, skipped ones included, keeping GetEdita
                            // aligned with the foreach.
                            NumLinha = NumLinha + 1;
						}

						// The clone is needed only for transfer-number lookups inside the loop.
						BETempTransf = null;

						// Header, history and numerator are touched only on a plain removal; an
						// annulment keeps them.
						if (! Anulacao)
						{
							// NumDoc goes through Double.Parse and Convert.ToInt32, so text such
							// as "12.0" is also accepted here.
							m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.RemoveCabLiq(myCctBEDocumentoTransf.Filial, myCctBEDocumentoTransf.Tipodoc, myCctBEDocumentoTransf.Serie, Convert.ToInt32(Double.Parse(myCctBEDocumentoTransf.NumDoc)));
							m_objErpBSO.PagamentosRecebimentos.Historico.RemoveDocsGerados(myCctBEDocumentoTransf.ID);

							// The numerator date becomes the date of the settlement numbered just
							// before this one. For number 1, the series' initial date is used
							// instead.
							if (Numdoc > 1)
							{
								//A data do novo ciclo ira ser a data da ultima liquidacao
                                dataBase = m_objErpBSO.DSO.Plat.Utils.FData(m_objErpBSO.PagamentosRecebimentos.Liquidacoes.DaValorAtributo(TipoDoc, Numdoc - 1, Filial, strSerie, "DataDoc"));
                            }
							else
							{
                                dataBase = m_objErpBSO.DSO.Plat.Utils.FData(m_objErpBSO.Base.Series.DaValorAtributo("M", TipoDoc, strSerie, "DataInicial"));
                            }

                            // The numerator rolls back only when this was the last number issued.
                            // For example, with Numdoc 7 and next number 8, it is set to 6 so 7
                            // can be reused; otherwise the gap stays.
                            if (m_objErpBSO.DSO.Base.Series.ProximoNumero("M", TipoDoc, strSerie, false) == Numdoc + 1)
							{
								m_objErpBSO.DSO.Base.Series.ActualizaNumerador("M", TipoDoc, strSerie, Numdoc - 1, dataBase);
							}

							// Records the removal of this CabLiq ID with the branch (Filiais)
							// service.
							m_objErpBSO.Base.Filiais.RegistaRemocao("CabLiq", myCctBEDocumentoTransf.ID);
						}
						bResult = true;
					}
					else
					{
						bResult = false;
						// The throw sends control to the catch, which rolls back and rethrows
						// unless a lock error is detected.
						throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_CctBSTransferencias.Remove", strMsgErro);
					}

					// The commit happens before DepoisDeAnular fires, so handlers see the removal
					// already committed.
					m_objErpBSO.TerminaTransaccao();
					m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnular", Filial, TipoDoc, strSerie, Numdoc, StrAviso);
                }
                catch
				{
					// Every failure, including validation errors, undoes the whole transaction
					// first.
					m_objErpBSO.DesfazTransaccao();
					// A lock error restarts the attempt from the top, event included. Any other
					// error is rethrown with its original stack.
					if (!m_objErpBSO.VerificaErroLock())
					{
						bResult = false;
						BETempTransf = null;
						throw;
					}
					else
					{
						continue;
					}
				}
				// Reached only after TerminaTransaccao succeeds, ending the retry loop.
				break;
			}

			return bResult;
		}
		#endregion
	}

}
