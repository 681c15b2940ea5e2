// Stand-in for the ERP data service of the module's parameters (one-row table ParametrosCCT).
namespace ICctDS100
{
    using CctBE100;
    using StdBE100;

    public class CctDSParametros : CctDSBase
    {
        public CctDSParametros(ErpDS100.ErpDSO dso) : base(dso, "ParametrosCCT", "") { }

        public CctBEParametros Edita() { return Edita_<CctBEParametros>(); }
        public void Actualiza(CctBEParametros clsParametros) { Actualiza_(clsParametros); }
        public object DaValorAtributo(string Atributo) { return Valor_(Atributo); }
        public object DaValorAtributoLock(string Atributo) { return Valor_(Atributo); }
        public StdBECampos DaValorAtributos(params string[] Atributos) { return Valores_(Atributos); }
        public StdBECampos DaValorAtributosLock(params string[] Atributos) { return Valores_(Atributos); }
        public void ActualizaValorAtributo(string Atributo, object Valor) { GravaValor_(Atributo, Valor); }
        public void ActualizaValorAtributos(StdBECampos Atributos) { GravaValores_(Atributos); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }
    }
}
