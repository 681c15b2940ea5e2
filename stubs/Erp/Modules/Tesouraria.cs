// Stand-in for the ERP's Treasury module services (ErpBusiness.Tesouraria, DSO.Tesouraria): banks, bank accounts, bank costs, treasury documents.
namespace TesBS100
{
    using ModulosBS100;
    using TesBE100;

    public class TesBS : ITesBS100.ITesBS
    {
        public TesBS(ErpDS100.ErpDSO dso)
        {
            Bancos = new TesBSBancos(dso);
            TabBancos = new TesBSTabBancos(dso);
            ContasBancarias = new TesBSContasBancarias(dso);
            CustosBancos = new TesBSCustosBancos(dso);
            Documentos = new TesBSDocumentos(dso);
        }

        public TesBSBancos Bancos { get; private set; }
        public TesBSTabBancos TabBancos { get; private set; }
        public TesBSContasBancarias ContasBancarias { get; private set; }
        public TesBSCustosBancos CustosBancos { get; private set; }
        public TesBSDocumentos Documentos { get; private set; }
    }

    // The Treasury module's data layer (DSO.Tesouraria).
    public class TesDS
    {
        public TesDS(ErpDS100.ErpDSO dso)
        {
            ContasBancarias = new TesBSContasBancarias(dso);
            CustosBancos = new TesBSCustosBancos(dso);
        }

        public TesBSContasBancarias ContasBancarias { get; private set; }
        public TesBSCustosBancos CustosBancos { get; private set; }
    }

    public class TesBSBancos : ServicoModulo
    {
        public TesBSBancos(ErpDS100.ErpDSO dso) : base(dso) { }

        public TesBEBanco Edita(string Banco)
        {
            return LeReg<TesBEBanco>("Bancos", "Banco", Banco);
        }
    }

    // Bank movement types (the payment modes of documents).
    public class TesBSTabBancos : ServicoModulo
    {
        public TesBSTabBancos(ErpDS100.ErpDSO dso) : base(dso) { }

        public bool Existe(string Movim)
        {
            return ExisteReg("TabBancos", "Movim", Movim);
        }
    }

    public class TesBSContasBancarias : ServicoModulo
    {
        public TesBSContasBancarias(ErpDS100.ErpDSO dso) : base(dso) { }

        public bool Existe(string Conta)
        {
            return ExisteReg("ContasBancarias", "Banco", Conta);
        }

        public object DaValorAtributo(string Conta, string Atributo)
        {
            return ValorReg("ContasBancarias", "Banco", new object[] { Conta }, Atributo);
        }

        public void ActualizaValorAtributo(string Conta, string Atributo, object Valor)
        {
            GravaValor("ContasBancarias", "Banco", new object[] { Conta }, Atributo, Valor);
        }
    }

    // Bank costs of a current-account document type.
    public class TesBSCustosBancos : ServicoModulo
    {
        public TesBSCustosBancos(ErpDS100.ErpDSO dso) : base(dso) { }

        public TesBECustosBancos ListaCustosBancos(string Documento)
        {
            var lista = new TesBECustosBancos();
            foreach (TesBECustoBanco c in LeRegs<TesBECustoBanco>(Consulta("SELECT * FROM CustosBancosCCT WHERE Documento = @p1 ORDER BY rowid", Documento), "CustosBancosCCT"))
            {
                lista.Insere(c);
            }
            return lista;
        }

        public void Actualiza(TesBECustoBanco CustoBanco)
        {
            GravaReg("CustosBancosCCT", "ID", CustoBanco);
        }

        public void Remove(string ID)
        {
            ApagaReg("CustosBancosCCT", "ID", ID);
        }
    }

    // Treasury documents, some generated from documents of other modules (their original id and module).
    public class TesBSDocumentos : ServicoModulo
    {
        public TesBSDocumentos(ErpDS100.ErpDSO dso) : base(dso) { }

        public TesBEDocumentoTesouraria EditaIDOriginal(string IDOriginal, string ModuloOriginal)
        {
            return LeReg<TesBEDocumentoTesouraria>("CabecTesouraria", "IDOriginal,ModuloOriginal", IDOriginal, ModuloOriginal);
        }

        public void Remove(string Filial, string TipoDoc, string Serie, int NumDoc)
        {
            ApagaReg("CabecTesouraria", "Filial,TipoDoc,Serie,NumDoc", Filial, TipoDoc, Serie, NumDoc);
        }
    }
}
