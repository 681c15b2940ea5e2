/*
 * Declares a transfer-type enumeration and a factory for the aggregated-line struct. The factory
 * starts the struct's origin and work string fields as empty strings rather than null.
 */
using CctBE100;
using ICctBS100;
using StdBE100;
using BasBE100;
using StdPlatBS100;
using Primavera.Extensibility.BusinessEntities;

namespace CctBS100
{
    public partial class CctBSTransferencias : CctBSBaseService, ICctBSTransferencias
    {
        internal enum TipoTransferencia
        {
            /// <summary>
            /// Zero is the value any unassigned field or default instance of this enum holds.
            /// </summary>
            NaoDefinido = 0,
            TpTransfEstado = 1,
            TpTransfEntidade = 2,
            tpTransfConta = 3,
            tpTransfOutra = 4,
            tpTransfTipoTerceiro = 5
        }
        private partial struct TLinhaAgregada
        {

            public static TLinhaAgregada CreateInstance()
            {
                // A new struct leaves its string fields null, so the next five assignments make
                // them empty.
                TLinhaAgregada result = new TLinhaAgregada();
                result.EstadoOrigem = string.Empty;
                result.TipoContaOrigem = string.Empty;
                result.TipoEntidadeOrigem = string.Empty;
                result.EntidadeOrigem = string.Empty;
                result.IdObra = string.Empty;
                return result;
            }
        }
    }
}
