// Stand-in for the ERP's Inventory module services (ErpBusiness.Inventario): origin types of documents.
namespace InvBS100
{
    using InvBE100;
    using ModulosBS100;

    public class InvBS : IInvBS100.IInvBS
    {
        public InvBS(ErpDS100.ErpDSO dso)
        {
            TiposOrigem = new InvBSTiposOrigem(dso);
        }

        public InvBSTiposOrigem TiposOrigem { get; private set; }
    }

    public class InvBSTiposOrigem : ServicoModulo
    {
        public InvBSTiposOrigem(ErpDS100.ErpDSO dso) : base(dso) { }

        public InvBETipoOrigem DaTipoDocumento(string Origem, string Modulo, string TipoDocumento)
        {
            return LeReg<InvBETipoOrigem>("TiposOrigem", "Origem,Modulo,TipoDocumento", Origem, Modulo, TipoDocumento);
        }

        public void RemoveTipoDocumento(string Origem, string Modulo, string TipoDocumento)
        {
            ApagaReg("TiposOrigem", "Origem,Modulo,TipoDocumento", Origem, Modulo, TipoDocumento);
        }
    }
}
