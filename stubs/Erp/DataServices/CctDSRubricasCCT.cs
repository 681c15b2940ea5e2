// Stand-in for the ERP data service of current-account headings (table RubricasCCT).
namespace ICctDS100
{
    using CctBE100;
    using StdBE100;

    public class CctDSRubricasCCT : CctDSBase
    {
        public CctDSRubricasCCT(ErpDS100.ErpDSO dso) : base(dso, "RubricasCCT", "Rubrica") { }

        public bool Existe(string Rubrica) { return Existe_(Rubrica); }
        public CctBERubricaCCT Edita(string Rubrica) { return Edita_<CctBERubricaCCT>(Rubrica); }
        public void Actualiza(CctBERubricaCCT clsRubrica) { Actualiza_(clsRubrica); }
        public void Remove(string Rubrica) { Remove_(Rubrica); }
        public object DaValorAtributo(string Rubrica, string Atributo) { return Valor_(Atributo, Rubrica); }
        /// <summary>
        /// This and DaValorAtributosLock read exactly like their plain forms and take no row lock,
        /// unlike the ERP, whose Lock reads lock the record for the running transaction.
        /// </summary>
        public object DaValorAtributoLock(string Rubrica, string Atributo) { return Valor_(Atributo, Rubrica); }
        public StdBECampos DaValorAtributos(string Rubrica, params string[] Atributos) { return Valores_(Atributos, Rubrica); }
        public StdBECampos DaValorAtributosLock(string Rubrica, params string[] Atributos) { return Valores_(Atributos, Rubrica); }
        public void ActualizaValorAtributo(string Rubrica, string Atributo, object Valor) { GravaValor_(Atributo, Valor, Rubrica); }
        public void ActualizaValorAtributos(string Rubrica, StdBECampos Atributos) { GravaValores_(Atributos, Rubrica); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }
    }
}
