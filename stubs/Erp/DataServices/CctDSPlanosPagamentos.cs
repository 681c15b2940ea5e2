// Stand-in for the ERP data service of payment plans (CabecPlanosPagamentos, DocsPlanosPagamentos, LinhasPlanosPagamentos, PendentesPlanosPagamentos).
namespace ICctDS100
{
    using System;
    using CctBE100;
    using StdBE100;

    public class CctDSPlanosPagamentos : CctDSBaseID
    {
        private static readonly string[] ChavesLinha = { "IdPlano", "NumPagamento" };
        private static readonly string[] ChavesPendente = Lista("IdPlano, NumPagamento, IdDocumento, NumPrestacao, NumTransferencia");
        private static readonly string[] ChavesDoc = Lista("IdPlano, IdDocumento, NumPrestacao, NumTransferencia");
        private const string DocsPlanos = " FROM DocsPlanosPagamentos d INNER JOIN CabecPlanosPagamentos c ON c.Id = d.IdPlano WHERE d.Filial = @p1 AND d.Modulo = @p2 AND d.TipoDoc = @p3 AND d.Serie = @p4 AND d.NumDoc = @p5";

        public CctDSPlanosPagamentos(ErpDS100.ErpDSO dso) : base(dso, "CabecPlanosPagamentos", "NumPlano")
        {
            DefLinhas = new[]
            {
                new Linhas("Documentos", "DocsPlanosPagamentos", "IdPlano=Id"),
                new Linhas("Linhas", "LinhasPlanosPagamentos", "IdPlano=Id", "", new Linhas("Pendentes", "PendentesPlanosPagamentos", "IdPlano=IdPlano, NumPagamento=NumPagamento"))
            };
        }

        // A plan is given by its number (int) or by its Id (string).
        private string[] ChavePlano(object plano) { return plano is string ? ChaveID : Chaves; }

        public bool Existe(int NumPlano) { return Existe_(NumPlano); }
        public bool ExisteId(string IdPlano) { return ExisteReg(Tabela, ChaveID, IdPlano); }
        public CctBEPlanoPagamentos Edita(int NumPlano) { return Edita_<CctBEPlanoPagamentos>(NumPlano); }
        public CctBEPlanoPagamentos EditaId(string IdPlano) { return LeReg<CctBEPlanoPagamentos>(Tabela, ChaveID, IdPlano); }
        public void Actualiza(CctBEPlanoPagamentos BEPlanoPagamentos) { GravaEntidade(BEPlanoPagamentos, Tabela, ChaveID, DefLinhas); }

        public object DaValorAtributo(int NumPlano, string Atributo) { return Valor_(Atributo, NumPlano); }
        public object DaValorAtributoLock(int NumPlano, string Atributo) { return Valor_(Atributo, NumPlano); }
        public StdBECampos DaValorAtributos(int NumPlano, params string[] Atributos) { return Valores_(Atributos, NumPlano); }
        public StdBECampos DaValorAtributosLock(int NumPlano, params string[] Atributos) { return Valores_(Atributos, NumPlano); }
        public void ActualizaValorAtributo(int NumPlano, string Atributo, object Valor) { GravaValor_(Atributo, Valor, NumPlano); }
        public void ActualizaValorAtributos(object Plano, StdBECampos Atributos) { GravaValores(Tabela, ChavePlano(Plano), new[] { Plano }, Atributos); }

        public void ActualizaValorAtributoIDDoc(string IdPlano, string IDDocumento, int NumPrestacao, int NumTransferencia, string Atributo, object Valor) { GravaValor("DocsPlanosPagamentos", ChavesDoc, new object[] { IdPlano, IDDocumento, NumPrestacao, NumTransferencia }, Atributo, Valor); }
        public void ActualizaValorAtributoIDLinha(string IdPlano, int NumPagamento, string Atributo, object Valor) { GravaValor("LinhasPlanosPagamentos", ChavesLinha, new object[] { IdPlano, NumPagamento }, Atributo, Valor); }
        public void ActualizaValorAtributosIDLinha(string IdPlano, int NumPagamento, StdBECampos Atributos) { GravaValores("LinhasPlanosPagamentos", ChavesLinha, new object[] { IdPlano, NumPagamento }, Atributos); }
        public void ActualizaValorAtributoIDPendente(string IdPlano, int NumPagamento, string IDDocumento, int NumPrestacao, int NumTransferencia, string Atributo, object Valor) { GravaValor("PendentesPlanosPagamentos", ChavesPendente, new object[] { IdPlano, NumPagamento, IDDocumento, NumPrestacao, NumTransferencia }, Atributo, Valor); }

        // The pending value recorded on the plan's item for the document instalment.
        public void ActualizaValorPendenteDocPlano(string IdDocumento, string IdPlanoPagamento, int NumTransferencia, int NumPrestacao, double ValorPendente)
        {
            GravaValor("PendentesPlanosPagamentos", ChavesDoc, new object[] { IdPlanoPagamento, IdDocumento, NumPrestacao, NumTransferencia }, "ValorPendente", ValorPendente);
        }

        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }
        public StdBEDefCamposUtil DaDefCamposUtilLinhas() { return DefCamposUtil("LinhasPlanosPagamentos"); }
        public StdBEDefCamposUtil DaDefCamposUtilPendentes() { return DefCamposUtil("PendentesPlanosPagamentos"); }

        // Removes the plan with its documents, lines and their pending items, or only marks it cancelled.
        public void RemoveID(string IdPlano, bool CancelarPlano)
        {
            if (CancelarPlano) GravaValor(Tabela, ChaveID, new object[] { IdPlano }, "Cancelado", true);
            else RemoveReg(Tabela, ChaveID, IdPlano);
        }

        public int DaProximoNumPlano() { return Convert.ToInt32(Escalar("SELECT IFNULL(MAX(NumPlano), 0) + 1 FROM CabecPlanosPagamentos")); }

        // Number of the latest plan (not cancelled, unless asked) holding the document instalment; -1 when none.
        public int DaPlanoPagamentosDoc(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, bool CarregarPlanoCancelado = false)
        {
            return Convert.ToInt32(Escalar("SELECT c.NumPlano" + DocsPlanos + " AND d.NumPrestacao = @p6 AND (@p7 = 1 OR IFNULL(c.Cancelado, 0) = 0) ORDER BY c.NumPlano DESC LIMIT 1",
                Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao, CarregarPlanoCancelado ? 1 : 0) ?? -1);
        }

        // Number of the processed (no longer unassociated) plan holding the document; -1 when none.
        public int DaNumPlanoPagamentosProcessadoDoc(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc)
        {
            return Convert.ToInt32(Escalar("SELECT c.NumPlano" + DocsPlanos + " AND c.Estado <> @p6 AND IFNULL(c.Cancelado, 0) = 0 ORDER BY c.NumPlano DESC LIMIT 1",
                Filial, Modulo, TipoDoc, Serie, NumDoc, (int)CctBEPlanoPagamentos.EstadoPlanoPagamento.ePPNaoAssociado) ?? -1);
        }

        public bool ExistePlanoPagamentosDoc(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc)
        {
            return Escalar("SELECT 1" + DocsPlanos + " AND IFNULL(c.Cancelado, 0) = 0 LIMIT 1", Filial, Modulo, TipoDoc, Serie, Numdoc) != null;
        }

        public bool ExistePlanoPagamentosDocId(string IDDocumento)
        {
            return Escalar("SELECT 1 FROM DocsPlanosPagamentos d INNER JOIN CabecPlanosPagamentos c ON c.Id = d.IdPlano WHERE d.IdDocumento = @p1 AND IFNULL(c.Cancelado, 0) = 0 LIMIT 1", IDDocumento) != null;
        }

        // A plan (not cancelled) was made over documents of this one.
        public bool ExistePlanoPosterior(string IdPlano)
        {
            return Escalar("SELECT 1 FROM DocsPlanosPagamentos d INNER JOIN CabecPlanosPagamentos c ON c.Id = d.IdPlano WHERE d.IdPlanoAnt = @p1 AND c.Id <> @p1 AND IFNULL(c.Cancelado, 0) = 0 LIMIT 1", IdPlano) != null;
        }

        public double DaValorPendentePlanoPagamento(string IdPlanoPagamento)
        {
            return Convert.ToDouble(Escalar("SELECT IFNULL(SUM(ValorPendente), 0) FROM PendentesPlanosPagamentos WHERE IdPlano = @p1", IdPlanoPagamento));
        }

        public double DaValorLiquidadoPlanoPagamento(string IdPlanoPagamento)
        {
            return Convert.ToDouble(Escalar("SELECT IFNULL(SUM(ValorTotal - ValorPendente), 0) FROM PendentesPlanosPagamentos WHERE IdPlano = @p1", IdPlanoPagamento));
        }

        private const string PendenteGerado = "SELECT IFNULL(SUM(p.ValorPendente), 0) FROM PendentesPlanosPagamentos pp INNER JOIN Pendentes p ON p.IdHistorico = pp.IdHistorico WHERE pp.IdPlano = @p1 AND pp.IdDocumento = @p2 ";

        // What is still pending on the open item the plan generated for this document instalment.
        public double DaValorPendenteDocPlano(string IdDocumento, string IdPlanoPagamento, int NumTransferencia, int NumPrestacao)
        {
            return Convert.ToDouble(Escalar(PendenteGerado + "AND pp.NumPrestacao = @p3 AND pp.NumTransferencia = @p4", IdPlanoPagamento, IdDocumento, NumPrestacao, NumTransferencia));
        }

        // What is still pending on the open items the plan generated from the document instalment it took (its previous instalment/transfer numbers).
        public double DaValorPendenteDocPlanoAnterior(string IdDocumento, string IdPlanoPagamento, int NumTransferenciaAnterior, int NumPrestacaoAnterior)
        {
            return Convert.ToDouble(Escalar(PendenteGerado + "AND pp.NumPrestacaoAnt = @p3 AND pp.NumTransferenciaAnt = @p4", IdPlanoPagamento, IdDocumento, NumPrestacaoAnterior, NumTransferenciaAnterior));
        }

        // Unlinks the plan lines from the cheques of a treasury document.
        public void RemoveChequesDocTesouraria(string IdCabecTesouraria)
        {
            Executa("UPDATE LinhasPlanosPagamentos SET IdLinhaTesChq = NULL, NumeroChq = NULL WHERE IdLinhaTesChq IN (SELECT Id FROM LinhasTesouraria WHERE IdCabecTesouraria = @p1)", IdCabecTesouraria);
        }
    }
}
