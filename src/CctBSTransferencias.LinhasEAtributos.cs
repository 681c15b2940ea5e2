/*
 * Validates transfer documents that move current-account pendings and maintains their lines and
 * attributes. ValidaActualizacaoLinhas runs every check on each transfer line, adds a localized
 * message to StrErro for each failure and sets the shared field mTipoTransf, so its value after
 * the call depends on the lines. AdicionaLinha loads a pending by its key and picks an exchange
 * rate. It then builds a line through SugereTransferencia and inserts it into the document. The
 * attribute reads and writes hand off to the data layer, and each write runs in a transaction that
 * is retried while VerificaErroLock reports a lock error.
 */
using System;
using Microsoft.VisualBasic;
using Primavera.Platform.Collections;
using Primavera.Platform.Exceptions;
using StdPlatBS100;
using BasBE100;
using StdBE100;
using CctBE100;
using CmpBE100;
using InvBE100;
using ErpBS100;
using RhpBE100;
using FuncoesComuns100;

namespace CctBS100
{
	public partial class CctBSTransferencias:CctBSBaseService, ICctBS100.ICctBSTransferencias
	{
		
		/// <summary>
		/// Returns false and adds a formatted message when the destination account type has no such
		/// state. StrErro is only appended to, so the caller collects messages from several checks
		/// in one string.
		/// </summary>
		private bool ValidaEstadoDestino(string TipoContaDestino, string EstadoDestino, ref string StrErro)
		{
			bool functionReturnValue = false;
			functionReturnValue = true;
			if ( ! m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.ExisteEstado(TipoContaDestino, EstadoDestino)))
			{
				functionReturnValue = false;
				StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9961, "GCP"), EstadoDestino, TipoContaDestino) + Environment.NewLine;
			}
			return functionReturnValue;
		}
		
		/// <summary>
		/// Does not stop at the first failure: each failed check sets the result to false and adds
		/// its own message, so one call reports every problem on every line. Most messages start
		/// with the line label built from resource 2791 and the 1-based line index. It also writes
		/// mTipoTransf, once per line and again after the loop.
		/// </summary>
		private bool ValidaActualizacaoLinhas(CctBEDocumentoTransf DocTransf, int TipoDocumento, ref string StrErro)
		{
			bool functionReturnValue = false;
			CctBELinhaTransf ObjLinhaTrans = null;
			StdBECampos ClsCampos = null;
			int ContTransfEstado = 0;
			int ContTransfEntidade = 0;
			double ValorTransferido = 0;
			StdBELista RsPendentes = null;
			string strLinha = "";
			string StrDocErro = "";
			string StrSqlOrig = "";
			
			functionReturnValue = true;
			// An empty document fails here and skips the loop. Both counters then stay at zero, so
			// the final branch sets mTipoTransf to tpTransfOutra.
			if (DocTransf.DocumentosTransferir.NumItens < 1)
			{
				functionReturnValue = false;
				StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9987, "GCP") + Environment.NewLine;
			}
			else
			{
				for (int i = 1; i <= DocTransf.DocumentosTransferir.NumItens; i++)
				{
					strLinha = m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2791, "GCP") + m_objErpBSO.DSO.Plat.Utils.FStr(i) + " : ";
					ObjLinhaTrans = DocTransf.DocumentosTransferir.GetEdita(i);
					ValorTransferido += ObjLinhaTrans.ValorOrig;
					
					// With ManterTipoContaOrigem, each line is classified against its own account
					// type instead of the document's destination account type.
					if (DocTransf.ManterTipoContaOrigem)
					{
						mTipoTransf = DaTipoTransferencia(ObjLinhaTrans, DocTransf.EstadoDestino, DocTransf.TipoEntidadeDestino, DocTransf.EntidadeDestino, ObjLinhaTrans.TipoConta, DocTransf.MantemEntidadePendentes, DocTransf.TipoTerceiroDestino);
					}
					else
					{
						mTipoTransf = DaTipoTransferencia(ObjLinhaTrans, DocTransf.EstadoDestino, DocTransf.TipoEntidadeDestino, DocTransf.EntidadeDestino, DocTransf.TipoContaDestino, DocTransf.MantemEntidadePendentes, DocTransf.TipoTerceiroDestino);
					}
					
					// Reads the pending's current account type and state. When no attributes come
					// back, the account-type check for this line is skipped and no message is
					// added.
					ClsCampos = m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorAtributos(ObjLinhaTrans.ModuloOrig, ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.NumDocOrigInt, ObjLinhaTrans.NumPrestacaoOrig, ObjLinhaTrans.SerieOrig, ObjLinhaTrans.FilialOrig, ObjLinhaTrans.Estado, ObjLinhaTrans.NumTransferencia, "TipoConta", "Estado", "IdCessao");
					if (ClsCampos != null)
					{
						// Validar o tipoConta
						if ( ! m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.ExisteDocContaEstado(DocTransf.Tipodoc, m_objErpBSO.DSO.Plat.Utils.FStr(ClsCampos["TipoConta"].Valor), m_objErpBSO.DSO.Plat.Utils.FStr(ClsCampos["Estado"].Valor)))
						{
							functionReturnValue = false;
							StrErro = StrErro + strLinha + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9966, "GCP"), ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.NumDocOrigInt, DocTransf.Tipodoc) + Environment.NewLine;
						}
					}
					
					// Validar o tipo de tranferencia
					if (mTipoTransf == TipoTransferencia.tpTransfOutra)
					{
						functionReturnValue = false;
						StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9971, "GCP"), DocTransf.Tipodoc, DocTransf.NumDoc) + Environment.NewLine + CctBS100.Properties.Resources.RES_DestinoIgualOrigem + Environment.NewLine;
					}
					
					// Lines classified as tpTransfOutra fall into the else branch and count as
					// entity transfers. Example: one state line and one tpTransfOutra line give 1
					// and 1, which is treated as a mixed document below.
					if (mTipoTransf == TipoTransferencia.TpTransfEstado)
					{
						ContTransfEstado += 1;
					}
					else
					{
						ContTransfEntidade += 1;
					}
					
					// Só pode transferir retenção para o mesmo tipoConta
					if (mTipoTransf == TipoTransferencia.TpTransfEntidade)
					{
						if (ObjLinhaTrans.ValorRetencao != 0 || ObjLinhaTrans.ValorRetencaoGarantia != 0)
						{
							functionReturnValue = false;
							StrErro = StrErro + strLinha + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9974, "GCP"), ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.NumDocOrig) + Environment.NewLine;
						}
					}
					// The && short-circuits: once an earlier check has failed, ExisteEntidade is
					// not called, so any message it would add for this line is not reported.
					functionReturnValue = functionReturnValue && FuncoesComunsBS.Entidades.ExisteEntidade(ObjLinhaTrans.TipoEntidadeOrigem, ObjLinhaTrans.EntidadeOrigem, ref StrErro);
					// Entity types "U" and "P" skip the annulled-entity check, and so does a line
					// with an empty entity code. The empty code is reported further down instead.
					if (ObjLinhaTrans.TipoEntidadeOrigem != "U" && ObjLinhaTrans.TipoEntidadeOrigem != "P")
					{
						if (Strings.Len(ObjLinhaTrans.EntidadeOrigem) > 0)
						{
							if (FuncoesComunsBS.Entidades.DaValorAtributoEntidadeAnulada(ObjLinhaTrans.TipoEntidadeOrigem, ObjLinhaTrans.EntidadeOrigem, ""))
							{
								functionReturnValue = false;
								StrErro = StrErro + strLinha + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2820, "GCP") + Environment.NewLine;
							}
						}
					}
					
					if ( ! m_objErpBSO.PagamentosRecebimentos.Historico.Existe(ObjLinhaTrans.FilialOrig, ObjLinhaTrans.ModuloOrig, ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.SerieOrig, ObjLinhaTrans.NumDocOrigInt, ObjLinhaTrans.NumPrestacaoOrig, ObjLinhaTrans.NumTransferencia))
					{
						functionReturnValue = false;
						StrErro = StrErro + strLinha + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9978, "GCP"), ObjLinhaTrans.FilialOrig, ObjLinhaTrans.SerieOrig, ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.NumDocOrig) + Environment.NewLine;
					}
					
					if ( ! m_objErpBSO.PagamentosRecebimentos.Pendentes.ExistePendenteEstado(ObjLinhaTrans.FilialOrig, ObjLinhaTrans.ModuloOrig, ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.SerieOrig, ObjLinhaTrans.NumDocOrigInt, ObjLinhaTrans.Estado, ObjLinhaTrans.NumPrestacaoOrig, ObjLinhaTrans.NumTransferencia))
					{
						functionReturnValue = false;
						StrErro = StrErro + strLinha + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9983, "GCP"), ObjLinhaTrans.FilialOrig, ObjLinhaTrans.SerieOrig, ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.NumDocOrig) + Environment.NewLine;
					}
					
					if (ObjLinhaTrans.MoedaDocOrig.Trim() != DocTransf.Moeda.Trim())
					{
						functionReturnValue = false;
						StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9986, "GCP"), ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.NumDocOrig) + Environment.NewLine;
					}
					
					if (ObjLinhaTrans.ValorRec == 0)
					{
						functionReturnValue = false;
						StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(11206, "GCP"), ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.NumDocOrig, ObjLinhaTrans.SerieOrig) + Environment.NewLine;
					}
					
					if (Strings.Len(ObjLinhaTrans.TipoConta) == 0)
					{
						functionReturnValue = false;
						StrErro = StrErro + strLinha + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(11252, "GCP"), ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.NumDocOrig, ObjLinhaTrans.SerieOrig) + Environment.NewLine;
					}
					
					if ( ! DocTransf.MantemEntidadePendentes)
					{
						// Applies only when the entities are not kept and the document's entity
						// type is "B". A line whose origin has that same type but a different
						// entity code is rejected.
						if (ObjLinhaTrans.TipoEntidadeOrigem == DocTransf.TipoEntidade && ObjLinhaTrans.EntidadeOrigem != DocTransf.Entidade && DocTransf.TipoEntidade == "B" )
						{
							functionReturnValue = false;
							StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(12200, "GCP"), ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.NumDocOrig, ObjLinhaTrans.SerieOrig, FuncoesComunsBS.Entidades.DaNomeTipoEntidade(DocTransf.TipoEntidade), DocTransf.Entidade) + Environment.NewLine;
						}
					}
					
					if (Strings.Len(ObjLinhaTrans.EntidadeOrigem) == 0)
					{
						functionReturnValue = false;
						StrErro = StrErro + strLinha + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(13381, "GCP"), ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.NumDocOrig, ObjLinhaTrans.SerieOrig) + Environment.NewLine;
					}
					
					if (Strings.Len(ObjLinhaTrans.TipoEntidadeOrigem) == 0)
					{
						functionReturnValue = false;
						StrErro = StrErro + strLinha + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(13382, "GCP"), ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.NumDocOrig, ObjLinhaTrans.SerieOrig) + Environment.NewLine;
					}
					
					
					if (DocTransf.MantemEntidadePendentes)
					{
						StrDocErro = "";
						// Uses a separate buffer so that the line label is added only when
						// ValidaContaDestino actually produced text. If the result is already
						// false, the call is short-circuited and the buffer stays empty.
						functionReturnValue = functionReturnValue && ValidaContaDestino(ObjLinhaTrans.TipoEntidadeOrigem, DocTransf.TipoContaDestino, ref StrDocErro);
						
						if (Strings.Len(StrDocErro) > 0)
						{
							StrErro = StrErro + strLinha + StrDocErro;
						}
					}
					
					// Looks for a settlement of the same pending and installment that is dated
					// after the transfer date and belongs to a header that is not annulled. The
					// @n@ placeholders are filled in by FormatSQL in argument order, with the
					// transfer's DataDoc as @6@ and the installment as @7@.
					StrSqlOrig = "SELECT Top 1 l.TipoDoc, l.NumDoc, l.Serie, l.DataDoc FROM LinhasLiq l WITH (NOLOCK) ";
					StrSqlOrig += "INNER JOIN CabLiq c WITH (NOLOCK) ON c.id = l.IdCabLiq ";
					StrSqlOrig += "WHERE l.TipoDocOrig = '@1@' AND l.NumDocOrigInt = @2@ AND l.SerieOrig = '@3@' AND l.FilialOrig = '@4@' AND l.ModuloOrig = '@5@' ";
					StrSqlOrig += "AND l.DataDoc > @6@ AND l.NumPrestacao = @7@ AND ISNULL(c.Anulado,0) = 0";
					StrSqlOrig = m_objErpBSO.DSO.Plat.Sql.FormatSQL(StrSqlOrig, ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.NumDocOrigInt, ObjLinhaTrans.SerieOrig, ObjLinhaTrans.FilialOrig, ObjLinhaTrans.ModuloOrig, DocTransf.DataDoc,
												ObjLinhaTrans.NumPrestacaoOrig);
					RsPendentes = m_objErpBSO.Consulta(StrSqlOrig);
					
					// Any row rejects the line, and the message names the first settlement found
					// (type, series, number, date).
					if (!RsPendentes.Vazia())
					{
						functionReturnValue = false;
						
						StrErro = StrErro + strLinha + m_objErpBSO.DSO.Plat.Strings.Formata( m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17515, "GCP"), 
																ObjLinhaTrans.TipoDocOrig, ObjLinhaTrans.SerieOrig, ObjLinhaTrans.NumDocOrigInt, 
																RsPendentes.Valor("TipoDoc"), RsPendentes.Valor("Serie"), RsPendentes.Valor("NumDoc"), RsPendentes.Valor("DataDoc")) + Environment.NewLine;

					}
					
					RsPendentes = null;
				}
			}
			// A document that mixes state and entity transfers is accepted only with
			// ManterTipoContaOrigem. In that case mTipoTransf keeps the value set for the last
			// line. State-only lines give TpTransfEstado. Every other combination, including
			// entity-only lines and an empty document, sets tpTransfOutra.
			if (ContTransfEstado > 0 && ContTransfEntidade > 0)
			{
				if ( ! DocTransf.ManterTipoContaOrigem)
				{
					StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9988, "GCP");
					functionReturnValue = false;
				}
			}
			else if (ContTransfEstado > 0 && ContTransfEntidade == 0)
			{
				mTipoTransf = TipoTransferencia.TpTransfEstado;
			}
			else
			{
				mTipoTransf = TipoTransferencia.tpTransfOutra;
			}
			ClsCampos = null;
			ObjLinhaTrans = null;
			return functionReturnValue;
		}

		
		/// <summary>
		/// Checks existence by branch, document type, series and number through the data layer.
		/// </summary>
		public bool Existe(string Filial, string TipoDoc, string strSerie, int Numdoc)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.Existe(Filial, TipoDoc, strSerie, Numdoc);
		}
		
		/// <summary>
		/// Updates one header attribute inside its own transaction.
		/// </summary>
		public void ActualizaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo, object Valor)
		{
			// Any exception rolls the transaction back. A lock error, as judged by
			// VerificaErroLock, restarts the whole transaction with no retry limit, and any other
			// error is rethrown to the caller.
			while (true)
			{
				try
				{
					m_objErpBSO.IniciaTransaccao();
					m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.ActualizaValorAtributo(Filial, TipoDoc, Serie, Numdoc, Atributo, Valor);
					m_objErpBSO.TerminaTransaccao();
				}
				catch
				{
					m_objErpBSO.DesfazTransaccao();
					if (!m_objErpBSO.VerificaErroLock())
					{
						throw;
					}
					continue;
				}

				break;
			}
		}
		
		/// <summary>
		/// Updates several header attributes in one transaction, using the same lock-retry loop as
		/// ActualizaValorAtributo.
		/// </summary>
		public void ActualizaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, StdBECampos Atributos)
		{
			// A null collection is an error, while an empty one returns without opening a
			// transaction.
			if (Atributos == null)
			{
				throw new ExpectedException(3000, "_CctBSTransferencias.ActualizaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
			}
			else if (Atributos.NumItens == 0)
			{
				return ;
			}

			while (true)
			{
				try
				{
					m_objErpBSO.IniciaTransaccao();
					m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.ActualizaValorAtributos(Filial, TipoDoc, Serie, Numdoc, Atributos);
					m_objErpBSO.TerminaTransaccao();
				}
				catch
				{
					m_objErpBSO.DesfazTransaccao();
					if (!m_objErpBSO.VerificaErroLock())
					{
						throw;
					}
					continue;
				}

				break;
			}
		}
		
		/// <summary>
		/// Without database extensibility, returns an empty definition instead of querying the data
		/// layer, so callers get an object with no user fields.
		/// </summary>
		public StdBEDefCamposUtil DaDefCamposUtil()
		{
			if (PossuiExtensibilidadeBD())
			{
				return m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.DaDefCamposUtil();
			}
			else
			{
				return new StdBEDefCamposUtil();
			}
		}
		
		/// <summary>
		/// Same rule as DaDefCamposUtil, applied to the definition of the line-level user fields.
		/// </summary>
		public StdBEDefCamposUtil DaDefCamposUtilLinhas()
		{
			if (PossuiExtensibilidadeBD())
			{
				return m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.DaDefCamposUtilLinhas();
			}
			else
			{
				return new StdBEDefCamposUtil();
			}
		}
		
		/// <summary>
		/// The attribute readers have no transaction or retry and return whatever the data layer
		/// gives for the key or ID.
		/// </summary>
		public object DaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.DaValorAtributo(Filial, TipoDoc, Serie, Numdoc, Atributo);
		}
		
		public object DaValorAtributoID(string Id, string Atributo)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.DaValorAtributoID(Id, Atributo);
		}
		
		public StdBECampos DaValorAtributosID(string Id, params string[] Atributos)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.DaValorAtributosID(Id, Atributos);
		}
		
		public StdBECampos DaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.DaValorAtributos(Filial, TipoDoc, Serie, Numdoc, Atributos);
		}
		
		/// <summary>
		/// Sends each detail line of a transfer line to the data layer, starting at index 1,
		/// together with its parent document and line.
		/// </summary>
		private void ActualizaDetalheTrans(CctBEDocumentoTransf ObjDocTrans, CctBELinhaTransf ObjLinhaTrans)
		{
			for (int i = 1; i <= ObjLinhaTrans.LinhasDetalhe.NumItens; i++)
			{
				m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.ActualizaDetalheLiq(ObjDocTrans, ObjLinhaTrans, ObjLinhaTrans.LinhasDetalhe.GetEdita(i));
			}
		}
		
		/// <summary>
		/// Returns the same document instance it received, now with one more line; no copy is made.
		/// Throws an ExpectedException naming the type, number and series when the pending with
		/// that state, transfer number and installment is not found.
		/// </summary>
		public CctBEDocumentoTransf AdicionaLinha(CctBEDocumentoTransf ClsDocTransf, string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, int NumPrestacao, string Estado, int NumTransferencia, double ValorRecMLiq = 0)
		{
			CctBEDocumentoTransf functionReturnValue = null;
			CctBELinhaTransf ObjLinhaTrans = null;
			CctBEPendente ClsPend = null;
			double Cambio = 0;
			
			ClsPend = m_objErpBSO.PagamentosRecebimentos.Pendentes.EditaPendenteEstado(Filial, Modulo, TipoDoc, strSerie, Numdoc, Estado, NumTransferencia, NumPrestacao);
			if (ClsPend != null)
			{
				// Chooses the rate for the pending's currency. If the pending keeps its own
				// document-date rate, that rate is used. If its currency matches
				// CalculaMoedaDiferenteRef, the document's alternative rate is used when monetary
				// correction is on and the document currency is the correction currency, and the
				// document's base rate otherwise. In all other cases the rate is looked up for the
				// transfer date.
				if (ClsPend.CambioADataDoc)
				{
					Cambio = ClsPend.Cambio;
				}
				else
				{
					if (ClsPend.Moeda == m_objErpBSO.PagamentosRecebimentos.Liquidacoes.CalculaMoedaDiferenteRef())
					{
						if (m_objErpBSO.PagamentosRecebimentos.Params.TrataCorreccaoMonetaria && ClsDocTransf.Moeda == m_objErpBSO.PagamentosRecebimentos.Params.MoedaCorrecaoMonetaria)
						{
							Cambio = ClsDocTransf.CambioMAlt;
						}
						else
						{
							Cambio = ClsDocTransf.CambioMBase;
						}
					}
					else
					{
						Cambio = FuncoesComunsBS.Utils.DaCambio(ClsPend.Moeda, ClsPend.Modulo, ClsPend.Tipodoc, ClsDocTransf.DataDoc);
					}
				}
				
				// The origin entity type and entity are taken from the pending itself, not from
				// the document.
				ObjLinhaTrans = SugereTransferencia(ClsPend, ClsDocTransf.Tipodoc, ClsPend.TipoEntidade, ClsPend.Entidade, Modulo, Cambio, ClsDocTransf.Cambio, ClsDocTransf.MoedaDaUEM, ClsDocTransf.Moeda, NumTransferencia, NumPrestacao, ValorRecMLiq);
				ClsDocTransf.DocumentosTransferir.Insere(ObjLinhaTrans);
			}
			else
			{
				throw new ExpectedException(3000, "CctBSTransferencias.AdicionaLinha", m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9690, "GCP"), TipoDoc, Numdoc, strSerie));
			}
			functionReturnValue = ClsDocTransf;
			ClsPend = null;
			ObjLinhaTrans = null;
			return functionReturnValue;
		}
		
		/// <summary>
		/// Builds a new transfer line from a pending. It copies the pending's key, installment,
		/// account type, state, currency, retentions and history ID, and takes ValorOrig from the
		/// pending's total.
		/// </summary>
		private CctBELinhaTransf SugereTransferencia(CctBEPendente ClsPend, string TipoDoc, string TipoEntidade, string Entidade, string Modulo, double CambioMoedaOrigAct, double CambioMoeda, bool MoedaDaUEM, string Moeda, int NumTransferencia = 0, int NumPrestacao = 1, double ValorRec = 0)
		{
			CctBELinhaTransf functionReturnValue = null;
			CctBELinhaTransf ObjLinhaTrans = null;
			
			ObjLinhaTrans = new CctBELinhaTransf();
			ObjLinhaTrans.FilialOrig = ClsPend.Filial;
			ObjLinhaTrans.SerieOrig = ClsPend.Serie;
			ObjLinhaTrans.NumDocOrig = ClsPend.NumDoc;
			ObjLinhaTrans.NumDocOrigInt = ClsPend.NumDocInt;
			ObjLinhaTrans.TipoDocOrig = ClsPend.Tipodoc;
			ObjLinhaTrans.CambioDocOrig = ClsPend.Cambio;
			ObjLinhaTrans.CambioMAltDocOrig = ClsPend.CambioMAlt;
			ObjLinhaTrans.CambioMBaseDocOrig = ClsPend.CambioMBase;
			ObjLinhaTrans.CorreccaoMonetaria = 0;
			ObjLinhaTrans.NumPrestacaoOrig = NumPrestacao;
			ObjLinhaTrans.NumTransferencia = NumTransferencia;
			ObjLinhaTrans.TipoConta = ClsPend.TipoConta;
			ObjLinhaTrans.Estado = ClsPend.Estado;
			ObjLinhaTrans.TipoEntidadeOrigem = TipoEntidade;
			ObjLinhaTrans.EntidadeOrigem = Entidade;
			ObjLinhaTrans.ModuloOrig = Modulo;
			ObjLinhaTrans.MoedaDocOrig = ClsPend.Moeda;
			ObjLinhaTrans.MoedaDaUEMDocOrig = ClsPend.MoedaDaUEM;
			// Replaces the pending's own rate, assigned a few lines above, with the rate the
			// caller chose, so the line stores the caller's rate.
			ObjLinhaTrans.CambioDocOrig = CambioMoedaOrigAct;
			// Each call creates a new GUID, so calling it twice for the same pending gives two
			// distinct lines.
			ObjLinhaTrans.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
			ObjLinhaTrans.ValorRetencao = ClsPend.ValorRetencao;
			ObjLinhaTrans.ValorRetencaoGarantia = ClsPend.ValorRetencaoGarantia;
			// ValorRec is set only when a nonzero amount is passed. A zero leaves the line's
			// ValorRec unchanged, and ValidaActualizacaoLinhas rejects a line whose ValorRec is 0.
			if (ValorRec != 0)
			{
				ObjLinhaTrans.ValorRec = ValorRec;
			}
			ObjLinhaTrans.IDHistorico = ClsPend.IDHistorico;

			ObjLinhaTrans.ValorOrig = ClsPend.ValorTotal;

			functionReturnValue = ObjLinhaTrans;
			ObjLinhaTrans = null;
			return functionReturnValue;
		}
		
		/// <summary>
		/// Hands the average-rate calculation to a new clsCambios helper. The helper gets this
		/// service's common data functions and ERP engine, and its result is cast back to a
		/// transfer document.
		/// </summary>
		public CctBEDocumentoTransf CalculaCambioMedio(CctBEDocumentoTransf DocTransferencia)
		{

			clsCambios clsCambios;
			clsCambios = new clsCambios();

			clsCambios.FuncoesComunsDS = this.FuncoesComunsDS;
			clsCambios.Motor = this.m_objErpBSO;
			return (CctBEDocumentoTransf) clsCambios.CalculaCambioMedio(DocTransferencia, (BasBETiposGcp.TE_DocCCorrentes)(1));
		}
	}
}
