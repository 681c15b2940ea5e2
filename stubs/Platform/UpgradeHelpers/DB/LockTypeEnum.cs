// Stand-in for the migration library's recordset lock types.
namespace UpgradeHelpers.DB
{
    public enum LockTypeEnum
    {
        adLockBatchOptimistic = 4
    }
}
