// Stand-in for the migration library's connection helper: puts a command back on the default timeout.
namespace UpgradeHelpers.DB
{
    using System.Data.Common;

    public static class DbConnectionHelper
    {
        public const int TimeoutPorDefeito = 30;

        public static void ResetCommandTimeOut(DbCommand comando)
        {
            comando.CommandTimeout = TimeoutPorDefeito;
        }
    }
}
