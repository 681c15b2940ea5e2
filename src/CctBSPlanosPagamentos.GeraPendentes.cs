/*
 * Splits a purchase, sales or current-account document's history record into the pending items of
 * a payment plan, and undoes that split. For each plan item, GeraPendentesCCTVendasCompras copies
 * the document's history record under a new ID, scales its amounts with CalculaValores and then
 * updates or inserts the matching pending row. RemovePendentes goes the other way: it rebuilds the
 * settlement-line transfers and retentions, shrinks each document's history by the plan's share,
 * and either deletes the history or rewrites it and its Pendentes rows.
 */
using System;
using ErpBS100;
using StdBE100;
using StdPlatBS100;
using CmpBE100;
using ICmpBS100;
using VndBE100;
using IVndBS100;
using InvBE100;
using IInvBS100;
using BasBE100;
using IBasBS100;
using RhpBE100;
using IRhpBS100;
using ConstantesPrimavera100;
using TesBE100;
using ITesBS100;
using CblBE100;
using ICblBS100;
using CctBE100;
using ICctBS100;
using Microsoft.VisualBasic;

namespace CctBS100
{
	public partial class CctBSPlanosPagamentos : CctBSBaseService, ICctBS100.ICctBSPlanosPagamentos
	{
		///<summary>
		///Gera os Pendentes para o Plano de Pagamento de Compras/Vendas
		///</summary>
		private void GeraPendentesCCTVendasCompras(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, CctBE100.CctBELinhaPlanoPagamentos objBELinhaPlano, CctBE100.CctBEPendentePlanoPagamentos objBEPendentePlano, CctBE100.CctBEDocPlanoPagamentos objBEDocPlano, string Avisos)
		{
			CctBE100.CctBEHistorico objHistorico = null;
			string EstadoConfCC = "";
			StdBE100.StdBECampos objCamposPen = null;
			StdBE100.StdBECampo objCampoPen = null;
			string IDHistorico = "";
			
			//buscar o histórico relativo ao plano
			objHistorico = m_objErpBSO.PagamentosRecebimentos.Historico.EditaID(objBEDocPlano.IdHistorico);
			EstadoConfCC = DevolveEstadoConfigDoc(objBEDocPlano);
			
			if (objHistorico != null)
			{
				// A fresh GUID together with EmModoEdicao set to false makes ActualizaHistorico
				// save a new history record for this plan item rather than overwriting the
				// document's own.
				IDHistorico = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
				//Copiar o Histórico
				//preencher os campos do Histórico com os valores do Plano correspondente ao pendente
				CalculaValores(objHistorico, objHistorico.ValorTotal, objBEPendentePlano.ValorTotal);
				objHistorico.EmModoEdicao = false;
				objHistorico.ID = IDHistorico;
				objHistorico.NumPrestacao = objBEPendentePlano.NumPrestacao;
				objHistorico.NumTransferencia = objBEPendentePlano.NumTransferencia;
				objHistorico.DataVenc = objBELinhaPlano.DataVenc;
				objHistorico.ModoPag = objBELinhaPlano.ModoPag;
				objHistorico.IdPlano = BEPlanoPagamentos.Id;
				
				// A payment number of zero or less is stored as null, not as 0.
				if (objBELinhaPlano.NumPagamento > 0)
				{
					objHistorico.NumPagamento = objBELinhaPlano.NumPagamento;
				}
				else
				{
					objHistorico.NumPagamento = null;
				}
				objHistorico.TipoConta = objBEPendentePlano.TipoConta;
				objHistorico.EstadoActual = objBEPendentePlano.Estado;
				ActualizaHistorico(objHistorico, Avisos);
				// For modules other than M and L, the pending row is expected to exist already
				// after saving the history, so only its Estado and DataPrevTes are updated, using
				// the document type's configured state. For M and L, the row is inserted through
				// the stored procedure.
				if (objHistorico.Modulo != "M" && objHistorico.Modulo != "L")
				{
					//Criar o Pendente
					//Criar e Preencher os campos do Pendente 
					objCamposPen = new StdBE100.StdBECampos();
					objCampoPen = new StdBE100.StdBECampo();
					objCampoPen.Nome = "Estado";
					objCampoPen.Valor = objBEPendentePlano.Estado;
					objCamposPen.Insere(objCampoPen);
					objCampoPen = new StdBE100.StdBECampo();
					objCampoPen.Nome = "DataPrevTes";
					objCampoPen.Valor = objBELinhaPlano.DataPrevTes;
					objCamposPen.Insere(objCampoPen);
					// ** Actualiza Estado do documento **
					m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaValorAtributosID(IDHistorico, EstadoConfCC, objCamposPen);
				}
				else
				{
					this.InserePendenteCCT(IDHistorico, objBELinhaPlano.DataPrevTes);
				}
				// Writes the new history ID and the scaled total back to the plan item, so later
				// steps can find the history record this item now owns.
				objBEPendentePlano.IdHistorico = IDHistorico;
				objBEPendentePlano.ValorPendente = objHistorico.ValorTotal;
			}
			objHistorico = null;
			objCamposPen = null;
			objCampoPen = null;
		}
		private void InserePendenteCCT(string IDHistorico, DateTime DataPrevTes)
		{
			// FormatSQL replaces @1@ with the history ID, which is quoted, and @2@ with the
			// forecast treasury date.
			string Sql = "EXEC GCP_CCT_InserePendentePlanoPag '@1@', @2@";
			Sql = m_objErpBSO.DSO.Plat.Sql.FormatSQL(Sql, IDHistorico, DataPrevTes);
			m_objErpBSO.DSO.ExecuteSQL(Sql);
		}
		private string DevolveEstadoConfigDoc(CctBE100.CctBEDocPlanoPagamentos objBEDocPlano)
		{
			// Chooses the table that holds the document type's Estado attribute: V reads the sales
			// document types, C the purchase ones, and any other module the current-account
			// document types.
			if (objBEDocPlano.Modulo == "V")
			{
				return m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Vendas.TabVendas.DaValorAtributo(objBEDocPlano.Tipodoc, "Estado"));
			}
			else if (objBEDocPlano.Modulo == "C")
			{
				return m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Compras.TabCompras.DaValorAtributo(objBEDocPlano.Tipodoc, "Estado"));
			}
			else
			{
				return m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(objBEDocPlano.Tipodoc, "Estado"));
			}
		}
		///<summary>
		///Remove pendentes do Documento associados ao Plano de Pagamentos, actualizando o Histórico correspondente
		///</summary>
		private void RemovePendentes(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, string Avisos)
		{
			CctBE100.CctBEHistorico objHistorico = null;
			
			// Each document goes through three steps in order: the settlement lines are moved to
			// the new plan items, the retentions are rebuilt, and only then is the history
			// reduced.
			foreach (CctBE100.CctBEDocPlanoPagamentos objDocPlano in BEPlanoPagamentos.Documentos)
			{
				objHistorico = m_objErpBSO.PagamentosRecebimentos.Historico.EditaID(objDocPlano.IdHistorico);
				
				ReconstroiTransferenciasPendente(objDocPlano, BEPlanoPagamentos.Linhas);
				
				ReconstroiRetencoesPendente(objDocPlano, BEPlanoPagamentos);
				
				if (objHistorico != null)
				{
					// The history is scaled to what remains after the plan's share leaves. For
					// example, a total of 1000 with a ValorPendente of 400 gives a ratio of
					// 600/1000 = 0.6, and every amount is scaled by that.
					CalculaValores(objHistorico, objHistorico.ValorTotal, objHistorico.ValorTotal - objDocPlano.ValorPendente);
					
					// When nothing remains, the plan's link to the history record is cleared
					// before the history record is removed. A missing NumPagamentoAnt reads as 0,
					// which names no pending item of a plan.
					if (objHistorico.ValorTotal == 0)
					{
						m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.ActualizaValorAtributoIDPendente(objDocPlano.IdPlanoAnt, objDocPlano.NumPagamentoAnt.GetValueOrDefault(), objDocPlano.IdDocumento, objDocPlano.NumPrestacao, objDocPlano.NumTransferencia, "IdHistorico", "");
						RemoveHistorico(objDocPlano.Filial, objDocPlano.Modulo, objDocPlano.Tipodoc, objDocPlano.Serie, objDocPlano.NumDoc, objDocPlano.NumPrestacao, objDocPlano.NumTransferencia, objDocPlano.IdHistorico, "");
					}
					else
					{
						// When part of the value remains, the old pending row is deleted. Its
						// remaining Pendentes rows then receive the scaled totals before the
						// history itself is saved.
						GCP_CCT_DeletePendente(objDocPlano.IdHistorico, objDocPlano.Estado);
						ActualizaValoresPendentesHistorico(objHistorico);
						ActualizaHistorico(objHistorico, "");
					}
				}
				objHistorico = null;
			}
			objHistorico = null;
		}

		private void ActualizaValoresPendentesHistorico(CctBE100.CctBEHistorico objHistorico)
		{
			string Sql = "";
			// Copies the scaled amounts onto every Pendentes row that points at this history ID.
			Sql = "UPDATE Pendentes SET ValorTotal = @1@, TotalIva = @2@, ValorRetencao = @3@, ValorRetencaoGarantia = @4@, TotalRecargo = @5@ " +
					"WHERE IdHistorico = '@6@' " + Environment.NewLine;
			Sql = m_objErpBSO.DSO.Plat.Sql.FormatSQL(Sql, objHistorico.ValorTotal, objHistorico.TotalIva, objHistorico.ValorRetencao, objHistorico.ValorRetencaoGarantia, objHistorico.TotalRecargo, objHistorico.ID);
			m_objErpBSO.DSO.ExecuteSQL(Sql);
		}
		///<summary>
		///Calcula os Valores do Histórico (objHistorico) consoante Valor Antigo e Novo Valor
		///</summary>
		private void CalculaValores(CctBE100.CctBEHistorico obj, double ValorAntigo, double NovoValor)
		{
			double PerValorUm = 0;
			STDPriAPIDivisas.MOEDASTipoArred TipoArredondamento = 0;
			
			// The currency's DecArredonda attribute sets the rounding mode used for every amount
			// below.
			TipoArredondamento = (STDPriAPIDivisas.MOEDASTipoArred)(m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Moedas.DaValorAtributo(obj.Moeda, "DecArredonda")));
			
			// An old value of zero gives a ratio of 0, so every scaled amount becomes 0 and no
			// division by zero occurs.
			if (ValorAntigo != 0)
			{
				PerValorUm = NovoValor / ValorAntigo;
			}
			else
			{
				PerValorUm = 0;
			}
			// Each amount is multiplied by the same ratio and rounded on its own, so rounded parts
			// may not add up exactly to the rounded total.
			obj.ValorTotal = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(obj.ValorTotal * PerValorUm, (short)TipoArredondamento);
			obj.TotalIva = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(obj.TotalIva * PerValorUm, (short)TipoArredondamento);
			obj.ValorRetencao = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(obj.ValorRetencao * PerValorUm, (short)TipoArredondamento);
			obj.ValorRetencaoGarantia = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(obj.ValorRetencaoGarantia * PerValorUm, (short)TipoArredondamento);
			obj.ValorOrig = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(obj.ValorOrig * PerValorUm, (short)TipoArredondamento);
			obj.TotalRecargo = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(obj.TotalRecargo * PerValorUm, (short)TipoArredondamento);
			obj.TotalAdiantamentos = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(obj.TotalAdiantamentos * PerValorUm, (short)TipoArredondamento);
			obj.ValorAmortizacao = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(obj.ValorAmortizacao * PerValorUm, (short)TipoArredondamento);
			obj.ValorDesconto = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(obj.ValorDesconto * PerValorUm, (short)TipoArredondamento);
		}
		private void ReconstroiTransferenciasPendente(CctBE100.CctBEDocPlanoPagamentos objDocPlano, CctBE100.CctBELinhasPlanoPagamentos objLinhasPlano)
		{
			CctBE100.CctBELinhaPlanoPagamentos objLinhaPlano = null;
			CctBE100.CctBEPendentePlanoPagamentos objPendente = null;
			StdBE100.StdBELista objListaPen = null;
			string SqlTrans = "";
			string Sql2 = "";
			string InsereStr = "";
			
			// Selects the settlement lines of this document's installment and transfer number.
			// Automatic transfers and their reversals are selected only when a reversal
			// traceability record exists in either direction. Manual transfers, transfer reversals
			// and reclassifications are selected in every case.
			SqlTrans = "SELECT LQ.* FROM LinhasLiq LQ ";
			SqlTrans += " LEFT JOIN RastreabilidadeEstornos REDest ON REDest.IdDocDestino = LQ.IdCabLiq ";
			SqlTrans += " LEFT JOIN RastreabilidadeEstornos REOrig ON REOrig.IdDocOrigem = LQ.IdCabLiq ";
			SqlTrans += "INNER JOIN DocumentosCCT DC ON DC.Documento = LQ.TipoDoc ";
			SqlTrans += " WHERE LQ.IdHistorico = '@1@' AND LQ.NumPrestacao = @2@ AND LQ.NumTransferencia = @3@ ";
			SqlTrans += " AND (((REDest.Id IS NOT NULL OR REOrig.Id IS NOT NULL) AND DC.TipoDocumento IN(@5@,@6@)) OR (DC.TipoDocumento IN(@4@,@7@,@8@)))";
			// @4@ to @8@ map in order to CctTransferencia, CctTransferenciaAuto,
			// CctTransferenciaAutoEstorno, CctTransferenciaEstorno and CctRecClassificacao, which
			// is how the IN lists above are read.
			SqlTrans = m_objErpBSO.DSO.Plat.Sql.FormatSQL(SqlTrans, objDocPlano.IdHistorico, objDocPlano.NumPrestacao, objDocPlano.NumTransferencia, CctBETipos.CctTipoDocumento.CctTransferencia, CctBETipos.CctTipoDocumento.CctTransferenciaAuto, CctBETipos.CctTipoDocumento.CctTransferenciaAutoEstorno, CctBETipos.CctTipoDocumento.CctTransferenciaEstorno, CctBETipos.CctTipoDocumento.CctRecClassificacao);
			
			objListaPen = m_objErpBSO.Consulta(SqlTrans);
			while (! objListaPen.NoFim())
			{
				Sql2 = "";
				// The delete for the original settlement line is only built here. It runs after
				// the copies for the matching plan items have been inserted.
				Sql2 = Sql2 + m_objErpBSO.DSO.Plat.Sql.FormatSQL("DELETE FROM LinhasLiq WHERE Id = '@1@' ", "" + objListaPen.Valor("ID")) + Environment.NewLine;
				foreach (CctBE100.CctBELinhaPlanoPagamentos tempLoopVar_objLinhaPlano in objLinhasPlano)
				{
					objLinhaPlano = tempLoopVar_objLinhaPlano;
					foreach (CctBE100.CctBEPendentePlanoPagamentos tempLoopVar_objPendente in objLinhaPlano.Pendentes)
					{
						objPendente = tempLoopVar_objPendente;
						InsereStr = "";
						// A plan item takes a copy of the line when it belongs to the same
						// document and its previous installment and transfer numbers equal this
						// document's current ones. The insert is built from the current row of the
						// result list.
						if (objPendente.IdDocumento == objDocPlano.IdDocumento && objPendente.NumPrestacaoAnt == objDocPlano.NumPrestacao && objPendente.NumTransferenciaAnt == objDocPlano.NumTransferencia)
						{
							InsereStr += DevolveInsereLinhaLiq(objPendente, objListaPen, false);
						}
						if (Strings.Len(InsereStr) > 0)
						{
							m_objErpBSO.DSO.ExecuteSQL(InsereStr);
						}
						objPendente = null;
					}
					objLinhaPlano = null;
				}
				if (Strings.Len(Sql2) > 0)
				{
					m_objErpBSO.DSO.ExecuteSQL(Sql2);
				}
				// Moves to the next settlement line; the loop ends when NoFim reports the end of
				// the list.
				objListaPen.Seguinte();
			}
			objLinhaPlano = null;
			objPendente = null;
			objListaPen = null;
		}
	}
}
