// Stand-in for the platform's shared enumerations (field types, exchange-rate direction, localisation, ...).
namespace StdBE100
{
    public static class StdBETipos
    {
        public enum EnumTipoCampo
        {
            cmpString = 0,
            e_String = 0,
            ClngPrimavera_Tipo_Texto = 0,
            e_Numerico = 1,
            ClngPrimavera_Tipo_Integer = 2,
            ClngPrimavera_Tipo_Data = 3,
            ftDateTime = 3,
            DataHora = 3
        }

        public enum EnumSentidoCambios
        {
        }

        public enum EnumLocalizacaoSede
        {
            LocalizacaoPT = 0,
            POR = 0,
            Espanha = 1
        }

        public enum EnumGlobalCultures
        {
            INVARIANT = 0
        }

        public enum EnumConstantesGlobais
        {
            gDocs_IVAIncluido = 0,
            CfgBasicaTodasAsLocalizacoes = 1
        }
    }
}
