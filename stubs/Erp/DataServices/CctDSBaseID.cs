// Stand-in for the ERP's generic data-service calls by a record's Id, for the module's tables that carry one (column Id).
namespace ICctDS100
{
    using StdBE100;

    public abstract class CctDSBaseID : CctDSBase
    {
        protected static readonly string[] ChaveID = { "Id" };

        protected CctDSBaseID(ErpDS100.ErpDSO dso, string tabela, string chaves) : base(dso, tabela, chaves) { }

        public object DaValorAtributoID(string Id, string Atributo) { return ValorReg(Tabela, ChaveID, new object[] { Id }, Atributo); }
        public object DaValorAtributoIDLock(string Id, string Atributo) { return DaValorAtributoID(Id, Atributo); }
        public StdBECampos DaValorAtributosID(string Id, params string[] Atributos) { return ValoresReg(Tabela, ChaveID, new object[] { Id }, Atributos); }
        public StdBECampos DaValorAtributosIDLock(string Id, params string[] Atributos) { return DaValorAtributosID(Id, Atributos); }
        public void ActualizaValorAtributoID(string Id, string Atributo, object Valor) { GravaValor(Tabela, ChaveID, new object[] { Id }, Atributo, Valor); }
        public void ActualizaValorAtributosID(string Id, StdBECampos Atributos) { GravaValores(Tabela, ChaveID, new object[] { Id }, Atributos); }
    }
}
