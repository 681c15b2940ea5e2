/*
 * Carries module settings as plain properties with no logic. EncargosBancos is created with the
 * object, so it is never null unless replaced; the strings start empty and the flags false.
 */
namespace CctBE100
{
    // The module parameters.
    public class CctBEParametros
    {
        public bool AgrupaLiqPrjObra { get; set; }
        public int ControlaPagDividaFor { get; set; }
        public BasBE100.BasBEEncargosBancos EncargosBancos { get; set; } = new BasBE100.BasBEEncargosBancos();
        public string MoedaCorrecaoMonetaria { get; set; } = "";
        public string NumeroCredorSEPA { get; set; } = "";
        public bool PermitirLiqDataAnterior { get; set; }
        public string TipoDocReversaoFactoring { get; set; } = "";
        public string TipoDocTransfFactoring { get; set; } = "";
        public bool TrataCorreccaoMonetaria { get; set; }
        public bool TrataLiquidacoesPorDetalhe { get; set; }
    }
}
