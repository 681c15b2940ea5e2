/*
 * Exposes the "Historico" records of PagamentosRecebimentos through a business-service object,
 * delegating most reads and writes to m_objErpBSO.DSO.PagamentosRecebimentos.Historico. Removal,
 * edit and save calls raise named "Antes"/"Depois" extensibility events around the data call.
 * Saves and attribute updates run inside a transaction that is rolled back and retried whenever
 * VerificaErroLock reports a lock error. LstExtracto turns the raw lines into a statement with a
 * running balance and fills a totals array. The ErpBSO setter must run before any other member,
 * since every method dereferences m_objErpBSO and DaValorAtributo also needs the cache that the
 * setter builds.
 */
using CctBE100;
using CctBS100;
using ICctBS100;
using System;

using UpgradeHelpers.Helpers;
using UpgradeHelpers.DB.ADO;
using System.Collections.Generic;

using StdBE100;
using ConstantesPrimavera100;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;
using Primavera.Platform.Exceptions;
using Primavera.Platform.Collections;
using StdPlatBS100;

namespace CctBS100
{
	/// <summary>
	/// Instances are created only from inside the assembly through the internal constructor, and
	/// are wired up by assigning ErpBSO.
	/// </summary>
	public class CctBSHistorico : CctBSBaseService, ICctBSHistorico
	{
		/// <summary>
		/// Public field holding the literal class name; nothing in this class reads it.
		/// </summary>
		public string ExtensibilityController = "CctBSHistorico";
		/// <summary>
		/// Starts null and is filled only by the ErpBSO setter, so any method called before that
		/// assignment fails with a NullReferenceException.
		/// </summary>
		private ErpBS100.ErpBusiness m_objErpBSO = null;
		/// <summary>
		/// Used only by DaValorAtributo; it stays null until the first ErpBSO assignment.
		/// </summary>
		private clsBasCache m_objCache = null;
		internal CctBSHistorico()
		{
		}
		/// <summary>
		/// Finalizer that drops both references; it holds no other cleanup.
		/// </summary>
		~CctBSHistorico()
		{
			m_objErpBSO = null;
			m_objCache = null;
		}
		/// <summary>
		/// Setter-only property: callers can inject the ERP object but cannot read it back through
		/// this property.
		/// </summary>
		internal ErpBS100.ErpBusiness ErpBSO
		{
			set
			{
				m_objErpBSO = value;
				// The cache is built only on the first assignment, so a later assignment replaces
				// m_objErpBSO while the cache keeps the first ErpBSO and MotorDS.
				if (m_objCache == null)
				{
					m_objCache = new clsBasCache();
					m_objCache.ErpBSO = value;
					m_objCache.MotorDS = value.DSO.PagamentosRecebimentos.Historico;
					// GetType() returns the runtime type, so for this class the bag is
					// "CCTCctBSHistorico" and the item is "CctBSHistorico"; a derived type would
					// get its own names.
					m_objCache.CacheBag = "CCT" + GetType().Name;
					m_objCache.CacheItem = GetType().Name;
					m_objCache.Cache = CacheType.DynamicCache;
				}
			}
		}
        /// <summary>
        /// Pure pass-through; like most readers below, it raises no event and opens no transaction.
        /// </summary>
        public double DaTotalDoc(string Modulo, string TipoDoc, int NumDocInt, string Serie, string Filial)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaTotalDoc((string)Modulo, (string)TipoDoc, (int)NumDocInt, (string)Serie, (string)Filial);
        }
		public double DaValorIvaDedutivel(string IdCabec)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaValorIvaDedutivel((string)IdCabec);
		}
		public string DaUltimoNumDocExterno(string Filial, string Modulo, string TipoDoc, string Serie, int NumDocInt)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaUltimoNumDocExterno((string)Filial, (string)Modulo, (string)TipoDoc, (string)Serie, (int)NumDocInt);
		}
		public object DaValorAtributoIDDoc(string IdDoc, int NumPrestacao, string Atributo)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaValorAtributoIDDoc((string)IdDoc, (int)NumPrestacao, (string)Atributo);
		}
		/// <summary>
		/// The *Lock readers differ from their plain counterparts only in forwarding to the DS
		/// member of the same *Lock name.
		/// </summary>
		public object DaValorAtributoIDDocLock(string IdDoc, int NumPrestacao, string Atributo)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaValorAtributoIDDocLock((string)IdDoc, (int)NumPrestacao, (string)Atributo);
		}
		public object DaValorAtributoIDLock(string Id, string Atributo)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaValorAtributoIDLock((string)Id, (string)Atributo);
		}
		public object DaValorAtributoLock(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, string Atributo)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaValorAtributoLock(TipoDoc, Modulo, Serie, Filial, NumDocInt, NumTransferencia, NumPrestacao, Atributo);
		}
		/// <summary>
		/// Atributos is a params array, so callers can list any number of attribute names and get
		/// them back together in one StdBECampos.
		/// </summary>
		public StdBECampos DaValorAtributosIDDoc(string IdDoc, int NumPrestacao, params string[] Atributos)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaValorAtributosIDDoc((string)IdDoc, (int)NumPrestacao, (string[])Atributos);
		}
		public StdBECampos DaValorAtributosIDDocLock(string IdDoc, int NumPrestacao, params string[] Atributos)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaValorAtributosIDDocLock((string)IdDoc, (int)NumPrestacao, (string[])Atributos);
		}
		public StdBECampos DaValorAtributosIDLock(string Id, params string[] Atributos)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaValorAtributosIDLock((string)Id, (string[])Atributos);
		}
		public StdBECampos DaValorAtributosLock(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, params string[] Atributos)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaValorAtributosLock((string)TipoDoc, (string)Modulo, (string)Serie, (string)Filial, (int)NumDocInt, (int)NumTransferencia, (int)NumPrestacao, (string[])Atributos);
		}
		/// <summary>
		/// Removal runs in this order: event, entity lock, data removal, event. It opens no
		/// transaction of its own, so the lock statement and the removal rely on whatever
		/// transaction the caller holds.
		/// </summary>
		public void Remove(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia)
		{
			StdBECampos objCampos = null;
			string strSQL = "";
			// The "AntesDeAnular" event fires before anything is read or removed, so handlers see
			// the record still present.
			m_objErpBSO.Extensibility.TriggerEvent((object)this, ModuloActual, "AntesDeAnular", Filial, Modulo, TipoDoc, strSerie, NumDocInt, NumPrestacao, NumTransferencia);
			// The key arguments are reordered here to match DaValorAtributos (TipoDoc, Modulo,
			// Serie, Filial, NumDocInt, NumTransferencia, NumPrestacao), which differs from the
			// order of Remove's own signature.
			objCampos = DaValorAtributos(TipoDoc, Modulo, strSerie, Filial, NumDocInt, NumTransferencia, NumPrestacao, "TipoEntidade", "Entidade");
			//Bloquear as Entidades
			if (!(objCampos == null))
			{
				// FStr turns the two field values into strings before BloqueiaEntidadeSQL builds
				// the statement from them.
				strSQL = FuncoesComunsBS.Entidades.BloqueiaEntidadeSQL(m_objErpBSO.DSO.Plat.Utils.FStr(objCampos["TipoEntidade"].Valor), m_objErpBSO.DSO.Plat.Utils.FStr(objCampos["Entidade"].Valor));         
				// A null string makes ?.Length null and the comparison false, so both null and
				// empty SQL skip execution.
				if ((strSQL?.Length > 0))
				{
					m_objErpBSO.DSO.ExecuteSQL(strSQL);
				}
			}         
			//FIM
			m_objErpBSO.DSO.PagamentosRecebimentos.Historico.Remove((string)Filial, (string)Modulo, (string)TipoDoc, (string)strSerie, (int)NumDocInt, (int)NumPrestacao, (int)NumTransferencia);
			// Reached only if the data removal did not throw, so "DepoisDeAnular" signals a
			// completed removal.
			m_objErpBSO.Extensibility.TriggerEvent((object)this, ModuloActual, "DepoisDeAnular", Filial, Modulo, TipoDoc, strSerie, NumDocInt, NumPrestacao, NumTransferencia);
		}
		/// <summary>
		/// Removal by Id raises its own "…ID" events and, unlike Remove, runs no entity lock
		/// statement.
		/// </summary>
		public void RemoveID(string Id)
		{
			m_objErpBSO.Extensibility.TriggerEvent((object)this, ModuloActual, "AntesDeAnularID", Id);
			m_objErpBSO.DSO.PagamentosRecebimentos.Historico.RemoveID((string)Id);
			m_objErpBSO.Extensibility.TriggerEvent((object)this, ModuloActual, "DepoisDeAnularID", Id);
		}
		/// <summary>
		/// Forwards directly with no extensibility events and no transaction.
		/// </summary>
		public void RemoveDocsGerados(string IdDoc)
		{
			m_objErpBSO.DSO.PagamentosRecebimentos.Historico.RemoveDocsGerados((string)IdDoc);
		}
		/// <summary>
		/// The loaded entity is returned unchanged after "DepoisDeEditar"; handlers receive only
		/// the key values, not the entity.
		/// </summary>
		public CctBEHistorico Edita(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia)
		{
			CctBEHistorico clsHistorico = null;
			m_objErpBSO.Extensibility.TriggerEvent((object)this, ModuloActual, "AntesDeEditar", Filial, Modulo, TipoDoc, strSerie, NumDocInt, NumPrestacao, NumTransferencia);
			clsHistorico = m_objErpBSO.DSO.PagamentosRecebimentos.Historico.Edita(Filial, Modulo, TipoDoc, strSerie, NumDocInt, NumPrestacao, NumTransferencia);
			m_objErpBSO.Extensibility.TriggerEvent((object)this, ModuloActual, "DepoisDeEditar", Filial, Modulo, TipoDoc, strSerie, NumDocInt, NumPrestacao, NumTransferencia);
			return clsHistorico;
		}
		public CctBEHistorico EditaID(string Id)
		{
			CctBEHistorico clsHistorico = null;
			m_objErpBSO.Extensibility.TriggerEvent((object)this, ModuloActual, "AntesDeEditarID", Id);
			clsHistorico = m_objErpBSO.DSO.PagamentosRecebimentos.Historico.EditaID((string)Id);
			m_objErpBSO.Extensibility.TriggerEvent((object)this, ModuloActual, "DepoisDeEditarID", Id);
			return clsHistorico;
		}
		/// <summary>
		/// strAvisos is a by-value parameter, so text returned by event handlers updates only the
		/// local copy and never reaches the caller.
		/// </summary>
		public void Actualiza(CctBEHistorico ClsHistorico, string strAvisos = "")
		{
			string strSQL = "";
			string strFilters = String.Empty;
			PrimaveraOrderedDictionary objListaMotores = null;
			StdBELista objRegistos = null;
			bool bMotorActivo = false;
			bool bTrataMotor = false;
			bool Trata_Trans = false;
			// The whole save, including the "AntesDeGravar" event and every defaulting step below,
			// is repeated from the top for as long as a failure is classed as a lock error.
			while (true)
			{
				try
				{
					// On success strAvisos is replaced by the handler's strAvisos; a null Result
					// therefore sets it to null rather than keeping the old text.
					using (ExtensibilityService.ExtensibilityResult extResult = m_objErpBSO.Extensibility.TriggerEvent((object)this, ModuloActual, "AntesDeGravar", ClsHistorico, strAvisos))
					{
						if (extResult.IsSuccess())
						{
							strAvisos = (string)extResult.Result?.strAvisos;
						}
					}
					// The transaction starts after the "AntesDeGravar" event, so work done by its
					// handlers is outside the transaction opened here.
					m_objErpBSO.IniciaTransaccao();
					//****Bloquear Entidade
					strSQL = FuncoesComunsBS.Entidades.BloqueiaEntidadeSQL(ClsHistorico.TipoEntidade, ClsHistorico.Entidade);
					if ((strSQL?.Length > 0))
					{
						m_objErpBSO.DSO.ExecuteSQL(strSQL);
					}
					//FIM
					if (ClsHistorico.DataUltimaActualizacao == DateTime.FromOADate(0))
					{
						ClsHistorico.DataUltimaActualizacao = DateTime.Now;
					}
					// Only new entities (EmModoEdicao false) get a fresh GUID when ID is empty,
					// and IDDoc then defaults to that ID.
					if (!ClsHistorico.EmModoEdicao)
					{
						if (string.IsNullOrEmpty(ClsHistorico.ID))
						{
							ClsHistorico.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
						}
						if (string.IsNullOrEmpty(ClsHistorico.IDDoc))
						{
							ClsHistorico.IDDoc = ClsHistorico.ID;
						}
					}
					// TipoLancamento is filled in two steps: first the series attribute for
					// Modulo/Tipodoc/Serie, and only if that is still empty, the accounting
					// parameter TipoLancamentoBase.
					if (string.IsNullOrEmpty(ClsHistorico.TipoLancamento))
					{
						ClsHistorico.TipoLancamento = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Series.DaValorAtributo(ClsHistorico.Modulo, ClsHistorico.Tipodoc, ClsHistorico.Serie, "TipoLancamento"));
					}
					if (string.IsNullOrEmpty(ClsHistorico.TipoLancamento))
					{
						ClsHistorico.TipoLancamento = m_objErpBSO.Contabilidade.Params.TipoLancamentoBase;
					}
					// An empty TipoMov is taken from the sign of ValorTotal: -50 gives "D", while
					// 0 or 120 give "C".
					if (string.IsNullOrEmpty(ClsHistorico.TipoMov))
					{
						if (ClsHistorico.ValorTotal < 0)
						{
							ClsHistorico.TipoMov = "D";
						}
						else
						{
							ClsHistorico.TipoMov = "C";
						}
					}
					// The communication handling applies only when Modulo is "M" and
					// LocalizacaoSede is Espanha.
					if (ClsHistorico.Modulo == "M" && m_objErpBSO.Contexto.LocalizacaoSede == StdBETipos.EnumLocalizacaoSede.Espanha)
					{
						// IDDocB2B is cleared before the scan; TrataIdTTE may clear it again but
						// never sets it.
						ClsHistorico.IDDocB2B = string.Empty;
						objRegistos = m_objErpBSO.Base.CommunicationParameters.LstComunicacoes(true);
						bTrataMotor = false;
						bMotorActivo = true;
						// Walks every communication code. bMotorActivo starts true and can only
						// become false, because validation runs only while it is still true. Trace
						// with codes A (applies, valid), B (applies, invalid), C (applies): A is
						// added; at B the list is replaced with an empty one; at C nothing is
						// added and the list is emptied again, so TrataIdTTE gets an empty list
						// and does nothing.
						while (!(objRegistos.NoFim()))
						{
							if (FuncoesComunsBS.Documentos.DocumentoTrataTransacao(m_objErpBSO, "M", ClsHistorico, objRegistos.Valor("CodComunicacao")))
							{
								Trata_Trans = true;
								bTrataMotor = true;
								if (bMotorActivo)
								{
									// strFilters is passed by reference and is never reset, so it
									// carries across all codes in the loop.
									if (FuncoesComunsBS.Documentos.ValidaTransacaoElectronica(ClsHistorico, "M", ref strFilters, objRegistos.Valor("CodComunicacao")))
									{
										bMotorActivo = true;
									}
									else
									{
										bMotorActivo = false;
									}
								}
							}
							else
							{
								Trata_Trans = false;
							}
							// A code is queued only when it applies to this document and no
							// earlier validation has failed.
							if (bMotorActivo & Trata_Trans)
							{
								if (objListaMotores == null) objListaMotores = new PrimaveraOrderedDictionary();
								objListaMotores.Add(objRegistos.Valor("CodComunicacao"));
							}
							else
							{
								if (objListaMotores != null && !bMotorActivo)
								{
									objListaMotores = new PrimaveraOrderedDictionary();
								}
							}
							objRegistos.Seguinte();
						}
						// B2BTrataTrans is true if any code applied, whether or not its validation
						// passed.
						ClsHistorico.B2BTrataTrans = bTrataMotor;
						// A null list means no code was ever queued, and then TrataIdTTE is not
						// called at all.
						if (objListaMotores != null)
						{
							TrataIdTTE(ClsHistorico, objListaMotores);
						}
						objRegistos = null;
						objListaMotores = null;
					}
					// The data save and commit come before "DepoisDeGravar", so that event sees
					// committed data.
					m_objErpBSO.DSO.PagamentosRecebimentos.Historico.Actualiza((CctBEHistorico)ClsHistorico);
					m_objErpBSO.TerminaTransaccao();
					using (ExtensibilityService.ExtensibilityResult extResult = m_objErpBSO.Extensibility.TriggerEvent((object)this, ModuloActual, "DepoisDeGravar", ClsHistorico, strAvisos))
					{
						if (extResult.IsSuccess())
						{
							strAvisos = (string)extResult.Result?.strAvisos;
						}
					}
					return;
				}
				catch
				{
					// Every failure rolls back first; VerificaErroLock then decides between
					// retrying the loop and rethrowing the original exception.
					objRegistos = null;
					objListaMotores = null;
					m_objErpBSO.DesfazTransaccao();
					if (!(m_objErpBSO.VerificaErroLock()))
					{
						throw;
					}
				}
			}
		}
		/// <summary>
		/// StrErro is by reference and only ever appended to, with a line break in front of
		/// resource 9598, so earlier messages are kept.
		/// </summary>
		public bool ValidaRemocao(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia, ref string StrErro)
		{
			bool bValida = false;
			if (m_objErpBSO.DSO.PagamentosRecebimentos.Historico.Existe((string)Filial, (string)Modulo, (string)TipoDoc, (string)strSerie, (int)NumDocInt, (int)NumPrestacao, (int)NumTransferencia))
			{
				bValida = true;
			}
			else
			{
				bValida = false;
				StrErro = StrErro + Environment.NewLine + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9598, "GCP");
			}
			return bValida;
		}
		/// <summary>
		/// Returns true for any input and never writes StrErro.
		/// </summary>
		public bool ValidaActualizacao(CctBEHistorico ClsHistorico, string StrErro)
		{
			return true;
		}
		public bool Existe(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.Existe((string)Filial, (string)Modulo, (string)TipoDoc, (string)strSerie, (int)NumDocInt, (int)NumPrestacao, (int)NumTransferencia);
		}
		public bool ExisteID(string Id)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.ExisteID((string)Id);
		}
		public bool ExisteDocumento(string Modulo, string TipoDoc)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.ExisteDocumento((string)Modulo, (string)TipoDoc);
		}
		public void ActualizaDataLiquidacao(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia, DateTime DataLiq)
		{
            m_objErpBSO.DSO.PagamentosRecebimentos.Historico.ActualizaDataLiquidacao((string)Filial, (string)Modulo, (string)TipoDoc, (string)strSerie, (int)NumDocInt, (int)NumPrestacao, (int)NumTransferencia, (DateTime)DataLiq);
		}
		/// <summary>
		/// Forwards to the DS member IncrementarValorTotal, whose name differs from this method's.
		/// </summary>
		public void IncrementaValorTotal(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia, double Valor)
		{
            m_objErpBSO.DSO.PagamentosRecebimentos.Historico.IncrementarValorTotal((string)Filial, (string)Modulo, (string)TipoDoc, (string)strSerie, (int)NumDocInt, (int)NumPrestacao, (int)NumTransferencia, (double)Valor);
		}
		/// <summary>
		/// Same transaction and lock-retry pattern as Actualiza, but with no entity lock and no
		/// events.
		/// </summary>
		public void ActualizaValorAtributo(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, string Atributo, object Valor)
		{
			while (true)
			{
				try
				{
					m_objErpBSO.IniciaTransaccao();
					m_objErpBSO.DSO.PagamentosRecebimentos.Historico.ActualizaValorAtributo(TipoDoc, Modulo, Serie, Filial, NumDocInt, NumTransferencia, NumPrestacao, Atributo, Valor);
					m_objErpBSO.TerminaTransaccao();
					return;
				}
				catch
				{
					m_objErpBSO.DesfazTransaccao();
					if (!(m_objErpBSO.VerificaErroLock()))
					{
						throw;
					}
				}
			}
		}
		public void ActualizaValorAtributoID(string Id, string Atributo, object Valor)
		{
			while (true)
			{
				try
				{
					m_objErpBSO.IniciaTransaccao();
					m_objErpBSO.DSO.PagamentosRecebimentos.Historico.ActualizaValorAtributoID(Id, Atributo, Valor);
					m_objErpBSO.TerminaTransaccao();
					return;
				}
				catch
				{
					m_objErpBSO.DesfazTransaccao();
					if (!(m_objErpBSO.VerificaErroLock()))
					{
						throw;
					}
				}
			}
		}
		/// <summary>
		/// A null Atributos throws ExpectedException 3000 with resource text 8868. An empty
		/// collection returns without opening a transaction.
		/// </summary>
		public void ActualizaValorAtributosID(string Id, StdBECampos Atributos)
		{
			if (Atributos == null)
			{
				throw new ExpectedException(3000, "_CctBSHistorico.ActualizaValorAtributosID", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)8868, "GCP"));
			}
			if (Atributos.NumItens == 0)
			{
			}
			else
			{
				while (true)
				{
					try
					{
						m_objErpBSO.IniciaTransaccao();
						m_objErpBSO.DSO.PagamentosRecebimentos.Historico.ActualizaValorAtributosID(Id, Atributos);
						m_objErpBSO.TerminaTransaccao();
						return;
					}
					catch
					{
						m_objErpBSO.DesfazTransaccao();
						if (!(m_objErpBSO.VerificaErroLock()))
						{
							throw;
						}
					}
				}
			}
		}
		/// <summary>
		/// The key-based twin of ActualizaValorAtributosID, with the same null and empty checks and
		/// the same retry loop.
		/// </summary>
		public void ActualizaValorAtributos(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, StdBECampos Atributos)
		{
			if (Atributos == null)
			{
				throw new ExpectedException(3000, "_CctBSHistorico.ActualizaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)8868, "GCP"));
			}
			if (Atributos.NumItens == 0)
			{
			}
			else
			{
				while (true)
				{
					try
					{
						m_objErpBSO.IniciaTransaccao();
						m_objErpBSO.DSO.PagamentosRecebimentos.Historico.ActualizaValorAtributos(TipoDoc, Modulo, Serie, Filial, NumDocInt, NumTransferencia, NumPrestacao, Atributos);
						m_objErpBSO.TerminaTransaccao();
						return;
					}
					catch
					{
						m_objErpBSO.DesfazTransaccao();
						if (!(m_objErpBSO.VerificaErroLock()))
						{
							throw;
						}
					}
				}
			}
		}
		/// <summary>
		/// When PossuiExtensibilidadeBD is false, an empty StdBEDefCamposUtil is returned without
		/// querying the data layer.
		/// </summary>
		public StdBEDefCamposUtil DaDefCamposUtil()
		{
			if (PossuiExtensibilidadeBD())
			{
				return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaDefCamposUtil();
			}
			else
			{
				return new StdBEDefCamposUtil();
			}
		}
		/// <summary>
		/// This is the only reader that goes through m_objCache: the seven key parts are added in
		/// the order TipoDoc, Modulo, Serie, Filial, NumDocInt, NumTransferencia, NumPrestacao
		/// before the attribute lookup.
		/// </summary>
		public object DaValorAtributo(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, string Atributo)
		{
            object result;

            m_objCache.AddKey(TipoDoc);
			m_objCache.AddKey(Modulo);
			m_objCache.AddKey(Serie);
			m_objCache.AddKey(Filial);
			m_objCache.AddKey(NumDocInt);
			m_objCache.AddKey(NumTransferencia);
			m_objCache.AddKey(NumPrestacao);
			result = m_objCache.Interface_DaValorAtributo((string)Atributo);
             
			return result;
		}
		public object DaValorAtributoID(string Id, string Atributo)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaValorAtributoID((string)Id, (string)Atributo);
		}
		public StdBECampos DaValorAtributosID(string Id, params string[] Atributos)
		{
            return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaValorAtributosID((string)Id, (string[])Atributos);
		}
		public StdBECampos DaValorAtributos(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, params string[] Atributos)
		{
            return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaValorAtributos((string)TipoDoc, (string)Modulo, (string)Serie, (string)Filial, (int)NumDocInt, (int)NumTransferencia, (int)NumPrestacao, (string[])Atributos);
		}
		/// <summary>
		/// With the defaults, a call checks instalment 1 and transfer 0 unless the caller passes
		/// other values.
		/// </summary>
		public bool ExisteDocExterno(string Filial, string Modulo, string TipoDoc, string strSerie, string Numdoc, string TipoEntidade, string Entidade, int NumPrestacao = 1, int NumTransferencia = 0)
		{
            return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.ExisteDocExterno((string)Filial, (string)Modulo, (string)TipoDoc, (string)strSerie, (string)Numdoc, (string)TipoEntidade, (string)Entidade, (int)NumPrestacao, (int)NumTransferencia);
		}
		public string DaTipoTerceiroOrigem(string IdCabLiq)
		{
			return m_objErpBSO.DSO.PagamentosRecebimentos.Historico.DaTipoTerceiroOrigem((string)IdCabLiq);
		}
		/// <summary>
		/// Builds a statement for the entity range. Lines dated before DataIni are not output but
		/// feed the "previous" totals (Tot*, TotlDevedor, TotlCredor). Lines from DataIni onward
		/// become rows and feed the period totals (fTot*, Totl*). Saldos is resized and filled from
		/// these totals.
		/// </summary>
		public StdBELista LstExtracto(string TipoEntidade, string EntidadeInicial, string EntidadeFinal, string TipoConta, string Moeda, string Obra, int TipoData, DateTime DataIni, DateTime DataFim, string MoedaTrab, int TipoCambio, ref double[] Saldos)
		{
			StdBELista rsListaLinhas = default(StdBELista);
			StdBELista rsBDCctEx = default(StdBELista);
			double ValorTotal = 0;
			double ValorDesconto = 0;
			double ValorAdiantato = 0;
			double DifCambioMov = 0;
			double DifArrMov = 0;
			double VarMovCM = 0;
			string strTipoExtracto = "";
			double ValorExtracto = 0;
			double fSaldo = 0;
			int lMov = 0;
			double fTotDevedor = 0;
			double fTotCredor = 0;
			double TotDifCambio = 0;
			double TotDifArr = 0;
			double TotDescontos = 0;
			double TotAdiantamentos = 0;
			double TotVarCM = 0;
			double TotlDevedor = 0;
			double TotlCredor = 0;
			double TotlDifCambio = 0;
			double TotlDifArr = 0;
			double TotlDescontos = 0;
			double TotlAdiantamentos = 0;
			double TotlCM = 0;
			bool bIncluido = false;
			ADORecordSetHelper rsExtracto = null;
			rsListaLinhas = (StdBELista)m_objErpBSO.DSO.PagamentosRecebimentos.Historico.LstExtracto((string)TipoEntidade, (string)EntidadeInicial, (string)EntidadeFinal, (string)TipoConta, (string)Moeda, (string)Obra, (int)TipoData, (DateTime)DataIni, (DateTime)DataFim);
			// The output rows go into a fresh disconnected recordset whose columns are defined by
			// CriaRecordset.
			rsExtracto = CriaRecordset();
			if (!(rsListaLinhas.Vazia()))
			{
				while (!(rsListaLinhas.NoFim()))
				{                
					// With MoedasTodas, each amount is converted with the line's own Cambio,
					// CambioMbase and CambioMalt; otherwise the stored values are used as they
					// are.
					if (Moeda == FuncoesComunsDS.FuncoesUtilsDS.MoedasTodas)
					{                   
						ValorTotal = STDPriAPIDivisas.TransfMOrigMTrb(double.Parse(rsListaLinhas.Valor("ValorTotal")), double.Parse(rsListaLinhas.Valor("Cambio")), double.Parse(rsListaLinhas.Valor("CambioMbase")), double.Parse(rsListaLinhas.Valor("CambioMalt")), STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor);
						ValorDesconto = STDPriAPIDivisas.TransfMOrigMTrb(double.Parse(rsListaLinhas.Valor("ValorDesconto")), double.Parse(rsListaLinhas.Valor("cambio")), double.Parse(rsListaLinhas.Valor("cambiombase")), double.Parse(rsListaLinhas.Valor("cambioMalt")), STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor);
						ValorAdiantato = STDPriAPIDivisas.TransfMOrigMTrb(double.Parse(rsListaLinhas.Valor("TotalAdiantamentosCC")), double.Parse(rsListaLinhas.Valor("cambio")), double.Parse(rsListaLinhas.Valor("cambiombase")), double.Parse(rsListaLinhas.Valor("cambioMalt")), STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor);
						// When the working currency is the base currency, the exchange and
						// rounding differences are taken raw and CorreccaoMonetaria is ignored.
						// When it is the alternative currency, only CorreccaoMonetaria is kept.
						// Any other currency converts the differences.
						if (MoedaTrab == m_objErpBSO.Contexto.MoedaBase)
						{
							DifCambioMov = double.Parse(rsListaLinhas.Valor("DifCambio"));
							DifArrMov = double.Parse(rsListaLinhas.Valor("DifArredondamento"));
							VarMovCM = 0;
						}
						else if (MoedaTrab == m_objErpBSO.Contexto.MoedaAlternativa)
						{
							DifCambioMov = 0;
							DifArrMov = 0;
							VarMovCM = double.Parse(rsListaLinhas.Valor("CorreccaoMonetaria"));
						}
						else
						{
							DifCambioMov = STDPriAPIDivisas.TransfMOrigMTrb(double.Parse(rsListaLinhas.Valor("DifCambio")), double.Parse(rsListaLinhas.Valor("cambiombase")), double.Parse(rsListaLinhas.Valor("cambiombase")), double.Parse(rsListaLinhas.Valor("cambioMalt")), STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor);
							DifArrMov = STDPriAPIDivisas.TransfMOrigMTrb(double.Parse(rsListaLinhas.Valor("DifArredondamento")), double.Parse(rsListaLinhas.Valor("cambiombase")), double.Parse(rsListaLinhas.Valor("cambiombase")), double.Parse(rsListaLinhas.Valor("cambioMalt")), STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor);
							VarMovCM = 0;
						}
					}
					else
					{                   
						ValorTotal = double.Parse(rsListaLinhas.Valor("ValorTotal"));
						ValorDesconto = double.Parse(rsListaLinhas.Valor("ValorDesconto"));
						ValorAdiantato = double.Parse(rsListaLinhas.Valor("TotalAdiantamentosCC"));
						DifCambioMov = 0;
						DifArrMov = 0;
						VarMovCM = double.Parse(rsListaLinhas.Valor("CorreccaoMonetaria"));
					}
					// For modules "V" and "C" the statement value is the total plus the absolute
					// advance amount; for example, total -100 and advances -20 give -80. Other
					// modules use total plus discount.
					if (rsListaLinhas.Valor("Modulo") == "V" || rsListaLinhas.Valor("Modulo") == "C")
					{
						ValorExtracto = ValorTotal + Math.Abs(ValorAdiantato);
					}
					else
					{
						if (Moeda == FuncoesComunsDS.FuncoesUtilsDS.MoedasTodas)
						{
							ValorExtracto = STDPriAPIDivisas.TransfMOrigMTrb(double.Parse(rsListaLinhas.Valor("ValorTotal")) + double.Parse(rsListaLinhas.Valor("ValorDesconto")), double.Parse(rsListaLinhas.Valor("cambio")), double.Parse(rsListaLinhas.Valor("cambiombase")), double.Parse(rsListaLinhas.Valor("cambioMalt")), STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor);
						}
						else
						{
							ValorExtracto = ValorTotal + ValorDesconto;
						}
					}
					// Zero counts as debit ("D"); only a negative value gives credit ("C").
					if (ValorExtracto >= 0)
					{
						strTipoExtracto = "D";
					}
					else
					{
						strTipoExtracto = "C";
					}
					//calcula o saldo
					if (strTipoExtracto == "C")
					{
						fSaldo = fSaldo - Math.Abs(ValorExtracto);
					}
					else
					{
						fSaldo = fSaldo + Math.Abs(ValorExtracto);
					}
					// This runs for every line, included or not, so the Saldo on the first output
					// row already carries all movement before DataIni.
					fSaldo = fSaldo - DifCambioMov - DifArrMov - VarMovCM;
					// Absolute values are taken after the balance step, so the Descontos column is
					// unsigned while ValorExtracto keeps its sign.
					ValorTotal = Math.Abs(ValorTotal);
					ValorDesconto = Math.Abs(ValorDesconto);
					// TipoData 1 compares DataDoc and TipoData 0 compares DataExtracto against
					// DataIni; any other TipoData includes no line, so everything goes to the
					// previous totals.
					bIncluido = (TipoData == 1 && DateTime.Parse(rsListaLinhas.Valor("DataDoc")) >= DataIni) || (TipoData == 0 && DateTime.Parse(rsListaLinhas.Valor("DataExtracto")) >= DataIni);
					if (bIncluido)
					{
						TotlDifCambio = TotlDifCambio + DifCambioMov;
						TotlDifArr = TotlDifArr + DifArrMov;
						TotlDescontos = TotlDescontos + ValorDesconto;
						TotlAdiantamentos = TotlAdiantamentos + ValorAdiantato;
						TotlCM = TotlCM + VarMovCM;
						if (strTipoExtracto == "C")
						{
							fTotCredor = fTotCredor + Math.Abs(ValorExtracto);
						}
						else
						{
							fTotDevedor = fTotDevedor + Math.Abs(ValorExtracto);
						}
						// Each included line adds one row; the column names used here must match
						// those appended in CriaRecordset.
						rsExtracto.AddNew();
						rsExtracto["DataExtracto"] = rsListaLinhas.Valor("DataExtracto");
						rsExtracto["DataDoc"] = rsListaLinhas.Valor("DataDoc");
						rsExtracto["TipoDoc"] = rsListaLinhas.Valor("TipoDoc");
						rsExtracto["Serie"] = rsListaLinhas.Valor("serie");
						rsExtracto["NumDoc"] = rsListaLinhas.Valor("NumDoc");
						rsExtracto["NumPrestacao"] = rsListaLinhas.Valor("NumPrestacao");
						rsExtracto["Moeda"] = rsListaLinhas.Valor("Moeda");
						rsExtracto["Cambio"] = rsListaLinhas.Valor("Cambio");
						rsExtracto["TipoConta"] = rsListaLinhas.Valor("TipoConta");
						rsExtracto["DifCambio"] = DifCambioMov;
						rsExtracto["DifArred"] = DifArrMov;
						rsExtracto["CorrMonetaria"] = VarMovCM;
						rsExtracto["Descontos"] = ValorDesconto;
						rsExtracto["AdiantamentosCC"] = ValorAdiantato;
						rsExtracto["ObraID"] = rsListaLinhas.Valor("ObraID");
						rsExtracto["ValorExtracto"] = ValorExtracto;
						rsExtracto["Saldo"] = fSaldo;
						rsExtracto["Natureza"] = strTipoExtracto;
						lMov++;
					}
					else
					{
						if (strTipoExtracto == "C")
						{
							TotlCredor = TotlCredor - Math.Abs(ValorExtracto);
						}
						else
						{
							TotlDevedor = TotlDevedor + Math.Abs(ValorExtracto);
						}
						TotDifCambio = TotDifCambio + DifCambioMov;
						TotDifArr = TotDifArr + DifArrMov;
						TotDescontos = TotDescontos + ValorDesconto;
						TotAdiantamentos = TotAdiantamentos + ValorAdiantato;
						TotVarCM = TotVarCM + VarMovCM;
					}
					rsListaLinhas.Seguinte();
				}
			}
			// The returned list keeps its object but has its DataSet swapped for the built rows,
			// so callers read statement rows rather than the raw lines; an empty source gives an
			// empty row set.
			rsListaLinhas.DataSet = rsExtracto;
			rsBDCctEx = rsListaLinhas;
			rsListaLinhas = null;
			rsExtracto = null;
			//Devolve os totais dos movimentos e dos movimentos anteriores
			Saldos = ArraysHelper.RedimPreserve<double[]>(Saldos, new int[] { 25 });
			// Layout: 0–7 are previous totals, 8–10 period totals and period balance, 11–15 period
			// minus previous, 16–18 combined totals and balance, 19–23 period difference totals.
			Saldos[0] = Math.Abs(TotlDevedor);
			Saldos[1] = Math.Abs(TotlCredor);
			Saldos[2] = Math.Abs(TotlDevedor) - Math.Abs(TotlCredor);
			Saldos[3] = Math.Abs(TotDifCambio);
			Saldos[4] = Math.Abs(TotDifArr);
			Saldos[5] = Math.Abs(TotDescontos);
			Saldos[6] = Math.Abs(TotAdiantamentos);
			Saldos[7] = Math.Abs(TotVarCM);
			Saldos[8] = Math.Abs(fTotDevedor);
			Saldos[9] = Math.Abs(fTotCredor);
			// For example, period debit 500, credit 200 and exchange difference 10, with the rest
			// zero, give a period balance of 290.
			Saldos[10] = Math.Abs(fTotDevedor) - Math.Abs(fTotCredor) - Math.Abs(TotlDifCambio) - Math.Abs(TotlDifArr) - Math.Abs(TotlCM);
			Saldos[11] = Math.Abs(TotlDifCambio) - Math.Abs(TotDifCambio);
			Saldos[12] = Math.Abs(TotlDifArr) - Math.Abs(TotDifArr);
			Saldos[13] = Math.Abs(TotlDescontos) - Math.Abs(TotDescontos);
			Saldos[14] = Math.Abs(TotlAdiantamentos) - Math.Abs(TotAdiantamentos);
			Saldos[15] = Math.Abs(TotlCM) - Math.Abs(TotVarCM);
			Saldos[16] = Math.Abs(TotlDevedor) + Math.Abs(fTotDevedor);
			Saldos[17] = Math.Abs(fTotCredor) + Math.Abs(TotlCredor);
			Saldos[18] = Math.Abs(TotlDevedor) + Math.Abs(fTotDevedor) - (Math.Abs(TotlCredor) + Math.Abs(fTotCredor)) - Math.Abs(TotlDifCambio) - Math.Abs(TotlDifArr) - Math.Abs(TotlCM);
			Saldos[19] = Math.Abs(TotlDifCambio);
			Saldos[20] = Math.Abs(TotlDifArr);
			Saldos[21] = Math.Abs(TotlDescontos);
			Saldos[22] = Math.Abs(TotlAdiantamentos);
			Saldos[23] = Math.Abs(TotlCM);
			return rsBDCctEx;
		}
		/// <summary>
		/// Builds the in-memory statement table: a client-side recordset with no connection,
		/// batch-optimistic locking and 18 string columns. It returns null if construction throws.
		/// </summary>
		private UpgradeHelpers.DB.ADO.ADORecordSetHelper CriaRecordset()
		{
			UpgradeHelpers.DB.ADO.ADORecordSetHelper result = null;
			UpgradeHelpers.DB.ADO.ADORecordSetHelper rs = null;
			try
			{
				rs = new UpgradeHelpers.DB.ADO.ADORecordSetHelper("");
				// Columns are appended and the recordset opened only while it has no field
				// metadata.
				if (rs.FieldsMetadata.Count == 0)
				{
					rs.CursorLocation = UpgradeHelpers.DB.ADO.CursorLocationEnum.adUseClient;
					rs.ActiveConnection = null;
					rs.LockType = UpgradeHelpers.DB.LockTypeEnum.adLockBatchOptimistic;
					rs.Fields.Append("DataExtracto", System.Data.DbType.String);
					rs.Fields.Append("DataDoc", System.Data.DbType.String);
					rs.Fields.Append("TipoDoc", System.Data.DbType.String);
					rs.Fields.Append("Serie", System.Data.DbType.String);
					rs.Fields.Append("NumDoc", System.Data.DbType.String);
					rs.Fields.Append("NumPrestacao", System.Data.DbType.String);
					rs.Fields.Append("Moeda", System.Data.DbType.String);
					rs.Fields.Append("Cambio", System.Data.DbType.String);
					rs.Fields.Append("TipoConta", System.Data.DbType.String);
					rs.Fields.Append("DifCambio", System.Data.DbType.String);
					rs.Fields.Append("DifArred", System.Data.DbType.String);
					rs.Fields.Append("CorrMonetaria", System.Data.DbType.String);
					rs.Fields.Append("Descontos", System.Data.DbType.String);
					rs.Fields.Append("AdiantamentosCC", System.Data.DbType.String);
					rs.Fields.Append("ObraId", System.Data.DbType.String);
					rs.Fields.Append("ValorExtracto", System.Data.DbType.String);
					rs.Fields.Append("Saldo", System.Data.DbType.String);
					rs.Fields.Append("Natureza", System.Data.DbType.String);
					rs.Open();
				}
				result = rs;
				rs = null;
				return result;
			}
			catch
			{
			}
			return result;
		}
        /// <summary>
        /// For each queued communication code (1-based index), it either creates a new
        /// communication record or resets the existing record's IdTrans, depending on the state of
        /// the linked transaction.
        /// </summary>
        private void TrataIdTTE(CctBE100.CctBEHistorico ClsHistorico, PrimaveraOrderedDictionary objListaMotores)
        {
            int Estadob2b = 0;
            int EstadoTTE = 0;
            int Indice = 1;
            while (Indice <= objListaMotores.Count)
            {
                TTEBE100.TTEBERegistoComunicacoes objRegistosTTE = m_objErpBSO.TransaccoesElectronicas.RegistoComunicacoes.DaListaRegistos(ClsHistorico.ID, objListaMotores.GetItem(Indice));                
                // When no record exists yet, a new one is created with a fresh GUID, linked to the
                // entity's ID and code, under Modulo "M".
                if (objRegistosTTE is null)
                {
                    var registoTTE = new TTEBE100.TTEBERegistoComunicacao();
                    registoTTE.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                    registoTTE.IdCabec = ClsHistorico.ID;
                    registoTTE.CodComunicacao = objListaMotores.GetItem(Indice);
                    registoTTE.Modulo = "M";
                    m_objErpBSO.TransaccoesElectronicas.RegistoComunicacoes.Actualiza(registoTTE);
                }
                else
                {
                    // Only the first entry of the returned list is examined.
                    var registoTTE = objRegistosTTE.GetEdita(1);
                    // For code "SII" the IdTrans link is cleared directly without reading any
                    // transaction state.
                    if (registoTTE.CodComunicacao == "SII")
                    {
                        m_objErpBSO.TransaccoesElectronicas.RegistoComunicacoes.ActualizaValorAtributo(registoTTE.ID, "IdTrans", string.Empty);
                    }
                    else
                    {
                        // Both states are read from the B2B transaction referenced by IdTrans and
                        // converted with FInt.
                        Estadob2b = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.TransaccoesElectronicas.B2BTransaccoes.DaValorAtributo(registoTTE.IdTrans, "Estado"));
                        EstadoTTE = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.TransaccoesElectronicas.B2BTransaccoes.DaValorAtributo(registoTTE.IdTrans, "UltEstadoRec"));
                    }
                    // The state pairs (3, 1) and (1, 0) clear the record's IdTrans and the
                    // entity's IDDocB2B.
                    if ((Estadob2b == 3 && EstadoTTE == 1) || (Estadob2b == 1 && EstadoTTE == 0))
                    {
                        m_objErpBSO.TransaccoesElectronicas.RegistoComunicacoes.ActualizaValorAtributo(registoTTE.ID, "IdTrans", string.Empty);
                        ClsHistorico.IDDocB2B = string.Empty;
                    }
                }
                Indice++;
            }
        }
	}
}
