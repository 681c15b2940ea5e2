// Stand-in for the ERP data service of the withholding summaries of pending items (table ResumoRetencao).
namespace ICctDS100
{
    using System.Data;
    using System.Linq;
    using CctBE100;

    public class CctDSResumoRetencoes : CctDSBase
    {
        public CctDSResumoRetencoes(ErpDS100.ErpDSO dso) : base(dso, "ResumoRetencao", "IdHistorico") { }

        public void Actualiza(CctBEResumoRetencao ObjResumoRetencao, string IdHistorico)
        {
            Insere(ObjResumoRetencao, Tabela, new System.Collections.Generic.Dictionary<string, object> { { "IdHistorico", IdHistorico } });
        }

        public void RemovePendente(string IdHistorico) { ApagaReg(Tabela, Chaves, IdHistorico); }

        private CctBEResumoRetencoes Colecao(DataTable dt)
        {
            var lista = new CctBEResumoRetencoes();
            foreach (var r in LeRegs<CctBEResumoRetencao>(dt, Tabela)) lista.Insere(r);
            return lista;
        }

        public CctBEResumoRetencoes ListaResumoRentencoesPendente(string IdHistorico) { return Colecao(Registos(Tabela, Chaves, new object[] { IdHistorico })); }

        // The pending item's withholdings of the given withholding types.
        public CctBEResumoRetencoes RentencoesEntidadeRetencaoPendente(string IdHistorico, string Estado, int[] TiposRetencao)
        {
            return Colecao(Consulta("SELECT * FROM ResumoRetencao WHERE IdHistorico = @p1 AND TipoRetencao IN (" + ListaIn(2, TiposRetencao.Length) + ") ORDER BY rowid",
                new object[] { IdHistorico }.Concat(TiposRetencao.Cast<object>()).ToArray()));
        }
    }
}
