// Stand-in for the ERP data service of item categories (table CategoriaItem).
namespace ICctDS100
{
    using CctBE100;
    using StdBE100;

    public class CctDSCategoriaItem : CctDSBase
    {
        public CctDSCategoriaItem(ErpDS100.ErpDSO dso) : base(dso, "CategoriaItem", "Categoria") { }

        public bool Existe(string Categoria) { return Existe_(Categoria); }
        public CctBECategoriaItem Edita(string Categoria) { return Edita_<CctBECategoriaItem>(Categoria); }
        public void Actualiza(CctBECategoriaItem objBE) { Actualiza_(objBE); }
        public void Remove(string Categoria) { Remove_(Categoria); }
        public object DaValorAtributo(string Categoria, string Atributo) { return Valor_(Atributo, Categoria); }
        /// <summary>
        /// Takes no lock here, unlike the ERP service, which locks the record read.
        /// </summary>
        public object DaValorAtributoLock(string Categoria, string Atributo) { return Valor_(Atributo, Categoria); }
        public StdBECampos DaValorAtributos(string Categoria, params string[] Atributos) { return Valores_(Atributos, Categoria); }
        public StdBECampos DaValorAtributosLock(string Categoria, params string[] Atributos) { return Valores_(Atributos, Categoria); }
        public void ActualizaValorAtributo(string Categoria, string Atributo, object Valor) { GravaValor_(Atributo, Valor, Categoria); }
        public void ActualizaValorAtributos(string Categoria, StdBECampos Atributos) { GravaValores_(Atributos, Categoria); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }
    }
}
