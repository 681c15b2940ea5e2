/*
 * Carries the header of a bill-redraw document as plain data. Beside the usual identity, entity,
 * currency and journal fields, it holds the redraw's charges, an amortization account and value,
 * the received value, and the exchange and rounding differences. Its lines sit in LinhasRecambio.
 * The pending documents to create sit in PendentesGerar. No method here derives or reconciles any
 * of these values.
 */
namespace CctBE100
{
    using System;

    // Header of a bill-redraw document.
    public class CctBEDocumentoRecambio
    {
        public double Cambio { get; set; }
        public double CambioMAlt { get; set; }
        public double CambioMBase { get; set; }
        public int CBLAno { get; set; }
        public string CBLDiario { get; set; } = "";
        public int CBLEstado { get; set; }
        public int CBLNumDiario { get; set; }
        public double ComissaoCobranca { get; set; }
        public bool ComissaoCobrancaEmPercentagem { get; set; }
        public string ContaAmortizacao { get; set; } = "";
        public string ContaBancaria { get; set; } = "";
        public double CorreccaoMonetaria { get; set; }
        /// <summary>
        /// Both dates start at the OLE Automation zero date rather than DateTime.MinValue.
        /// </summary>
        public DateTime DataDoc { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataUltimaActualizacao { get; set; } = new DateTime(1899, 12, 30);
        public double DifArredondamento { get; set; }
        public double DifCambio { get; set; }
        public bool DocImpresso { get; set; }
        public bool EfectuaRegularizacoes { get; set; }
        public bool EmModoEdicao { get; set; }
        public string Entidade { get; set; } = "";
        public string Filial { get; set; } = "";
        public string ID { get; set; } = "";
        public string IDCabecMovCbl { get; set; } = "";
        public string IDObra { get; set; } = "";
        public double ImpostoSelo { get; set; }
        public double ImpostoSeloLivrancas { get; set; }
        public double JurosPostecipados { get; set; }
        /// <summary>
        /// Starts as an empty collection, so lines can be added at once. It is null only if a
        /// caller assigns null.
        /// </summary>
        public CctBELinhasRecambio LinhasRecambio { get; set; } = new CctBELinhasRecambio();
        public string ModoPag { get; set; } = "";
        public string Moeda { get; set; } = "";
        public bool MoedaDaUEM { get; set; }
        /// <summary>
        /// NumDoc is a string here, while the acceptance, discount and renewal headers hold it as
        /// an int.
        /// </summary>
        public string NumDoc { get; set; } = "";
        /// <summary>
        /// A collection of pending documents, created empty with the header, unlike the settlement
        /// document, which holds a single CctBEPendente.
        /// </summary>
        public CctBEPendentes PendentesGerar { get; set; } = new CctBEPendentes();
        public double Plafond { get; set; }
        public double Portes { get; set; }
        public string Posto { get; set; } = "";
        public string Serie { get; set; } = "";
        public double TaxaJuroAnual { get; set; }
        public string TipoConta { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        public string TipoEntidade { get; set; } = "";
        public string TipoLancamento { get; set; } = "";
        public string Utilizador { get; set; } = "";
        public double ValorAmortizacao { get; set; }
        /// <summary>
        /// ValorRec, ValorAmortizacao and the lines' values are independent properties. Nothing
        /// here keeps a total in step with the lines.
        /// </summary>
        public double ValorRec { get; set; }
        public string WBSItem { get; set; } = "";
    }
}
