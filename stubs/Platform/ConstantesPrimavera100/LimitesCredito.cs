// Stand-in for the platform's credit-limit constants: what an operation does when a credit limit is exceeded.
namespace ConstantesPrimavera100
{
    public static class LimitesCredito
    {
        public const int Operacao_Avisar = 1;
        public const int Operacao_Bloquear = 2;
    }
}
