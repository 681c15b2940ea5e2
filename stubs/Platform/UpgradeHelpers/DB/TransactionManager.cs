// Stand-in for the migration library's transaction manager: enlists a command in its connection's current transaction.
namespace UpgradeHelpers.DB
{
    using System.Data.Common;
    using StdPlatBS100;

    public static class TransactionManager
    {
        public static void SetCommandTransaction(DbCommand comando)
        {
            comando.Transaction = BaseDadosSqlite.TransaccaoDe(comando.Connection);
        }
    }
}
