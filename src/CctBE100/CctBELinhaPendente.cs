namespace CctBE100
{
    // A line of a pending item (table LinhasPendentes). The program only moves these lines as a
    // collection (CctBEPendente.Linhas) and reads none of their values, so the item has no members.
    public class CctBELinhaPendente
    {
    }

    public class CctBELinhasPendente : StdBE100.StdBEColeccao<CctBELinhaPendente> { }
}
