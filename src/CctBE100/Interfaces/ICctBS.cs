using CctBE100;

namespace ICctBS100
{
    // Facade of the current-account services, implemented by CctBS100.CctBS.
    public interface ICctBS
    {
        CctBEParametros Params { get; }
        ICctBSRubricasCCT RubricasCCT { get; }
        ICctBSMandatos Mandatos { get; }
        ICctBSPlanosPagamentos PlanosPagamentos { get; }
        ICctBSTiposConta TiposConta { get; }
        ICctBSLiquidacoes Liquidacoes { get; }
        ICctBSTabCCorrentes TabCCorrentes { get; }
        ICctBSReformas Reformas { get; }
        ICctBSOutrasRetencoes OutrasRetencoes { get; }
        ICctBSTransferencias Transferencias { get; }
        ICctBSHistorico Historico { get; }
        ICctBSTitulos Titulos { get; }
        ICctBSPendentes Pendentes { get; }
        ICctBSParametros Parametros { get; }
        ICctBSRemessasBanc RemessasBancarias { get; }
        ICctBSHistoricoPropostaPagamento HistoricoPropostaPagamento { get; }
    }
}
