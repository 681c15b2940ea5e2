// Stand-in for the ERP's Sales module services (ErpBusiness.Vendas): sales documents, sales document types, salespeople.
namespace VndBS100
{
    using ModulosBS100;
    using StdBE100;
    using VndBE100;

    public class VndBS : IVndBS100.IVndBS
    {
        public VndBS(ErpDS100.ErpDSO dso)
        {
            Documentos = new VndBSDocumentos(dso);
            TabVendas = new VndBSTabVendas(dso);
            Vendedores = new VndBSVendedores(dso);
        }

        public VndBSDocumentos Documentos { get; private set; }
        public VndBSTabVendas TabVendas { get; private set; }
        public VndBSVendedores Vendedores { get; private set; }
    }

    public class VndBSDocumentos : ServicoModulo
    {
        public VndBSDocumentos(ErpDS100.ErpDSO dso) : base(dso) { }

        public VndBEDocumentoVenda EditaID(string ID)
        {
            return LeReg<VndBEDocumentoVenda>("CabecDoc", "ID", ID);
        }

        public void Actualiza(VndBEDocumentoVenda Documento)
        {
            GravaReg("CabecDoc", "ID", Documento);
            GravaRetencoes("CabecDoc", "V", Documento.ID, Documento.Retencoes);
        }

        public void ActualizaValorAtributosID(string ID, StdBECampos Campos)
        {
            GravaValores("CabecDoc", "ID", new object[] { ID }, Campos);
        }
    }

    public class VndBSTabVendas : ServicoModulo
    {
        public VndBSTabVendas(ErpDS100.ErpDSO dso) : base(dso) { }

        public object DaValorAtributo(string Documento, string Atributo)
        {
            return ValorReg("DocumentosVenda", "Documento", new object[] { Documento }, Atributo);
        }
    }

    public class VndBSVendedores : ServicoModulo
    {
        public VndBSVendedores(ErpDS100.ErpDSO dso) : base(dso) { }

        public bool Existe(string Vendedor)
        {
            return ExisteReg("Vendedores", "Vendedor", Vendedor);
        }
    }
}
