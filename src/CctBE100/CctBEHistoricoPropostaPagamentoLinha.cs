// Note on one pending document of a payment proposal history step, and the collection of them.
namespace CctBE100
{
    public class CctBEHistoricoPropostaPagamentoLinha
    {
        public string IdHistoricoProposta { get; set; } = "";
        public string IdHistoricoPendente { get; set; } = "";
        public string Observacoes { get; set; } = "";
    }

    public class CctBEHistoricoPropostaPagamentoLinhas : StdBE100.StdBEColeccao<CctBEHistoricoPropostaPagamentoLinha>
    {
    }
}
