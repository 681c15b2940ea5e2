/*
 * Holds negative integer error codes as internal constants, plus one static error-description
 * string.
 */
namespace CctBS100
{


    internal static class GcpEngineErros
    {
        /// <summary>
        /// Being const, these values are copied into calling code at compile time, so changing one
        /// requires rebuilding those callers.
        /// </summary>
        public const int vbGcpEngineInsercaoAbortada = -711;
        public const int vbGcpEngineMovInexistente = -700;
        public const int vbGcpEngineDocExistente = -701;
        public const int vbGcpEngineTipoDocInexistente = -600;
        public const int vbGcpEngineVendedorInexistente = -599;
        public const int vbGcpEngineModoPagInexistente = -598;
        public const int vbGcpEngineCondPagInexistente = -597;
        public const int vbGcpEngineEntidadeInexistente = -596;
        public const int vbGcpEngineModoExpInexistente = -595;
        public const int vbGcpEngineMoedaInexistente = -594;
        public const int vbGcpEngineZonaInexistente = -593;
        public const int vbGcpEngineStockInsuficiente = -1000;
        public const int vbGcpEngineLimiteCreditoExcedido = -999;
        public const int vbGcpEngineDocumentoLiquidado = -998;
        public const int vbGcpEngineErroDocContabilidade = -997;
        /// <summary>
        /// Unlike the codes, this is a mutable static field shared by every caller in the process,
        /// so one writer's text can overwrite another's.
        /// </summary>
        public static string DescrErro = "";

    }


}
