// Stand-in for the migration library's ADO-style recordset: a disconnected recordset built column by column.
namespace UpgradeHelpers.DB.ADO
{
    using System.Data;
    using System.Data.Common;

    public enum CursorLocationEnum
    {
        adUseClient = 3
    }

    public class ADORecordSetHelper : RecordSetHelper
    {
        public ADORecordSetHelper(string nome)
            : base(new DataTable(nome))
        {
        }

        public CursorLocationEnum CursorLocation { get; set; }

        public DbConnection ActiveConnection { get; set; }

        public LockTypeEnum LockType { get; set; }

        public void Open()
        {
            MoveFirst();
        }
    }
}
