/*
 * Cancels transfer documents and undoes their side effects within ERP transactions held by the
 * shared business object. AnulaDocumento opens a transaction, has Anula_Transferencia validate the
 * document, append cancellation notes, log and mark it cancelled, then removes it. Failures roll
 * back only a transaction the method itself began. Private helpers undo the accounting link by
 * state, reset history due dates, and write audit log entries while tolerating error 3010. Every
 * method dereferences m_objErpBSO, so it must be assigned before any call.
 */
using CblBE100;
using CctBE100;
using ErpBS100;
using ICctBS100;
using StdBE100;
using StdPlatBS100;
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.VisualBasic;
using Primavera.Platform.Collections;
using Primavera.Platform.Exceptions;
using UpgradeHelpers.DB;

namespace CctBS100
{
	public partial class CctBSTransferencias : CctBSBaseService, ICctBS100.ICctBSTransferencias
	{
		public string ExtensibilityController = "CctBSTransferencias";

		private CctBSTransferencias.TipoTransferencia mTipoTransf = CctBSTransferencias.TipoTransferencia.NaoDefinido;

		/// <summary>
		/// Supplies context, transactions, data access and accounting; the constructor leaves it
		/// null.
		/// </summary>
		private ErpBusiness m_objErpBSO = null;

		internal CctBSTransferencias()
		{
		}

		/// <summary>
		/// Sends the records, state, entity type and current user to the data layer in one
		/// transaction; returns true on success, otherwise rolls back and rethrows the original
		/// exception unchanged.
		/// </summary>
		public bool ActualizaEstadosTrf(PrimaveraOrderedDictionary Registos, string Estado, string TipoEntidade)
		{
			bool flag;
			bool flag1 = false;
			string contexto = string.Empty;
			contexto = this.m_objErpBSO.Contexto.UtilizadorActual;
			try
			{
				this.m_objErpBSO.IniciaTransaccao();
				// Set only after IniciaTransaccao succeeds, so the catch never undoes a
				// transaction this call did not open.
				flag1 = true;
				this.m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.ActualizaEstadosTrf(Registos, Estado, TipoEntidade, contexto);
				this.m_objErpBSO.TerminaTransaccao();
				flag1 = false;
				flag = true;
			}
			catch
			{
				if (flag1)
				{
					this.m_objErpBSO.DesfazTransaccao();
				}
				flag1 = false;
				throw;
			}
			return flag;
		}

		/// <summary>
		/// Copies the due date from the originating header back into the matching history row and
		/// zeroes its remittance number. This runs only when the headquarters localisation is 9,
		/// history exists, the transfer is a bank remittance, the instalment is 1, and
		/// Historico.Existe finds no entry for these keys with argument 2.
		/// </summary>
		private void ActualizaDataVencDocOrig(bool blnExistHist, bool blnRemessaBanc, string strModulo, string strTipoDoc, int lngNumDocInt, int intNumPrestacao, string strFilial, string strSerie, int intNumTransferencia)
		{
			string str = "";
			string str1 = "";
			if (this.m_objErpBSO.Contexto.LocalizacaoSede == (StdBETipos.EnumLocalizacaoSede)9 & blnExistHist & blnRemessaBanc && intNumPrestacao == 1 && !this.m_objErpBSO.PagamentosRecebimentos.Historico.Existe(strFilial, strModulo, strTipoDoc, strSerie, lngNumDocInt, 2, intNumTransferencia))
			{
				str = "";
				// Module V maps to CabecDoc and C to CabecCompras; any other module leaves str
				// empty and skips the update.
				if (strModulo == "V")
				{
					str = "CabecDoc";
				}
				else if (strModulo == "C")
				{
					str = "CabecCompras";
				}
				if (Strings.Len(str) > 0)
				{
					str1 = "UPDATE H SET H.DataVenc = C.DataVencimento, H. NumRemessa = 0 ";
					// FormatSQL fills @n@ by array position, so @8@ receives the header table name
					// chosen above.
					str1 = string.Concat(str1, "FROM Historico H INNER JOIN @8@ C ON C.TipoDoc = H.TipoDoc AND C.Filial = H.Filial AND C.NumDoc = H.NumDocint AND C.Serie = H.Serie ");
					str1 = string.Concat(str1, "WHERE H.Modulo='@1@' AND H.TipoDoc='@2@' AND H.NumDocint=@3@ AND H.NumPrestacao=@4@ AND H.Filial='@5@' AND H.Serie='@6@' AND H.NumTransferencia=@7@ ");
					str1 = this.m_objErpBSO.DSO.Plat.Sql.FormatSQL(str1, new object[] { strModulo, strTipoDoc, lngNumDocInt, intNumPrestacao, strFilial, strSerie, intNumTransferencia, str });
					DbCommand dbCommand = null;
					dbCommand = this.m_objErpBSO.DSO.BDAPL.CreateCommand();
					DbConnectionHelper.ResetCommandTimeOut(dbCommand);
					dbCommand.CommandText = str1;
					// Binds the command to the current transaction so the update commits or rolls
					// back with its caller's work.
					TransactionManager.SetCommandTransaction(dbCommand);
					this.m_objErpBSO.DSO.Plat.Registos.ExecutaComando(dbCommand);
				}
			}
		}

		/// <summary>
		/// Errors are rewrapped as ExpectedException carrying the original HResult and message, so
		/// callers lose the original exception type.
		/// </summary>
		public void AnulaDocumento(string Filial, string TipoDoc, string strSerie, int Numdoc, string Motivo, string Observacoes)
		{
			bool flag = false;
			string empty = string.Empty;
			string str = string.Empty;
			int num = 0;
			try
			{
				this.m_objErpBSO.IniciaTransaccao();
				flag = true;
				CctBEDocumentoTransf strFilial = this.Anula_Transferencia(Filial, TipoDoc, strSerie, Numdoc, Motivo, Observacoes, ref empty);
				// Remove also receives the error text that validation wrote into empty.
				if (strFilial != null)
				{
					this.Remove(Filial, TipoDoc, strSerie, Numdoc, true, empty);
				}
				this.m_objErpBSO.TerminaTransaccao();
			}
			catch (Exception exception)
			{
				str = exception.Message;
				num = exception.HResult;
				if (flag)
				{
					this.m_objErpBSO.DesfazTransaccao();
				}
				ExpectedException expectedException = new ExpectedException(num, "_ICctBSTransferencias_AnulaDocumento", str);
				throw expectedException;
			}
		}

		/// <summary>
		/// Reads the accounting link for the document and undoes it by state: 1 saves a cancelled
		/// accounting document and may delete pending rows, 3 and 4 remove the journal entry (4
		/// also clears the export mark), 2 releases the reserved journal number, and any other
		/// state does nothing.
		/// </summary>
		private void AnulaIntegracaoCBL(string Modulo, string Filial, string Tipodoc, string Serie, int NumDoc, string IdDoc, string IDCabecMovCbl = null)
		{
			int ano = 0;
			string diario = string.Empty;
			int numDiario = 0;
			DateTime data = DateTime.Now;
			int estado = 0;
			this.m_objErpBSO.Base.LigacaoCBL.BDDevolveDiarioNumero(Filial, Modulo, Tipodoc, Serie, NumDoc, ref ano, ref diario, ref numDiario, ref data, ref estado);
			if (estado == 1)
			{
				bool logActivo = this.m_objErpBSO.DSO.LogActivo;
				// Logging is forced on for the cancellation; finally restores the previous setting
				// even if it throws.
				this.m_objErpBSO.DSO.LogActivo = true;
				try
				{
					this.AnulaDocumentoCBL(IDCabecMovCbl, "M");
				}
				finally
				{
					this.m_objErpBSO.DSO.LogActivo = logActivo;
				}
				string planoDepreciacaoSistema = this.m_objErpBSO.DSO.Equipamentos.PlanosDepreciacao.DaPlanoDepreciacaoSistema(-1);
				// The IntegraCCT attribute is read for the year returned by the link and the
				// system depreciation plan; when true, the document's Pendentes rows are deleted.
				if (this.m_objErpBSO.Contabilidade.ConfiguracaoDocCBL.DaValorAtributo(ano, planoDepreciacaoSistema, Modulo, Tipodoc, "IntegraCCT"))
				{
					string str = "DELETE FROM Pendentes WHERE Filial = '@1@' AND TipoDoc = '@2@' AND Serie = '@3@' AND NumDocInt = @4@ AND Modulo = '@5@' ";
					str = this.m_objErpBSO.DSO.Plat.Sql.FormatSQL(str, new object[] { Filial, Tipodoc, Serie, NumDoc, Modulo });
					this.m_objErpBSO.DSO.ExecuteSQL(str);
				}
			}
			else if (estado == 3 || estado == 4)
			{
				// With a missing year, journal or number, states 3 and 4 do nothing.
				if (ano > 0 && !string.IsNullOrWhiteSpace(diario) && numDiario > 0)
				{
					this.m_objErpBSO.Contabilidade.Documentos.Remove(ano, diario, numDiario, true, null, null);
					if (estado == 4)
					{
						int num2 = -1;
						this.m_objErpBSO.Base.LigacaoCBL.BDActualizaMarcaExportacaoID(IdDoc, Modulo, 0, "", 0, "", ref num2);
					}
				}
			}
			else if (estado == 2)
			{
				this.m_objErpBSO.Contabilidade.Diarios.AnulaReserva(ano, diario, numDiario);
			}
		}

		private void AnulaDocumentoCBL(string IDCabecMovCbl, string ModuloOrigem = "M")
		{
			// A null result means no cancelled copy was built, so nothing is saved.
			CblBEDocumento documentoAnuladoID = this.m_objErpBSO.Contabilidade.Documentos.PreencheDadosDocumentoAnuladoID(IDCabecMovCbl, ModuloOrigem);
			if (documentoAnuladoID != null)
			{
				this.m_objErpBSO.Contabilidade.Documentos.Actualiza(documentoAnuladoID);
			}
		}

		/// <summary>
		/// Loads the document and, if ValidaRemocao passes, builds the new notes. For example,
		/// existing notes "A" and Observacoes "B" give "A", newline, "B", newline, then the reason
		/// text, plus a user line from resource 18314 when a user is set. With logging active, the
		/// document is snapshotted, marked Anulado with these notes, and logged before the data
		/// layer cancels it. A validation failure throws with Erro, which the caller also receives
		/// by ref.
		/// </summary>
		private CctBEDocumentoTransf Anula_Transferencia(string Filial, string TipoDoc, string strSerie, int Numdoc, string MotivoAnulacao, string Observacoes, ref string Erro)
		{
			int num = 0;
			CctBEDocumentoTransf empty = this.Edita(Filial, TipoDoc, strSerie, Numdoc);
			if (this.ValidaRemocao(empty, ref Erro))
			{
				string str = empty.Observacoes;
				if (!string.IsNullOrEmpty(str))
				{
					str = string.Concat(str, Environment.NewLine);
				}
				if (!string.IsNullOrEmpty(Observacoes))
				{
					str = string.Concat(new object[] { str, Observacoes, Environment.NewLine });
				}
				str = string.Concat(str, FuncoesComunsBS.Documentos.DaInfoMotivoEstorno(MotivoAnulacao));
				if (!string.IsNullOrEmpty(this.m_objErpBSO.Contexto.UtilizadorActual))
				{
					str = string.Concat(str, Environment.NewLine, this.m_objErpBSO.DSO.Plat.Strings.Formata(this.m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(18314, base.ModuloGCP), new object[] { this.m_objErpBSO.Contexto.UtilizadorActual }));
				}
				if (this.m_objErpBSO.DSO.LogActivo)
				{
					this.EditaLog(empty);
					empty.Anulado = true;
					CctBEDocumentoTransf empty1 = empty;
					empty1.Observacoes = str;
					this.ActualizaLog(empty);
				}
				this.m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.AnulaDocumento(Filial, TipoDoc, strSerie, Numdoc, MotivoAnulacao, str);
			}
			else
			{
				ExpectedException expectedException = new ExpectedException(num, this.m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(3027, "GCP"), Erro);
				throw expectedException;
			}
			return empty;
		}

		/// <summary>
		/// Always returns null. Error 3010 is stored in EstadoBE as "3010-" plus the description
		/// instead of being thrown; all other errors are rethrown.
		/// </summary>
		private object EditaLog(dynamic Documento)
		{
			object obj = null;
			try
			{
				this.m_objErpBSO.DSO.Plat.Log.Edita(Documento);
			}
			catch (Exception)
			{
				if (Information.Err().Number == 3010)
				{
					Documento.EstadoBE = Information.Err().Number.ToString() + "-" + Information.Err().Description;
				}
				else
				{
					throw;
				}
			}
			return obj;
		}

		private void ActualizaLog(dynamic Documento)
		{
			try
			{
				dynamic estadoBE = this.m_objErpBSO.DSO.Plat.Utils.FStr(Documento.EstadoBE);
				// Reads at most the first four characters, so shorter strings do not make
				// Substring throw. "3010-..." yields 3010, the marker EditaLog leaves, which is
				// cleared before writing.
				if (this.m_objErpBSO.DSO.Plat.Utils.FInt(estadoBE.Substring(0, Math.Min(4, this.m_objErpBSO.DSO.Plat.Utils.FStr(Documento.EstadoBE).Length))) == 3010)
				{
					Documento.EstadoBE = "";
				}
				this.m_objErpBSO.DSO.Plat.Log.Actualiza(Documento);
			}
			catch (Exception)
			{
				if (Information.Err().Number == 3010)
				{
					Documento.EstadoBE = Information.Err().Number.ToString() + "-" + Information.Err().Description;
				}
				else
				{
					throw;
				}
			}
		}

		private partial struct TLinhaAgregada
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

			public CctBSTransferencias.TipoTransferencia TipoTransferencia;

			public string IdObra;
		}
	}
}
