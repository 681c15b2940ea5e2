// Payment plan: header, its documents and its instalment lines.
using System;

namespace CctBE100
{
    /// <summary>
    /// Groups a plan header with two owned collections, Documentos and Linhas, both created with
    /// the object.
    /// </summary>
    public class CctBEPlanoPagamentos
    {
        /// <summary>
        /// Values start at 1, so default(EstadoPlanoPagamento) is 0 and matches no member; the
        /// Estado initializer below avoids that.
        /// </summary>
        public enum EstadoPlanoPagamento
        {
            ePPNaoAssociado = 1,
            EPlanoPagamentoExecutado = 2,
            ePPAssociado = 3,
            ePPencerrado = 4
        }

        public string Id { get; set; } = "";
        public int NumPlano { get; set; }
        public EstadoPlanoPagamento Estado { get; set; } = EstadoPlanoPagamento.ePPNaoAssociado;
        public string TipoEntidade { get; set; } = "";
        public string Entidade { get; set; } = "";
        public string Moeda { get; set; } = "";
        /// <summary>
        /// Total is a plain double; nothing here sums it from Linhas or Documentos.
        /// </summary>
        public double Total { get; set; }
        public DateTime DataUltimaActualizacao { get; set; } = new DateTime(1899, 12, 30);
        public string Utilizador { get; set; } = "";
        public bool EmModoEdicao { get; set; }
        public CctBEDocsPlanoPagamentos Documentos { get; set; } = new CctBEDocsPlanoPagamentos();
        public CctBELinhasPlanoPagamentos Linhas { get; set; } = new CctBELinhasPlanoPagamentos();
    }
}
