// One step of the approval history of a payment proposal.
using System;

namespace CctBE100
{
    public class CctBEHistoricoPropostaPagamento
    {
        public string ID { get; set; } = "";
        public string IdCabLiq { get; set; } = "";
        /// <summary>
        /// Spelled NumTranferencia, unlike NumTransferencia in the other records, so code that maps
        /// fields by name must use this spelling.
        /// </summary>
        public int NumTranferencia { get; set; }
        public string ContaDestino { get; set; } = "";
        public string EstadoDestino { get; set; } = "";
        public string Utilizador { get; set; } = "";
        public string MotivoRejeicao { get; set; } = "";
        /// <summary>
        /// Starts at the OLE Automation zero date rather than DateTime.MinValue.
        /// </summary>
        public DateTime DataGravacao { get; set; } = new DateTime(1899, 12, 30);
        public bool EmAprovacao { get; set; }
        public bool EmModoEdicao { get; set; }
        /// <summary>
        /// Despite the name, a collection of per-document notes rather than text. It is created
        /// empty with each step.
        /// </summary>
        public CctBEHistoricoPropostaPagamentoLinhas Observacoes { get; set; } = new CctBEHistoricoPropostaPagamentoLinhas();
    }
}
