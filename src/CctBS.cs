/*
 * Gives access to the current-accounts business services through one object. Once an ERP business
 * object is assigned, each sub-service is built on first read, handed that object and kept in a
 * private field, so later reads return the same instance. The ErpBSO setter builds the
 * common-function helpers that many sub-services share and registers the base platform cache
 * region. Several getters register further regions named after their sub-service type. Params and
 * Licenca are loaded once and reused, and disposal drops the cached references. Assign ErpBSO
 * before anything else, because each sub-service keeps the value it was given when it was created.
 */
namespace CctBS100
{
	using System;
	using System.IO;

	using Primavera.Platform.Exceptions;

	using StdBE100;
	using StdPlatBS100;

	/// <summary>
	/// Holds the FuncoesComunsBS and FuncoesComunsDS helpers that the ErpBSO setter assigns, and
	/// passes those same instances to the sub-services that take them.
	/// </summary>
	public class CctBS : CctBSBaseService, ICctBS100.ICctBS, IDisposable
    {
        /// <summary>
        /// Null until ErpBSO is assigned. It is passed to each sub-service when that sub-service is
        /// created, so a sub-service read before assignment keeps null.
        /// </summary>
        private ErpBS100.ErpBusiness m_objErpBSO = null;

        private CctBSMandatos mMandatos;
        private CctBSPlanosPagamentos mPlanosPagamentos;
        private CctBSTiposConta mTiposConta;
        private CctBSLiquidacoes mLiquidacoes;
        private CctBSTabCCorrentes mTabCCorrentes;
        private CctBSAceites mAceites;
        private CctBSDescontos mDescontos;
        private CctBSRecambios mRecambios;
        private CctBSReformas mReformas;
        private CctBSLiquidacoesTitulos mLiquidacoesTitulos;
        private CctBSOutrasRetencoes mOutrasRetencoes;
        private CctBSTransferencias mTransferencias;
        private CctBSHistorico mHistorico;
        private CctBSTitulos mTitulos;
        private CctBSPendentes mPendentes;
        private CctBSTabDescritivosCC mTabDescritivosCC;
        private CctBSRubricasCCT mRubricasCCT;
        /// <summary>
        /// Parameter entity cached by Params. It is reset to null when ErpBSO is assigned and on
        /// dispose, so the next read loads it again.
        /// </summary>
        private CctBE100.CctBEParametros mParams = null;
        private CctBSParametros mParametros;
        private CctBE100.CctBELicenca mLicenca;
        private CctBSImpostosSelo mImpostosSelo;
        private CctBSRemessasBanc mRemessasBancarias;
        private CctBSCategoriaItem mCategoriaItem;
        private CctBSContratosFactoring mContratosFactoring;
        private CctBSHistoricoPropostaPagamento mHistoricoPropostaPagamento;

		#region Construtor/Destrutor

		/// <summary>
		/// Builds nothing here; every service is created lazily by its getter after ErpBSO has been
		/// set.
		/// </summary>
		public CctBS()
		{
		}

		/// <summary>
		/// Makes Dispose idempotent: references are released on the first call only, and later
		/// calls do nothing.
		/// </summary>
		private bool disposedValue = false;

		/// <summary>
		/// Only a true disposing argument releases the cached services; either way the flag is set
		/// so the work is not repeated.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposedValue)
			{
				if (disposing)
				{
					this.DestroiServicos();
				}

				this.disposedValue = true;
			}
		}

		// Este código é adicionado pelo Visual Basic para implementar corretamente o padrão descartável.
		public void Dispose()
		{
			// Não altere este código. Coloque o código de limpeza em Dispose (ByVal Disposing As Boolean).
			this.Dispose(true);
		}

		#endregion Construtor/Destrutor

		#region Propriedades

		public object ErpBSO
		{
			set
			{
				// The cast throws InvalidCastException for any other type. A null passes the cast
				// but fails at m_objErpBSO.DSO two lines below.
				m_objErpBSO = (ErpBS100.ErpBusiness)value;
				// Both helpers are rebuilt on every assignment and receive "CCT". Sub-services
				// created later get these instances by reference.
				FuncoesComunsBS = new FuncoesComuns100.FuncoesBS(m_objErpBSO, "CCT");
				FuncoesComunsDS = new FuncoesComuns100.FuncoesDS(m_objErpBSO.DSO, "CCT");
				// An empty name registers the base region "CCT"; nothing is created when the
				// platform cache is disabled.
				InicializaCache("");
				// Clearing the cached parameters makes the next Params read load them through the
				// newly assigned ERP object.
				mParams = null;
			}
		}

		public CctBE100.CctBELicenca Licenca
		{
			get
			{
				// Built on first read from the platform context licence and the ERP context
				// platform type, then reused. It is rebuilt after dispose, because DestroiServicos
				// clears the field.
				if (this.mLicenca == null)
				{
					this.mLicenca = new CctBE100.CctBELicenca();
					this.mLicenca.IniciaLicenca(m_objErpBSO.DSO.Plat.Contexto.Licenca, m_objErpBSO.Contexto.TipoPlataforma);
				}
				return this.mLicenca;
			}
		}

		public ICctBS100.ICctBSRubricasCCT RubricasCCT
		{
			get
			{
				// Lazy creation pattern used by every getter below: create once, pass the ERP
				// object, and, depending on the getter, the shared helpers and a cache region
				// named "CCT" plus the type name, e.g. "CCTCctBSRubricasCCT".
				if (mRubricasCCT == null)
				{
					mRubricasCCT = new CctBSRubricasCCT();
					mRubricasCCT.ErpBSO = m_objErpBSO;
					mRubricasCCT.FuncoesComunsBS = FuncoesComunsBS;
					mRubricasCCT.FuncoesComunsDS = FuncoesComunsDS;
					InicializaCache(mRubricasCCT.GetType().Name);
				}
				return mRubricasCCT;
			}
		}

		public ICctBS100.ICctBSMandatos Mandatos
		{
			get
			{
				if (mMandatos == null)
				{
					// Mandatos receives only the ERP object, not the shared helpers, but still
					// registers its own cache region.
					mMandatos = new CctBSMandatos();
					mMandatos.ErpBSO = m_objErpBSO;
					InicializaCache(mMandatos.GetType().Name);
				}
				return mMandatos;
			}
		}

		public ICctBS100.ICctBSPlanosPagamentos PlanosPagamentos
		{
			get
			{
				if (mPlanosPagamentos == null)
				{
					mPlanosPagamentos = new CctBSPlanosPagamentos();
					mPlanosPagamentos.ErpBSO = m_objErpBSO;
					mPlanosPagamentos.FuncoesComunsBS = FuncoesComunsBS;
					mPlanosPagamentos.FuncoesComunsDS = FuncoesComunsDS;
					InicializaCache(mPlanosPagamentos.GetType().Name);
				}
				return mPlanosPagamentos;
			}
		}

		public ICctBS100.ICctBSTiposConta TiposConta
		{
			get
			{
				if (mTiposConta == null)
				{
					mTiposConta = new CctBSTiposConta();
					mTiposConta.ErpBSO = m_objErpBSO;
					InicializaCache(mTiposConta.GetType().Name);
				}
				return mTiposConta;
			}
		}

		public ICctBS100.ICctBSLiquidacoes Liquidacoes
		{
			get
			{
				if (mLiquidacoes == null)
				{
					// Receives the shared helpers but registers no cache region of its own.
					mLiquidacoes = new CctBSLiquidacoes();
					mLiquidacoes.ErpBSO = m_objErpBSO;
					mLiquidacoes.FuncoesComunsBS = FuncoesComunsBS;
					mLiquidacoes.FuncoesComunsDS = FuncoesComunsDS;
				}
				return mLiquidacoes;
			}
		}

		public ICctBS100.ICctBSTabCCorrentes TabCCorrentes
		{
			get
			{
				if (mTabCCorrentes == null)
				{
					mTabCCorrentes = new CctBSTabCCorrentes();
					mTabCCorrentes.ErpBSO = m_objErpBSO;
					mTabCCorrentes.FuncoesComunsBS = FuncoesComunsBS;
					mTabCCorrentes.FuncoesComunsDS = FuncoesComunsDS;
					InicializaCache(mTabCCorrentes.GetType().Name);
				}
				return mTabCCorrentes;
			}
		}

		public ICctBS100.ICctBSAceites Aceites
		{
			get
			{
				if (mAceites == null)
				{
					mAceites = new CctBSAceites();
					mAceites.ErpBSO = m_objErpBSO;
					mAceites.FuncoesComunsBS = FuncoesComunsBS;
					mAceites.FuncoesComunsDS = FuncoesComunsDS;
				}
				return mAceites;
			}
		}

		public ICctBS100.ICctBSDescontos Descontos
		{
			get
			{
				if (mDescontos == null)
				{
					mDescontos = new CctBSDescontos();
					mDescontos.ErpBSO = m_objErpBSO;
					mDescontos.FuncoesComunsBS = FuncoesComunsBS;
					mDescontos.FuncoesComunsDS = FuncoesComunsDS;
				}
				return mDescontos;
			}
		}

		public ICctBS100.ICctBSRecambios Recambios
		{
			get
			{
				if (mRecambios == null)
				{
					mRecambios = new CctBSRecambios();
					mRecambios.ErpBSO = m_objErpBSO;
					mRecambios.FuncoesComunsBS = FuncoesComunsBS;
					mRecambios.FuncoesComunsDS = FuncoesComunsDS;
				}
				return mRecambios;
			}
		}

		public ICctBS100.ICctBSReformas Reformas
		{
			get
			{
				if (mReformas == null)
				{
					mReformas = new CctBSReformas();
					mReformas.ErpBSO = m_objErpBSO;
					mReformas.FuncoesComunsBS = FuncoesComunsBS;
					mReformas.FuncoesComunsDS = FuncoesComunsDS;
				}
				return mReformas;
			}
		}

		public ICctBS100.ICctBSLiquidacoesTitulos LiquidacoesTitulos
		{
			get
			{
				if (mLiquidacoesTitulos == null)
				{
					mLiquidacoesTitulos = new CctBSLiquidacoesTitulos();
					mLiquidacoesTitulos.ErpBSO = m_objErpBSO;
					mLiquidacoesTitulos.FuncoesComunsBS = FuncoesComunsBS;
					mLiquidacoesTitulos.FuncoesComunsDS = FuncoesComunsDS;
				}
				return mLiquidacoesTitulos;
			}
		}

		public ICctBS100.ICctBSOutrasRetencoes OutrasRetencoes
		{
			get
			{
				if (mOutrasRetencoes == null)
				{
					mOutrasRetencoes = new CctBSOutrasRetencoes();
					mOutrasRetencoes.ErpBSO = m_objErpBSO;
					mOutrasRetencoes.FuncoesComunsBS = FuncoesComunsBS;
					mOutrasRetencoes.FuncoesComunsDS = FuncoesComunsDS;
				}
				return mOutrasRetencoes;
			}
		}

		public ICctBS100.ICctBSTransferencias Transferencias
		{
			get
			{
				if (mTransferencias == null)
				{
					mTransferencias = new CctBSTransferencias();
					mTransferencias.ErpBSO = m_objErpBSO;
					mTransferencias.FuncoesComunsBS = FuncoesComunsBS;
					mTransferencias.FuncoesComunsDS = FuncoesComunsDS;
				}
				return mTransferencias;
			}
		}

		public ICctBS100.ICctBSHistorico Historico
		{
			get
			{
				if (mHistorico == null)
				{
					mHistorico = new CctBSHistorico();
					mHistorico.ErpBSO = m_objErpBSO;
					mHistorico.FuncoesComunsBS = FuncoesComunsBS;
					mHistorico.FuncoesComunsDS = FuncoesComunsDS;
					InicializaCache(mHistorico.GetType().Name);
				}
				return mHistorico;
			}
		}

		public ICctBS100.ICctBSTitulos Titulos
		{
			get
			{
				if (mTitulos == null)
				{
					mTitulos = new CctBSTitulos();
					mTitulos.ErpBSO = m_objErpBSO;
					mTitulos.FuncoesComunsBS = FuncoesComunsBS;
					mTitulos.FuncoesComunsDS = FuncoesComunsDS;
				}
				return mTitulos;
			}
		}

		public ICctBS100.ICctBSPendentes Pendentes
		{
			get
			{
				if (mPendentes == null)
				{
					mPendentes = new CctBSPendentes();
					mPendentes.ErpBSO = m_objErpBSO;
					mPendentes.FuncoesComunsBS = FuncoesComunsBS;
					mPendentes.FuncoesComunsDS = FuncoesComunsDS;
					InicializaCache(mPendentes.GetType().Name);
				}
				return mPendentes;
			}
		}

		public ICctBS100.ICctBSTabDescritivosCC TabDescritivosCC
		{
			get
			{
				if (mTabDescritivosCC == null)
				{
					// Gets only the ERP object: no shared helpers and no cache region.
					mTabDescritivosCC = new CctBSTabDescritivosCC();
					mTabDescritivosCC.ErpBSO = m_objErpBSO;
				}
				return mTabDescritivosCC;
			}
		}

		public CctBE100.CctBEParametros Params
		{
			get
			{
				try
				{
					// Loaded once through the ERP object's parameter edit and returned on every
					// later read, until ErpBSO is reassigned or the service is disposed.
					if (mParams == null)
					{
						mParams = m_objErpBSO.PagamentosRecebimentos.Parametros.Edita();
					}

					return mParams;
				}
				catch (Exception ex)
				{
					// Leaves the field null so the next read retries the load; the bare throw
					// keeps the original stack trace.
					mParams = null;
					throw;
				}
			}
		}

		public ICctBS100.ICctBSParametros Parametros
		{
			get
			{
				if (this.mParametros == null)
				{
					this.mParametros = new CctBSParametros();
					this.mParametros.ErpBSO = this.m_objErpBSO;
					this.mParametros.FuncoesComunsBS = this.FuncoesComunsBS;
					this.mParametros.FuncoesComunsDS = this.FuncoesComunsDS;
					InicializaCache(this.mParametros.GetType().Name);
				}
				return this.mParametros;
			}
		}

		public ICctBS100.ICctBSImpostosSelo ImpostosSelo
		{
			get
			{
				if (this.mImpostosSelo == null)
				{
					this.mImpostosSelo = new CctBSImpostosSelo();
					this.mImpostosSelo.ErpBSO = this.m_objErpBSO;
				}
				return this.mImpostosSelo;
			}
		}

		public ICctBS100.ICctBSRemessasBanc RemessasBancarias
		{
			get
			{
				if (mRemessasBancarias == null)
				{
					mRemessasBancarias = new CctBSRemessasBanc();
					mRemessasBancarias.ErpBSO = m_objErpBSO;
					mRemessasBancarias.FuncoesComunsBS = FuncoesComunsBS;
					mRemessasBancarias.FuncoesComunsDS = FuncoesComunsDS;
				}
				return mRemessasBancarias;
			}
		}

		public ICctBS100.ICctBSCategoriaItem CategoriaItem
		{
			get
			{
				if (mCategoriaItem == null)
				{
					mCategoriaItem = new CctBSCategoriaItem();
					mCategoriaItem.ErpBSO = m_objErpBSO;
				}
				return mCategoriaItem;
			}
		}

		public ICctBS100.ICctBSContratosFactoring ContratosFactoring
		{
			get
			{
				if (mContratosFactoring == null)
				{
					mContratosFactoring = new CctBSContratosFactoring();
					mContratosFactoring.ErpBSO = m_objErpBSO;
					// Registers a cache region but is not given the shared helpers.
					InicializaCache(mContratosFactoring.GetType().Name);
				}
				return mContratosFactoring;
			}
		}

        public ICctBS100.ICctBSHistoricoPropostaPagamento HistoricoPropostaPagamento
        {
            get
            {
                if (mHistoricoPropostaPagamento == null)
                {
                    // Same pattern as ContratosFactoring: ERP object plus its own cache region, no
                    // shared helpers.
                    mHistoricoPropostaPagamento = new CctBSHistoricoPropostaPagamento();
                    mHistoricoPropostaPagamento.ErpBSO = m_objErpBSO;
                    InicializaCache(mHistoricoPropostaPagamento.GetType().Name);
                }
                return mHistoricoPropostaPagamento;
            }
        }

        #endregion Propriedades

        #region Funções Privadas

        /// <summary>
        /// Drops the cached references listed below, so a later property read creates fresh
        /// instances. Any exception is handed to StdLoggingHandler.FileTraceIgnoredException and
        /// not rethrown.
        /// </summary>
        private void DestroiServicos()
		{
			try
			{
				this.mMandatos = null;
				this.mPlanosPagamentos = null;
				this.mTiposConta = null;
				this.mLiquidacoes = null;
				this.mTabCCorrentes = null;
				this.mAceites = null;
				this.mDescontos = null;
				this.mRecambios = null;
				this.mReformas = null;
				this.mLiquidacoesTitulos = null;
				this.mOutrasRetencoes = null;
				this.mTransferencias = null;
				this.mHistorico = null;
				this.mTitulos = null;
				this.mPendentes = null;
				this.mTabDescritivosCC = null;
				this.mRubricasCCT = null;
				this.mParams = null;
				this.mParametros = null;
				this.mLicenca = null;
				this.mRemessasBancarias = null;
				this.mCategoriaItem = null;
			}
			catch (Exception ex)
			{
				Primavera.Platform.Helpers.StdLoggingHandler.FileTraceIgnoredException(ex);
			}
		}

		/// <summary>
		/// When the platform cache is enabled, creates a region named "CCT" followed by Name. An
		/// empty or whitespace name gives "CCT"; "CctBSPendentes" gives "CCTCctBSPendentes". Every
		/// exception, including one from an unset ERP object, is swallowed, so cache setup cannot
		/// make a getter throw.
		/// </summary>
		private void InicializaCache(string Name = "")
		{
			try
			{
				if (m_objErpBSO.DSO.Plat.Cache.Enabled)
				{
					var stName = "CCT";
					if (string.IsNullOrWhiteSpace(Name) == false) stName += Name;
					m_objErpBSO.DSO.Plat.Cache.Create(stName);
				}
			}
			catch { }
		}

		#endregion Funções Privadas

		#region ModulosActivos

		public bool ModuloActivoTESCCT
		{
			get
			{
				// True when the ERP licence reports submodule "TES.CCT" active, or when the base
				// licence has ConfiguracaoStarterEasy set. The second check runs only if the first
				// is false.
				return this.m_objErpBSO.Licenca.SubmoduloActivo("TES.CCT") || m_objErpBSO.Base.Licenca.ConfiguracaoStarterEasy;
			}
		}

		#endregion ModulosActivos
	}
}
