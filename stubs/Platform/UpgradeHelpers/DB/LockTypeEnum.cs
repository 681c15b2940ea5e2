// Stand-in for the migration library's recordset lock types.
namespace UpgradeHelpers.DB
{
    public enum LockTypeEnum
    {
        adLockUnspecified = -1,
        adLockReadOnly = 1,
        adLockPessimistic = 2,
        adLockOptimistic = 3,
        adLockBatchOptimistic = 4
    }
}
