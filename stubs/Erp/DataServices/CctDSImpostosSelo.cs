// Stand-in for the ERP data service of stamp duties per entity and account (table ImpostosSelo).
namespace ICctDS100
{
    using CctBE100;
    using StdBE100;

    public class CctDSImpostosSelo : CctDSBase
    {
        public CctDSImpostosSelo(ErpDS100.ErpDSO dso) : base(dso, "ImpostosSelo", "TipoEntidade, Entidade, ContaBancaria") { }

        public bool Existe(string TipoEntidade, string Entidade, string Conta) { return Existe_(TipoEntidade, Entidade, Conta); }
        public CctBEImpostoSelo Edita(string TipoEntidade, string Entidade, string Conta) { return Edita_<CctBEImpostoSelo>(TipoEntidade, Entidade, Conta); }
        public void Actualiza(CctBEImpostoSelo clsImpostoSelo) { Actualiza_(clsImpostoSelo); }
        public void Remove(string TipoEntidade, string Entidade, string Conta) { Remove_(TipoEntidade, Entidade, Conta); }
        public void RemoveImpostosSelo(string TipoEntidade, string Entidade, string Conta) { Remove_(TipoEntidade, Entidade, Conta); }
        public void RemoveImpostosSeloEntidade(string TipoEntidade, string Entidade) { ApagaReg(Tabela, Lista("TipoEntidade, Entidade"), TipoEntidade, Entidade); }
        public object DaValorAtributo(string TipoEntidade, string Entidade, string Conta, string Atributo) { return Valor_(Atributo, TipoEntidade, Entidade, Conta); }
        /// <summary>
        /// Takes no lock here, unlike the ERP service, which locks the record read.
        /// </summary>
        public object DaValorAtributoLock(string TipoEntidade, string Entidade, string Conta, string Atributo) { return Valor_(Atributo, TipoEntidade, Entidade, Conta); }
        public StdBECampos DaValorAtributos(string TipoEntidade, string Entidade, string Conta, params string[] Atributos) { return Valores_(Atributos, TipoEntidade, Entidade, Conta); }
        public StdBECampos DaValorAtributosLock(string TipoEntidade, string Entidade, string Conta, params string[] Atributos) { return Valores_(Atributos, TipoEntidade, Entidade, Conta); }
        public void ActualizaValorAtributo(string TipoEntidade, string Entidade, string Conta, string Atributo, object Valor) { GravaValor_(Atributo, Valor, TipoEntidade, Entidade, Conta); }
        public void ActualizaValorAtributos(string TipoEntidade, string Entidade, string Conta, StdBECampos Atributos) { GravaValores_(Atributos, TipoEntidade, Entidade, Conta); }
        public StdBEDefCamposUtil DaDefCamposUtil(string TipoEntidade) { return DefCamposUtil(Tabela); }

        public CctBEImpostosSelo ListaImpostosSelo(string TipoEntidade, string Entidade)
        {
            var lista = new CctBEImpostosSelo();
            foreach (var i in LeRegs<CctBEImpostoSelo>(Registos(Tabela, Lista("TipoEntidade, Entidade"), new object[] { TipoEntidade, Entidade }, "ContaBancaria"), Tabela)) lista.Insere(i);
            return lista;
        }
    }
}
