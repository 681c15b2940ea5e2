/*
 * Declares operations on CctBEDocumentoDesconto records using two key orders. Edita, Remove,
 * Existe and AdicionaLinha take Filial, TipoDoc, Serie, Numdoc, while the attribute methods take
 * TipoDoc, Numdoc, Filial, Serie. The string keys can therefore be swapped without a compile
 * error.
 */
using StdBE100;

namespace ICctBS100
{
    // Services of Descontos, implemented by CctBS100.CctBSDescontos.
    public interface ICctBSDescontos
    {
        StdBECampos DaValorAtributosLock(string TipoDoc, int Numdoc, string Filial, string Serie, params string[] Atributos);
        bool Remove(string Filial, string TipoDoc, string strSerie, int Numdoc, string StrAviso = "");
        CctBE100.CctBEDocumentoDesconto Edita(string Filial, string TipoDoc, string strSerie, int Numdoc);
        /// <summary>
        /// Unlike ICctBSAceites, ValidaRemocao here takes the whole document rather than its key.
        /// </summary>
        bool ValidaRemocao(CctBE100.CctBEDocumentoDesconto clsDocDesconto, ref string StrErro);
        void Actualiza(CctBE100.CctBEDocumentoDesconto DocDesconto, string StrAviso = "");
        bool ValidaActualizacao(CctBE100.CctBEDocumentoDesconto clsDocDesconto, ref string StrErro);
        bool Existe(string Filial, string TipoDoc, string strSerie, int Numdoc);
        CctBE100.CctBEDocumentoDesconto AdicionaLinha(CctBE100.CctBEDocumentoDesconto clsDocDesconto, string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, double ValorRecMLiq);
        /// <summary>
        /// Valor is object here, where ICctBSAceites uses dynamic.
        /// </summary>
        void ActualizaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo, object Valor);
        void ActualizaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, StdBECampos Atributos);
        StdBEDefCamposUtil DaDefCamposUtil();
        object DaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo);
    }
}
