// Stand-in for the other ERP modules' service interfaces (IBasBS100, IVndBS100, ICmpBS100, ITesBS100, ICblBS100, IInvBS100, IRhpBS100).
namespace IBasBS100
{
    using BasBS100;

    public interface IBasBS
    {
        BasBSSeries Series { get; }
        BasBSMoedas Moedas { get; }
        BasBSFiliais Filiais { get; }
        BasBSClientes Clientes { get; }
        BasBSFornecedores Fornecedores { get; }
        BasBSOutrosTerceiros OutrosTerceiros { get; }
        BasBSEntidadesPublicas EntidadesPublicas { get; }
        BasBSSocios Socios { get; }
        BasBSCondsPagamento CondsPagamento { get; }
        BasBSIva Iva { get; }
        BasBSLigacaoCBL LigacaoCBL { get; }
        BasBSCommunicationParameters CommunicationParameters { get; }
        BasBSFuncoesGlobais FuncoesGlobais { get; }
        BasBSLicenca Licenca { get; }
    }
}

namespace IVndBS100
{
    using VndBS100;

    public interface IVndBS
    {
        VndBSDocumentos Documentos { get; }
        VndBSTabVendas TabVendas { get; }
        VndBSVendedores Vendedores { get; }
    }
}

namespace ICmpBS100
{
    using CmpBS100;

    public interface ICmpBS
    {
        CmpBSDocumentos Documentos { get; }
        CmpBSTabCompras TabCompras { get; }
    }
}

namespace ITesBS100
{
    using TesBS100;

    public interface ITesBS
    {
        TesBSBancos Bancos { get; }
        TesBSTabBancos TabBancos { get; }
        TesBSContasBancarias ContasBancarias { get; }
        TesBSCustosBancos CustosBancos { get; }
        TesBSDocumentos Documentos { get; }
    }
}

namespace ICblBS100
{
    using CblBS100;

    public interface ICblBS
    {
        CblBSConfiguracaoDocCBL ConfiguracaoDocCBL { get; }
        CblBSDiarios Diarios { get; }
        CblBSDocumentos Documentos { get; }
        CblBSParams Params { get; }
        CblBSPlanoSelo PlanoSelo { get; }
    }
}

namespace IInvBS100
{
    using InvBS100;

    public interface IInvBS
    {
        InvBSTiposOrigem TiposOrigem { get; }
    }
}

namespace IRhpBS100
{
    // The Human Resources module: the module's code imports this namespace without calling it.
    public interface IRhpBS
    {
    }
}
