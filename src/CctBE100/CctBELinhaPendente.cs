namespace CctBE100
{
    // A line of a pending item (table LinhasPendentes).
    public class CctBELinhaPendente
    {
        public string ID { get; set; } = "";
        public string IDHistorico { get; set; } = "";
    }

    public class CctBELinhasPendente : StdBE100.StdBEColeccao<CctBELinhaPendente> { }
}
