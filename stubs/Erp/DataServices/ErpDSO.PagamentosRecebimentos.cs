// Stand-in for the ERP's DSO.PagamentosRecebimentos: the data services of the current-account module.
namespace ErpDS100
{
    public partial class ErpDSO
    {
        private ICctDS100.CctDS m_pagamentosRecebimentos;

        public ICctDS100.CctDS PagamentosRecebimentos
        {
            get { return m_pagamentosRecebimentos ?? (m_pagamentosRecebimentos = new ICctDS100.CctDS(this)); }
        }
    }
}

namespace ICctDS100
{
    public class CctDS
    {
        private readonly ErpDS100.ErpDSO m_dso;

        public CctDS(ErpDS100.ErpDSO dso)
        {
            m_dso = dso;
        }

        private CctDSAceites m_aceites;
        private CctDSCategoriaItem m_categoriaItem;
        private CctDSContratosFactoring m_contratosFactoring;
        private CctDSDescontos m_descontos;
        private CctDSHistorico m_historico;
        private CctDSHistoricoPropostaPagamento m_historicoPropostaPagamento;
        private CctDSImpostosSelo m_impostosSelo;
        private CctDSLiquidacoes m_liquidacoes;
        private CctDSMandatos m_mandatos;
        private CctDSOutrasRetencoes m_outrasRetencoes;
        private CctDSParametros m_parametros;
        private CctDSPendentes m_pendentes;
        private CctDSPlanosPagamentos m_planosPagamentos;
        private CctDSRecambios m_recambios;
        private CctDSReformas m_reformas;
        private CctDSRemessasBancarias m_remessasBancarias;
        private CctDSResumoRetencoes m_resumoRetencoes;
        private CctDSRubricasCCT m_rubricasCCT;
        private CctDSTabCCorrentes m_tabCCorrentes;
        private CctDSTabDescritivosCC m_tabDescritivosCC;
        private CctDSTiposConta m_tiposConta;
        private CctDSTitulos m_titulos;
        private CctDSTransferencias m_transferencias;

        public CctDSAceites Aceites { get { return m_aceites ?? (m_aceites = new CctDSAceites(m_dso)); } }
        public CctDSCategoriaItem CategoriaItem { get { return m_categoriaItem ?? (m_categoriaItem = new CctDSCategoriaItem(m_dso)); } }
        public CctDSContratosFactoring ContratosFactoring { get { return m_contratosFactoring ?? (m_contratosFactoring = new CctDSContratosFactoring(m_dso)); } }
        public CctDSDescontos Descontos { get { return m_descontos ?? (m_descontos = new CctDSDescontos(m_dso)); } }
        public CctDSHistorico Historico { get { return m_historico ?? (m_historico = new CctDSHistorico(m_dso)); } }
        public CctDSHistoricoPropostaPagamento HistoricoPropostaPagamento { get { return m_historicoPropostaPagamento ?? (m_historicoPropostaPagamento = new CctDSHistoricoPropostaPagamento(m_dso)); } }
        public CctDSImpostosSelo ImpostosSelo { get { return m_impostosSelo ?? (m_impostosSelo = new CctDSImpostosSelo(m_dso)); } }
        public CctDSLiquidacoes Liquidacoes { get { return m_liquidacoes ?? (m_liquidacoes = new CctDSLiquidacoes(m_dso)); } }
        public CctDSMandatos Mandatos { get { return m_mandatos ?? (m_mandatos = new CctDSMandatos(m_dso)); } }
        public CctDSOutrasRetencoes OutrasRetencoes { get { return m_outrasRetencoes ?? (m_outrasRetencoes = new CctDSOutrasRetencoes(m_dso)); } }
        public CctDSParametros Parametros { get { return m_parametros ?? (m_parametros = new CctDSParametros(m_dso)); } }
        public CctDSPendentes Pendentes { get { return m_pendentes ?? (m_pendentes = new CctDSPendentes(m_dso)); } }
        public CctDSPlanosPagamentos PlanosPagamentos { get { return m_planosPagamentos ?? (m_planosPagamentos = new CctDSPlanosPagamentos(m_dso)); } }
        public CctDSRecambios Recambios { get { return m_recambios ?? (m_recambios = new CctDSRecambios(m_dso)); } }
        public CctDSReformas Reformas { get { return m_reformas ?? (m_reformas = new CctDSReformas(m_dso)); } }
        public CctDSRemessasBancarias RemessasBancarias { get { return m_remessasBancarias ?? (m_remessasBancarias = new CctDSRemessasBancarias(m_dso)); } }
        public CctDSResumoRetencoes ResumoRetencoes { get { return m_resumoRetencoes ?? (m_resumoRetencoes = new CctDSResumoRetencoes(m_dso)); } }
        public CctDSRubricasCCT RubricasCCT { get { return m_rubricasCCT ?? (m_rubricasCCT = new CctDSRubricasCCT(m_dso)); } }
        public CctDSTabCCorrentes TabCCorrentes { get { return m_tabCCorrentes ?? (m_tabCCorrentes = new CctDSTabCCorrentes(m_dso)); } }
        public CctDSTabDescritivosCC TabDescritivosCC { get { return m_tabDescritivosCC ?? (m_tabDescritivosCC = new CctDSTabDescritivosCC(m_dso)); } }
        public CctDSTiposConta TiposConta { get { return m_tiposConta ?? (m_tiposConta = new CctDSTiposConta(m_dso)); } }
        public CctDSTitulos Titulos { get { return m_titulos ?? (m_titulos = new CctDSTitulos(m_dso)); } }
        public CctDSTransferencias Transferencias { get { return m_transferencias ?? (m_transferencias = new CctDSTransferencias(m_dso)); } }
    }
}
