// Stands in for the ERP engine's enumerations (ErpBS100.clsEnum): message numbers of the current accounts' warnings.
namespace ErpBS100
{
    public static class clsEnum
    {
        public static class CctBS
        {
            /// <summary>Numbers of the application messages about payment plans and treasury operations.</summary>
            public enum enumWarningsOperadoresTesouraria
            {
                s_ERR_Plano_SemDocs = 20001,
                s_ERR_Plano_SemLinhas = 20002,
                s_ERR_Plano_PagRec_Entidade_Nao_Corresponde = 20003,
                s_ERR_Plano_PagRec_Moeda_Nao_Corresponde = 20004,
                s_ERR_Plano_Estado_TipoConta_Nao_Corresponde = 20005,
                s_ERR_Plano_PagRec_Documento_Nao_TemPendentes = 20006,
                s_ERR_Plano_PagRec_Valor_Total_Nao_Corresponde = 20007,
                s_ERR_Plano_Linha_SemPendentes = 20008,
                s_ERR_Plano_Linha_PendenteSemPrestacao = 20009,
                s_ERR_Plano_Linha_PendenteSemTipoContaOuEstado = 20010,
                s_ERR_Plano_Linha_PendenteDocNaoExisteNaDepartamento = 20011,
                s_ERR_Plano_Linha_SemDataVencimento = 20012,
                s_ERR_Plano_Linha_SemDataPrevTrans = 20013,
                s_ERR_Plano_Linha_SemModoPagamento = 20014,
                s_ERR_NumCheque_Repetido_LinhaPlano = 20015,
                s_ERR_NumPagamento_Repetido_LinhaPlano = 20016,
                s_IDSEL_DocumentoDelimitado = 20017
            }
        }
    }
}
