// Pending document line of a transfer document, and the collection of them.
using System;

namespace CctBE100
{
    public class CctBELinhaTransf
    {
        public string ID { get; set; } = "";
        /// <summary>
        /// A plain property. Neither this collection nor the transfer header fills it, so set it
        /// when adding a line.
        /// </summary>
        public string IDDocTransf { get; set; } = "";
        public string IDHistorico { get; set; } = "";
        public string ModuloOrig { get; set; } = "";
        public string FilialOrig { get; set; } = "";
        public string TipoDocOrig { get; set; } = "";
        public string SerieOrig { get; set; } = "";
        /// <summary>
        /// Text form of the original number. NumDocOrigInt holds it as an int, and nothing here
        /// keeps the two in step.
        /// </summary>
        public string NumDocOrig { get; set; } = "";
        public int NumDocOrigInt { get; set; }
        public int NumPrestacaoOrig { get; set; }
        public int NumTransferencia { get; set; }
        public string TipoEntidadeOrigem { get; set; } = "";
        public string EntidadeOrigem { get; set; } = "";
        public string TipoConta { get; set; } = "";
        public string Estado { get; set; } = "";
        public string ModoPag { get; set; } = "";
        /// <summary>
        /// Defaults to 1899-12-30, the OLE Automation zero date, rather than DateTime.MinValue.
        /// </summary>
        public DateTime DataVencimento { get; set; } = new DateTime(1899, 12, 30);
        public string MoedaDocOrig { get; set; } = "";
        public bool MoedaDaUEMDocOrig { get; set; }
        public double CambioDocOrig { get; set; }
        public double CambioMBaseDocOrig { get; set; }
        public double CambioMAltDocOrig { get; set; }
        /// <summary>
        /// An int, as on the transfer header, while history records and discount, renewal and
        /// redraw headers use a double. A fraction is lost when copied in.
        /// </summary>
        public int CorreccaoMonetaria { get; set; }
        public double ValorOrig { get; set; }
        public double ValorRec { get; set; }
        public double ValorDesconto { get; set; }
        public double ValorRetencao { get; set; }
        public double ValorRetencaoPendente { get; set; }
        public double ValorRetencaoGarantia { get; set; }
        public double ValorRetencaoGarantiaPendente { get; set; }
        public double ValorRetTransfMoedaOrig { get; set; }
        public double ValorRetGarTransfMoedaOrig { get; set; }
        public bool TransfereEntidade { get; set; }
        public bool PendenteGerado { get; set; }
        public string ContratoFactoring { get; set; } = "";
        public string IDObra { get; set; } = "";
        public string WBSItem { get; set; } = "";
        public string IdMovCBLOrig { get; set; } = "";
        // Detail rows of the settlement line, each a set of column values.
        public StdBE100.StdBEColeccao<StdBE100.StdBECampos> LinhasDetalhe { get; set; } = new StdBE100.StdBEColeccao<StdBE100.StdBECampos>();
    }

    /// <summary>
    /// No lookup by key is defined here, unlike CctBEDocsPlanoPagamentos.
    /// </summary>
    public class CctBELinhasTransf : StdBE100.StdBEColeccao<CctBELinhaTransf>
    {
    }
}
