// Stand-in for the ERP data service of current-account descriptions (table DescritivosCC).
namespace ICctDS100
{
    using CctBE100;
    using StdBE100;

    public class CctDSTabDescritivosCC : CctDSBase
    {
        public CctDSTabDescritivosCC(ErpDS100.ErpDSO dso) : base(dso, "DescritivosCC", "Descricao") { }

        public bool Existe(string Descritivo) { return Existe_(Descritivo); }
        public CctBETabDescritivosCC Edita(string Descritivo) { return Edita_<CctBETabDescritivosCC>(Descritivo); }
        public void Actualiza(CctBETabDescritivosCC clsDescritivo) { Actualiza_(clsDescritivo); }
        public void Remove(string Descritivo) { Remove_(Descritivo); }
        public object DaValorAtributo(string Descritivo, string Atributo) { return Valor_(Atributo, Descritivo); }
        /// <summary>
        /// This and DaValorAtributosLock read exactly like their plain forms and take no row lock,
        /// unlike the ERP, whose Lock reads lock the record for the running transaction.
        /// </summary>
        public object DaValorAtributoLock(string Descritivo, string Atributo) { return Valor_(Atributo, Descritivo); }
        public StdBECampos DaValorAtributos(string Descritivo, params string[] Atributos) { return Valores_(Atributos, Descritivo); }
        public StdBECampos DaValorAtributosLock(string Descritivo, params string[] Atributos) { return Valores_(Atributos, Descritivo); }
        public void ActualizaValorAtributo(string Descritivo, string Atributo, object Valor) { GravaValor_(Atributo, Valor, Descritivo); }
        public void ActualizaValorAtributos(string Descritivo, StdBECampos Atributos) { GravaValores_(Atributos, Descritivo); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }
    }
}
