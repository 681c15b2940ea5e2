/*
 * Gathers the module's services behind one interface. Its 24 get-only properties expose
 * CctBEParametros directly plus 23 service interfaces, so callers reach every operation through a
 * single ICctBS instance. The using brings CctBEParametros into scope unqualified.
 */
using CctBE100;

namespace ICctBS100
{
    // Facade of the current-account services, implemented by CctBS100.CctBS.
    public interface ICctBS
    {
        /// <summary>
        /// Params returns the parameter values themselves, while Parametros below returns the
        /// ICctBSParametros service; they are separate members.
        /// </summary>
        CctBEParametros Params { get; }
        ICctBSRubricasCCT RubricasCCT { get; }
        ICctBSMandatos Mandatos { get; }
        ICctBSPlanosPagamentos PlanosPagamentos { get; }
        ICctBSTiposConta TiposConta { get; }
        ICctBSLiquidacoes Liquidacoes { get; }
        ICctBSTabCCorrentes TabCCorrentes { get; }
        ICctBSAceites Aceites { get; }
        ICctBSDescontos Descontos { get; }
        ICctBSRecambios Recambios { get; }
        ICctBSReformas Reformas { get; }
        ICctBSLiquidacoesTitulos LiquidacoesTitulos { get; }
        ICctBSOutrasRetencoes OutrasRetencoes { get; }
        ICctBSTransferencias Transferencias { get; }
        ICctBSHistorico Historico { get; }
        ICctBSTitulos Titulos { get; }
        ICctBSPendentes Pendentes { get; }
        ICctBSTabDescritivosCC TabDescritivosCC { get; }
        ICctBSParametros Parametros { get; }
        ICctBSImpostosSelo ImpostosSelo { get; }
        ICctBSRemessasBanc RemessasBancarias { get; }
        ICctBSCategoriaItem CategoriaItem { get; }
        ICctBSContratosFactoring ContratosFactoring { get; }
        ICctBSHistoricoPropostaPagamento HistoricoPropostaPagamento { get; }
    }
}
