using CblBE100;
using CctBE100;
using CmpBE100;
using ErpBS100;
using StdBE100;
using StdPlatBS100;
using StdCaching;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Primavera.Platform.Collections;
using Primavera.Platform.Exceptions;
using Primavera.Platform.Helpers;
using UpgradeHelpers.Helpers;

namespace CctBS100
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[Serializable()]
	public class CctBSTiposConta:CctBSBaseService, ICctBS100.ICctBSTiposConta
	{
		~CctBSTiposConta()
		{
			m_objErpBSO = null;
			m_objCache = null;
		}

		internal ErpBS100.ErpBusiness ErpBSO
		{
			set
			{
				m_objErpBSO = value;
				if (m_objCache == null)
				{
					m_objCache = new clsBasCache();
					m_objCache.ErpBSO = value;
					m_objCache.MotorDS = value.DSO.PagamentosRecebimentos.TiposConta;
					m_objCache.CacheBag = ("CCT" + this.GetType().Name);
					m_objCache.CacheItem = this.GetType().Name;
					m_objCache.Cache = CacheType.StaticCache;
				}
			}
		}

		/// <summary>
		/// Operacao de LOCK sobre o DaValorAtributoEstados.
		/// </summary>
		/// <param name='TipoConta'>C칩digo de Tipos Conta</param>
		/// <param name='Estado'>C칩digo do Estado (PEN, PRE, VEN,....)</param>
		/// <param name='Atributo'>Nome do Atributo</param>
		/// <returns>Valor do atributo.</returns>
		public object DaValorAtributoEstadosLock(string TipoConta, string Estado, string Atributo)
		{
			object DaValorAtributoEstadosRet = null;
			
			string strKey = "";
			object vConvert = null;
			
			try
			{
				// The GUID string is a sentinel meaning "nothing cached"; a cached value equal to
				// it would be treated as a miss. It is also the value when caching is off, so the
				// data layer is always read then.
				vConvert = "{99C77fE4-2D82-4DA8-9700-E188E62A7445}";
				if (m_objErpBSO.CacheActiva)
				{
					m_objCache.AddKey(TipoConta);
					m_objCache.AddKey(Estado);
					// The key is built from the keys added for TipoConta and Estado plus the
					// attribute name, so each attribute of a state gets its own cache slot.
					strKey = m_objErpBSO.DSO.Plat.Utils.FStr(m_objCache.DaKey(CacheFunction.Custom, CACHE_KEY_DaValorAtributoEstados)) + Atributo;
					vConvert = ReflectionHelper.GetPrimitiveValue(m_objCache.GetCacheValue(strKey));
				}
				
				if (m_objErpBSO.DSO.Plat.Utils.FStr(vConvert) == "{99C77fE4-2D82-4DA8-9700-E188E62A7445}")
				{
					DaValorAtributoEstadosRet = m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributoEstadosLock(TipoConta, Estado, Atributo);
					if (m_objErpBSO.CacheActiva)
					{
						m_objCache.SetCacheValue(strKey, DaValorAtributoEstadosRet);
					}
				}
				else
				{
					DaValorAtributoEstadosRet = vConvert;
				}
				
				// Keys added by AddKey stay on the shared cache object until cleared; leaving them
				// would prefix the next lookup's key.
				m_objCache.ClearKeys();
			}
			catch {
				
				// TrataErro is called before rethrowing so the cache object can handle its own
				// state after a failure; the original exception still propagates.
				m_objCache.TrataErro(null);
				
				throw;
			}
			return DaValorAtributoEstadosRet;
		}
		/// <summary>
		/// The cache object reads the key added here, so AddKey must come before the Interface_
		/// call.
		/// </summary>
		public object DaValorAtributoLock(string TipoConta, string Atributo)
		{
			m_objCache.AddKey(TipoConta);
			return m_objCache.Interface_DaValorAtributoLock(Atributo);
		}

		/// <summary>
		/// Permite obter o conjunto de atributos associado ao certificado de aprova巫o, com indica巫o de actualiza巫o em Lock.
		/// </summary>
		/// <param name='TipoConta'>C칩digo de Tipos Conta</param>
		/// <param name='Estado'>C칩digo do Estado (PEN, PRE, VEN,....)</param>
		/// <param name='Atributos'>Nome dos atributos</param>
		/// <returns>Conjunto de atributos e valores.</returns>
		public StdBE100.StdBECampos DaValorAtributosEstadosLock(string TipoConta, string Estado, params string[] Atributos)
		{
			string strKeyExistencia = "";
			
			if (m_objErpBSO.CacheActiva)
			{
				m_objCache.AddKey(TipoConta);
				m_objCache.AddKey(Estado);
				strKeyExistencia = m_objErpBSO.DSO.Plat.Utils.FStr(m_objCache.DaKey(CacheFunction.Custom, CACHE_KEY_DaValorAtributosEstados));
			}
			
			// Each attribute name is appended with "_", e.g. ["A","B"] gives key + "_A_B", so
			// different attribute sets never share an entry. With caching off the key is built but
			// not used.
			for (int i = 0; i <= Atributos.GetUpperBound(0); i++)
			{
				strKeyExistencia = strKeyExistencia + "_" + m_objErpBSO.DSO.Plat.Utils.FStr(Atributos.GetValue(i));
			}
			
			StdBE100.StdBECampos DaValorAtributosEstadosRet = null;
			if (m_objErpBSO.CacheActiva)
			{
				// A cached set is returned only on a hit; on a miss the result is read from the
				// data layer and, unlike DaValorAtributosEstados, is not stored back.
				DaValorAtributosEstadosRet = (StdBE100.StdBECampos)(m_objCache.GetCacheObject(strKeyExistencia));
			}
			
			if (ReferenceEquals(DaValorAtributosEstadosRet, null))
			{
				DaValorAtributosEstadosRet = m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributosEstadosLock(TipoConta, Estado, Atributos);
			}
			
			// Keys are cleared even when caching was off; nothing was added in that case.
			m_objCache.ClearKeys();
			return DaValorAtributosEstadosRet;
		}
		public StdBE100.StdBECampos DaValorAtributosLock(string TipoConta, params string[] Atributos)
		{
			m_objCache.AddKey(TipoConta);
			return m_objCache.Interface_DaValorAtributosLock(Atributos);
		}

		/// <summary>
		/// Verifica se existe o Tipo de Conta.
		/// </summary>
		/// <param name='TipoConta'>C칩digo de Tipos Conta</param>
		/// <returns>Se Falso/True.</returns>
		public bool Existe(string TipoConta)
		{
			m_objCache.AddKey(TipoConta);
			return m_objCache.Interface_Existe();
		}

		/// <summary>
		/// Verifica se existe o Estado de uma Conta do Tipo de Documento Indicado.
		/// </summary>
		/// <param name='TipoConta'>C칩digo de Tipos Conta</param>
		/// <param name='Estado'>C칩digo do Estado (PEN, PRE, VEN,....)</param>
		/// <returns>Se Verdadeiro/Falso.</returns>
		public bool ExisteEstado(string TipoConta, string Estado)
		{
			bool ExisteEstadoRet = false;
			string strKeyExistencia = "";
			object vConvert = null;
			
			vConvert = "{99C77fE4-2D82-4DA8-9700-E188E62A7445}";
			if (m_objErpBSO.CacheActiva)
			{
				m_objCache.AddKey(TipoConta);
				m_objCache.AddKey(Estado);
				strKeyExistencia = m_objErpBSO.DSO.Plat.Utils.FStr(m_objCache.DaKey(CacheFunction.Custom, CACHE_KEY_ExisteEstado));
				vConvert = ReflectionHelper.GetPrimitiveValue(m_objCache.GetCacheValue(strKeyExistencia));
			}
			// A miss or a disabled cache falls through to the data layer; a hit is read a second
			// time from the cache and cast to bool.
			if (m_objErpBSO.DSO.Plat.Utils.FStr(vConvert) == "{99C77fE4-2D82-4DA8-9700-E188E62A7445}")
			{
				ExisteEstadoRet = m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.ExisteEstado(TipoConta, Estado);
				if (m_objErpBSO.CacheActiva)
				{
					m_objCache.SetCacheValue(strKeyExistencia, ExisteEstadoRet);
				}
			}
			else
			{
				ExisteEstadoRet = (bool)(m_objCache.GetCacheValue(strKeyExistencia));
			}
			
			m_objCache.ClearKeys();
			return ExisteEstadoRet;
		}

		/// <summary>
		/// Actualiza os dados associados ao Tipo de Contao.
		/// </summary>
		/// <param name='clsTipoConta'>Objecto com as informa巫es do Tipo de Conta.</param>
		/// <param name='strAvisos'>Out</param>
		public void Actualiza(CctBE100.CctBETipoConta clsTipoConta, ref string strAvisos)
		{
			
			// AntesDeGravar fires before the transaction starts, so extensions can change the
			// entity or the warnings before the lock is taken.
			m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", clsTipoConta, strAvisos);
			
			string strErro = "";
			// The loop retries the whole save when the failure is a lock conflict; every other
			// error is rethrown. Each pass restarts the transaction and takes the lock again.
			while (true)
			{
				try
				{
					
					m_objErpBSO.IniciaTransaccao();
					
					// The row is locked before validation, so the stored version compared in
					// ValidaActualizacao cannot change before the write.
					m_objErpBSO.BloqueiaRegistos("TiposConta", new object[]{"Conta", clsTipoConta.Conta});
					
					// A zero OLE date stands for an unset date; on the first save it becomes the
					// current time.
					if (clsTipoConta.DataUltimaActualizacao == DateTime.FromOADate(0))
					{
						clsTipoConta.DataUltimaActualizacao = DateTime.Now;
					}

					if (ValidaActualizacao(clsTipoConta, ref strErro))
					{
						// Inserir Estado Pendente por defeito caso n伋 tenha definido.
						if (clsTipoConta.EstadosConta.NumItens == 0)
						{
							// A type with no states gets a default "PEN" state, and the warning
							// text tells the caller it was added.
							strAvisos = m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9578);
							
							//Estado pendente
							CctBE100.CctBEEstadoConta objEstadoConta = new CctBE100.CctBEEstadoConta();
							objEstadoConta.Estado = "PEN";
							objEstadoConta.Descricao = "Pendente";
							
							objEstadoConta.Responsabilidade = false;
							clsTipoConta.EstadosConta.Insere(objEstadoConta);
							objEstadoConta = null;
						}
						
						m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.Actualiza(clsTipoConta);
					}
					else
					{
						// Validation failure raises an ExpectedException carrying the accumulated
						// message; the catch below undoes the transaction and rethrows it because
						// it is not a lock error.
						throw new Primavera.Platform.Exceptions.ExpectedException(3000, "", strErro);
					}
					
					m_objErpBSO.TerminaTransaccao();
					// The cache is cleared only after a commit, so readers never see cached data
					// from a transaction that was undone.
					m_objCache.CacheClear();
					
					// DepoisDeGravar runs inside the try, so an exception from a handler undoes a
					// transaction that is already committed and is then rethrown.
					m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", clsTipoConta, strAvisos);
					
					break;
				}
				catch {
					
					m_objErpBSO.DesfazTransaccao();
					
					if (!m_objErpBSO.VerificaErroLock())
					{
						m_objCache.TrataErro(null);
						
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Actualiza os dados associados ao Tipo de Contas.
		/// </summary>
		/// <param name='clsTipoConta'>Objecto com as informa巫es do Tipo de Contas.</param>
		public void Actualiza(CctBE100.CctBETipoConta clsTipoConta)
		{
			string strAvisos = "";
			Actualiza(clsTipoConta, ref strAvisos);
		}

		/// <summary>
		/// Esta fun巫o verifica se 辰 poss眞el actualizar os dados associados ao Tipo de Conta Financeira.
		/// </summary>
		/// <param name='clsTipoConta'>Objecto do tipo CctBETipoConta.</param>
		/// <param name='StrErro'>Out</param>
		/// <returns>Retorna se os dados se os Tipos de Contas podem ser Actualizados ou n伋 (Falso/True).</returns>
		public bool ValidaActualizacao(CctBE100.CctBETipoConta clsTipoConta, ref string StrErro)
		{
			bool ValidaActualizacaoRet = false;
			CctBE100.CctBETipoConta objTipoConta = null;
			
			ValidaActualizacaoRet = true;
			
			// At least one entity kind must be ticked; if none is, resource message 4336 is set
			// and validation fails, but the state check below still runs.
			if ((!clsTipoConta.Funcionarios) && (!clsTipoConta.EntidadesPublicas) && (!clsTipoConta.Bancos) && (!clsTipoConta.Clientes) && (!clsTipoConta.Fornecedores) && (!clsTipoConta.Consultores) && (!clsTipoConta.Independentes) && (!clsTipoConta.Obrigacionistas) && (!clsTipoConta.OutrosCredores) && (!clsTipoConta.OutrosDevedores) && (!clsTipoConta.Sindicatos) && (!clsTipoConta.Socios) && (!clsTipoConta.SubscritoresCapital) && (!clsTipoConta.CredoresSubscricoesNaoLiberadas) && (!clsTipoConta.FornecedoresImobilizado))
			{
				StrErro = m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(4336);
				ValidaActualizacaoRet = false;
			}

			if (clsTipoConta.EmModoEdicao)
			{
				// The stored version is read to compare its states with the incoming ones; when it
				// is not found, state checks are skipped.
				objTipoConta = m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.Edita(clsTipoConta.Conta);
				if (! ReferenceEquals(objTipoConta, null))
				{
					// Because the outer check requires EmModoEdicao, the Novo argument is always
					// false here, so the removal check always applies.
					ValidaActualizacaoRet = ValidaActualizacaoRet && ValidaActualizacaoEstados(objTipoConta.EstadosConta, clsTipoConta.EstadosConta, !clsTipoConta.EmModoEdicao, ref StrErro);
					objTipoConta = null;
				}
			}
			return ValidaActualizacaoRet;
		}

		/// <summary>
		/// Rotina que removes os dados associados ao tipo indicado.
		/// </summary>
		/// <param name='TipoConta'>C칩digo de Tipos Conta</param>
		public void Remove(string TipoConta)
		{
			string StrErro = "";
			while (true)
			{
				try
				{
					
					m_objErpBSO.IniciaTransaccao();
					
					m_objErpBSO.BloqueiaRegistos("TiposConta", new object[]{"Conta", TipoConta});
					
					// StrErro is passed by value, so any message set by ValidaRemocao would not
					// come back here.
					if (ValidaRemocao(TipoConta, StrErro))
					{
						
						// Dependent data goes first: the accounting link configuration, then all
						// states (empty Estado), then the type itself, and last the removal is
						// recorded for branches.
						m_objErpBSO.DSO.Contabilidade.ConfiguracaoTabCBL.LimpaDadosEntidade(CblBE100.CblBECnfTabLinhaLigCBL.TETipoTabela.tcBSO_TipoContaCorrente, TipoConta);
						
						m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.RemoveEstados(TipoConta, "");
						
						m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.Remove(TipoConta);
						
						// RegistaRemocao is inside the transaction, so an undo also drops the
						// branch removal record.
						m_objErpBSO.Base.Filiais.RegistaRemocao("TiposConta", new object[]{TipoConta});
					}
					else
					{
						throw new Primavera.Platform.Exceptions.ExpectedException(3000, "", StrErro);
					}
					
					m_objErpBSO.TerminaTransaccao();
					m_objCache.CacheClear();
					break;
				}
				catch {
					
					m_objErpBSO.DesfazTransaccao();
					
					if (!m_objErpBSO.VerificaErroLock())
					{
						m_objCache.TrataErro(null);
						
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Valida qualquer regra de neg坦ico a ser cumprida antes de eliminar o Tipo de Conta.
		/// </summary>
		/// <param name='TipoConta'>Tipo de Conta</param>
		/// <param name='StrErro'>Out</param>
		public bool ValidaRemocao(string TipoConta, string StrErro)
		{
			bool ValidaRemocaoRet = false;

			ValidaRemocaoRet = true;
			
			return ValidaRemocaoRet;
		}

		/// <summary>
		/// Permite obter os dados associados ao Tipo de Conta Financeira Indicado.
		/// </summary>
		/// <param name='TipoConta'>C칩digo de Tipos Conta</param>
		/// <returns>Objecto do tipo CctBETipoConta.</returns>
		public CctBE100.CctBETipoConta Edita(string TipoConta)
		{
			m_objCache.AddKey(TipoConta);
			// The true argument is passed on to the cache's Edita.
			return (CctBE100.CctBETipoConta)m_objCache.Interface_Edita(true);
		}

		/// <summary>
		/// Permite obter os dados associados ao Estado indicado.
		/// </summary>
		/// <param name='TipoConta'>C칩digo de Tipos Conta</param>
		/// <param name='Estado'>C칩digo do Estado (PEN, PRE, VEN,....)</param>
		/// <returns>Objecto do Tipo EstadoConta</returns>
		public CctBE100.CctBEEstadoConta EditaTipoContaEstado(string TipoConta, string Estado)
		{
			CctBE100.CctBEEstadoConta EditaTipoContaEstadoRet = null;
			
			string strKeyObtemTipoConta = "";
			
			EditaTipoContaEstadoRet = null;
			if (m_objErpBSO.CacheActiva)
			{
				m_objCache.AddKey(TipoConta);
				m_objCache.AddKey(Estado);
				strKeyObtemTipoConta = m_objErpBSO.DSO.Plat.Utils.FStr(m_objCache.DaKey(CacheFunction.Custom, CACHE_KEY_EditaTipoContaEstado));
				EditaTipoContaEstadoRet = (CctBE100.CctBEEstadoConta)(m_objCache.GetCacheObject(strKeyObtemTipoConta));
			}
			
			if (ReferenceEquals(EditaTipoContaEstadoRet, null))
			{
				EditaTipoContaEstadoRet = m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.EditaTipoContaEstado(TipoConta, Estado);
				if (m_objErpBSO.CacheActiva)
				{
					m_objCache.SetCacheObject(strKeyObtemTipoConta, EditaTipoContaEstadoRet);
				}
			}
			
			if (m_objErpBSO.CacheActiva)
			{
				// With caching on, a clone is returned so callers changing the object do not alter
				// the cached copy.
				EditaTipoContaEstadoRet = (CctBE100.CctBEEstadoConta)(m_objErpBSO.DSO.Plat.FuncoesGlobais.ClonaObjecto(EditaTipoContaEstadoRet));
			}
			
			m_objCache.ClearKeys();
			return EditaTipoContaEstadoRet;
		}

		/// <summary>
		/// Obtem o estado do Tipo de Titulo pretendido pelo utilizador.
		/// </summary>
		/// <param name='TipoConta'>C칩digo de Tipos Conta</param>
		/// <returns>Tipo do Tipo de Conta 'TipoTitulo'.</returns>
		public string DaTipoTitulo(string TipoConta)
		{
			return m_objErpBSO.DSO.Plat.Utils.FStr(DaValorAtributo(TipoConta, "TipoTitulo"));
		}

		/// <summary>
		/// Pemite Actualizar o Valor de um dos Atributos relacionados com o Tipo de Conta.
		/// </summary>
		/// <param name='TipoConta'>C칩digo de Tipos Conta</param>
		/// <param name='Atributo'>Nome do Atributo</param>
		/// <param name='Valor'>Valor do Atributo</param>
		public void ActualizaValorAtributo(string TipoConta, string Atributo, object Valor)
		{
			m_objCache.AddKey(TipoConta);
			m_objCache.Interface_ActualizaValorAtributo(Atributo, Valor);
		}
		public void ActualizaValorAtributos(string TipoConta, StdBE100.StdBECampos Atributos)
		{
			m_objCache.AddKey(TipoConta);
			m_objCache.Interface_ActualizaValorAtributos(Atributos);
		}

		/// <summary>
		/// Permite obter informa巫es sobre os campos definidos pelo utilizador.
		/// </summary>
		/// <returns>Informa巫es sobre os campos definidos pelo utilizador.</returns>
		public StdBE100.StdBEDefCamposUtil DaDefCamposUtil()
		{
			// Without database extensibility an empty definition is returned instead of asking the
			// data layer.
			if (PossuiExtensibilidadeBD())
			{
				return (StdBE100.StdBEDefCamposUtil)(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaDefCamposUtil());
			}
			else
			{
				return (new StdBE100.StdBEDefCamposUtil());
			}
		}

		/// <summary>
		/// Permite Obter o Valor de um atributo dependente do Tipo de Conta Financeira.
		/// </summary>
		/// <param name='TipoConta'>C칩digo de Tipos Conta</param>
		/// <param name='Atributo'>Nome do atributo.</param>
		/// <returns>. Valor de um atributo se nada for Indicado Nulo</returns>
		public object DaValorAtributo(string TipoConta, string Atributo)
		{
			m_objCache.AddKey(TipoConta);
			return m_objCache.Interface_DaValorAtributo(Atributo);
		}
		public StdBE100.StdBECampos DaValorAtributos(string TipoConta, params string[] Atributos)
		{
			m_objCache.AddKey(TipoConta);
			return m_objCache.Interface_DaValorAtributos(Atributos);
		}

		/// <summary>
		/// Permite obter o Valor de um dos Atributos relacionados com o Tipo de Conta.
		/// .
		/// </summary>
		/// <param name='TipoConta'>C칩digo de Tipos Conta</param>
		/// <param name='Estado'>C칩digo do Estado (PEN, PRE, VEN,....)</param>
		/// <param name='Atributo'>Nome do Atributo</param>
		/// <returns>Valor do Atributo.</returns>
		public object DaValorAtributoEstados(string TipoConta, string Estado, string Atributo)
		{
			object DaValorAtributoEstadosRet = null;
			
			string strKey = "";
			object vConvert = null;
			
			vConvert = "{99C77fE4-2D82-4DA8-9700-E188E62A7445}";
			if (m_objErpBSO.CacheActiva)
			{
				m_objCache.AddKey(TipoConta);
				m_objCache.AddKey(Estado);
				strKey = m_objErpBSO.DSO.Plat.Utils.FStr(m_objCache.DaKey(CacheFunction.Custom, CACHE_KEY_DaValorAtributoEstados)) + Atributo;
				// Unlike the Lock variant, the cached value is compared without GetPrimitiveValue.
				vConvert = m_objCache.GetCacheValue(strKey);
			}
			
			if (m_objErpBSO.DSO.Plat.Utils.FStr(vConvert) == "{99C77fE4-2D82-4DA8-9700-E188E62A7445}")
			{
				DaValorAtributoEstadosRet = m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributoEstados(TipoConta, Estado, Atributo);
				if (m_objErpBSO.CacheActiva)
				{
					m_objCache.SetCacheValue(strKey, DaValorAtributoEstadosRet);
				}
			}
			else
			{
				DaValorAtributoEstadosRet = vConvert;
			}
			
			m_objCache.ClearKeys();
			return DaValorAtributoEstadosRet;
		}

		/// <summary>
		/// Permite obter o conjunto de tributos associado ao certificado de aprova巫o.
		/// </summary>
		/// <param name='TipoConta'>C칩digo de Tipos Conta</param>
		/// <param name='Estado'>C칩digo do Estado (PEN, PRE, VEN,....)</param>
		/// <param name='Atributos'>Nome dos atributos.</param>
		/// <returns>Lista de atributos e valores Objecto.</returns>
		public StdBE100.StdBECampos DaValorAtributosEstados(string TipoConta, string Estado, params string[] Atributos)
		{
			
			string strKeyExistencia = "";
			
			if (m_objErpBSO.CacheActiva)
			{
				m_objCache.AddKey(TipoConta);
				m_objCache.AddKey(Estado);
				strKeyExistencia = m_objErpBSO.DSO.Plat.Utils.FStr(m_objCache.DaKey(CacheFunction.Custom, CACHE_KEY_DaValorAtributosEstados));
			}
			
			for (int i = 0; i <= Atributos.GetUpperBound(0); i++)
			{
				strKeyExistencia = strKeyExistencia + "_" + m_objErpBSO.DSO.Plat.Utils.FStr(Atributos.GetValue(i));
			}
			
			StdBE100.StdBECampos DaValorAtributosEstadosRet = null;
			if (m_objErpBSO.CacheActiva)
			{
				// A cached StdBECampos is stored and read as a value here, through SetCacheValue
				// and GetCacheValue.
				DaValorAtributosEstadosRet = m_objCache.GetCacheValue(strKeyExistencia) as StdBE100.StdBECampos;
			}
			
			if (ReferenceEquals(DaValorAtributosEstadosRet, null))
			{
				DaValorAtributosEstadosRet = m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributosEstados(TipoConta, Estado, Atributos);
				if (m_objErpBSO.CacheActiva)
				{
					m_objCache.SetCacheValue(strKeyExistencia, DaValorAtributosEstadosRet);
				}
			}
			
			m_objCache.ClearKeys();
			return DaValorAtributosEstadosRet;
		}

		/// <summary>
		/// Permite Actualizar o Valor de um dos Atributos relacionados com o Tipo de Conta.
		/// </summary>
		/// <param name='TipoConta'>C칩digo de Tipos Conta</param>
		/// <param name='Estado'>C칩digo do Estado (PEN, PRE, VEN,....)</param>
		/// <param name='Atributo'>Nome do Atributo</param>
		/// <param name='Valor'>Valor do Atributo</param>
		public void ActualizaValorAtributoEstados(string TipoConta, string Estado, string Atributo, object Valor)
		{
			try
			{
				
				m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.ActualizaValorAtributoEstados(TipoConta, Estado, Atributo, Valor);
				
				// Any change of a state attribute clears the whole cache, since the cached keys
				// are not tracked per type.
				m_objCache.CacheClear();
			}
			catch {
				
				m_objCache.TrataErro(null);
				
				throw;
			}
		}

		public void ActualizaValorAtributosEstados(string TipoConta, string Estado, StdBE100.StdBECampos Atributos)
		{
			try
			{
				
				// Null attributes raise resource message 8868; an empty set returns early and
				// leaves the cache unchanged.
				if (ReferenceEquals(Atributos, null))
				{
					throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_CctBSTiposConta.ActualizaValorAtributosEstados", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868));
				}
				if (Atributos.NumItens == 0)
				{
					return;
				}
				
				m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.ActualizaValorAtributosEstados(TipoConta, Estado, Atributos);
				
				m_objCache.CacheClear();
			}
			catch {
				
				m_objCache.TrataErro(null);
				
				throw;
			}
		}

		/// <summary>
		/// Returns false when a state that exists in objEstadosAnt is missing from objEstados and
		/// documents already use it. One line per such state is added to StrErro, so several
		/// blocked states are all reported.
		/// </summary>
		private bool ValidaActualizacaoEstados(CctBE100.CctBEEstadosConta objEstadosAnt, CctBE100.CctBEEstadosConta objEstados, bool Novo, ref string StrErro)
		{
			bool ValidaActualizacaoEstadosRet = false;
			CctBE100.CctBEEstadoConta objEstadoAnt = null;
			CctBE100.CctBEEstadoConta objEstado = null;
			
			bool ExisteEstado = false;
			
			ValidaActualizacaoEstadosRet = true;
			if (! ReferenceEquals(objEstados, null))
			{
				if (! Novo)
				{
					if (! ReferenceEquals(objEstadosAnt, null))
					{
						// The state collections are 1-based, so the loops run from 1 to NumItens
						// inclusive.
						for (int i = 1; i <= objEstadosAnt.NumItens; i++)
						{
							objEstadoAnt = (CctBE100.CctBEEstadoConta)(objEstadosAnt.GetEdita(i));
							ExisteEstado = false;
							for (int j = 1; j <= objEstados.NumItens; j++)
							{
								objEstado = (CctBE100.CctBEEstadoConta)(objEstados.GetEdita(j));
								// Estado codes are compared with ==, so the match is
								// case-sensitive and ordinal.
								if (objEstadoAnt.Estado == objEstado.Estado)
								{
									ExisteEstado = true;
									break;
								}
							}
							if (! ExisteEstado)
							{
								// Se n伋 existir estado, verifica se o estado foi utilizado num documento.
								if (ExisteEstadoConta(objEstadoAnt.TipoConta, objEstadoAnt.Estado))
								{
									ValidaActualizacaoEstadosRet = false;
									StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(13345), objEstadoAnt.Estado) + System.Environment.NewLine;
								}
							}
						}
					}
				}
				objEstado = null;
				objEstadoAnt = null;
			}
			
			return ValidaActualizacaoEstadosRet;
		}
		
		private bool ExisteEstadoConta(string TipoConta, string Estado)
		{
			// Single quotes are doubled because the codes are placed directly into the SQL
			// literal; a null is treated as an empty string. NOLOCK plus TOP 1 only tests whether
			// any document row exists.
			string strSQL = "SELECT TOP 1 1 FROM DocumentosCCContaEstado WITH (NOLOCK) WHERE TipoConta='" + (TipoConta ?? "").Replace("'", "''") + "' AND Estado='" + (Estado ?? "").Replace("'", "''") + "'";
			StdBE100.StdBELista objLista = m_objErpBSO.Consulta(strSQL);

			return objLista.NumLinhas() > 0;
		}

		public string ExtensibilityController = "CctBSTiposConta";
		private ErpBS100.ErpBusiness m_objErpBSO = null;

		private clsBasCache m_objCache = null;

		internal CctBSTiposConta()
		{
		}

		#region Constantes para a cache
		
		/// <summary>
		/// Each suffix keeps one method's cached entries apart from the others that share the same
		/// TipoConta/Estado keys.
		/// </summary>
		private const string CACHE_KEY_ExisteEstado = ".ExisteEstado_";
		private const string CACHE_KEY_EditaTipoContaEstado = ".EditaTipoContaEstado_";
		
		private const string CACHE_KEY_DaValorAtributoEstados = ".DaValorAtributoEstados_";
		private const string CACHE_KEY_DaValorAtributosEstados = ".DaValorAtributosEstados_";
		#endregion
	}
}
