/*
 * Declares the services for Mandatos, each keyed by the string strMandato: edit, save, remove,
 * attribute reads and writes, history queries and state changes. Types are written fully qualified
 * because the file has no using directives.
 */
namespace ICctBS100
{
    // Services of Mandatos, implemented by CctBS100.CctBSMandatos.
    public interface ICctBSMandatos
    {
        void Actualiza(CctBE100.CctBEMandato objBE);
        bool AnulaHistoricoMandato(string IdRemessa);
        StdBE100.StdBEDefCamposUtil DaDefCamposUtil();
        /// <summary>
        /// strCamposSelect defaults to "*". DaHistoricoDt takes the same arguments but returns a
        /// DataTable instead of a StdBELista.
        /// </summary>
        StdBE100.StdBELista DaHistorico(string strMandato, string strCamposSelect = "*");
        System.Data.DataTable DaHistoricoDt(string strMandato, string strCamposSelect = "*");
        object DaValorAtributoLock(string strMandato, string strAtributo);
        StdBE100.StdBECampos DaValorAtributosLock(string strMandato, params string[] Atributos);
        CctBE100.CctBEMandato Edita(string strMandato);
        bool Existe(string strMandato);
        object DaValorAtributo(string strMandato, string strAtributo);
        StdBE100.StdBECampos DaValorAtributos(string strMandato, params string[] Atributos);
        /// <summary>
        /// strRemessa and strNovoEstado default to empty strings, so a call may pass only
        /// strMandato and strIdRemessa.
        /// </summary>
        bool ProcessaAlteracaoEstado(string strMandato, string strIdRemessa, string strRemessa = "", string strNovoEstado = "");
        bool RegistaAlteracaoEstado(string strMandato, string strEstado);
        void Remove(string strMandato);
        void ActualizaValorAtributo(string strMandato, string strAtributo, object varValor);
        void ActualizaValorAtributos(string strMandato, StdBE100.StdBECampos Atributos);
    }
}
