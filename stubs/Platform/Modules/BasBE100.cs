// Stand-in for the Base module's entity types (currencies, entities, payment terms, withholdings, cache keys).
namespace BasBE100
{
    public static class BasBETiposGcp
    {
        public enum TE_DocCCorrentes { }

        public enum PreencheRelacaoCCT
        {
            MOEDA = 1, TIPODOCUMENTO = 2, ENTIDADE = 4,
            PreencheMoeda = 1, PreencheTipoDoc = 2, PreencheEntidade = 4, PreencheTodasRel = 7
        }

        public enum PreencheRelacaoTitulos { iPreencheTiposDoc = 1, iPreencheMoedas = 2, iPreencheEntidade = 3, iPreencheCondPag = 4 }

        public enum enuModosAlteracaoObjectos
        {
            EMA_Inserir = 1, EMA_Actualizar = 2, EMA_Remover = 3,
            Inserir = 1, Modificar = 2, Apagar = 3
        }
    }

    public class BasBECache
    {
        public string CampoBD { get; set; } = "";
        public string CampoBE { get; set; } = "";
    }

    public class BasBEMoeda
    {
        public double Compra { get; set; }
        public bool PertenceUEM { get; set; }
        public int DecArredonda { get; set; }
    }

    public class BasBECondPagamento
    {
    }

    public class BasBECliente
    {
        public string Moeda { get; set; } = "";
        public string ModoPag { get; set; } = "";
        public string CondPag { get; set; } = "";
    }

    public class BasBEFornecedor
    {
        public string Moeda { get; set; } = "";
        public string ModoPag { get; set; } = "";
        public string CondPag { get; set; } = "";
    }

    public class BasBEOutroTerceiro
    {
        public string Moeda { get; set; } = "";
        public string ModoPag { get; set; } = "";
        public string CondPag { get; set; } = "";
    }

    public class BasBEEncargoBanco
    {
        public string ID { get; set; } = "";
        public BasBETiposGcp.enuModosAlteracaoObjectos ModoAlteracao { get; set; }
    }

    public class BasBEEncargosBancos : StdBE100.StdBEColeccao<BasBEEncargoBanco> { }

    public class BasBEOutraRetencao
    {
        public string TipoEntidade { get; set; } = "";
        public string Entidade { get; set; } = "";
        public string TipoEntidadeRetencao { get; set; } = "";
        public string EntidadeRetencao { get; set; } = "";
        public string PendenteAGerar { get; set; } = "";
        public string PendenteAGerarEstorno { get; set; } = "";
        public int TipoValor { get; set; }
        public double Valor { get; set; }
    }

    public class BasBEOutrasRetencoes : StdBE100.StdBEColeccao<BasBEOutraRetencao> { }
}
