/*
 * Declares the services of TabDescritivosCC, keyed by a Descritivo string: reads of one attribute
 * or of several into StdBECampos, existence and description lookups, and the edit, validate,
 * update and remove cycle on CctBETabDescritivosCC.
 */
using StdBE100;
using CctBE100;

namespace ICctBS100
{
    // Services of TabDescritivosCC, implemented by CctBS100.CctBSTabDescritivosCC.
    public interface ICctBSTabDescritivosCC
    {
        object DaValorAtributoLock(string Descritivo, string Atributo);
        StdBECampos DaValorAtributosLock(string Descritivo, params string[] Atributos);
        bool Existe(string Descritivo);
        string DaDescricao(string Descritivo);
        /// <summary>
        /// strAvisos defaults to an empty string, so callers may omit it.
        /// </summary>
        void Actualiza(CctBETabDescritivosCC clsDescritivo, string strAvisos = "");
        bool ValidaActualizacao(CctBETabDescritivosCC clsDescritivo, ref string StrErro);
        CctBETabDescritivosCC Edita(string Descritivo);
        void Remove(string Descritivo);
        bool ValidaRemocao(string Descritivo, string StrErro);
        void ActualizaValorAtributo(string Descritivo, string Atributo, object Valor);
        void ActualizaValorAtributos(string Descritivo, StdBECampos Atributos);
        StdBEDefCamposUtil DaDefCamposUtil();
        object DaValorAtributo(string Descritivo, string Atributo);
        StdBECampos DaValorAtributos(string Descritivo, params string[] Atributos);
    }
}
