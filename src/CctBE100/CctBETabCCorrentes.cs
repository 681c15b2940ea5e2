/*
 * Holds one document-type record as flat flags and strings with no logic. ContasEstado and
 * CustosBancos are created with the object. LigacoesBancos has no initializer and so starts null.
 * Many boolean flags repeat the list on CctBETipoConta, but nothing links the two.
 */
namespace CctBE100
{
    // A current-account document type (table DocumentosCCT).
    public class CctBETabCCorrentes
    {
        public bool Bancos { get; set; }
        public bool Clientes { get; set; }
        public string CodigoCenario { get; set; } = "";
        public bool Consultores { get; set; }
        public CctBEContasEstadoCCT ContasEstado { get; set; } = new CctBEContasEstadoCCT();
        public bool CredoresSubscricoesNaoLiberadas { get; set; }
        public TesBE100.TesBECustosBancos CustosBancos { get; set; } = new TesBE100.TesBECustosBancos();
        public string DocLiqIvaCativo { get; set; } = "";
        public string Documento { get; set; } = "";
        public string DocumentoAGerar { get; set; } = "";
        public string DocumentoEstorno { get; set; } = "";
        public string DocumentoLiquidacaoRetencao { get; set; } = "";
        public string DocumentoLiquidacaoRetencaoGarantia { get; set; } = "";
        public bool EmModoEdicao { get; set; }
        public bool EntidadesPublicas { get; set; }
        public string Estado { get; set; } = "";
        public string FormatoExportacao { get; set; } = "";
        public bool Fornecedores { get; set; }
        public bool FornecedoresImobilizado { get; set; }
        public bool Funcionarios { get; set; }
        public bool Independentes { get; set; }
        /// <summary>
        /// Typed object, so any value can be stored and readers must cast it. It is null until set.
        /// </summary>
        public object LigacoesBancos { get; set; }
        public bool LiquidaRetencaoGarantiaIntroducao { get; set; }
        public bool LiquidaRetencaoIntroducao { get; set; }
        public bool ManterTipoContaOrigem { get; set; }
        public string Natureza { get; set; } = "";
        public bool Obrigacionistas { get; set; }
        public bool OutrosCredores { get; set; }
        public bool OutrosDevedores { get; set; }
        public bool PermiteEstorno { get; set; }
        public bool RemessaBancaria { get; set; }
        public string SAFTTipoDocumento { get; set; } = "";
        public string SerieDocEstorno { get; set; } = "";
        public bool Sindicatos { get; set; }
        public bool Socios { get; set; }
        public bool SubscritoresCapital { get; set; }
        public bool SujeitoIvaCativo { get; set; }
        public bool SujeitoRetencao { get; set; }
        public bool SujeitoRetencaoGarantia { get; set; }
        public string TipoConta { get; set; } = "";
        /// <summary>
        /// The enum CctBETipos.CctTipoDocumento describes this column, yet the property is a
        /// string, so nothing checks that the text matches one of its values.
        /// </summary>
        public string TipoDocumento { get; set; } = "";
        /// <summary>
        /// TipoTerceiroDestino shares its name with a property on CctBERemessaBanc; nothing here
        /// copies one to the other.
        /// </summary>
        public string TipoTerceiroDestino { get; set; } = "";
        public bool TransfereTipoTerceiro { get; set; }
    }
}
