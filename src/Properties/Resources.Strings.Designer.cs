namespace CctBS100.Properties {
    /// <summary>
    ///   Uma classe de recurso fortemente tipada para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Esta classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen novamente
    // com a opção /str, ou recrie o projeto do VS.
    partial class Resources {
        
        internal static string RES_AnulacaoDocCV {
            get {
                return ResourceManager.GetString("RES_AnulacaoDocCV", resourceCulture);
            }
        }
        
        internal static string RES_CapeVerde_EntityTypeNotValid {
            get {
                return ResourceManager.GetString("RES_CapeVerde_EntityTypeNotValid", resourceCulture);
            }
        }
        
        internal static string RES_DataAnulacao {
            get {
                return ResourceManager.GetString("RES_DataAnulacao", resourceCulture);
            }
        }
        
        internal static string RES_DesignacaoFiscalObrigatoria {
            get {
                return ResourceManager.GetString("RES_DesignacaoFiscalObrigatoria", resourceCulture);
            }
        }
        
        internal static string RES_DesignacaoInvalida {
            get {
                return ResourceManager.GetString("RES_DesignacaoInvalida", resourceCulture);
            }
        }
        
        internal static string RES_DestinoIgualOrigem {
            get {
                return ResourceManager.GetString("RES_DestinoIgualOrigem", resourceCulture);
            }
        }
        
        internal static string RES_DocAssociadoPlanoPag {
            get {
                return ResourceManager.GetString("RES_DocAssociadoPlanoPag", resourceCulture);
            }
        }
        
        internal static string RES_DocumentoDuplicado {
            get {
                return ResourceManager.GetString("RES_DocumentoDuplicado", resourceCulture);
            }
        }
        
        internal static string RES_DocumentoJaAnulado {
            get {
                return ResourceManager.GetString("RES_DocumentoJaAnulado", resourceCulture);
            }
        }
        
        internal static string RES_ERRO_JustificacaoRejeicao {
            get {
                return ResourceManager.GetString("RES_ERRO_JustificacaoRejeicao", resourceCulture);
            }
        }
        
        internal static string RES_ERRO_PropostaAindaNaoSubmetidaParaAprovacao {
            get {
                return ResourceManager.GetString("RES_ERRO_PropostaAindaNaoSubmetidaParaAprovacao", resourceCulture);
            }
        }
        
        internal static string RES_ERRO_PropPag_SemContaDefinidaParaDeterminarEstado {
            get {
                return ResourceManager.GetString("RES_ERRO_PropPag_SemContaDefinidaParaDeterminarEstado", resourceCulture);
            }
        }
        
        internal static string RES_ERRO_PropPag_SemContaDefinidaParaDeterminarEstado1 {
            get {
                return ResourceManager.GetString("RES_ERRO_PropPag_SemContaDefinidaParaDeterminarEstado1", resourceCulture);
            }
        }
        
        internal static string RES_EstornoPendenteLiqNovoPendente {
            get {
                return ResourceManager.GetString("RES_EstornoPendenteLiqNovoPendente", resourceCulture);
            }
        }
        
        internal static string RES_ExistePlanoPagamentosAnulado {
            get {
                return ResourceManager.GetString("RES_ExistePlanoPagamentosAnulado", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_CompraComRetencoes {
            get {
                return ResourceManager.GetString("RES_Factoring_CompraComRetencoes", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_CompraContratoNaoDefinido {
            get {
                return ResourceManager.GetString("RES_Factoring_CompraContratoNaoDefinido", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_CompraDatasErradas {
            get {
                return ResourceManager.GetString("RES_Factoring_CompraDatasErradas", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_CompraEntidadeNaoCorresponde {
            get {
                return ResourceManager.GetString("RES_Factoring_CompraEntidadeNaoCorresponde", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_CompraErroIntegrarTransferenciaCBL {
            get {
                return ResourceManager.GetString("RES_Factoring_CompraErroIntegrarTransferenciaCBL", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_CompraErroTransferencia {
            get {
                return ResourceManager.GetString("RES_Factoring_CompraErroTransferencia", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_CompraNaoPreenchido {
            get {
                return ResourceManager.GetString("RES_Factoring_CompraNaoPreenchido", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_CompraTipoDocNaoFinanceiro {
            get {
                return ResourceManager.GetString("RES_Factoring_CompraTipoDocNaoFinanceiro", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_CompraTipoDocNaoLigaCC {
            get {
                return ResourceManager.GetString("RES_Factoring_CompraTipoDocNaoLigaCC", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ContratoComMovimentos {
            get {
                return ResourceManager.GetString("RES_Factoring_ContratoComMovimentos", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ContratoComMovimentosAlterarDatas {
            get {
                return ResourceManager.GetString("RES_Factoring_ContratoComMovimentosAlterarDatas", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ContratoComMovimentosAlterarEntidades {
            get {
                return ResourceManager.GetString("RES_Factoring_ContratoComMovimentosAlterarEntidades", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ContratoInativo {
            get {
                return ResourceManager.GetString("RES_Factoring_ContratoInativo", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ContratoInvalido {
            get {
                return ResourceManager.GetString("RES_Factoring_ContratoInvalido", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_DocReversaoIncorreto {
            get {
                return ResourceManager.GetString("RES_Factoring_DocReversaoIncorreto", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_DocTransferenciaIncorreto {
            get {
                return ResourceManager.GetString("RES_Factoring_DocTransferenciaIncorreto", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ErroCancelarContrato {
            get {
                return ResourceManager.GetString("RES_Factoring_ErroCancelarContrato", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ErroIntegrarReversaoCBL {
            get {
                return ResourceManager.GetString("RES_Factoring_ErroIntegrarReversaoCBL", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ParametroNaoDefinido {
            get {
                return ResourceManager.GetString("RES_Factoring_ParametroNaoDefinido", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ParametroReversaoNaoDefinido {
            get {
                return ResourceManager.GetString("RES_Factoring_ParametroReversaoNaoDefinido", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ParametrosNaoDefinidos {
            get {
                return ResourceManager.GetString("RES_Factoring_ParametrosNaoDefinidos", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ReversaoEntidadeNaoCorresponde {
            get {
                return ResourceManager.GetString("RES_Factoring_ReversaoEntidadeNaoCorresponde", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ReversaoModuloInvalido {
            get {
                return ResourceManager.GetString("RES_Factoring_ReversaoModuloInvalido", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ReversaoPendentePlanoPagamento {
            get {
                return ResourceManager.GetString("RES_Factoring_ReversaoPendentePlanoPagamento", resourceCulture);
            }
        }
        
        internal static string RES_Factoring_ReversaoTipoContaEstadoNaoCorresponde {
            get {
                return ResourceManager.GetString("RES_Factoring_ReversaoTipoContaEstadoNaoCorresponde", resourceCulture);
            }
        }
        
        internal static string RES_FaltaEstadoRejeicaoParaTipoConta {
            get {
                return ResourceManager.GetString("RES_FaltaEstadoRejeicaoParaTipoConta", resourceCulture);
            }
        }
        
        internal static string RES_GravarPlanoPagamenttoSemLinhas {
            get {
                return ResourceManager.GetString("RES_GravarPlanoPagamenttoSemLinhas", resourceCulture);
            }
        }
        
        internal static string RES_IVALiqNegativo {
            get {
                return ResourceManager.GetString("RES_IVALiqNegativo", resourceCulture);
            }
        }
        
        internal static string RES_JaExistemPendentesParciaisEstado {
            get {
                return ResourceManager.GetString("RES_JaExistemPendentesParciaisEstado", resourceCulture);
            }
        }
        
        internal static string RES_LEDInvalido {
            get {
                return ResourceManager.GetString("RES_LEDInvalido", resourceCulture);
            }
        }
        
        internal static string RES_MotivoEstornoFiscal {
            get {
                return ResourceManager.GetString("RES_MotivoEstornoFiscal", resourceCulture);
            }
        }
        
        internal static string RES_NaoEPossivelRemoverPlanosPag {
            get {
                return ResourceManager.GetString("RES_NaoEPossivelRemoverPlanosPag", resourceCulture);
            }
        }
        
        internal static string RES_NumPrestacaoDoDocumentoDuplicado {
            get {
                return ResourceManager.GetString("RES_NumPrestacaoDoDocumentoDuplicado", resourceCulture);
            }
        }
        
        internal static string RES_ObservacoesVazio {
            get {
                return ResourceManager.GetString("RES_ObservacoesVazio", resourceCulture);
            }
        }
        
        internal static string RES_PagContaBancNaoDefinida {
            get {
                return ResourceManager.GetString("RES_PagContaBancNaoDefinida", resourceCulture);
            }
        }
        
        internal static string RES_PagTipoDocNaoDefinido {
            get {
                return ResourceManager.GetString("RES_PagTipoDocNaoDefinido", resourceCulture);
            }
        }
        
        internal static string RES_PendenteNaoExiste {
            get {
                return ResourceManager.GetString("RES_PendenteNaoExiste", resourceCulture);
            }
        }
        
        internal static string RES_PlanoJaProcessado {
            get {
                return ResourceManager.GetString("RES_PlanoJaProcessado", resourceCulture);
            }
        }
        
        internal static string RES_PlanoPagamentosAnuladoAssociado {
            get {
                return ResourceManager.GetString("RES_PlanoPagamentosAnuladoAssociado", resourceCulture);
            }
        }
        
        internal static string RES_PlanoPagamenttoSemLinhas {
            get {
                return ResourceManager.GetString("RES_PlanoPagamenttoSemLinhas", resourceCulture);
            }
        }
        
        internal static string RES_PlanoPgt_NaoEPossivelLiquidar {
            get {
                return ResourceManager.GetString("RES_PlanoPgt_NaoEPossivelLiquidar", resourceCulture);
            }
        }
        
        internal static string RES_PlanoProcessadoNaoPodeAlterar {
            get {
                return ResourceManager.GetString("RES_PlanoProcessadoNaoPodeAlterar", resourceCulture);
            }
        }
        
        internal static string RES_PropostaPagamento_DocumentoEmAprovacao {
            get {
                return ResourceManager.GetString("RES_PropostaPagamento_DocumentoEmAprovacao", resourceCulture);
            }
        }
        
        internal static string RES_PropPag_JaSubmetidaParaAprovacao {
            get {
                return ResourceManager.GetString("RES_PropPag_JaSubmetidaParaAprovacao", resourceCulture);
            }
        }
        
        internal static string RES_PropPag_NaoExiste {
            get {
                return ResourceManager.GetString("RES_PropPag_NaoExiste", resourceCulture);
            }
        }
        
        internal static string RES_RecalculadasRetencoesEmFalta {
            get {
                return ResourceManager.GetString("RES_RecalculadasRetencoesEmFalta", resourceCulture);
            }
        }
        
        internal static string RES_Retencoes_Duplicadas {
            get {
                return ResourceManager.GetString("RES_Retencoes_Duplicadas", resourceCulture);
            }
        }
        
        internal static string RES_TabDocumento_Codigo {
            get {
                return ResourceManager.GetString("RES_TabDocumento_Codigo", resourceCulture);
            }
        }
        
        internal static string RES_TabDocumento_CodigoBarra {
            get {
                return ResourceManager.GetString("RES_TabDocumento_CodigoBarra", resourceCulture);
            }
        }
        
        internal static string RES_TabDocumento_CodigoDoisPontos {
            get {
                return ResourceManager.GetString("RES_TabDocumento_CodigoDoisPontos", resourceCulture);
            }
        }
        
        internal static string RES_TemDeAnularDocumentoOrigem {
            get {
                return ResourceManager.GetString("RES_TemDeAnularDocumentoOrigem", resourceCulture);
            }
        }
        
        internal static string RES_TipoDocNaoCompativel {
            get {
                return ResourceManager.GetString("RES_TipoDocNaoCompativel", resourceCulture);
            }
        }
        
        internal static string RES_TransfFactoring_ContratoInativo {
            get {
                return ResourceManager.GetString("RES_TransfFactoring_ContratoInativo", resourceCulture);
            }
        }
        
        internal static string RES_TransfFactoring_ContratoInvalido {
            get {
                return ResourceManager.GetString("RES_TransfFactoring_ContratoInvalido", resourceCulture);
            }
        }
        
        internal static string RES_TransfFactoring_ContratoNaoPreenchido {
            get {
                return ResourceManager.GetString("RES_TransfFactoring_ContratoNaoPreenchido", resourceCulture);
            }
        }
        
        internal static string RES_TransfFactoring_DataOrigemInvalida {
            get {
                return ResourceManager.GetString("RES_TransfFactoring_DataOrigemInvalida", resourceCulture);
            }
        }
        
        internal static string RES_TransfFactoring_EntidadeFactorInvalida {
            get {
                return ResourceManager.GetString("RES_TransfFactoring_EntidadeFactorInvalida", resourceCulture);
            }
        }
        
        internal static string RES_TransfFactoring_EntidadeOrigemInvalida {
            get {
                return ResourceManager.GetString("RES_TransfFactoring_EntidadeOrigemInvalida", resourceCulture);
            }
        }
        
        internal static string RES_TransfFactoring_ModuloInvalido {
            get {
                return ResourceManager.GetString("RES_TransfFactoring_ModuloInvalido", resourceCulture);
            }
        }
        
        internal static string RES_Valida_RemovePendentes_ComLiq {
            get {
                return ResourceManager.GetString("RES_Valida_RemovePendentes_ComLiq", resourceCulture);
            }
        }
        
        internal static string RES_Valida_RemovePendentes_ComLiqAnulada {
            get {
                return ResourceManager.GetString("RES_Valida_RemovePendentes_ComLiqAnulada", resourceCulture);
            }
        }
        
        internal static string RES_ValorEncargosSuperiorValorDoc {
            get {
                return ResourceManager.GetString("RES_ValorEncargosSuperiorValorDoc", resourceCulture);
            }
        }
        
        internal static string RES_ValorLiqNegativo {
            get {
                return ResourceManager.GetString("RES_ValorLiqNegativo", resourceCulture);
            }
        }
    }
}
