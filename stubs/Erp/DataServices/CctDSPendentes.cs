// Stand-in for the ERP data service of the current account's pending items (Pendentes, with LinhasPendentes and ResumoRetencao).
namespace ICctDS100
{
    using System.Data;
    using CctBE100;
    using StdBE100;

    public class CctDSPendentes : CctDSBase
    {
        private static readonly string[] ChavesEstado = Lista("Filial, Modulo, TipoDoc, Serie, NumDocInt, Estado, NumTransferencia, NumPrestacao");
        private static readonly string[] ChavesValor = Lista("Modulo, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, Estado, NumTransferencia");
        private static readonly string[] ChaveID = { "IdHistorico" };

        public CctDSPendentes(ErpDS100.ErpDSO dso) : base(dso, "Pendentes", "Filial, Modulo, TipoDoc, Serie, NumDocInt, NumPrestacao, NumTransferencia")
        {
            DefLinhas = new[] { new Linhas("Linhas", "LinhasPendentes", "IdHistorico=IDHistorico"), new Linhas("Retencoes", "ResumoRetencao", "IdHistorico=IDHistorico") };
        }

        public bool Existe(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, int NumTransferencia) { return Existe_(Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao, NumTransferencia); }
        public CctBEPendente Edita(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, int NumTransferencia) { return Edita_<CctBEPendente>(Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao, NumTransferencia); }
        public CctBEPendente EditaID(string IdHistorico) { return LeReg<CctBEPendente>(Tabela, ChaveID, IdHistorico); }
        public CctBEPendente EditaPendenteEstado(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string Estado, int NumTransferencia, int NumPrestacao) { return LeReg<CctBEPendente>(Tabela, ChavesEstado, Filial, Modulo, TipoDoc, Serie, NumDoc, Estado, NumTransferencia, NumPrestacao); }
        public CctBEPendente EditaPendenteEstadoID(string IdHistorico, string Estado) { return LeReg<CctBEPendente>(Tabela, Lista("IdHistorico, Estado"), IdHistorico, Estado); }
        public void Actualiza(CctBEPendente Pendente) { GravaEntidade(Pendente, Tabela, ChavesEstado, DefLinhas); }
        public void Remove(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string Estado, int NumTransferencia, int NumPrestacao) { ApagaReg(Tabela, ChavesEstado, Filial, Modulo, TipoDoc, Serie, NumDoc, Estado, NumTransferencia, NumPrestacao); }
        public StdBECampos DaValorAtributos(string Modulo, string TipoDoc, int NumDoc, int NumPrestacao, string Serie, string Filial, string Estado, int NumTransferencia, params string[] Atributos) { return ValoresReg(Tabela, ChavesValor, new object[] { Modulo, TipoDoc, NumDoc, NumPrestacao, Serie, Filial, Estado, NumTransferencia }, Atributos); }
        public void ActualizaValorAtributos(string Modulo, string TipoDoc, int NumDoc, int NumPrestacao, string Serie, string Filial, string Estado, int NumTransferencia, StdBECampos Atributos) { GravaValores(Tabela, ChavesValor, new object[] { Modulo, TipoDoc, NumDoc, NumPrestacao, Serie, Filial, Estado, NumTransferencia }, Atributos); }
        public void ActualizaValorAtributosID(string IdHistorico, string Estado, StdBECampos Atributos) { GravaValores(Tabela, Lista("IdHistorico, Estado"), new object[] { IdHistorico, Estado }, Atributos); }

        private CctBEPendentes Colecao(DataTable dt)
        {
            var lista = new CctBEPendentes();
            foreach (DataRow r in dt.Rows) lista.Insere(Carrega<CctBEPendente>(Tabela, r, DefLinhas));
            return lista;
        }

        // The document's pending items (only those with a value still pending, when asked).
        public CctBEPendentes EditaPendentesDoc(string Modulo, string TipoDoc, int NumDoc, string Serie, string Filial, bool SoPendentes)
        {
            return Colecao(Consulta("SELECT * FROM Pendentes WHERE Modulo = @p1 AND TipoDoc = @p2 AND NumDocInt = @p3 AND Serie = @p4 AND Filial = @p5 AND (@p6 = 0 OR IFNULL(ValorPendente, 0) <> 0) ORDER BY NumPrestacao, NumTransferencia, rowid",
                Modulo, TipoDoc, NumDoc, Serie, Filial, SoPendentes ? 1 : 0));
        }

        public CctBEPendentes EditaPendentesContratoFactoring(string Contrato)
        {
            return Colecao(Registos(Tabela, new[] { "ContratoFactoring" }, new object[] { Contrato }));
        }

        public CctBELinhasPendente EditaLinhasPendentes(string IdHistorico)
        {
            var linhas = new CctBELinhasPendente();
            foreach (var l in LeRegs<CctBELinhaPendente>(Registos("LinhasPendentes", ChaveID, new object[] { IdHistorico }), "LinhasPendentes")) linhas.Insere(l);
            return linhas;
        }
    }
}
