/*
 * Declares the operations on CctBEDocumentoAceite records, keyed by Filial, TipoDoc, Serie and
 * Numdoc in that order. Each Valida method returns a bool and passes its message back through a
 * ref string, which the caller must assign before the call.
 */
namespace ICctBS100
{
    // Services of Aceites, implemented by CctBS100.CctBSAceites.
    public interface ICctBSAceites
    {
        /// <summary>
        /// StrAviso is optional and defaults to an empty string, as on Actualiza.
        /// </summary>
        bool Remove(string Filial, string TipoDoc, string strSerie, int Numdoc, string StrAviso = "");
        CctBE100.CctBEDocumentoAceite Edita(string Filial, string TipoDoc, string strSerie, int Numdoc);
        bool ValidaRemocao(string Filial, string TipoDoc, string Serie, int Numdoc, ref string StrErro);
        void Actualiza(CctBE100.CctBEDocumentoAceite DocAceite, string StrAviso = "");
        bool ValidaActualizacao(CctBE100.CctBEDocumentoAceite clsDocAceite, ref string StrErro);
        bool Existe(string Filial, string TipoDoc, string strSerie, int Numdoc);
        CctBE100.CctBEDocumentoAceite AdicionaLinha(CctBE100.CctBEDocumentoAceite clsDocAceite, string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, double ValorRecMLiq);
        /// <summary>
        /// Valor here is dynamic, as are the results of DaValorAtributo and DaValorAtributoLock, so
        /// member access on them is bound at run time. The plural attribute methods use StdBECampos
        /// instead.
        /// </summary>
        void ActualizaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo, dynamic Valor);
        void ActualizaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, StdBE100.StdBECampos Atributos);
        StdBE100.StdBEDefCamposUtil DaDefCamposUtil();
        dynamic DaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo);
        StdBE100.StdBECampos DaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos);
        dynamic DaValorAtributoLock(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo);
    }
}
