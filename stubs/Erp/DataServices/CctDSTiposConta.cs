// Stand-in for the ERP data service of account types (table TiposConta) and their states (EstadosConta).
namespace ICctDS100
{
    using CctBE100;
    using StdBE100;

    public class CctDSTiposConta : CctDSBase
    {
        private static readonly string[] ChavesEstado = { "TipoConta", "Estado" };

        public CctDSTiposConta(ErpDS100.ErpDSO dso) : base(dso, "TiposConta", "Conta")
        {
            DefLinhas = new[] { new Linhas("EstadosConta", "EstadosConta", "TipoConta=Conta") };
        }

        public bool Existe(string TipoConta) { return Existe_(TipoConta); }
        public CctBETipoConta Edita(string TipoConta) { return Edita_<CctBETipoConta>(TipoConta); }
        public void Actualiza(CctBETipoConta clsTipoConta) { Actualiza_(clsTipoConta); }
        public void Remove(string TipoConta) { Remove_(TipoConta); }
        public object DaValorAtributo(string TipoConta, string Atributo) { return Valor_(Atributo, TipoConta); }
        /// <summary>
        /// Here the Lock reads, including those on EstadosConta, work exactly like their plain
        /// forms and take no row lock, unlike the ERP, whose Lock reads lock the record for the
        /// running transaction.
        /// </summary>
        public object DaValorAtributoLock(string TipoConta, string Atributo) { return Valor_(Atributo, TipoConta); }
        public StdBECampos DaValorAtributos(string TipoConta, params string[] Atributos) { return Valores_(Atributos, TipoConta); }
        public StdBECampos DaValorAtributosLock(string TipoConta, params string[] Atributos) { return Valores_(Atributos, TipoConta); }
        public void ActualizaValorAtributo(string TipoConta, string Atributo, object Valor) { GravaValor_(Atributo, Valor, TipoConta); }
        public void ActualizaValorAtributos(string TipoConta, StdBECampos Atributos) { GravaValores_(Atributos, TipoConta); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }

        public bool ExisteEstado(string TipoConta, string Estado) { return ExisteReg("EstadosConta", ChavesEstado, TipoConta, Estado); }
        public CctBEEstadoConta EditaTipoContaEstado(string TipoConta, string Estado) { return LeReg<CctBEEstadoConta>("EstadosConta", ChavesEstado, TipoConta, Estado); }
        public object DaValorAtributoEstados(string TipoConta, string Estado, string Atributo) { return ValorReg("EstadosConta", ChavesEstado, new object[] { TipoConta, Estado }, Atributo); }
        public object DaValorAtributoEstadosLock(string TipoConta, string Estado, string Atributo) { return DaValorAtributoEstados(TipoConta, Estado, Atributo); }
        public StdBECampos DaValorAtributosEstados(string TipoConta, string Estado, params string[] Atributos) { return ValoresReg("EstadosConta", ChavesEstado, new object[] { TipoConta, Estado }, Atributos); }
        public StdBECampos DaValorAtributosEstadosLock(string TipoConta, string Estado, params string[] Atributos) { return DaValorAtributosEstados(TipoConta, Estado, Atributos); }
        public void ActualizaValorAtributoEstados(string TipoConta, string Estado, string Atributo, object Valor) { GravaValor("EstadosConta", ChavesEstado, new object[] { TipoConta, Estado }, Atributo, Valor); }
        public void ActualizaValorAtributosEstados(string TipoConta, string Estado, StdBECampos Atributos) { GravaValores("EstadosConta", ChavesEstado, new object[] { TipoConta, Estado }, Atributos); }

        // Removes all the states of the type (the callers name no single state).
        public void RemoveEstados(string TipoConta, string Estado)
        {
            ApagaReg("EstadosConta", new[] { "TipoConta" }, TipoConta);
        }
    }
}
