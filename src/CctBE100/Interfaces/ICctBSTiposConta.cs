/*
 * Declares the services of TiposConta, keyed by a TipoConta string, with a second level of states
 * keyed by TipoConta and Estado. The members ending in Estados read and write attributes of one
 * state, while the others act on the type itself. Edita returns a CctBETipoConta and
 * EditaTipoContaEstado returns a single CctBEEstadoConta.
 */
namespace ICctBS100
{
    // Services of TiposConta, implemented by CctBS100.CctBSTiposConta.
    public interface ICctBSTiposConta
    {
        object DaValorAtributoEstadosLock(string TipoConta, string Estado, string Atributo);
        object DaValorAtributoLock(string TipoConta, string Atributo);
        StdBE100.StdBECampos DaValorAtributosEstadosLock(string TipoConta, string Estado, params string[] Atributos);
        StdBE100.StdBECampos DaValorAtributosLock(string TipoConta, params string[] Atributos);
        bool Existe(string TipoConta);
        bool ExisteEstado(string TipoConta, string Estado);
        /// <summary>
        /// Two Actualiza overloads: this one passes strAvisos by ref, so the caller's variable can
        /// receive text; the next takes only the entity.
        /// </summary>
        void Actualiza(CctBE100.CctBETipoConta clsTipoConta, ref string strAvisos);
        void Actualiza(CctBE100.CctBETipoConta clsTipoConta);
        void Remove(string TipoConta);
        bool ValidaRemocao(string TipoConta, string StrErro);
        CctBE100.CctBETipoConta Edita(string TipoConta);
        CctBE100.CctBEEstadoConta EditaTipoContaEstado(string TipoConta, string Estado);
        string DaTipoTitulo(string TipoConta);
        void ActualizaValorAtributo(string TipoConta, string Atributo, object Valor);
        void ActualizaValorAtributos(string TipoConta, StdBE100.StdBECampos Atributos);
        StdBE100.StdBEDefCamposUtil DaDefCamposUtil();
        object DaValorAtributo(string TipoConta, string Atributo);
        StdBE100.StdBECampos DaValorAtributos(string TipoConta, params string[] Atributos);
        /// <summary>
        /// Same argument pattern as DaValorAtributo, with Estado inserted after TipoConta.
        /// </summary>
        object DaValorAtributoEstados(string TipoConta, string Estado, string Atributo);
        StdBE100.StdBECampos DaValorAtributosEstados(string TipoConta, string Estado, params string[] Atributos);
        void ActualizaValorAtributoEstados(string TipoConta, string Estado, string Atributo, object Valor);
        void ActualizaValorAtributosEstados(string TipoConta, string Estado, StdBE100.StdBECampos Atributos);
    }
}
