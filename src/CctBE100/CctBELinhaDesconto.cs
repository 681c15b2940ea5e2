/*
 * Holds one line of a bill-discount document as plain data, with the same fields as an acceptance
 * line plus the due date DataVenc. It names the originating document, instalment and transfer,
 * carries its currency, rates and values, and marks whether a pending document was generated.
 * CctBELinhasDesconto collects the lines and adds no behaviour.
 */
namespace CctBE100
{
    using System;

    // A line of a bill-discount document.
    public class CctBELinhaDesconto
    {
        public double CambioDocOrig { get; set; }
        public double CambioMAltDocOrig { get; set; }
        public double CambioMBaseDocOrig { get; set; }
        public string ContaBancosOrig { get; set; } = "";
        public double CorreccaoMonetaria { get; set; }
        /// <summary>
        /// Starts at the OLE Automation zero date rather than DateTime.MinValue.
        /// </summary>
        public DateTime DataVenc { get; set; } = new DateTime(1899, 12, 30);
        public string Entidade { get; set; } = "";
        public string Estado { get; set; } = "";
        public string FilialOrig { get; set; } = "";
        public string ID { get; set; } = "";
        public string IDCabDesc { get; set; } = "";
        public string IDHistorico { get; set; } = "";
        public string ModuloOrig { get; set; } = "";
        public bool MoedaDaUEMDocOrig { get; set; }
        public string MoedaDocOrig { get; set; } = "";
        /// <summary>
        /// The original document number is an int here, unlike the string NumDocOrig of the redraw
        /// and renewal lines.
        /// </summary>
        public int NumDocOrig { get; set; }
        public int NumPrestacaoOrig { get; set; }
        public int NumTransferencia { get; set; }
        public bool PendenteGerado { get; set; }
        public string SerieOrig { get; set; } = "";
        public string TipoConta { get; set; } = "";
        public string TipoDocOrig { get; set; } = "";
        public string TipoEntidade { get; set; } = "";
        /// <summary>
        /// Valor and ValorRecMoedaOrig are independent doubles. No conversion through the original
        /// document's rates happens here.
        /// </summary>
        public double Valor { get; set; }
        public double ValorRecMoedaOrig { get; set; }
    }

    public class CctBELinhasDesconto : StdBE100.StdBEColeccao<CctBELinhaDesconto> { }
}
