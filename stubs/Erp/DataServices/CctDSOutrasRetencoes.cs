// Stand-in for the ERP data service of other withholdings per entity (table OutrasRetencoes).
namespace ICctDS100
{
    using BasBE100;
    using StdBE100;

    public class CctDSOutrasRetencoes : CctDSBase
    {
        public CctDSOutrasRetencoes(ErpDS100.ErpDSO dso) : base(dso, "OutrasRetencoes", "TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao") { }

        public bool Existe(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao) { return Existe_(TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao); }
        public BasBEOutraRetencao Edita(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao) { return Edita_<BasBEOutraRetencao>(TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao); }
        public void Actualiza(BasBEOutraRetencao ObjEntidadeRetencao) { Actualiza_(ObjEntidadeRetencao); }
        public void Remove(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao) { Remove_(TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao); }
        public void RemoveEntidade(string TipoEntidade, string Entidade) { ApagaReg(Tabela, Lista("TipoEntidade, Entidade"), TipoEntidade, Entidade); }
        public object DaValorAtributo(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, string Atributo) { return Valor_(Atributo, TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao); }
        public object DaValorAtributoLock(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, string Atributo) { return Valor_(Atributo, TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao); }
        public StdBECampos DaValorAtributos(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, params string[] Atributos) { return Valores_(Atributos, TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao); }
        public StdBECampos DaValorAtributosLock(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, params string[] Atributos) { return Valores_(Atributos, TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao); }
        public void ActualizaValorAtributo(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, string Atributo, object Valor) { GravaValor_(Atributo, Valor, TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao); }
        public void ActualizaValorAtributos(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, StdBECampos Atributos) { GravaValores_(Atributos, TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }
        public StdBECampos DaCamposUtil() { return CamposUtil(Tabela); }

        public BasBEOutrasRetencoes ListaOutrasRetencoesEntidade(string TipoEntidade, string Entidade)
        {
            return Colecao(Registos(Tabela, Lista("TipoEntidade, Entidade"), new object[] { TipoEntidade, Entidade }));
        }

        // The withholdings whose withholding entity appears in the withholding summaries of the work's documents of that kind.
        public BasBEOutrasRetencoes ListaRetencoesObra(string IdObra, string TipoAuto)
        {
            return Colecao(Consulta("SELECT o.* FROM OutrasRetencoes o WHERE EXISTS (SELECT 1 FROM ResumoRetencao r WHERE r.ObraId = @p1 AND r.TipoAuto = @p2 AND r.TipoEntidadeRetencao = o.TipoEntidadeRetencao AND r.EntidadeRetencao = o.EntidadeRetencao) ORDER BY o.rowid", IdObra, TipoAuto));
        }

        private BasBEOutrasRetencoes Colecao(System.Data.DataTable dt)
        {
            var lista = new BasBEOutrasRetencoes();
            foreach (var r in LeRegs<BasBEOutraRetencao>(dt, Tabela)) lista.Insere(r);
            return lista;
        }
    }
}
