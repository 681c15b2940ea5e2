namespace CctBE100
{
    // An item category.
    public class CctBECategoriaItem
    {
        public string Categoria { get; set; } = "";
    }
}
