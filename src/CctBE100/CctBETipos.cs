namespace CctBE100
{
    // The module's enumerations.
    public class CctBETipos
    {
        // Kind of a current-account document type (column TipoDocumento of DocumentosCCT).
        public enum CctTipoDocumento
        {
            CctTransferenciaAuto = 3,
            CctTransferencia = 5,
            ccTipoTransf = 5,
            CctTransferenciaAutoEstorno = 6,
            CctTransferenciaEstorno = 7,
            CctRecClassificacao = 8
        }

        // Which date of a payment-plan instalment the recurrence moves.
        public enum EnumTipoAfectacaoPlanoPagamentos
        {
            DataVencimento = 0
        }

        // Recurrence of the instalments of a payment plan.
        public enum EnumRecorrenciaPlanoPagamentos
        {
            Semanal = 0,
            Mensal = 1,
            Trimestral = 2,
            Semestral = 3,
            Anual = 4
        }
    }
}
