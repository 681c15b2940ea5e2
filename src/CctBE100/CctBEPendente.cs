/*
 * Holds one pending item as a flat set of properties plus three owned collections, Linhas,
 * Retencoes and CamposUtil, each created with the object so they can be filled at once. No
 * property computes or checks another, so ValorTotal, ValorPendente and the retention amounts
 * agree only if callers set them together.
 */
namespace CctBE100
{
    using System;

    // A pending item of the current account (table Pendentes).
    public class CctBEPendente
    {
        /// <summary>
        /// The three Cambio values are independent doubles starting at zero; nothing here derives
        /// CambioMBase or CambioMAlt from Cambio.
        /// </summary>
        public double Cambio { get; set; }
        public bool CambioADataDoc { get; set; }
        public double CambioMAlt { get; set; }
        public double CambioMBase { get; set; }
        public StdBE100.StdBECampos CamposUtil { get; set; } = new StdBE100.StdBECampos();
        public int CBLAno { get; set; }
        public string CBLDiario { get; set; } = "";
        public int CBLEstado { get; set; }
        public int CBLNumDiario { get; set; }
        public string CodIva { get; set; } = "";
        public string CondPag { get; set; } = "";
        public string ContaBancaria { get; set; } = "";
        public string ContaDomiciliacao { get; set; } = "";
        /// <summary>
        /// All five dates start at 30 Dec 1899, the value DateTime.FromOADate(0) gives, rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DataDoc { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataIntroducao { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataPrevTes { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataUltimaActualizacao { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataVenc { get; set; } = new DateTime(1899, 12, 30);
        public bool EmModoEdicao { get; set; }
        public string Entidade { get; set; } = "";
        public string EntidadeComercial { get; set; } = "";
        public int EspacoFiscal { get; set; }
        public string Estado { get; set; } = "";
        public string Filial { get; set; } = "";
        public string IDCabecMovCbl { get; set; } = "";
        public string IdCessao { get; set; } = "";
        public string IDHistorico { get; set; } = "";
        public string IDItem { get; set; } = "";
        public string IDLinhaDoc { get; set; } = "";
        public string IdMovCBL { get; set; } = "";
        public string IDObra { get; set; } = "";
        public string IdPlano { get; set; } = "";
        public CctBELinhasPendente Linhas { get; set; } = new CctBELinhasPendente();
        public string ModoPag { get; set; } = "";
        public string Modulo { get; set; } = "";
        public string Moeda { get; set; } = "";
        public bool MoedaDaUEM { get; set; }
        public int NumAvisosVenc { get; set; }
        /// <summary>
        /// NumDoc is text and NumDocInt an integer, kept apart with nothing here syncing them.
        /// </summary>
        public string NumDoc { get; set; } = "";
        public int NumDocInt { get; set; }
        /// <summary>
        /// NumPagamento is the only nullable number here, so null means no value was set. The other
        /// ints default to zero, which cannot be told apart from a real zero.
        /// </summary>
        public int? NumPagamento { get; set; }
        public int NumPrestacao { get; set; }
        public string NumRemessa { get; set; } = "";
        public int NumTransferencia { get; set; }
        public string Observacoes { get; set; } = "";
        public string Origem { get; set; } = "";
        public double PercentagemRetencao { get; set; }
        public string Posto { get; set; } = "";
        public int RegimeIvaReembolsos { get; set; }
        public string RespCobranca { get; set; } = "";
        /// <summary>
        /// Retencoes is a CctBEResumoRetencoes, whose Add only forwards to Insere.
        /// </summary>
        public CctBEResumoRetencoes Retencoes { get; set; } = new CctBEResumoRetencoes();
        public string Serie { get; set; } = "";
        public string TipoConta { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        public string TipoDocLiq { get; set; } = "";
        public string TipoEntidade { get; set; } = "";
        public string TipoEntidadeComercial { get; set; } = "";
        public string TipoLancamento { get; set; } = "";
        public int TipoOperacao { get; set; }
        public string TipoTerceiro { get; set; } = "";
        public double TotalIva { get; set; }
        public string Utilizador { get; set; } = "";
        /// <summary>
        /// ValorPendente and ValorTotal are separate doubles, with no check here that one stays
        /// within the other.
        /// </summary>
        public double ValorPendente { get; set; }
        public double ValorRetencao { get; set; }
        public double ValorRetencaoGarantia { get; set; }
        public double ValorRetencaoGarantiaPendente { get; set; }
        public double ValorRetencaoPendente { get; set; }
        public double ValorTotal { get; set; }
        public string Vendedor { get; set; } = "";
        public string WBSItem { get; set; } = "";
    }

    /// <summary>
    /// Adds no members to StdBEColeccao.
    /// </summary>
    public class CctBEPendentes : StdBE100.StdBEColeccao<CctBEPendente> { }
}
