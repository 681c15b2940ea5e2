namespace CctBS100
{
    using System;

    /// <summary>
    /// Settlements (tables CabLiq and LinhasLiq) as the other services ask about them; the rows are
    /// read through the data service DSO.PagamentosRecebimentos.Liquidacoes.
    /// </summary>
    public class CctBSLiquidacoes : CctBSBaseService, ICctBS100.ICctBSLiquidacoes
    {
        private ErpBS100.ErpBusiness m_objErpBSO = null;

        internal CctBSLiquidacoes()
        {
        }

        internal ErpBS100.ErpBusiness ErpBSO
        {
            set
            {
                m_objErpBSO = value;
            }
        }

        /// <summary>
        /// True when a settlement (a cancelled one too) has a line on that instalment of the document.
        /// </summary>
        public bool ExisteLiquidacao(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumTransferencia, int NumPrestacao)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Liquidacoes.ExisteLiquidacao(Filial, Modulo, TipoDoc, Serie, NumDoc, NumTransferencia, NumPrestacao);
        }

        /// <summary>
        /// The next transfer number of the instalment: one more than the highest it has.
        /// </summary>
        public int DaNumeroTransferencia(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, string TipoEntidade)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Liquidacoes.DaUltimoNumeroTransferencia(Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao) + 1;
        }

        /// <summary>
        /// A field of the settlement document (CabLiq).
        /// </summary>
        public object DaValorAtributo(string TipoDoc, int NumDoc, string Filial, string Serie, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Liquidacoes.DaValorAtributo(TipoDoc, NumDoc, Filial, Serie, Atributo);
        }

        /// <summary>
        /// True when a settlement (a cancelled one too) has a line on that pending item.
        /// </summary>
        public bool PendenteGeradoComLiquidacao(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, int NumTransferencia, string TipoEntidade)
        {
            return ExisteLiquidacao(Filial, Modulo, TipoDoc, Serie, NumDoc, NumTransferencia, NumPrestacao);
        }

        /// <summary>
        /// The currency whose rates are those of the settlement document: the base currency.
        /// </summary>
        public string CalculaMoedaDiferenteRef()
        {
            return m_objErpBSO.Contexto.MoedaBase;
        }
    }
}
