/*
 * Holds one line of a bill-redraw document as plain data. It names the originating document by
 * module, branch, type, series, number, instalment and transfer, and carries its currency and
 * rates. It holds four amounts: original, pending, received and received in the original currency.
 * It also carries a generated-pending flag. CctBELinhasRecambio collects the lines and adds no
 * behaviour.
 */
namespace CctBE100
{
    using System;

    // A line of a bill-redraw document.
    public class CctBELinhaRecambio
    {
        public double CambioDocOrig { get; set; }
        public double CambioMAltDocOrig { get; set; }
        public double CambioMBaseDocOrig { get; set; }
        public string ContaBancosOrig { get; set; } = "";
        public double CorreccaoMonetaria { get; set; }
        /// <summary>
        /// Starts at the OLE Automation zero date rather than DateTime.MinValue.
        /// </summary>
        public DateTime DataDoc { get; set; } = new DateTime(1899, 12, 30);
        public bool EmModoEdicao { get; set; }
        public string Entidade { get; set; } = "";
        public string Estado { get; set; } = "";
        public string FilialOrig { get; set; } = "";
        public string ID { get; set; } = "";
        public string IDCabRec { get; set; } = "";
        public string IDHistorico { get; set; } = "";
        public string IDObra { get; set; } = "";
        public string ModuloOrig { get; set; } = "";
        public bool MoedaDaUEMDocOrig { get; set; }
        public string MoedaDocOrig { get; set; } = "";
        /// <summary>
        /// The original document number is kept both as a string here and as an int in
        /// NumDocOrigInt. Nothing keeps the two equal.
        /// </summary>
        public string NumDocOrig { get; set; } = "";
        public int NumDocOrigInt { get; set; }
        public int NumPrestacao { get; set; }
        public int NumTransferencia { get; set; }
        public bool PendenteGerado { get; set; }
        public string SerieOrig { get; set; } = "";
        public string TipoConta { get; set; } = "";
        public string TipoDocOrig { get; set; } = "";
        public string TipoEntidade { get; set; } = "";
        /// <summary>
        /// ValorOrig, ValorPend, ValorRec and ValorRecMoedaOrig are set independently. No code here
        /// derives the pending amount from the others or checks that received stays within pending.
        /// </summary>
        public double ValorOrig { get; set; }
        public double ValorPend { get; set; }
        public double ValorRec { get; set; }
        public double ValorRecMoedaOrig { get; set; }
    }

    public class CctBELinhasRecambio : StdBE100.StdBEColeccao<CctBELinhaRecambio> { }
}
