/*
 * Saves a transfer document of pending items inside one database transaction, and retries the
 * whole save when a lock error occurs before the commit. Each attempt fires the before-save
 * extensibility event and opens the transaction. It then locks related records, fills defaulted
 * header fields and numbering, and removes the stored copy when editing. After validation it
 * writes the header, negated history rows, and each line with its pending-item adjustment, then
 * updates the series numerator and project state. After the commit it fires the after-save event
 * and records the elapsed time.
 */
using System;
using UpgradeHelpers.DB;
using System.Collections.Generic;
using VB = Microsoft.VisualBasic;
using System.Data.Common;
using System.Diagnostics;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;

namespace CctBS100
{
	/// <summary>
	/// Classe de negócio das Transferências, derivada de BaseService.
	/// </summary>
	public partial class CctBSTransferencias : CctBSBaseService, ICctBS100.ICctBSTransferencias
	{
		/// <summary>
		/// Grava a transferência
		/// </summary>
		/// <param name="DocTransferencia">Transferência a gravar</param>
		/// <param name="StrAviso">Avisos devolvidos pelos eventos de extensibilidade</param>
		public void Actualiza(CctBE100.CctBEDocumentoTransf DocTransferencia, string StrAviso = "")
		{
			CctBE100.CctBELinhaTransf LinhaTransf = null;
			CctBE100.CctBEPendente TmpPendAux = null;
			string msgErrNAudit = "";
			double ValorPendente = 0;
			double ValorTransf = 0;
			TLinhaAgregada[] LinhasAgreg = null;
			TipoTransferencia EstadoEntidadePendente = 0;
			string LstrSql = "";
			double NovoValorPendente = 0;
			BasBE100.BasBEMoeda objTmpMoeda = null;
			STDPriAPIDivisas.MOEDASTipoArred iDecArr = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
			// Captured once because an attempt that reaches the edit branch clears EmModoEdicao;
			// each retry restores it from here so the stored copy is removed again.
			bool EmModoEdicaoOriginal = DocTransferencia.EmModoEdicao;
			bool Gravado = false;

			while(true)
			{
				try
				{
					// Restores the caller's edit flag before every attempt, including retries.
					DocTransferencia.EmModoEdicao = EmModoEdicaoOriginal;
					Stopwatch StopWatch = new Stopwatch();
					StopWatch.Start();

					//Evento
					using (ExtensibilityService.ExtensibilityResult extensibilityResult = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", new dynamic[] { DocTransferencia, StrAviso }))
					{
						if (extensibilityResult.IsSuccess())
						{
							// A successful event replaces StrAviso with its strAvisos, which is
							// null when the result is null; the after-save event receives this
							// value.
							StrAviso = extensibilityResult.Result?.strAvisos;
						}
					}
					// The before-save event above runs outside the transaction, so anything it
					// writes is not rolled back by DesfazTransaccao.
					m_objErpBSO.IniciaTransaccao();

					FuncoesComunsBS.Documentos.BloqueiaRegistosDocumentoLiquidacaoTransferencia(DocTransferencia);
					CalculaCambioMedio(DocTransferencia);

					if (VB.Strings.Len(DocTransferencia.TipoLancamento) == 0)
					{
						DocTransferencia.TipoLancamento = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Series.DaValorAtributo(DocTransferencia.Modulo, DocTransferencia.Tipodoc, DocTransferencia.Serie, "TipoLancamento"));
					}
					if (VB.Strings.Len(DocTransferencia.Filial) == 0)
					{
						DocTransferencia.Filial = m_objErpBSO.Base.Filiais.CodigoFilial;
					}
					// DateTime.FromOADate(0) is the OLE zero date (30 Dec 1899), used here as the
					// "not set" marker.
					if (DocTransferencia.DataUltimaActualizacao == DateTime.FromOADate(0))
					{
						DocTransferencia.DataUltimaActualizacao = DateTime.Now;
					}

					if (!DocTransferencia.EmModoEdicao)
					{
						if (DocTransferencia.Filial == m_objErpBSO.Base.Filiais.CodigoFilial)
						{
							// A new number is drawn only for documents of the current branch, and
							// only when NumDoc reads as 0 or the series attribute
							// NumeracaoAutomatica for module "M" is non-zero; otherwise the number
							// supplied by the caller is kept.
							if (m_objErpBSO.DSO.Plat.Utils.FInt(DocTransferencia.NumDoc) == 0 || m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Series.DaValorAtributo("M", DocTransferencia.Tipodoc, DocTransferencia.Serie, "NumeracaoAutomatica")) != 0)
							{
								DocTransferencia.NumDoc = m_objErpBSO.Base.Series.ProximoNumero(DocTransferencia.Modulo, DocTransferencia.Tipodoc, DocTransferencia.Serie, true).ToString();
							}
						}
					}
					else
					{
						// An edit is saved as delete-then-insert: the stored document is removed
						// and the flag cleared, so later checks treat it as new. NumDoc must parse
						// as a number; "12" gives 12, and a non-numeric value throws into the
						// catch, which rethrows it because it is not a lock error.
						this.Remove(DocTransferencia.Filial, DocTransferencia.Tipodoc, DocTransferencia.Serie, Convert.ToInt32(double.Parse(DocTransferencia.NumDoc)), "");
						DocTransferencia.EmModoEdicao = false;
					}

					LinhaTransf = null;
					if (ValidaActualizacao(DocTransferencia, ref msgErrNAudit))
					{
						DocTransferencia.DifCambio = 0;
						DocTransferencia.DifArredondamento = 0;
						// An existing ID is kept, so a re-saved edit reuses its identifier.
						if (!DocTransferencia.EmModoEdicao && VB.Strings.Len(DocTransferencia.ID) == 0)
						{ //Add transferencia
							DocTransferencia.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
						}

						//a obra da transferencia tem de ser a mesma da liquidacao sobre a qual está a ser efectuada a transferencia
						int CountI = DocTransferencia.DocumentosTransferir.NumItens;
						// IDObra ends up as the common project of all lines, or empty if any line
						// differs; for example A, A, B gives "". With no lines IDObra is left
						// unchanged.
						for (int Cont = 1; Cont <= CountI; Cont++)
						{
							//1ª iteração da ciclo, passa a obra a da tranferencia a obra da 1ª linha
							if (Cont == 1)
							{
								DocTransferencia.IDObra = DocTransferencia.DocumentosTransferir.GetEdita(Cont).IDObra;
							}
							else
							{
								if (DocTransferencia.IDObra != DocTransferencia.DocumentosTransferir.GetEdita(Cont).IDObra)
								{
									DocTransferencia.IDObra = "";
									break;
								}
							}
						}

						// A value of FolhaVenc above zero forces a state transfer; otherwise the
						// class field mTipoTransf decides.
						if (DocTransferencia.FolhaVenc > 0)
						{
							DocTransferencia.TransferenciaEstado = true;
						}
						else
						{
							DocTransferencia.TransferenciaEstado = mTipoTransf == TipoTransferencia.TpTransfEstado;
						}

						m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.GravaCabLiq(DocTransferencia);

						//Nas mudancas de estado || tem de ser inseridos registos a negativo no historico
						AgregaLinhasTransf(DocTransferencia, ref LinhasAgreg);
						// The loop starts at index 1, so element 0 of LinhasAgreg is never used.
						// Each aggregated total is negated before it is written to history, so 150
						// becomes -150.
						for (int Cont = 1; Cont <= LinhasAgreg.GetUpperBound(0); Cont++)
						{
							LinhasAgreg[Cont].TotalRecebido = -1 * LinhasAgreg[Cont].TotalRecebido;
							GravaDocHistorico(DocTransferencia, true, LinhasAgreg[Cont], DocTransferencia.TipoTerceiroDestino);
						}
						if (LinhasAgreg != null)
						{
							// Resets the elements to their defaults once the history rows are
							// written; the array itself is kept.
							Array.Clear(LinhasAgreg, 0, LinhasAgreg.Length);
						}

						CountI = DocTransferencia.DocumentosTransferir.NumItens;
						for (int Cont = 1; Cont <= CountI; Cont++)
						{
							LinhaTransf = DocTransferencia.DocumentosTransferir.GetEdita(Cont);
							// Loads the pending item this line transfers, copies its account type,
							// currency and rates onto the line, and keeps its current
							// ValorPendente for the total-or-partial test below.
							TmpPendAux = m_objErpBSO.PagamentosRecebimentos.Pendentes.EditaPendenteEstado(LinhaTransf.FilialOrig, LinhaTransf.ModuloOrig, LinhaTransf.TipoDocOrig, LinhaTransf.SerieOrig, LinhaTransf.NumDocOrigInt, LinhaTransf.Estado, LinhaTransf.NumTransferencia, LinhaTransf.NumPrestacaoOrig);

							LinhaTransf.TipoConta = TmpPendAux.TipoConta;
							LinhaTransf.MoedaDocOrig = TmpPendAux.Moeda;
							LinhaTransf.CambioDocOrig = TmpPendAux.Cambio;
							LinhaTransf.CambioMAltDocOrig = TmpPendAux.CambioMAlt;
							LinhaTransf.CambioMBaseDocOrig = TmpPendAux.CambioMBase;
							LinhaTransf.MoedaDaUEMDocOrig = TmpPendAux.MoedaDaUEM;

							ValorPendente = TmpPendAux.ValorPendente;
							TmpPendAux = null;

							// The account type passed to DaTipoTransferencia is the origin's when
							// ManterTipoContaOrigem is set, otherwise the destination's. The line
							// transfers the entity only when the result is TpTransfEntidade.
							if (DocTransferencia.ManterTipoContaOrigem)
							{
								EstadoEntidadePendente = DaTipoTransferencia(LinhaTransf, DocTransferencia.EstadoDestino, DocTransferencia.TipoEntidadeDestino, DocTransferencia.EntidadeDestino, LinhaTransf.TipoConta, DocTransferencia.MantemEntidadePendentes, DocTransferencia.TipoTerceiroDestino);
							}
							else
							{
								EstadoEntidadePendente = DaTipoTransferencia(LinhaTransf, DocTransferencia.EstadoDestino, DocTransferencia.TipoEntidadeDestino, DocTransferencia.EntidadeDestino, DocTransferencia.TipoContaDestino, DocTransferencia.MantemEntidadePendentes, DocTransferencia.TipoTerceiroDestino);
							}
							LinhaTransf.TransfereEntidade = EstadoEntidadePendente == TipoTransferencia.TpTransfEntidade;

							GravaLinhaLiq(DocTransferencia, Cont);

							if (m_objErpBSO.PagamentosRecebimentos.Params.TrataLiquidacoesPorDetalhe)
							{
								ActualizaDetalheTrans(DocTransferencia, LinhaTransf);
							}

							objTmpMoeda = m_objErpBSO.Base.Moedas.Edita(DocTransferencia.Moeda);
							// The rounding mode comes from the transfer document's currency and is
							// read again for every line.
							iDecArr = (STDPriAPIDivisas.MOEDASTipoArred)objTmpMoeda.DecArredonda;
							objTmpMoeda = null;

							if (LinhaTransf.CorreccaoMonetaria == 1)
							{
								// With monetary correction, the absolute received value is
								// converted from the transfer rate to the origin document's rate
								// before it is compared with the pending amount.
								ValorTransf = STDPriAPIDivisas.TransfMOrigMEsp(Math.Abs(LinhaTransf.ValorRec), DocTransferencia.Cambio, LinhaTransf.CambioDocOrig, (int)iDecArr);
							}
							else
							{
								ValorTransf = Math.Abs(LinhaTransf.ValorRec);
							}

							//factorNatureza do documento
							int controloModuloOrig = -1;
							int factorNaturezaModuloOrig = FuncoesComunsDS.FuncoesUtilsDS.DaFactorNaturezaDoc(LinhaTransf.ModuloOrig, LinhaTransf.TipoDocOrig, ref controloModuloOrig, LinhaTransf.IdMovCBLOrig);

							// Both sides are rounded with the same mode before comparing. For
							// example, pending -100.00 with 100.00 transferred are equal, so the
							// pending item is removed entirely.
							if (PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(Math.Abs(ValorPendente), (short)iDecArr) == PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(ValorTransf, (short)iDecArr))
							{
								//caso total
								m_objErpBSO.PagamentosRecebimentos.Pendentes.RemovePendente(LinhaTransf.FilialOrig, LinhaTransf.ModuloOrig, LinhaTransf.TipoDocOrig, LinhaTransf.SerieOrig, LinhaTransf.NumDocOrigInt, LinhaTransf.Estado, LinhaTransf.NumTransferencia, LinhaTransf.NumPrestacaoOrig);
							}
							else
							{
								//caso parcial
								NovoValorPendente = Math.Abs(ValorPendente) - ValorTransf;
								if (ValorPendente < 0)
								{
									NovoValorPendente = -1 * NovoValorPendente;
								}
								NovoValorPendente = factorNaturezaModuloOrig * NovoValorPendente;
								m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaValorPendente(LinhaTransf.FilialOrig, LinhaTransf.ModuloOrig, LinhaTransf.TipoDocOrig, LinhaTransf.SerieOrig, LinhaTransf.NumDocOrigInt, LinhaTransf.Estado, LinhaTransf.NumTransferencia, LinhaTransf.NumPrestacaoOrig, NovoValorPendente);

								//Necessário actualizar o Valor Pendente das retenções em Transferência Parciais
								if (LinhaTransf.ValorRetTransfMoedaOrig != 0 || LinhaTransf.ValorRetGarTransfMoedaOrig != 0)
								{
									if (LinhaTransf.CorreccaoMonetaria == 1)
									{
										LstrSql = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt("UPDATE Pendentes SET ValorRetencao = ValorRetencao-(@1@) , ValorRetencaoPendente = ValorRetencaoPendente-(@2@), ValorRetencaoGarantia = ValorRetencaoGarantia-(@3@), ValorRetencaoGarantiaPendente = ValorRetencaoGarantiaPendente-(@4@) WHERE Filial=@5@ AND Serie=@6@ AND TipoDoc=@7@ AND NumDocint=@8@ AND Modulo=@9@  AND NumPrestacao=@10@ AND NumTransferencia=@11@ AND Estado=@12@", LinhaTransf.ValorRetTransfMoedaOrig, LinhaTransf.ValorRetTransfMoedaOrig, LinhaTransf.ValorRetGarTransfMoedaOrig, LinhaTransf.ValorRetGarTransfMoedaOrig, LinhaTransf.FilialOrig, LinhaTransf.SerieOrig, LinhaTransf.TipoDocOrig, LinhaTransf.NumDocOrigInt, LinhaTransf.ModuloOrig, LinhaTransf.NumPrestacaoOrig, LinhaTransf.NumTransferencia, LinhaTransf.Estado);
									}
									else
									{
										LstrSql = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt("UPDATE Pendentes SET ValorRetencao = ValorRetencao-(@1@) , ValorRetencaoPendente = ValorRetencaoPendente-(@2@), ValorRetencaoGarantia = ValorRetencaoGarantia-(@3@), ValorRetencaoGarantiaPendente = ValorRetencaoGarantiaPendente-(@4@) WHERE Filial=@5@ AND Serie=@6@ AND TipoDoc=@7@ AND NumDocint=@8@ AND Modulo=@9@  AND NumPrestacao=@10@ AND NumTransferencia=@11@ AND Estado=@12@", LinhaTransf.ValorRetencao, LinhaTransf.ValorRetencao, LinhaTransf.ValorRetencaoGarantia, LinhaTransf.ValorRetencaoGarantia, LinhaTransf.FilialOrig, LinhaTransf.SerieOrig, LinhaTransf.TipoDocOrig, LinhaTransf.NumDocOrigInt, LinhaTransf.ModuloOrig, LinhaTransf.NumPrestacaoOrig, LinhaTransf.NumTransferencia, LinhaTransf.Estado);
									}
									System.Data.Common.DbCommand dbCommand1 = null;
									dbCommand1 = m_objErpBSO.DSO.BDAPL.CreateCommand();
									UpgradeHelpers.DB.DbConnectionHelper.ResetCommandTimeOut(dbCommand1);
									dbCommand1.CommandText = LstrSql;
									// Binds the command to the open transaction so the retention
									// update rolls back with the rest of the save.
									UpgradeHelpers.DB.TransactionManager.SetCommandTransaction(dbCommand1);
									m_objErpBSO.DSO.Plat.Registos.ExecutaComando(dbCommand1);
								}

							}

							if (FuncoesComunsBS.Documentos.daGereLimiteCredito(LinhaTransf.ModuloOrig, LinhaTransf.TipoDocOrig, LinhaTransf.TipoConta, LinhaTransf.Estado))
							{
								// For entities of nature "C" the received value is applied with
								// its own sign; for any other nature it is negated. Copies are
								// used because the value is passed by reference.
								if (FuncoesComunsBS.Entidades.DaNaturezaEntidade(LinhaTransf.TipoEntidadeOrigem, LinhaTransf.EntidadeOrigem) == "C")
								{
									double ValorTransf2 = LinhaTransf.ValorRec;
									FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(LinhaTransf.TipoEntidadeOrigem, LinhaTransf.EntidadeOrigem, ref ValorTransf2, LinhaTransf.CambioDocOrig, LinhaTransf.CambioMBaseDocOrig, LinhaTransf.CambioMAltDocOrig, false, false);
								}
								else
								{
									double ValorTransf3 = -1 * LinhaTransf.ValorRec;
									FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(LinhaTransf.TipoEntidadeOrigem, LinhaTransf.EntidadeOrigem, ref ValorTransf3, LinhaTransf.CambioDocOrig, LinhaTransf.CambioMBaseDocOrig, LinhaTransf.CambioMAltDocOrig, false, false);
								}
							}

							// The pending item and the non-pending line record are written only
							// after the pending adjustments above.
							GravaPendente(DocTransferencia, Cont, (int)iDecArr);
							GravaLinhaLiqNPendente(DocTransferencia, Cont);
						}

						//Actualiza o numerador Disponivel
						if (m_objErpBSO.DSO.Plat.Utils.FDbl(m_objErpBSO.Base.Series.DaValorAtributo(DocTransferencia.Modulo, DocTransferencia.Tipodoc, DocTransferencia.Serie, "Numerador")) < Convert.ToInt32(double.Parse(DocTransferencia.NumDoc)))
						{
							m_objErpBSO.Base.Series.ActualizaNumerador(DocTransferencia.Modulo, DocTransferencia.Tipodoc, DocTransferencia.Serie, Convert.ToInt32(double.Parse(DocTransferencia.NumDoc)), DocTransferencia.DataDoc);
						}

						//Chamada de Procedimentos Concluir do Projecto Base
						if (m_objErpBSO.Projectos.Licenca.Projectos.Base)
						{
							if (VB.Strings.Len(DocTransferencia.IDObra) > 0)
							{
								// Because an edit clears EmModoEdicao earlier in the attempt,
								// edited documents also reach this transition; it runs only when
								// every line shares one project.
								if (!DocTransferencia.EmModoEdicao)
								{
									m_objErpBSO.Projectos.Projectos.TransitaEstadoId(DocTransferencia.IDObra, "M", DocTransferencia.Tipodoc, DocTransferencia.Serie, m_objErpBSO.DSO.Plat.Utils.FStr(DocTransferencia.NumDoc));
								}
							}
						}
					}
					else
					{
						//funcao|parametro
						throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_CctBSTransferencias.Actualiza", msgErrNAudit);
					}

					m_objErpBSO.TerminaTransaccao();
					// Set right after the commit so that failures in the after-save event or the
					// performance tracking are rethrown rather than retried.
					Gravado = true;

					//Evento
					using (ExtensibilityService.ExtensibilityResult extensibilityResult = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", new dynamic[] { DocTransferencia, StrAviso }))
					{
						if (extensibilityResult.IsSuccess())
						{
							StrAviso = extensibilityResult.Result?.strAvisos;
						}
					}

					// Garantir que assim que o documento é criado, o timestamp fica registado 
					StopWatch.Stop();
					// The elapsed time covers the whole successful attempt from its start,
					// including the before-save event, but not earlier failed attempts.
					m_objErpBSO.Base.FuncoesGlobais.TrackEventPerformance("CCT", "5 - BSTransferencias.Actualiza", StopWatch.ElapsedMilliseconds, DocTransferencia);

				}
				catch (Exception excep)
				{
					msgErrNAudit = excep.Message;
					// The Visual Basic error number is used unless the exception carries its own
					// ErrorNumber.
					int NumErro = VB.Information.Err().Number;

					if (excep is Primavera.Platform.Exceptions.ExpectedException)
					{
						NumErro = ((Primavera.Platform.Exceptions.ExpectedException)excep).ErrorNumber;
					}

					// Every failure rolls back the transaction. Lock errors before the commit retry the
					// whole save from the start, including the before-save event and numbering; any
					// other error, and any error after the commit, is rethrown.
					m_objErpBSO.DesfazTransaccao();

					// The rethrown exception keeps the original message and number but reports
					// "_GcpDSDocTransferencia.Actualiza" as its source.
					if (Gravado || !m_objErpBSO.VerificaErroLock())
					{
						//funcao|parametro
						throw new Primavera.Platform.Exceptions.ExpectedException(NumErro, "_GcpDSDocTransferencia.Actualiza", msgErrNAudit);
					}
					continue;
				}
				// Reached only after a successful attempt; a retried lock error skips it through
				// continue.
				break;
			}
		}
	}
}
