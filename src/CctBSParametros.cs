using System;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;
using ErpBS100;
using FuncoesComunsBS;
using ICctBS100;
using Microsoft.VisualBasic;
using Primavera.Platform.Collections;
using Primavera.Platform.Exceptions;
namespace CctBS100{
	public class CctBSParametros : CctBSBaseService, ICctBSParametros
	{
		public string ExtensibilityController = "CctBSParametros";
		~CctBSParametros()
		{
			//Limpa as variaveis utilizadas
			m_objErpBSO = null;
			m_objCache = null;
		} //Destructor
		private ErpBS100.ErpBusiness m_objErpBSO = null;
		private  clsBasCache m_objCache = null;
		internal CctBSParametros()
		{
		}
		internal ErpBS100.ErpBusiness ErpBSO
		{
			set
			{
				m_objErpBSO = value;
				// The cache is built only on the first assignment. Setting another ErpBusiness
				// later updates m_objErpBSO but leaves the cache bound to the first one.
				if (m_objCache == null)
				{
					m_objCache = new clsBasCache();
					m_objCache.ErpBSO = value;
					m_objCache.MotorDS = value.DSO.PagamentosRecebimentos.Parametros;
					m_objCache.CacheBag = "CCT" + this.GetType().Name;
					m_objCache.CacheItem = this.GetType().Name;
					m_objCache.Cache = CacheType.StaticCache;
				}
			}
		}
		///<summary>
		///Funcao que devolve um registo da Tabela de Parametros - CctBEParametros
		///Devolve preenchida
		///</summary>
		public CctBE100.CctBEParametros Edita()
		{
			// O Edita pode ser executado indiscriminadamente sem TRANSACCOES DE base de dados
			CctBE100.CctBEParametros objRetorno = default(CctBE100.CctBEParametros);
			CctBE100.CctBEParametros clsParametros = default(CctBE100.CctBEParametros);
			try
			{
				m_objErpBSO.Extensibility.TriggerEvent((object)this, this.ModuloActual, "AntesDeEditar", new object[]{});
				clsParametros = m_objErpBSO.DSO.PagamentosRecebimentos.Parametros.Edita();
				objRetorno = clsParametros;
				m_objCache.CacheClear();
				m_objErpBSO.Extensibility.TriggerEvent((object)this, this.ModuloActual, "DepoisDeEditar", new object[]{});
			}
			catch(Exception Ex)
			{
				m_objCache.TrataErro(null);
				throw;
			}
			return objRetorno;
		}
		///<summary>
		///Devolve o Valor de um atributo da Modal.
		///<para>Valor = objParametros.DaValorAtributo("Atributo")</para>
		///</summary>
		public object DaValorAtributo(string Atributo)
		{
			// Pode ser usado em triggers de FORM.
			object objRetorno = null;
			try
			{
				objRetorno = m_objCache.Interface_DaValorAtributo(Atributo);
			}
			catch(Exception Ex)
			{
				m_objCache.TrataErro(null);
				throw;
			}
			return objRetorno;
		}
		///<summary>
		///Actualiza o registo na base de dados
		///</summary>
		public void Actualiza(CctBE100.CctBEParametros clsParametros)
		{
			// Eventos de WEB onde o SQL pode reportar lock timeouts
			BasBE100.BasBEEncargoBanco objEncargoBancario = default(BasBE100.BasBEEncargoBanco);
			string strCamposAlterados = String.Empty;
			// Retry loop: a failure that VerificaErroLock reports as a lock error rolls back and
			// starts the whole save again, including AntesDeGravar; any other error is rethrown.
			// There is no retry limit, so a lock that never clears keeps the loop running.
			do
			{
				 try
				{
					using(Primavera.Extensibility.BusinessEntities.ExtensibilityService.ExtensibilityResult result = m_objErpBSO.Extensibility.TriggerEvent((object)this, this.ModuloActual, "AntesDeGravar", new object[]{clsParametros, strCamposAlterados}))
					{
						if (result.IsSuccess())
						{
							// The warnings returned by the extension replace the current text and
							// are then passed into validation, which appends to them. Any text
							// placed here makes ValidaActualizacao return false.
							strCamposAlterados = result.Result?.strAvisos;
						}
					}
					// Iniciar a transacao
					m_objErpBSO.IniciaTransaccao();
					// Ganhar o lock
					m_objErpBSO.BloqueiaTabelas("ParametrosGCP");
					// Efectuar a validacao de negocio...
					if (ValidaActualizacao(clsParametros, ref strCamposAlterados))
					{
						// actualizar a base de dados
						m_objErpBSO.DSO.PagamentosRecebimentos.Parametros.Actualiza(clsParametros);
						 // ver os bancos 
						int wrkTo = 0;
						wrkTo = clsParametros.EncargosBancos.NumItens;
						// The collection is 1-based; with zero items the loop body never runs.
						// Items in any other edit mode are left untouched.
						for (int i = 1; i <= wrkTo; ++i)
						{
							objEncargoBancario = clsParametros.EncargosBancos.GetEdita(i);
							switch(objEncargoBancario.ModoAlteracao)
							{
								case BasBE100.BasBETiposGcp.enuModosAlteracaoObjectos.Inserir :
								case BasBE100.BasBETiposGcp.enuModosAlteracaoObjectos.Modificar :
									m_objErpBSO.DSO.Base.EncargosBancos.Actualiza(objEncargoBancario);

									break;
								case BasBE100.BasBETiposGcp.enuModosAlteracaoObjectos.Apagar :
									m_objErpBSO.DSO.Base.EncargosBancos.Remove(objEncargoBancario.ID);

									break;
							}
						}
						// Reloads the bank charges from the database after the per-item writes, so
						// the caller's object no longer holds the edit modes it was sent with.
						clsParametros.EncargosBancos = m_objErpBSO.DSO.Base.EncargosBancos.ListaEncargosBancos();
					}
					else
					{
						// Validation failure is thrown inside the try, so it also goes through
						// rollback and the lock check; the accumulated messages become the
						// exception text.
						throw new ExpectedException(3000, "_CctBSParametros.Actualiza", strCamposAlterados);
					}
					// The cache is cleared before commit and again after Edita, so later
					// DaValorAtributo calls read the saved values.
					m_objCache.CacheClear();
					// Terminar a transacao
					m_objErpBSO.TerminaTransaccao();
					using(Primavera.Extensibility.BusinessEntities.ExtensibilityService.ExtensibilityResult result = m_objErpBSO.Extensibility.TriggerEvent((object)this, this.ModuloActual, "DepoisDeGravar", new object[]{clsParametros, strCamposAlterados}))
					{
						if (result.IsSuccess())
						{
							strCamposAlterados = result.Result?.strAvisos;
						}
					}
				}
				catch(Exception ex)
				{
					// pode ocorrer erro de lock timeout...
					
					m_objCache.TrataErro(null);
					// Rollback happens before the lock check, so every failed attempt leaves no
					// open transaction, whether it is retried or rethrown.
					m_objErpBSO.DesfazTransaccao();
					if (! m_objErpBSO.VerificaErroLock())
					{
						// erro que nao se quer tentar de novo
						throw;
					}
					// strCamposAlterados is not reset here, so messages gathered on the failed
					// attempt are carried into the next one and passed to the events again.
					continue;
				}
				break;
			} while (true);
		}
		///<summary>
		///Valida os parametros antes da actualizacao; os erros encontrados sao acumulados em StrErro
		///</summary>
		public bool ValidaActualizacao(CctBE100.CctBEParametros clsParametros, ref string StrErro)
		{
			bool ValidaActualizacaoRet = default(bool);
			Bancos.ValidaGravaEncargosBancos( ref StrErro, clsParametros.EncargosBancos);
			// An empty creditor identifier is accepted; one or two checks apply only when it is
			// filled in.
			if (Strings.Len(clsParametros.NumeroCredorSEPA) > 0)
			{
				// A single character is rejected. When the head office is in Portugal the
				// identifier must also start with "PT", so "PT12" passes and "ES12" fails.
				if (Strings.Len(clsParametros.NumeroCredorSEPA) < 2)
				{
					StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(18166, "GCP");
				}
				else if (m_objErpBSO.Contexto.LocalizacaoSede == StdBE100.StdBETipos.EnumLocalizacaoSede.LocalizacaoPT)
				{
					if (!clsParametros.NumeroCredorSEPA.StartsWith("PT"))
					{
						StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(18166, "GCP");
					}
				}
			}
			// Valid only when no message at all was accumulated, including text that was already
			// in StrErro on entry.
			ValidaActualizacaoRet = Strings.Len(StrErro) == 0;
			return ValidaActualizacaoRet;
		}
		///<summary>
		///Devolve os valores de varios atributos da modal.
		///</summary>
		public StdBE100.StdBECampos DaValorAtributos(params string[] Atributos)
		{
			return m_objCache.Interface_DaValorAtributos(Atributos);
		}
		///<summary>
		///Devolve a definição dos campos utilizador da modal.
		///</summary>
		public StdBE100.StdBEDefCamposUtil DaDefCamposUtil()
		{
			// Without database extensibility an empty definition is returned instead of querying
			// the data layer.
			if (this.PossuiExtensibilidadeBD())
			{
				return m_objErpBSO.DSO.PagamentosRecebimentos.Parametros.DaDefCamposUtil();
			}
			else
			{
				return new StdBE100.StdBEDefCamposUtil();
			}
		}
		///<summary>
		///Actualiza um atributo da modal.
		///</summary>
		public void ActualizaValorAtributo(string Atributo, object Valor)
		{
			// Pode ser usado em triggers de FORM.
			m_objCache.Interface_ActualizaValorAtributo(Atributo, Valor);
		}
		///<summary>
		///Actualiza valores do modal
		///</summary>
		public void ActualizaValorAtributos(StdBE100.StdBECampos Atributos)
		{
			m_objCache.Interface_ActualizaValorAtributos(Atributos);
		}
		///<summary>
		///Devolve o Valor de um atributo do objecto Modal (executa ganho de lock)
		///</summary>
		public object DaValorAtributoLock(string Atributo)
		{
			// Pode ser usado em triggers de FORM.
			object objRetorno = null;
			objRetorno = m_objCache.Interface_DaValorAtributoLock(Atributo);
			return objRetorno;
		}
		///<summary>
		///Devolve um campo de atributos do objecto Modal com ganho de lock
		///</summary>
		///<param name="Atributos">Array de Atributos</param>
		public StdBE100.StdBECampos DaValorAtributosLock(string[] Atributos)
		{
			return m_objCache.Interface_DaValorAtributosLock(Atributos);
		}
	}
}
