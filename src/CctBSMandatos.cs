/*
 * Business service for mandates, keyed by a mandate code, whose state moves among the codes FRST,
 * RCUR, OOFF and FNAL. Reads and single-attribute writes go through a cache object that the ErpBSO
 * setter creates, so that setter must run before any other member is used. Saves and removals
 * start a transaction, lock the record, validate, write through the data layer and clear the
 * cache, and retry the whole step when the failure is a lock error. State changes are compared
 * with the stored state and written to history, and AnulaHistoricoMandato rolls back the states
 * recorded for one remittance. Extensibility events fire before and after save, edit and remove.
 */
using Microsoft.VisualBasic;
using Primavera.Extensibility.Extensions;
using Primavera.Platform.Exceptions;

namespace CctBS100
{
	// Excepções de Validação
	// 0 - ErroNaoTraduzido
	// 1 - BloqueioServidor
	// 3000 - ErroAplicacao
	public class CctBSMandatos : CctBSBaseService, ICctBS100.ICctBSMandatos
	{
		/// <summary>
		/// Null until ErpBSO is assigned, and every public member dereferences it.
		/// </summary>
		private ErpBS100.ErpBusiness m_objErpBSO = null;
		/// <summary>
		/// Created on the first ErpBSO assignment only; later assignments replace m_objErpBSO but
		/// leave the cache bound to the first business object and data engine.
		/// </summary>
		private clsBasCache m_objCache = null;

		internal CctBSMandatos()
		{
		}

		~CctBSMandatos()
		{
			m_objErpBSO = null;
			m_objCache = null;
		}
		/// <summary>
		/// Write-only entry point that wires the service up; the cache's bag name becomes "CCT"
		/// plus the runtime type name, e.g. "CCTCctBSMandatos" for this class.
		/// </summary>
		internal ErpBS100.ErpBusiness ErpBSO
		{
			set
			{
				this.m_objErpBSO = value;
				if (this.m_objCache == null)
				{
					this.m_objCache = new clsBasCache();
					this.m_objCache.ErpBSO = value;
					this.m_objCache.MotorDS = value.DSO.PagamentosRecebimentos.Mandatos;
					this.m_objCache.CacheBag = "CCT" + this.GetType().Name;
					this.m_objCache.CacheItem = this.GetType().Name;
					this.m_objCache.Cache = CacheType.StaticCache;
				}
			}
		}

		/// <summary>
		/// Saves a mandate; validation messages become the text of the thrown 3000 error.
		/// </summary>
		public void Actualiza(CctBE100.CctBEMandato objBE)
		{
			//--- declaração das variáveis ---//
			string strAvisos = "";

			//--- executa qualquer código antes de actualizar o registo ---//
			if (objBE.TemMandatoOrigem)
			{
				// Mandates with an origin get RCUR when no state is given; validation skips its
				// FRST/OOFF check for them.
				if (string.IsNullOrEmpty(objBE.Estado))
				{
					objBE.Estado = "RCUR";
				}
			}

			// Retries the whole save, including the AntesDeGravar event, as long as the failure is
			// a lock error; any other error is handed to the cache's error handling and rethrown.
			while (true)
			{
				//--- adiciona a instrução a uma transacção
				try
				{
					// Handlers may replace the warning text; a successful result with a null
					// Result leaves it null.
					using (var result = this.m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", objBE, strAvisos))
					{
						if (result.IsSuccess())
						{
							strAvisos = result.Result?.strAvisos;
						}
					}

					// The lock is taken inside the transaction, so it is held until
					// TerminaTransaccao or DesfazTransaccao.
					this.m_objErpBSO.IniciaTransaccao();
					//blq
					this.m_objErpBSO.BloqueiaRegistos("Mandatos", "Mandato", objBE.Mandato);
					if (this.ICctBSMandatos_ValidaActualizacao(objBE, ref strAvisos))
					{
						if (objBE.EmModoEdicao)
						{
							// Must run before RegistaAlteracaoEstado and before the write: both
							// read the stored values, and an IBAN change first turns the state
							// into FRST so the history records stored state to FRST.
							this.ProcessaValidacaoDeAlteracoes(objBE);
							this.RegistaAlteracaoEstado(objBE.Mandato, objBE.Estado);
						}
						this.m_objErpBSO.DSO.PagamentosRecebimentos.Mandatos.Actualiza(objBE);
					}
					else
					{
						throw new ExpectedException(3000, "", strAvisos);
					}
					this.m_objErpBSO.TerminaTransaccao();
					// Cleared after commit so later cached reads fetch the saved record.
					this.m_objCache.CacheClear();

					using (var result = this.m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", objBE, strAvisos))
					{
						if (result.IsSuccess())
						{
							strAvisos = result.Result?.strAvisos;
						}
					}
				} //TRY
				catch
				{
					// Rolled back before the lock check, so a retry starts from a clean
					// transaction.
					this.m_objErpBSO.DesfazTransaccao();
					if (!this.m_objErpBSO.VerificaErroLock())
					{
						this.m_objCache.TrataErro(null);
						throw;
					}
					continue;
				}
				break;
			}
		}
		/// <summary>
		/// For each mandate in the remittance's history, restores EstadoAnterior unless that
		/// mandate also appears in a later remittance, in which case nothing is changed and an
		/// error names the mandate and the later remittance; finally deletes that remittance's
		/// history rows. The result is false whenever the method returns.
		/// </summary>
		public bool AnulaHistoricoMandato(string IdRemessa)
		{
			//--- tipificação das variáveis ---//
			bool functionReturnValue = false;
			int intNumRemessa = 0;
			string strSQL = "";
			string strErroValidacao = "";
			StdBE100.StdBELista objLista = null;
			StdBE100.StdBELista objListaRemessa = null;
			// 0 while this method's transaction is open, -1 otherwise, so the catch only rolls
			// back a transaction it started; an empty IdRemessa opens none.
			int iSDesfazTransaccao = 0;

			try
			{
				functionReturnValue = false;
				iSDesfazTransaccao = -1;
				// Verficar se existe uma remessa
				if (Strings.Len(IdRemessa) > 0)
				{
					this.m_objErpBSO.IniciaTransaccao();
					iSDesfazTransaccao = 0;

					// The remittance number used to detect later remittances for the same mandate.
					intNumRemessa = m_objErpBSO.DSO.Plat.Utils.FInt(this.m_objErpBSO.PagamentosRecebimentos.RemessasBancarias.DaValorAtributoID(IdRemessa, "NumRemessa"));

					strSQL = "SELECT Mandato,EstadoAnterior FROM HistoricoMandatos WITH (NOLOCK) WHERE IdRemessa = '@1@'";
					strSQL = this.m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSQL, IdRemessa);
					objLista = this.m_objErpBSO.Consulta(strSQL);

					if (objLista != null)
					{
						while (!objLista.NoFim())
						{
							// Example: a mandate undone from remittance 5 but also in remittance 7
							// matches here because 7 > 5, so the undo is refused.
							strSQL = "SELECT Top 1 Mandato, Remessa FROM HistoricoMandatos WITH (NOLOCK) WHERE Mandato = '@1@' AND Remessa > @2@";
							strSQL = this.m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSQL, objLista.Valor("Mandato"), intNumRemessa);
							objListaRemessa = this.m_objErpBSO.Consulta(strSQL);
							if (objListaRemessa.NumLinhas() == 0)
							{
								this.m_objErpBSO.DSO.ExecuteSQL("UPDATE Mandatos SET Estado='" + EscapeSqlLiteral(objLista.Valor("EstadoAnterior")) + "' WHERE Mandato = '" + EscapeSqlLiteral(objLista.Valor("Mandato")) + "'");
								// The cursor only advances after a successful restore; the else
								// branch leaves by throwing.
								objLista.Seguinte();
							}
							else
							{
								strErroValidacao = this.m_objErpBSO.DSO.Plat.Sql.FormatSQL(this.m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17019, "GCP"), objListaRemessa.Valor("Mandato"), objListaRemessa.Valor("Remessa"));
								objLista = null;
								objListaRemessa = null;
								throw new ExpectedException(0, "_AnularHistoricoMandatos", strErroValidacao);
							}
						}
						// Runs only after every listed mandate was restored, inside the same
						// transaction.
						this.m_objErpBSO.DSO.ExecuteSQL("DELETE HistoricoMandatos WHERE IdRemessa = '" + EscapeSqlLiteral(IdRemessa) + "'");
					}
					this.m_objErpBSO.TerminaTransaccao();
					iSDesfazTransaccao = -1;
					this.m_objCache.CacheClear();
				}
				objLista = null;
			} //TRY
			catch
			{
				if (iSDesfazTransaccao == 0)
				{
					this.m_objErpBSO.DesfazTransaccao();
					iSDesfazTransaccao = -1;
				}
				throw;
			}
			return functionReturnValue;
		}

		/// <summary>
		/// Doubles single quotes for embedding in a quoted SQL literal, e.g. O'Brien becomes
		/// O''Brien; a null value becomes an empty string.
		/// </summary>
		private static string EscapeSqlLiteral(object value)
		{
			return System.Convert.ToString(value).Replace("'", "''");
		}

		public StdBE100.StdBEDefCamposUtil DaDefCamposUtil()
		{
			// Without database extensibility an empty field definition is returned rather than
			// querying the data layer.
			if (base.PossuiExtensibilidadeBD())
			{
				return this.m_objErpBSO.DSO.PagamentosRecebimentos.Mandatos.DaDefCamposUtil();
			}
			else
			{
				return new StdBE100.StdBEDefCamposUtil();
			}
		}
		public StdBE100.StdBELista DaHistorico(string strMandato, string strCamposSelect = "*")
		{
			return this.m_objErpBSO.DSO.PagamentosRecebimentos.Mandatos.DaHistorico(strMandato, strCamposSelect);
		}
		public System.Data.DataTable DaHistoricoDt(string strMandato, string strCamposSelect = "*")
		{
			return this.m_objErpBSO.DSO.PagamentosRecebimentos.Mandatos.DaHistoricoDt(strMandato, strCamposSelect);
		}
		public object DaValorAtributoLock(string strMandato, string strAtributo)
		{
			// Each cached read or write first sets the key with AddKey, then calls the matching
			// Interface_ method, which works on that key.
			this.m_objCache.AddKey(strMandato);
			return this.m_objCache.Interface_DaValorAtributoLock(strAtributo);
		}
		public StdBE100.StdBECampos DaValorAtributosLock(string strMandato, params string[] Atributos)
		{
			this.m_objCache.AddKey(strMandato);
			return this.m_objCache.Interface_DaValorAtributosLock(Atributos);
		}
		public CctBE100.CctBEMandato Edita(string strMandato)
		{
			// Fires before the cache is cleared and the record loaded.
			this.m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeEditar", strMandato);

			//--- limpa a cache ---//
			this.m_objCache.CacheClear();

			//--- executa qualquer código antes de de editar o registo ---//
			this.m_objCache.AddKey(strMandato);
			CctBE100.CctBEMandato functionReturnValue = (CctBE100.CctBEMandato)this.m_objCache.Interface_Edita(true);

			this.m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeEditar", strMandato);

			return functionReturnValue;
		}
		public bool Existe(string strMandato)
		{
			this.m_objCache.AddKey(strMandato);
			return this.m_objCache.Interface_Existe();
		}
		public object DaValorAtributo(string strMandato, string strAtributo)
		{
			this.m_objCache.AddKey(strMandato);
			return this.m_objCache.Interface_DaValorAtributo(strAtributo);
		}
		public StdBE100.StdBECampos DaValorAtributos(string strMandato, params string[] Atributos)
		{
			this.m_objCache.AddKey(strMandato);
			return this.m_objCache.Interface_DaValorAtributos(Atributos);
		}

		/// <summary>
		/// Changes a mandate's state in its own transaction; with no new state given it derives
		/// one: FRST becomes RCUR, OOFF becomes FNAL, any other state stays. The data layer is only
		/// called when the state differs, so an unchanged state returns false.
		/// </summary>
		public bool ProcessaAlteracaoEstado(string strMandato, string strIdRemessa, string strRemessa = "", string strNovoEstado = "")
		{
			//--- Tipificação variáveis ---//
			bool functionReturnValue = false;
			string strEstadoAtual = "";

			try
			{
				// Read before the transaction starts and kept as the pre-change state for the
				// checks below.
				strEstadoAtual = m_objErpBSO.DSO.Plat.Utils.FStr(this.m_objErpBSO.PagamentosRecebimentos.Mandatos.DaValorAtributo(strMandato, "Estado"));

				m_objErpBSO.IniciaTransaccao();

				if (Strings.Len(strNovoEstado) == 0)
				{
					if (strEstadoAtual == "FRST")
					{
						strNovoEstado = "RCUR";
					}
					else
					{
						if (strEstadoAtual == "OOFF")
						{
							strNovoEstado = "FNAL";
						}
						else
						{
							strNovoEstado = strEstadoAtual;
						}
					}
				}

				if (strNovoEstado != strEstadoAtual)
				{
					functionReturnValue = this.m_objErpBSO.DSO.PagamentosRecebimentos.Mandatos.ProcessaAlteracaoEstado(strMandato, strIdRemessa, strRemessa, strNovoEstado);
				}

				// Based on the state before the change: e.g. current OOFF with no new state is
				// moved to FNAL and the mandate is set inactive in the same transaction.
				if (strEstadoAtual == "FNAL" || strEstadoAtual == "OOFF")
				{
					// Desativar mandato
					this.ActualizaValorAtributo(strMandato, "Activo", 0);
				}

				m_objErpBSO.TerminaTransaccao();
			} //TRY
			catch
			{
				m_objErpBSO.DesfazTransaccao();
				throw;
			}

			return functionReturnValue;
		}
		/// <summary>
		/// Sets the state to FRST whenever the IBAN differs from the stored one, whatever the
		/// current state; it always returns false.
		/// </summary>
		private bool ProcessaValidacaoDeAlteracoes(CctBE100.CctBEMandato objBE)
		{
			//--- Tipificação variáveis ---//
			string strIBANOriginal = "";

			//--- Se a conta for alterada e o estado for recorrente ou final altera o estado para estado primeira forma pagamento ---//
			strIBANOriginal = m_objErpBSO.DSO.Plat.Utils.FStr(DaValorAtributo(objBE.Mandato, "IBAN"));
			if (objBE.IBAN != strIBANOriginal)
			{
				objBE.Estado = "FRST";
			}

			return false;
		}
		/// <summary>
		/// Writes a history entry from the stored state to the given one only when they differ;
		/// otherwise returns false.
		/// </summary>
		public bool RegistaAlteracaoEstado(string strMandato, string strEstado)
		{
			//--- Tipificação variáveis ---//
			bool functionReturnValue = false;
			string strEstadoAtual = "";

			strEstadoAtual = m_objErpBSO.DSO.Plat.Utils.FStr(DaValorAtributo(strMandato, "Estado"));

			if (strEstadoAtual != strEstado)
			{
				//Registo histórico de alterações do estado do mandato
				functionReturnValue = m_objErpBSO.DSO.PagamentosRecebimentos.Mandatos.RegistaAlteracaoEstado(strMandato, strEstadoAtual, strEstado);
			}

			return functionReturnValue;
		}

		/// <summary>
		/// Removes a mandate with the same lock-retry loop as Actualiza, also recording the removal
		/// through Base.Filiais inside the transaction.
		/// </summary>
		public void Remove(string strMandato)
		{
			//--- declaração das variáveis ---//
			string strAvisoValidacao = "";

			//--- executa qualquer código antes de anular o registo ---//

			while (true)
			{
				try
				{
					this.m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnular", strMandato);
					//--- adiciona a instrução a uma transacção ao BD remoto
					this.m_objErpBSO.IniciaTransaccao();
					//blq
					this.m_objErpBSO.BloqueiaRegistos("Mandatos", "Mandato", strMandato);
					if (!(ICctBSMandatos_ValidaRemocao(strMandato, ref strAvisoValidacao)))
					{
						throw new ExpectedException(3000, "_CctBSMandatos.Remove", strAvisoValidacao);
					}
					this.m_objErpBSO.DSO.PagamentosRecebimentos.Mandatos.Remove(strMandato);
					this.m_objErpBSO.Base.Filiais.RegistaRemocao("Mandatos", strMandato);
					this.m_objErpBSO.TerminaTransaccao();
					this.m_objCache.CacheClear();
					this.m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnular", strMandato);
				}
				catch
				{
					this.m_objErpBSO.DesfazTransaccao();
					if (!this.m_objErpBSO.VerificaErroLock())
					{
						this.m_objCache.TrataErro(null);
						throw;
					}
					continue;
				}
				break;
			}
		}
		/// <summary>
		/// Writes straight through the cache, without the validation, lock or transaction used by
		/// Actualiza.
		/// </summary>
		public void ActualizaValorAtributo(string strMandato, string strAtributo, object varValor)
		{
			this.m_objCache.AddKey(strMandato);
			this.m_objCache.Interface_ActualizaValorAtributo(strAtributo, varValor);
		}
		public void ActualizaValorAtributos(string strMandato, StdBE100.StdBECampos Atributos)
		{
			this.m_objCache.AddKey(strMandato);
			this.m_objCache.Interface_ActualizaValorAtributos(Atributos);
		}
		/// <summary>
		/// Checks every rule and appends each failure's message, so one call reports all problems:
		/// code present; a new mandate without origin in FRST or OOFF; signature date not after a
		/// set validity date; ValorLimite not zero; and for existing mandates, no IBAN,
		/// TipoEntidade or Entidade change once liquidation lines with a remittance use it.
		/// </summary>
		private bool ICctBSMandatos_ValidaActualizacao(CctBE100.CctBEMandato objBE, ref string strErroValidacao)
		{
			//--- Tipificação Função
			bool functionReturnValue = false;

			//--- Tipificação variáveis ---//
			bool blnPreencheuValores = false;
			bool blnNovoRegisto = false;
			System.Text.StringBuilder objSQL = null;
			StdBE100.StdBELista objLista = null;
			StdBE100.StdBECampos objCampos = null;

			//--- Acções do validar
			blnPreencheuValores = true;
			strErroValidacao = "";

			//--- Código do Mandato
			if (Strings.Len(objBE.Mandato) == 0)
			{
				blnPreencheuValores = false;
				// This message is appended without a trailing new line, unlike the others.
				strErroValidacao = strErroValidacao + this.m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(13465, "GCP");
			}

			if (!objBE.EmModoEdicao)
			{
				blnNovoRegisto = true;
				// razão: o campo "Estado" só pode ter os estados "Primeira forma pagamento" ou "Pagamento Final" na primeira vez que é gravado para mandatos que não vêm de origem
				if (objBE.TemMandatoOrigem == false)
				{
					if (objBE.Estado != "FRST" && objBE.Estado != "OOFF")
					{
						blnPreencheuValores = false;
						strErroValidacao = strErroValidacao + this.m_objErpBSO.DSO.Plat.Strings.Formata(this.m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(16922, "GCP"), "FRST", "OOFF") + System.Environment.NewLine;
					}
				}
			}

			// FData("", true) gives the empty date, so the signature check only runs when a
			// validity date is set.
			if (this.m_objErpBSO.DSO.Plat.Utils.FData(objBE.DataValidade, true) != this.m_objErpBSO.DSO.Plat.Utils.FData("", true))
			{
				if (this.m_objErpBSO.DSO.Plat.Utils.FData(objBE.DataAssinatura, true) > objBE.DataValidade)
				{
					blnPreencheuValores = false;
					strErroValidacao = strErroValidacao + this.m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(16899, "GCP") + System.Environment.NewLine;
				}
			}

			if (objBE.ValorLimite == 0)
			{
				blnPreencheuValores = false;
				strErroValidacao = strErroValidacao + this.m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(16900, "GCP") + System.Environment.NewLine;
			}

			// razão: Em caso de alteração da Conta Bancária ou do Tipo de Entidade e Entidade verificar se tem associado movimentos em lista de liquidação
			if (blnNovoRegisto == false)
			{
				objSQL = new System.Text.StringBuilder();
				objSQL.Append("SELECT TOP 1 1 FROM Cabliq C (NOLOCK) " + System.Environment.NewLine);
				objSQL.Append("INNER JOIN Linhasliq L (NOLOCK) ON L.IdCabLiq = C.Id " + System.Environment.NewLine);
				// NumRemessa <> 0 restricts the check to liquidation lists already assigned to a
				// remittance.
				objSQL.Append("WHERE c.NumRemessa <> 0 AND L.Mandato = @1@" + System.Environment.NewLine);

				objLista = m_objErpBSO.Consulta(m_objErpBSO.DSO.Plat.Sql.FormatSQLExt(objSQL.ToString(), objBE.Mandato));

				if (!objLista.Vazia())
				{
					// Compared against the values stored through the business layer, not the
					// incoming object.
					objCampos = this.m_objErpBSO.PagamentosRecebimentos.Mandatos.DaValorAtributos(objBE.Mandato, "IBAN", "TipoEntidade", "Entidade");
					if (objCampos != null)
					{
						if (m_objErpBSO.DSO.Plat.Utils.FStr(objCampos["IBAN"].Valor) != objBE.IBAN || m_objErpBSO.DSO.Plat.Utils.FStr(objCampos["TipoEntidade"].Valor) != objBE.TipoEntidade || m_objErpBSO.DSO.Plat.Utils.FStr(objCampos["Entidade"].Valor) != objBE.Entidade)
						{
							blnPreencheuValores = false;
							strErroValidacao = strErroValidacao + this.m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(18004, "GCP") + System.Environment.NewLine;
						}
					}
				}

				objSQL = null;
				objCampos = null;
			}

			functionReturnValue = blnPreencheuValores;
			return functionReturnValue;
		}
		/// <summary>
		/// The only rule is a non-empty mandate code; the message wraps the parameter name between
		/// two resource strings.
		/// </summary>
		private bool ICctBSMandatos_ValidaRemocao(string strMandato, ref string strErroValidacao)
		{
			bool functionReturnValue = false;
			bool blnPodeRemover = false;

			blnPodeRemover = true;
			strErroValidacao = "";

			if (Strings.Len(strMandato) == 0)
			{
				blnPodeRemover = false;
				strErroValidacao = strErroValidacao + this.m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9180, "GCP") + "strMandato" + this.m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9181, "GCP");
			}

			functionReturnValue = blnPodeRemover;
			return functionReturnValue;
		}

		public string ExtensibilityController = "CctBSMandatos";
	}
}
