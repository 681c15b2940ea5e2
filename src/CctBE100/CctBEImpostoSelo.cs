namespace CctBE100
{
    // The stamp duty rate of an entity for a bank account.
    public class CctBEImpostoSelo
    {
        public string ContaBancaria { get; set; } = "";
        public string Entidade { get; set; } = "";
        public double ImpostoSelo { get; set; }
        public string TipoEntidade { get; set; } = "";
    }

    public class CctBEImpostosSelo : StdBE100.StdBEColeccao<CctBEImpostoSelo> { }
}
