// Stand-in for the ERP's Purchases module services (ErpBusiness.Compras): purchase documents and purchase document types.
namespace CmpBS100
{
    using CmpBE100;
    using ModulosBS100;
    using StdBE100;

    public class CmpBS : ICmpBS100.ICmpBS
    {
        public CmpBS(ErpDS100.ErpDSO dso)
        {
            Documentos = new CmpBSDocumentos(dso);
            TabCompras = new CmpBSTabCompras(dso);
        }

        public CmpBSDocumentos Documentos { get; private set; }
        public CmpBSTabCompras TabCompras { get; private set; }
    }

    public class CmpBSDocumentos : ServicoModulo
    {
        public CmpBSDocumentos(ErpDS100.ErpDSO dso) : base(dso) { }

        public CmpBEDocumentoCompra EditaID(string ID)
        {
            return LeReg<CmpBEDocumentoCompra>("CabecCompras", "ID", ID);
        }

        public void Actualiza(CmpBEDocumentoCompra Documento)
        {
            GravaReg("CabecCompras", "ID", Documento);
            GravaRetencoes("CabecCompras", "C", Documento.ID, Documento.Retencoes);
        }

        public void ActualizaValorAtributosID(string ID, StdBECampos Campos)
        {
            GravaValores("CabecCompras", "ID", new object[] { ID }, Campos);
        }
    }

    public class CmpBSTabCompras : ServicoModulo
    {
        public CmpBSTabCompras(ErpDS100.ErpDSO dso) : base(dso) { }

        public CmpBETabCompra Edita(string Documento)
        {
            return LeReg<CmpBETabCompra>("DocumentosCompra", "Documento", Documento);
        }

        public object DaValorAtributo(string Documento, string Atributo)
        {
            return ValorReg("DocumentosCompra", "Documento", new object[] { Documento }, Atributo);
        }

        public StdBECampos DaValorAtributos(string Documento, params string[] Atributos)
        {
            return ValoresReg("DocumentosCompra", "Documento", new object[] { Documento }, Atributos);
        }
    }
}
