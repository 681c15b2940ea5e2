// Stand-in for the platform object (DSO.Plat / ErpBusiness.Plataforma): entry point to the platform's helper services.
namespace StdPlatBS100
{
    public class StdPlatBS
    {
        public StdPlatBS()
        {
            Utils = new StdBSUtils();
            Sql = new StdBSSql();
            Strings = new StdBSStrings();
            FuncoesGlobais = new StdBSFuncoesGlobais();
            Localizacao = new StdBSLocalizacao(this);
            Cache = new StdBSCache();
            Registos = new StdBSRegistos(this);
            Categorias = new StdBSCategorias();
            Log = new StdBSLog(this);
            Contexto = new StdBSContexto();
            DefinicaoBD = new StdBSDefinicaoBD();
        }

        public StdBSUtils Utils { get; }

        public StdBSSql Sql { get; }

        public StdBSStrings Strings { get; }

        public StdBSFuncoesGlobais FuncoesGlobais { get; }

        public StdBSLocalizacao Localizacao { get; }

        public StdBSCache Cache { get; }

        public StdBSRegistos Registos { get; }

        public StdBSCategorias Categorias { get; }

        public StdBSLog Log { get; }

        public StdBSContexto Contexto { get; }

        public StdBSDefinicaoBD DefinicaoBD { get; }

        public BaseDadosSqlite BaseDados { get; set; }

        public string AbvtApl { get; private set; } = "GCP";

        public void SetAbvtApl(string abvtApl)
        {
            AbvtApl = abvtApl;
        }
    }
}
