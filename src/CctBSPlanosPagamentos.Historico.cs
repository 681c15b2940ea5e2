/*
 * Keeps the payments and receipts history in step with the Movimentos and Pendentes tables.
 * ActualizaHistorico saves an entry through the ERP history service, links a module "L" entry to
 * its Movimentos row, and adds Pendentes rows for new transfers. RemoveHistorico undoes both steps
 * and then removes the entry. The SQL helpers fill '@n@' placeholders with FormatSQL.
 */
using StdPlatBS100;
using ErpBS100;
using Microsoft.VisualBasic;
namespace CctBS100
{
	public partial class CctBSPlanosPagamentos : CctBSBaseService, ICctBS100.ICctBSPlanosPagamentos
	{
		public string ExtensibilityController = "CctBSPlanosPagamentos";
		private ErpBusiness m_objErpBSO = null;
		private clsBasCache m_objCache = null;
		
		private void ActualizaHistorico(CctBE100.CctBEHistorico BEHistorico, string Avisos = "")
		{
			string strID = "";
			string strIdMovCBL = "";
			string strSqlMovimentos = "";
			
			m_objErpBSO.PagamentosRecebimentos.Historico.Actualiza(BEHistorico, Avisos);
			//verificar se for inserção PL actualizar o IdHistPendenteCCT da Pl
			if (BEHistorico.Modulo == "L")
			{
				strID = BEHistorico.ID;
				strIdMovCBL = BEHistorico.IdMovCBL;
				// The link is written only when both Ids are present. Because the match also uses
				// Valor, a movement whose amount differs from ValorTotal stays unlinked.
				if (Strings.Len(strIdMovCBL) > 0 && Strings.Len(strID) > 0)
				{
					strSqlMovimentos = "UPDATE Movimentos SET IdHistPendenteCCT = '@1@' WHERE Id = '@2@' AND Valor = @3@ ";
					strSqlMovimentos = m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSqlMovimentos, new object[] { strID, strIdMovCBL, BEHistorico.ValorTotal });
					m_objErpBSO.DSO.ExecuteSQL(strSqlMovimentos);
				}
			}
			// Only entries not in edit mode, outside modules "M" and "L", and with a positive
			// transfer number get Pendentes rows.
			if (! BEHistorico.EmModoEdicao && BEHistorico.Modulo != "M" && BEHistorico.Modulo != "L")
			{
				if (BEHistorico.NumTransferencia > 0)
				{
					//Transferências e a seguinte procedure
					//Contas Correntes INSERE P'ra não Limitar os Pendentes
					GCP_CCT_InserePendente(BEHistorico.ID, BEHistorico.Modulo, "");
				}
			}
		}
		private void RemoveHistorico(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, int NumPrestacao, int NumTransferencia, string IDHistorico = "", string Estado = "")
		{
			//Desmaterializa o Histórico
			string sqlID = "";
			string stringSQL = "";
			if (Modulo == "L")
			{
				sqlID = IDHistorico;
				//PATCH 24ABR09
				if (Strings.Len(sqlID) == 0)
				{
					// When no Id is passed, it is read from the document key so the Movimentos
					// link can still be cleared.
					sqlID = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.Historico.DaValorAtributo(TipoDoc, Modulo, Serie, Filial, Numdoc, NumTransferencia, NumPrestacao, "Id"));
				}
				if (Strings.Len(sqlID) > 0)
				{
					//Retira o vinculo entre os movimentos e o historico
					stringSQL = "UPDATE Movimentos SET IdHistPendenteCCT = NULL WHERE IdHistPendenteCCT = '@1@' ";
					stringSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(stringSQL, new object[] { sqlID });
					m_objErpBSO.DSO.ExecuteSQL(stringSQL);
				}
			}
			if (NumTransferencia > 0 || Modulo == "M" || Modulo == "L")
			{
				//Transferências e a seguinte procedure
				//Contas Correntes ELIMINA P'ra não Limitar os Pendentes
				if (Strings.Len(IDHistorico) > 0)
				{
					GCP_CCT_DeletePendente(IDHistorico, Estado);
				}
			}
			// Called last, so the module "L" Id lookup above runs while the entry still exists.
			m_objErpBSO.PagamentosRecebimentos.Historico.Remove(Filial, Modulo, TipoDoc, Serie, Numdoc, NumPrestacao, NumTransferencia);
		}
		private void GCP_CCT_InserePendente(string IDHistorico, string Modulo, string Estado = "")
		{
			//Cria Mapa de Pendentes
			string objSQL = "";
			//SQL Server
			objSQL += "EXEC GCP_CCT_InserePendente '@1@', '@1@', '@2@', '@2@'";
			// Each placeholder appears twice, so Id "A" and module "V" give EXEC
			// GCP_CCT_InserePendente 'A', 'A', 'V', 'V'.
			objSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(objSQL, new object[] { IDHistorico, Modulo });
			if (Strings.Len(Estado) > 0)
			{
				// The first format has already replaced every placeholder, so @1@ here fills only
				// the appended Estado.
				objSQL += ", '@1@'";
				objSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(objSQL, new object[] { Estado });
			}
			//Execulta a query
			m_objErpBSO.DSO.ExecuteSQL(objSQL);
		}
		private void GCP_CCT_DeletePendente(string IDHistorico, string Estado = "")
		{
			//DELETE ao mapa de pendentes
			string objSQL = "";
			//SQL Server
			objSQL = "DELETE FROM Pendentes WHERE IdHistorico = '@1@'";
			objSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(objSQL, new object[] { IDHistorico });
			if (Strings.Len(Estado) > 0)
			{
				// With Estado empty, every Pendentes row for the history Id is deleted.
				objSQL += " AND Estado = '@1@'";
				objSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(objSQL, new object[] { Estado });
			}
			//Execulta a query
			m_objErpBSO.DSO.ExecuteSQL(objSQL);
		}
	}
}
