/*
 * Declares reads and writes of Parametros. None of the methods takes a record key, so Edita,
 * Actualiza and the attribute methods act without one.
 */
namespace ICctBS100
{
    // Services of Parametros, implemented by CctBS100.CctBSParametros.
    public interface ICctBSParametros
    {
        CctBE100.CctBEParametros Edita();
        object DaValorAtributo(string Atributo);
        void Actualiza(CctBE100.CctBEParametros clsParametros);
        StdBE100.StdBECampos DaValorAtributos(params string[] Atributos);
        StdBE100.StdBEDefCamposUtil DaDefCamposUtil();
        void ActualizaValorAtributo(string Atributo, object Valor);
        void ActualizaValorAtributos(StdBE100.StdBECampos Atributos);
        object DaValorAtributoLock(string Atributo);
        /// <summary>
        /// Unlike DaValorAtributos, this method takes a plain string[], not params.
        /// </summary>
        StdBE100.StdBECampos DaValorAtributosLock(string[] Atributos);
    }
}
