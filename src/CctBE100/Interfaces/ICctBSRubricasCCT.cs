/*
 * Declares the services for CctBERubricaCCT records, keyed by the string Rubrica: edit, save,
 * remove, existence checks, description lookup, and single or grouped attribute reads and writes,
 * each with a Lock variant taking the same key.
 */
using StdBE100;

namespace ICctBS100
{
    // Services of RubricasCCT, implemented by CctBS100.CctBSRubricasCCT.
    public interface ICctBSRubricasCCT
    {
        /// <summary>
        /// strAvisos defaults to an empty string.
        /// </summary>
        void Actualiza(CctBE100.CctBERubricaCCT clsRubrica, string strAvisos = "");
        object DaValorAtributoLock(string Rubrica, string Atributo);
        StdBECampos DaValorAtributosLock(string Rubrica, params string[] Atributos);
        CctBE100.CctBERubricaCCT Edita(string Rubrica);
        bool Existe(string Rubrica);
        /// <summary>
        /// Returns the description as a string for a single Rubrica.
        /// </summary>
        string DaDescricao(string Rubrica);
        void Remove(string Rubrica);
        bool ValidaRemocao(string Rubrica, string StrErro);
        void ActualizaValorAtributo(string Rubrica, string Atributo, object Valor);
        void ActualizaValorAtributos(string Rubrica, StdBECampos Atributos);
        StdBEDefCamposUtil DaDefCamposUtil();
        object DaValorAtributo(string Rubrica, string Atributo);
        StdBECampos DaValorAtributos(string Rubrica, params string[] Atributos);
    }
}
