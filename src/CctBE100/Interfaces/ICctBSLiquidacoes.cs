/*
 * Declares settlement lookups: whether a settlement exists, whether a pending item was generated
 * with one, which transfer number applies to a document, a single attribute value, and
 * CalculaMoedaDiferenteRef.
 */
namespace ICctBS100
{
    // Settlements, implemented by CctBS100.CctBSLiquidacoes.
    public interface ICctBSLiquidacoes
    {
        bool ExisteLiquidacao(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumTransferencia, int NumPrestacao);
        /// <summary>
        /// NumPrestacao comes before NumTransferencia here, the reverse of ExisteLiquidacao. Both
        /// are int, so a swapped call still compiles.
        /// </summary>
        bool PendenteGeradoComLiquidacao(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, int NumTransferencia, string TipoEntidade);
        int DaNumeroTransferencia(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, string TipoEntidade);
        object DaValorAtributo(string TipoDoc, int NumDoc, string Filial, string Serie, string Atributo);
        string CalculaMoedaDiferenteRef();
    }
}
