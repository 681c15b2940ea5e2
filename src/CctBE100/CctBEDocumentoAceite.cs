/*
 * Carries the header of a bill-acceptance document as plain data: module, branch, type, series and
 * number, the entity, the destination account type and state, the currency and exchange rates, the
 * guarantor details and the accounting journal fields. Its lines sit in DocumentosAceites. The
 * class has no methods, so other code fills and reads these values.
 */
namespace CctBE100
{
    using System;

    // Header of a bill-acceptance document.
    public class CctBEDocumentoAceite
    {
        public string Avalista { get; set; } = "";
        public double Cambio { get; set; }
        public double CambioMAlt { get; set; }
        public double CambioMBase { get; set; }
        public int CBLAno { get; set; }
        public string CBLDiario { get; set; } = "";
        public int CBLEstado { get; set; }
        public int CBLNumDiario { get; set; }
        public string ContaBancaria { get; set; } = "";
        /// <summary>
        /// Both dates start at the OLE Automation zero date rather than DateTime.MinValue.
        /// </summary>
        public DateTime DataDoc { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataUltimaActualizacao { get; set; } = new DateTime(1899, 12, 30);
        /// <summary>
        /// Starts as an empty collection, so lines can be added at once. It is null only if a
        /// caller assigns null.
        /// </summary>
        public CctBELinhasAceite DocumentosAceites { get; set; } = new CctBELinhasAceite();
        public bool EmModoEdicao { get; set; }
        public string Entidade { get; set; } = "";
        public string EstadoDestino { get; set; } = "";
        public string Filial { get; set; } = "";
        public string ID { get; set; } = "";
        public string IDCabecMovCbl { get; set; } = "";
        public string IDObra { get; set; } = "";
        public string Modulo { get; set; } = "";
        public string Moeda { get; set; } = "";
        public bool MoedaDaUEM { get; set; }
        public string NIB { get; set; } = "";
        public string NumAceite { get; set; } = "";
        public string NumContribuinteAvalista { get; set; } = "";
        /// <summary>
        /// NumDoc is an int here, whereas the redraw, transfer and history records keep NumDoc as a
        /// string.
        /// </summary>
        public int NumDoc { get; set; }
        public string Observacoes { get; set; } = "";
        public string Serie { get; set; } = "";
        public string TipoContaDestino { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        public string TipoEntidade { get; set; } = "";
        public string TipoLancamento { get; set; } = "";
    }
}
