/*
 * Holds one current-account history row as plain data. It covers the document identity, the
 * instalment and transfer numbers, and the entity, account and state. It also holds the
 * commercial, destination and remittance entities, the currency and exchange rates, the VAT,
 * withholding, stamp-duty and discount amounts, and the accounting journal links. User fields ride
 * along in CamposUtil. It has no methods, so every consistency rule between these values belongs
 * to the code that fills it.
 */
namespace CctBE100
{
    using System;

    // A current-account history record (table Historico): one document instalment/transfer of an entity.
    public class CctBEHistorico
    {
        public string Avalista { get; set; } = "";
        public bool B2BTrataTrans { get; set; }
        public double Cambio { get; set; }
        public bool CambioADataDoc { get; set; }
        public double CambioMAlt { get; set; }
        public double CambioMBase { get; set; }
        public double CambioMoedaContaBancaria { get; set; }
        /// <summary>
        /// Created empty with each record, so user fields can be set without creating the container
        /// first.
        /// </summary>
        public StdBE100.StdBECampos CamposUtil { get; set; } = new StdBE100.StdBECampos();
        public int CBLAno { get; set; }
        public string CBLDiario { get; set; } = "";
        public int CBLEstado { get; set; }
        public int CBLNumDiario { get; set; }
        public string CodIva { get; set; } = "";
        public double ComissaoCobranca { get; set; }
        public bool ComissaoCobrancaEmPercentagem { get; set; }
        public string CondPag { get; set; } = "";
        public string ContaAmortizacao { get; set; } = "";
        public string ContaBancaria { get; set; } = "";
        public string ContaDomiciliacao { get; set; } = "";
        public double ContraValor { get; set; }
        public double CorreccaoMonetaria { get; set; }
        /// <summary>
        /// All five dates start at the OLE Automation zero date rather than DateTime.MinValue, so
        /// an unset date is that value.
        /// </summary>
        public DateTime DataDoc { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataExtracto { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataIntroducao { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataUltimaActualizacao { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataVenc { get; set; } = new DateTime(1899, 12, 30);
        public double DifArredondamento { get; set; }
        public double DifCambio { get; set; }
        public bool DocImpresso { get; set; }
        public bool EfectuaRegularizacoes { get; set; }
        public bool EmModoEdicao { get; set; }
        /// <summary>
        /// Entidade pairs with TipoEntidade, EntidadeComercial with TipoEntidadeComercial, and
        /// EntidadeDestino with TipoEntidadeDestino. EntidadeRemessa has no type partner here.
        /// </summary>
        public string Entidade { get; set; } = "";
        public string EntidadeComercial { get; set; } = "";
        public string EntidadeDestino { get; set; } = "";
        public string EntidadeRemessa { get; set; } = "";
        public int EspacoFiscal { get; set; }
        public string EstadoActual { get; set; } = "";
        public string Filial { get; set; } = "";
        public string ID { get; set; } = "";
        public string IDCabecMovCbl { get; set; } = "";
        public string IdCessao { get; set; } = "";
        public string IDDoc { get; set; } = "";
        public string IDDocB2B { get; set; } = "";
        public string IDLinhaDoc { get; set; } = "";
        public string IdMovCBL { get; set; } = "";
        public string IDObra { get; set; } = "";
        public string IdPlano { get; set; } = "";
        public double ImpostoSelo { get; set; }
        public double ImpostoSeloLivrancas { get; set; }
        public double JurosPostecipados { get; set; }
        public string ModoPag { get; set; } = "";
        public string Modulo { get; set; } = "";
        public string Moeda { get; set; } = "";
        public string MoedaContaBancaria { get; set; } = "";
        public bool MoedaDaUEM { get; set; }
        public string NIB { get; set; } = "";
        public string NumAceite { get; set; } = "";
        public int NumAvisosVenc { get; set; }
        public string NumContribuinteAvalista { get; set; } = "";
        /// <summary>
        /// The document number is held twice: as a string in NumDoc and as an int in NumDocInt.
        /// Nothing here keeps the two in step.
        /// </summary>
        public string NumDoc { get; set; } = "";
        public int NumDocInt { get; set; }
        /// <summary>
        /// Nullable, unlike NumPrestacao and NumTransferencia, which are plain ints and default to
        /// 0.
        /// </summary>
        public int? NumPagamento { get; set; }
        /// <summary>
        /// NumPrestacao and NumTransferencia are the same pair that, together with IdPlano and a
        /// document id, key CctBEDocPlanoPagamentos.
        /// </summary>
        public int NumPrestacao { get; set; }
        /// <summary>
        /// A string here, while the transfer header holds NumRemessa as an int.
        /// </summary>
        public string NumRemessa { get; set; } = "";
        public int NumTransferencia { get; set; }
        public string Observacoes { get; set; } = "";
        public string Origem { get; set; } = "";
        public double PercentagemRetencao { get; set; }
        public double Plafond { get; set; }
        public double Portes { get; set; }
        public string Posto { get; set; } = "";
        public int RegimeIvaReembolsos { get; set; }
        public string RespCobranca { get; set; } = "";
        public string Serie { get; set; } = "";
        public double TaxaJuroAnual { get; set; }
        /// <summary>
        /// TipoConta and TipoContaDestino, like EstadoActual, are plain strings. The allowed
        /// account type and state pairs live in CctBEContasEstadoCCT, and nothing here checks
        /// against them.
        /// </summary>
        public string TipoConta { get; set; } = "";
        public string TipoContaDestino { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        public string TipoEntidade { get; set; } = "";
        public string TipoEntidadeComercial { get; set; } = "";
        public string TipoEntidadeDestino { get; set; } = "";
        public string TipoLancamento { get; set; } = "";
        public string TipoMov { get; set; } = "";
        public int TipoOperacao { get; set; }
        public string TipoTerceiro { get; set; } = "";
        public double TotalAdiantamentos { get; set; }
        public double TotalIva { get; set; }
        public double TotalRecargo { get; set; }
        public bool TransferenciaEstado { get; set; }
        public string Utilizador { get; set; } = "";
        public double ValorAmortizacao { get; set; }
        public double ValorDesconto { get; set; }
        /// <summary>
        /// ValorOrig, ValorTotal and the tax, withholding, discount and advance totals are
        /// independent doubles. No code here derives one from another.
        /// </summary>
        public double ValorOrig { get; set; }
        public double ValorRetencao { get; set; }
        public double ValorRetencaoGarantia { get; set; }
        public double ValorTotal { get; set; }
        public string Vendedor { get; set; } = "";
        public string WBSItem { get; set; } = "";
    }
}
