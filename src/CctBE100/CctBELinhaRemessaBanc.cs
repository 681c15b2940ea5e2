// Pending document line of a bank remittance, and the collection of them.
using System;

namespace CctBE100
{
    public class CctBELinhaRemessaBanc
    {
        public string ID { get; set; } = "";
        public string IDHistorico { get; set; } = "";
        public string Filial { get; set; } = "";
        public string Modulo { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        public string Serie { get; set; } = "";
        /// <summary>
        /// Text form of the number. NumDocInt holds it as an int, and nothing here keeps the two in
        /// step.
        /// </summary>
        public string NumDoc { get; set; } = "";
        public int NumDocInt { get; set; }
        public int NumPrestacao { get; set; }
        public int NumTransferencia { get; set; }
        /// <summary>
        /// Dates default to 1899-12-30, the OLE Automation zero date, rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DataDoc { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataVenc { get; set; } = new DateTime(1899, 12, 30);
        public string TipoEntidade { get; set; } = "";
        public string Entidade { get; set; } = "";
        public string TipoConta { get; set; } = "";
        public string Estado { get; set; } = "";
        public string Moeda { get; set; } = "";
        public bool MoedaDaUEM { get; set; }
        public double Cambio { get; set; }
        public double CambioMBase { get; set; }
        public double CambioMAlt { get; set; }
        /// <summary>
        /// An int, as on the transfer types, while history records and discount, renewal and redraw
        /// headers use a double. A fraction is lost when copied in.
        /// </summary>
        public int CorreccaoMonetaria { get; set; }
        public double ValorRec { get; set; }
        public double ValorDesconto { get; set; }
        public double ValorRetencao { get; set; }
        public double ValorRetencaoGarantia { get; set; }
        public double ValorRetTransfMoedaOrig { get; set; }
        public double ValorRetGarTransfMoedaOrig { get; set; }
        public string ContaDomiciliacao { get; set; } = "";
        public string Mandato { get; set; } = "";
        public string IDObra { get; set; } = "";
        public string WBSItem { get; set; } = "";
        public string IdMovCBLOrig { get; set; } = "";
        public bool PendenteGerado { get; set; }
    }

    /// <summary>
    /// No lookup by key is defined here, unlike CctBEDocsPlanoPagamentos.
    /// </summary>
    public class CctBELinhasRemessaBanc : StdBE100.StdBEColeccao<CctBELinhaRemessaBanc>
    {
    }
}
