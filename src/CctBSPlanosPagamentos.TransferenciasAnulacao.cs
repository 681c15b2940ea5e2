/*
 * Moves settlement lines onto a payment-plan document from the unpaid pendentes it replaces. Each
 * matching pendente's LinhasLiq rows of five document types are read. Chosen rows are rebuilt as
 * insert SQL for the document by DevolveInsereLinhaLiq, and every matching row is queued for
 * deletion. Both batches run after all lines and pendentes are scanned.
 */
using CctBE100;
using Microsoft.VisualBasic;
using Primavera.Platform.Collections;
using StdBE100;

namespace CctBS100
{
	public partial class CctBSPlanosPagamentos : CctBSBaseService, ICctBS100.ICctBSPlanosPagamentos
	{
		private void ReconstroiTransferenciasPendenteAnulacao(CctBEDocPlanoPagamentos objDocPlano, CctBEPlanoPagamentos objPlano)
		{
			CctBELinhaPlanoPagamentos linha = null;
			StdBELista lista = null;
			string strSql = "";
			string strSqlApagar = "";
			string strSqlInserir = "";
			CctBEPendentePlanoPagamentos pendente = null;
			bool blnInseridoNaoGerado = false;
			bool blnInseridoGerado = false;
			bool blnPendenteGerado = false;
			CctBETipos.CctTipoDocumento tipoDocumento;
			PrimaveraOrderedDictionary colLiquidacoes = null;
			string strIdLiquidacao = "";

			// These flags are shared by all pendentes of the plan, so across the whole plan at
			// most one row per PendenteGerado value is inserted on the flag rule alone.
			blnInseridoNaoGerado = false;
			blnInseridoGerado = false;
			// Keys are the document's IdHistorico joined with a row's IdCabLiq, marking
			// settlements already copied.
			colLiquidacoes = new PrimaveraOrderedDictionary();

			foreach (CctBELinhaPlanoPagamentos itemLinha in objPlano.Linhas)
			{
				linha = itemLinha;
				foreach (CctBEPendentePlanoPagamentos itemPendente in linha.Pendentes)
				{
					pendente = itemPendente;
					if (!string.IsNullOrEmpty(pendente.IdHistorico))
					{
						// Only pendentes whose previous document, installment and transfer equal
						// this document's are taken, and only while ValorTotal equals
						// ValorPendente.
						if (pendente.IdDocumento == objDocPlano.IdDocumento && pendente.NumPrestacaoAnt == objDocPlano.NumPrestacao && pendente.NumTransferenciaAnt == objDocPlano.NumTransferencia && pendente.ValorTotal == pendente.ValorPendente)
						{
							strSql = "SELECT LQ.*, DC.TipoDocumento FROM LinhasLiq LQ WITH (NOLOCK) ";
							strSql += "INNER JOIN DocumentosCCT DC WITH (NOLOCK) ON DC.Documento = LQ.TipoDoc ";
							strSql += "WHERE LQ.IdHistorico = '@1@' AND LQ.NumPrestacao = @2@ AND LQ.NumTransferencia = @3@ AND DC.TipoDocumento IN(@4@,@5@,@6@,@7@,@8@) ";
							strSql = m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSql, new object[] { pendente.IdHistorico, pendente.NumPrestacao, pendente.NumTransferencia, (CctBETipos.CctTipoDocumento)5, (CctBETipos.CctTipoDocumento)3, (CctBETipos.CctTipoDocumento)6, (CctBETipos.CctTipoDocumento)7, (CctBETipos.CctTipoDocumento)8 });
							lista = m_objErpBSO.Consulta(strSql);

							while (!lista.NoFim())
							{
								tipoDocumento = (CctBETipos.CctTipoDocumento)m_objErpBSO.DSO.Plat.Utils.FInt(lista.Valor("TipoDocumento"));
								blnPendenteGerado = m_objErpBSO.DSO.Plat.Utils.FBool(lista.Valor("PendenteGerado"));
								strIdLiquidacao = objDocPlano.IdHistorico + m_objErpBSO.DSO.Plat.Utils.FStr(lista.Valor("IdCabLiq"));

								// Every row read is queued for deletion by Id, whether or not it
								// is copied.
								strSqlApagar = strSqlApagar + m_objErpBSO.DSO.Plat.Sql.FormatSQL("DELETE FROM LinhasLiq WHERE Id = '@1@' ", "" + lista.Valor("ID"));
								strSqlApagar += System.Environment.NewLine;

								if (objDocPlano != null)
								{
									// Example: rows (type 5, generated), (type 5, generated),
									// (type 3, not generated): the first is inserted, the second
									// skipped, the third inserted as the first non-generated row.
									if ((blnPendenteGerado && !blnInseridoGerado) || (!blnPendenteGerado && !blnInseridoNaoGerado) || (tipoDocumento != (CctBETipos.CctTipoDocumento)5 && !m_objErpBSO.DSO.Plat.Categorias.VerificaExisteCollection(strIdLiquidacao, colLiquidacoes)))
									{
										strSqlInserir += DevolveInsereLinhaLiq(objDocPlano, lista, true, 0d);
										if (blnPendenteGerado)
										{
											blnInseridoGerado = true;
										}
										else
										{
											blnInseridoNaoGerado = true;
										}
										if (!m_objErpBSO.DSO.Plat.Categorias.VerificaExisteCollection(strIdLiquidacao, colLiquidacoes))
										{
											colLiquidacoes.Add(strIdLiquidacao, strIdLiquidacao);
										}
									}
								}
								lista.Seguinte();
							}
						}
					}
				}
			}

			// Inserts execute before deletes, each as a single batch; if no row matched, neither
			// runs.
			if (Strings.Len(strSqlInserir) > 0)
			{
				m_objErpBSO.DSO.ExecuteSQL(strSqlInserir);
			}
			if (Strings.Len(strSqlApagar) > 0)
			{
				m_objErpBSO.DSO.ExecuteSQL(strSqlApagar);
			}
		}
	}
}
