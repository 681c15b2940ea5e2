// Stands in for the ERP engine's data-access object (ErpDS100.ErpDSO): the company database and the platform.
using System.Data;
using Microsoft.Data.Sqlite;
using StdPlatBS100;

namespace ErpDS100
{
    public partial class ErpDSO
    {
        public ErpDSO(BaseDadosSqlite baseDados)
        {
            BaseDados = baseDados;
            Plat = new StdPlatBS();
            Plat.BaseDados = baseDados;
        }

        /// <summary>The company database.</summary>
        public BaseDadosSqlite BaseDados { get; private set; }

        public StdPlatBS Plat { get; private set; }

        /// <summary>The open connection to the company database.</summary>
        public SqliteConnection BDAPL
        {
            get { return BaseDados.Conexao; }
        }

        /// <summary>Whether changes are written to the platform's change log.</summary>
        public bool LogActivo { get; set; }

        /// <summary>Runs a T-SQL command on the company database and answers the rows affected.</summary>
        public int ExecuteSQL(string sql)
        {
            return BaseDados.Executa(sql);
        }

        /// <summary>Runs a T-SQL query on the company database.</summary>
        public DataTable ConsultaDataTable(string sql)
        {
            return BaseDados.Consulta(sql);
        }
    }
}
