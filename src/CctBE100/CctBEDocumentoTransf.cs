// Transfer document: settlement header that moves pending documents to another account, state or entity.
using System;

namespace CctBE100
{
    /// <summary>
    /// The source side is TipoEntidade, Entidade and TipoConta, and each has a Destino counterpart.
    /// EstadoDestino and TipoTerceiroDestino have no source field in this class.
    /// </summary>
    public class CctBEDocumentoTransf
    {
        public string ID { get; set; } = "";
        public string Modulo { get; set; } = "";
        public string Filial { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        public string Serie { get; set; } = "";
        /// <summary>
        /// NumDoc is a string here, while NumRemessa below is an int, and the history record keeps
        /// NumRemessa as a string.
        /// </summary>
        public string NumDoc { get; set; } = "";
        /// <summary>
        /// DataDoc and DataUltimaActualizacao start at the OLE Automation zero date rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DataDoc { get; set; } = new DateTime(1899, 12, 30);
        public string TipoEntidade { get; set; } = "";
        public string Entidade { get; set; } = "";
        public string TipoConta { get; set; } = "";
        public string TipoEntidadeDestino { get; set; } = "";
        public string EntidadeDestino { get; set; } = "";
        public string TipoContaDestino { get; set; } = "";
        public string EstadoDestino { get; set; } = "";
        public string TipoTerceiroDestino { get; set; } = "";
        /// <summary>
        /// These three flags are plain values. No code in this class makes the destination fields
        /// depend on them.
        /// </summary>
        public bool MantemEntidadePendentes { get; set; }
        public bool ManterTipoContaOrigem { get; set; }
        public bool TransferenciaEstado { get; set; }
        public int FolhaVenc { get; set; }
        public string ContaBancaria { get; set; } = "";
        public int NumRemessa { get; set; }
        public string ContratoFactoring { get; set; } = "";
        public string Moeda { get; set; } = "";
        public bool MoedaDaUEM { get; set; }
        public double Cambio { get; set; }
        public double CambioMBase { get; set; }
        public double CambioMAlt { get; set; }
        /// <summary>
        /// An int here, while the discount, redraw, renewal and history records hold
        /// CorreccaoMonetaria as a double.
        /// </summary>
        public int CorreccaoMonetaria { get; set; }
        public double TotalDoc { get; set; }
        public double DifCambio { get; set; }
        public double DifArredondamento { get; set; }
        public double ValorRetencao { get; set; }
        public double ValorRetencaoGarantia { get; set; }
        public string Observacoes { get; set; } = "";
        public string TipoLancamento { get; set; } = "";
        public string IDObra { get; set; } = "";
        public string WBSItem { get; set; } = "";
        public string IDLinhaDoc { get; set; } = "";
        public string IDCabecMovCbl { get; set; } = "";
        public string CBLDiario { get; set; } = "";
        public int CBLNumDiario { get; set; }
        public int CBLEstado { get; set; }
        public int CBLAno { get; set; }
        public string Utilizador { get; set; } = "";
        public bool Anulado { get; set; }
        public DateTime DataUltimaActualizacao { get; set; } = new DateTime(1899, 12, 30);
        public bool EmModoEdicao { get; set; }
        public string EstadoBE { get; set; } = "";
        /// <summary>
        /// Starts as an empty collection of the lines to transfer. It is null only if a caller
        /// assigns null.
        /// </summary>
        public CctBELinhasTransf DocumentosTransferir { get; set; } = new CctBELinhasTransf();
    }
}
