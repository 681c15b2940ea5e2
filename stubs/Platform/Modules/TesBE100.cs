// Stand-in for the Treasury module's entity types (treasury documents, bank costs, banks).
namespace TesBE100
{
    using BasBE100;

    public class TesBEDocumentoTesouraria
    {
        public string Filial { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        public string Serie { get; set; } = "";
        public int NumDoc { get; set; }
    }

    public class TesBECustoBanco
    {
        public string ID { get; set; } = "";
        public string Documento { get; set; } = "";
        public string Rubrica { get; set; } = "";
        public string CodIva { get; set; } = "";
        public string Selo { get; set; } = "";
        public double Valor { get; set; }
        public BasBETiposGcp.enuModosAlteracaoObjectos ModoAlteracao { get; set; }
    }

    public class TesBECustosBancos : StdBE100.StdBEColeccao<TesBECustoBanco> { }

    public class TesBEBanco
    {
        public string Moeda { get; set; } = "";
        public string ModoPag { get; set; } = "";
        public string CondPag { get; set; } = "";
    }
}
