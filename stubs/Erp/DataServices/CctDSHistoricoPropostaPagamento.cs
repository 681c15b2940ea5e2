// Stand-in for the ERP data service of the approval history of payment proposals (HistoricoPropostaPagamento and its lines).
namespace ICctDS100
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using CctBE100;
    using StdBE100;

    public class CctDSHistoricoPropostaPagamento : CctDSBase
    {
        // Pending items a proposal generated: the Pendentes rows of the origin documents of its generated lines.
        private const string PendentesProposta = " FROM Pendentes p INNER JOIN LinhasLiq l ON l.IdCabLiq = @p1 AND IFNULL(l.PendenteGerado, 0) = 1 AND p.Filial = l.FilialOrig AND p.Modulo = l.ModuloOrig"
            + " AND p.TipoDoc = l.TipoDocOrig AND p.Serie = l.SerieOrig AND p.NumDocInt = l.NumDocOrigInt AND p.NumPrestacao = l.NumPrestacao";

        public CctDSHistoricoPropostaPagamento(ErpDS100.ErpDSO dso) : base(dso, "HistoricoPropostaPagamento", "Id")
        {
            DefLinhas = new[] { new Linhas("Observacoes", "HistoricoPropostaPagamentoLinhas", "IdHistoricoProposta=ID") };
        }

        // A history step with this Id, or a proposal (IdCabLiq) with history.
        public bool Existe(string Id) { return Escalar("SELECT 1 FROM HistoricoPropostaPagamento WHERE Id = @p1 OR IdCabLiq = @p1 LIMIT 1", Id) != null; }
        public CctBEHistoricoPropostaPagamento Edita(string Id) { return Edita_<CctBEHistoricoPropostaPagamento>(Id); }
        public void Actualiza(CctBEHistoricoPropostaPagamento obj) { Actualiza_(obj); }
        public void Remove(string Id) { Remove_(Id); }
        public object DaValorAtributo(string Id, string Atributo) { return Valor_(Atributo, Id); }
        public StdBECampos DaValorAtributos(string Id, params string[] Atributos) { return Valores_(Atributos, Id); }
        public void ActualizaValorAtributo(string Id, string Atributo, object Valor) { GravaValor_(Atributo, Valor, Id); }
        public void ActualizaValorAtributos(string Id, StdBECampos Atributos) { GravaValores_(Atributos, Id); }

        private CctBEHistoricoPropostaPagamento Passo(string sql, params object[] valores)
        {
            DataTable dt = Consulta("SELECT * FROM HistoricoPropostaPagamento WHERE IdCabLiq = @p1" + sql + " LIMIT 1", valores);
            return dt.Rows.Count == 0 ? null : Carrega<CctBEHistoricoPropostaPagamento>(Tabela, dt.Rows[0], DefLinhas);
        }

        public CctBEHistoricoPropostaPagamento EditaPrimeiroNumTranferencia(string IdCabLiq) { return Passo(" ORDER BY NumTranferencia, rowid", IdCabLiq); }
        public CctBEHistoricoPropostaPagamento EditaUltimoNumTranferencia(string IdCabLiq) { return Passo(" ORDER BY NumTranferencia DESC, rowid DESC", IdCabLiq); }
        public CctBEHistoricoPropostaPagamento EditaUltimoNumTranferenciaContaEstado(string IdProposta, string TipoConta, string Estado) { return Passo(" AND ContaDestino = @p2 AND EstadoDestino = @p3 ORDER BY NumTranferencia DESC, rowid DESC", IdProposta, TipoConta, Estado); }

        public bool ExisteEmAprovacao(string IdProposta)
        {
            var ultimo = EditaUltimoNumTranferencia(IdProposta);
            return ultimo != null && ultimo.EmAprovacao;
        }

        public bool PropostaRejeitada(string IdProposta)
        {
            var ultimo = EditaUltimoNumTranferencia(IdProposta);
            return ultimo != null && !string.IsNullOrEmpty(ultimo.MotivoRejeicao);
        }

        // Approved: a step after the submission was recorded and the last step is not a rejection.
        public bool PropostaAprovada(string IdProposta)
        {
            var ultimo = EditaUltimoNumTranferencia(IdProposta);
            return ultimo != null && ultimo.NumTranferencia > 0 && string.IsNullOrEmpty(ultimo.MotivoRejeicao);
        }

        // The proposal's history steps (first table) and the notes of those steps (second table).
        public StdBELista DaHistorico(string strIdProposta)
        {
            var tabelas = new DataSet();
            tabelas.Tables.Add(Consulta("SELECT * FROM HistoricoPropostaPagamento WHERE IdCabLiq = @p1 ORDER BY NumTranferencia, rowid", strIdProposta));
            tabelas.Tables[0].TableName = "HistoricoPropostaPagamento";
            tabelas.Tables.Add(Consulta("SELECT l.* FROM HistoricoPropostaPagamentoLinhas l INNER JOIN HistoricoPropostaPagamento h ON h.Id = l.IdHistoricoProposta WHERE h.IdCabLiq = @p1", strIdProposta));
            tabelas.Tables[1].TableName = "HistoricoPropostaPagamentoLinhas";
            return new StdBELista(tabelas);
        }

        public StdBELista DaHistoricoLinhas(string IdProposta, string IdHistoricoPendente)
        {
            return Lista(Consulta("SELECT h.*, l.IdHistoricoPendente, l.Observacoes AS ObservacoesLinha FROM HistoricoPropostaPagamento h INNER JOIN HistoricoPropostaPagamentoLinhas l ON l.IdHistoricoProposta = h.Id"
                + " WHERE h.IdCabLiq = @p1 AND l.IdHistoricoPendente = @p2 ORDER BY h.NumTranferencia, h.rowid", IdProposta, IdHistoricoPendente));
        }

        public string DaEstadoAtualProposta(string Filial, string TipoDoc, int NumDoc, string Serie)
        {
            return Convert.ToString(Escalar("SELECT h.EstadoDestino FROM HistoricoPropostaPagamento h INNER JOIN CabLiq c ON c.Id = h.IdCabLiq WHERE c.Filial = @p1 AND c.TipoDoc = @p2 AND c.NumDoc = @p3 AND c.Serie = @p4"
                + " ORDER BY h.NumTranferencia DESC, h.rowid DESC LIMIT 1", Filial, TipoDoc, NumDoc, Serie));
        }

        public bool ExistePendenteEstadoProposta(string IdProposta, string Estado)
        {
            return Escalar("SELECT 1" + PendentesProposta + " WHERE p.Estado = @p2 LIMIT 1", IdProposta, Estado) != null;
        }

        // Moves the proposal's pending items still in a state the proposal or one of its other steps put them in to the step's account and state.
        public void AtualizaContaEstado_PendentesHistorico(CctBEHistoricoPropostaPagamento obj)
        {
            Executa("UPDATE Pendentes SET TipoConta = CASE WHEN @p2 = '' THEN TipoConta ELSE @p2 END, Estado = @p3 WHERE rowid IN (SELECT p.rowid" + PendentesProposta
                + " WHERE p.Estado IN (SELECT EstadoDestino FROM CabLiq WHERE Id = @p1 UNION SELECT EstadoDestino FROM HistoricoPropostaPagamento WHERE IdCabLiq = @p1 AND Id <> @p4))",
                obj.IdCabLiq, obj.ContaDestino ?? "", obj.EstadoDestino, obj.ID);
        }

        // The proposal (not cancelled) with the origin document instalment among its lines, when its last step is in approval.
        public bool DocumentoEmAprovacao(string strModuloOrig, string strTipoDocOrig, int intNumDocOrig, string strSerieOrig, string strFilialOrig, int intNumPrestacaoOrig, int intNumTransferenciaOrig, out string strTipoDoc, out int intNumDoc, out string strSerie)
        {
            strTipoDoc = "";
            intNumDoc = 0;
            strSerie = "";
            DataTable dt = Consulta("SELECT DISTINCT c.Id, c.TipoDoc, c.NumDoc, c.Serie FROM CabLiq c INNER JOIN LinhasLiq l ON l.IdCabLiq = c.Id WHERE l.ModuloOrig = @p1 AND l.TipoDocOrig = @p2 AND l.NumDocOrigInt = @p3"
                + " AND l.SerieOrig = @p4 AND l.FilialOrig = @p5 AND l.NumPrestacao = @p6 AND l.NumTransferencia = @p7 AND IFNULL(c.Anulado, 0) = 0",
                strModuloOrig, strTipoDocOrig, intNumDocOrig, strSerieOrig, strFilialOrig, intNumPrestacaoOrig, intNumTransferenciaOrig);
            foreach (DataRow r in dt.Rows)
            {
                if (ExisteEmAprovacao(Convert.ToString(r["Id"])))
                {
                    strTipoDoc = Convert.ToString(r["TipoDoc"]);
                    intNumDoc = Convert.ToInt32(r["NumDoc"]);
                    strSerie = Convert.ToString(r["Serie"]);
                    return true;
                }
            }
            return false;
        }

        // History records (of the list) in the lines of a proposal (not cancelled) that has an approval history, with the proposal and whether its last step is in approval.
        private DataTable DocumentosEmProposta(List<string> IDsHistorico)
        {
            return Consulta("SELECT DISTINCT l.IdHistorico, c.Id AS IdCabLiq, c.TipoDoc, c.NumDoc, c.Serie, (SELECT h.EmAprovacao FROM HistoricoPropostaPagamento h WHERE h.IdCabLiq = c.Id ORDER BY h.NumTranferencia DESC, h.rowid DESC LIMIT 1) AS EmAprovacao"
                + " FROM LinhasLiq l INNER JOIN CabLiq c ON c.Id = l.IdCabLiq WHERE IFNULL(c.Anulado, 0) = 0 AND EXISTS (SELECT 1 FROM HistoricoPropostaPagamento h WHERE h.IdCabLiq = c.Id)"
                + " AND l.IdHistorico IN (" + ListaIn(1, IDsHistorico.Count) + ")", IDsHistorico.Cast<object>().ToArray());
        }

        public DataTable DocumentosEmPropostaPagamento(List<string> IDsHistorico) { return DocumentosEmProposta(IDsHistorico); }

        public DataTable DocumentosEmAprovacao(List<string> IDsHistorico)
        {
            DataTable dt = DocumentosEmProposta(IDsHistorico);
            foreach (DataRow r in dt.Select("EmAprovacao IS NULL OR EmAprovacao = 0")) dt.Rows.Remove(r);
            dt.AcceptChanges();
            return dt;
        }
    }
}
