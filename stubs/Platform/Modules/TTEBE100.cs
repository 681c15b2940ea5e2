// Stand-in for the Electronic Transactions module's entity types (communication records).
namespace TTEBE100
{
    public class TTEBERegistoComunicacao
    {
        public string ID { get; set; } = "";
        public string IdCabec { get; set; } = "";
        public string CodComunicacao { get; set; } = "";
        public string Modulo { get; set; } = "";
        public string IdTrans { get; set; } = "";
    }

    public class TTEBERegistoComunicacoes : StdBE100.StdBEColeccao<TTEBERegistoComunicacao> { }
}
