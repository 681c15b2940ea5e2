/*
 * Declares operations on CctBECategoriaItem records keyed by the single Categoria string. Remove
 * returns nothing, unlike the Remove of ICctBSAceites and ICctBSDescontos, which returns bool.
 * Both Valida methods report through a ref string that must be assigned before the call.
 */
namespace ICctBS100
{
    // Services of CategoriaItem, implemented by CctBS100.CctBSCategoriaItem.
    public interface ICctBSCategoriaItem
    {
        void Actualiza(CctBE100.CctBECategoriaItem objBE, string strAvisos = "");
        void ActualizaValorAtributo(string Categoria, string Atributo, System.Object Valor);
        void ActualizaValorAtributos(string Categoria, StdBE100.StdBECampos Atributos);
        StdBE100.StdBEDefCamposUtil DaDefCamposUtil();
        System.Object DaValorAtributo(string Categoria, string Atributo);
        System.Object DaValorAtributoLock(string Categoria, string Atributo);
        /// <summary>
        /// Atributos is params, so attribute names can be passed as separate arguments.
        /// </summary>
        StdBE100.StdBECampos DaValorAtributos(string Categoria, params string[] Atributos);
        StdBE100.StdBECampos DaValorAtributosLock(string Categoria, params string[] Atributos);
        CctBE100.CctBECategoriaItem Edita(string Categoria);
        bool Existe(string Categoria);
        void Remove(string Categoria);
        bool ValidaActualizacao(CctBE100.CctBECategoriaItem objBE, ref string ErroValidacao);
        bool ValidaRemocao(string Categoria, ref string ErroValidacao);
    }
}
