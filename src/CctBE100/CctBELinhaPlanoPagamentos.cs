// Instalment line of a payment plan and the collection of them.
using System;

namespace CctBE100
{
    /// <summary>
    /// One instalment of a payment plan, numbered by NumPagamento within IdPlano. The documents it
    /// settles are held in Pendentes.
    /// </summary>
    public class CctBELinhaPlanoPagamentos
    {
        public string IdPlano { get; set; } = "";
        /// <summary>
        /// A plain int here, while CctBEHistorico.NumPagamento and
        /// CctBEDocPlanoPagamentos.NumPagamentoAnt are nullable.
        /// </summary>
        public int NumPagamento { get; set; }
        public DateTime DataVenc { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataPrevTes { get; set; } = new DateTime(1899, 12, 30);
        public string ModoPag { get; set; } = "";
        public double Valor { get; set; }
        public string IdLinhaTesChq { get; set; } = "";
        public string NumeroChq { get; set; } = "";
        /// <summary>
        /// Created empty with each line, so documents can be added without creating the collection
        /// first.
        /// </summary>
        public CctBEPendentesPlanoPagamentos Pendentes { get; set; } = new CctBEPendentesPlanoPagamentos();
    }

    public class CctBELinhasPlanoPagamentos : StdBE100.StdBEColeccao<CctBELinhaPlanoPagamentos>
    {
    }
}
