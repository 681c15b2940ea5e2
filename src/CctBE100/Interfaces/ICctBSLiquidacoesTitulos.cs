namespace ICctBS100
{
    // Settlements of bills, implemented by CctBS100.CctBSLiquidacoesTitulos.
    public interface ICctBSLiquidacoesTitulos
    {
    }
}
