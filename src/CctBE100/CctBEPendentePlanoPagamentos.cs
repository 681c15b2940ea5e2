// Share of one plan document assigned to one instalment line, and the collection of them.
namespace CctBE100
{
    /// <summary>
    /// Each row links one plan (IdPlano, NumPagamento) to one document's instalment. It keeps the
    /// current NumPrestacao/NumTransferencia and the earlier values in the Ant fields. Unlike
    /// CctBEPendente, NumDoc here is an int and NumPagamento is not nullable, so an unassigned
    /// number reads as zero.
    /// </summary>
    public class CctBEPendentePlanoPagamentos
    {
        public string Id { get; set; } = "";
        public string IdPlano { get; set; } = "";
        public int NumPagamento { get; set; }
        public string IdDocumento { get; set; } = "";
        public string IdHistorico { get; set; } = "";
        public int NumPrestacao { get; set; }
        public int NumTransferencia { get; set; }
        public int NumPrestacaoAnt { get; set; }
        public int NumTransferenciaAnt { get; set; }
        public double ValorTotal { get; set; }
        public double ValorPendente { get; set; }
        public string Modulo { get; set; } = "";
        public string Filial { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        public string Serie { get; set; } = "";
        public int NumDoc { get; set; }
        public string TipoConta { get; set; } = "";
        public string Estado { get; set; } = "";
    }

    /// <summary>
    /// No members beyond StdBEColeccao.
    /// </summary>
    public class CctBEPendentesPlanoPagamentos : StdBE100.StdBEColeccao<CctBEPendentePlanoPagamentos>
    {
    }
}
