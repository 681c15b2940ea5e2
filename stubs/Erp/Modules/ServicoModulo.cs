// Stand-in for the other ERP modules' data access: the same property <-> column mapping as the module's data services (CctDSBase), keys given as "Col1,Col2".
namespace ModulosBS100
{
    using System.Linq;
    using StdBE100;

    public abstract class ServicoModulo : ICctDS100.CctDSBase
    {
        protected ServicoModulo(ErpDS100.ErpDSO dso) : base(dso, null, "") { }

        protected bool ExisteReg(string tabela, string chaves, params object[] valores) { return ExisteReg(tabela, Lista(chaves), valores); }

        protected int ApagaReg(string tabela, string chaves, params object[] valores) { return ApagaReg(tabela, Lista(chaves), valores); }

        // One column of the row with these key values (null when there is no such row).
        protected object ValorReg(string tabela, string chaves, object[] valores, string atributo) { return ValorReg(tabela, Lista(chaves), valores, atributo); }

        // Several columns of the row with these key values (null when there is no such row).
        protected StdBECampos ValoresReg(string tabela, string chaves, object[] valores, string[] atributos) { return ValoresReg(tabela, Lista(chaves), valores, atributos); }

        protected void GravaValor(string tabela, string chaves, object[] valores, string atributo, object valor) { GravaValor(tabela, Lista(chaves), valores, atributo, valor); }

        protected void GravaValores(string tabela, string chaves, object[] valores, StdBECampos campos) { GravaValores(tabela, Lista(chaves), valores, campos); }

        // The entity in the row with these key values (null when there is none).
        protected T LeReg<T>(string tabela, string chaves, params object[] valores) where T : new() { return LeReg<T>(tabela, Lista(chaves), valores); }

        // Writes the entity's properties that are columns of the table: updates the row with its key values, or inserts it.
        protected void GravaReg(string tabela, string chaves, object entidade) { GravaEntidade(entidade, tabela, Lista(chaves)); }

        // A sales or purchase document's withholdings (Retencoes) as handed: their totals on the document, and on each history record of the
        // document its summary rows, its values and those of its pending item (pending = total).
        protected void GravaRetencoes(string tabela, string modulo, string id, object retencoes)
        {
            var resumo = (CctBE100.CctBEResumoRetencoes)retencoes;
            double ret = resumo.Where(r => r.TipoRetencao != 2).Sum(r => r.Valor), gar = resumo.Where(r => r.TipoRetencao == 2).Sum(r => r.Valor);
            Executa("UPDATE [" + tabela + "] SET TotalRetencao = @p1, TotalRetencaoGarantia = @p2 WHERE ID = @p3", ret, gar, id);
            foreach (System.Data.DataRow h in Consulta("SELECT Id FROM Historico WHERE Modulo = @p1 AND IdDoc = @p2", modulo, id).Rows)
            {
                ApagaReg("ResumoRetencao", "IdHistorico", h[0]);
                foreach (var r in resumo) Insere(r, "ResumoRetencao", new System.Collections.Generic.Dictionary<string, object> { { "IdHistorico", h[0] } });
                Executa("UPDATE Historico SET ValorRetencao = @p1, ValorRetencaoGarantia = @p2 WHERE Id = @p3", ret, gar, h[0]);
                Executa("UPDATE Pendentes SET ValorRetencao = @p1, ValorRetencaoPendente = @p1, ValorRetencaoGarantia = @p2, ValorRetencaoGarantiaPendente = @p2 WHERE IdHistorico = @p3", ret, gar, h[0]);
            }
        }
    }
}
