// Stands in for the company's SQL Server database: an SQLite database in the process that runs the module's T-SQL after rewriting it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace StdPlatBS100
{
    public partial class BaseDadosSqlite : IDisposable
    {
        const string FormatoData = "yyyy-MM-dd HH:mm:ss.FFF";
        static readonly ConditionalWeakTable<DbConnection, BaseDadosSqlite> Abertas = new();
        static readonly Regex DataIso = new(@"^\d{4}-\d{2}-\d{2}([ T]\d{2}:\d{2}(:\d{2}(\.\d+)?)?)?$");

        SqliteTransaction transaccao;
        int nivelTransaccao;

        public SqliteConnection Conexao { get; }

        BaseDadosSqlite(string ligacao)
        {
            Conexao = new SqliteConnection(ligacao);
            Conexao.Open();
            Abertas.AddOrUpdate(Conexao, this);
        }

        /// <summary>Creates a new database (":memory:" allowed) and runs the DDL file on it.</summary>
        public static BaseDadosSqlite Cria(string ficheiro, string ficheiroSchema)
        {
            var bd = new BaseDadosSqlite(new SqliteConnectionStringBuilder { DataSource = ficheiro, Mode = SqliteOpenMode.ReadWriteCreate, Pooling = false }.ToString());
            using (var cmd = bd.Conexao.CreateCommand())
            {
                cmd.CommandText = File.ReadAllText(ficheiroSchema);
                cmd.ExecuteNonQuery();
            }
            return bd;
        }

        /// <summary>Opens an existing database file.</summary>
        public static BaseDadosSqlite Abre(string ficheiro)
        {
            return new BaseDadosSqlite(new SqliteConnectionStringBuilder { DataSource = ficheiro, Mode = SqliteOpenMode.ReadWrite, Pooling = false }.ToString());
        }

        /// <summary>Current transaction of a connection opened by this class, or null.</summary>
        public static DbTransaction TransaccaoDe(DbConnection conexao)
        {
            return Abertas.TryGetValue(conexao, out var bd) ? bd.transaccao : null;
        }

        public void IniciaTransaccao()
        {
            if (transaccao == null) transaccao = Conexao.BeginTransaction();
            nivelTransaccao++;
        }

        public void TerminaTransaccao()
        {
            // SQL Server's COMMIT raises an error when no transaction is open; here ending one
            // with none open does nothing.
            if (transaccao == null) return;
            nivelTransaccao--;
            if (nivelTransaccao > 0) return;
            transaccao.Commit();
            transaccao.Dispose();
            transaccao = null;
        }

        /// <summary>Rolls back the whole transaction, at any nesting level (as SQL Server's ROLLBACK does).</summary>
        public void DesfazTransaccao()
        {
            nivelTransaccao = 0;
            if (transaccao == null) return;
            transaccao.Rollback();
            transaccao.Dispose();
            transaccao = null;
        }

        public int Executa(string tsql) => ExecutaParametros(tsql);

        public DataTable Consulta(string tsql) => ConsultaParametros(tsql);

        /// <summary>Rewrites the command's text and runs it, statement by statement.</summary>
        public int ExecutaComando(DbCommand cmd)
        {
            int n = 0;
            foreach (var ins in Traduz(cmd.CommandText))
            {
                cmd.CommandText = ins.Sql;
                n += cmd.ExecuteNonQuery();
            }
            return n;
        }

        /// <summary>New SQL with values as parameters @p1..@pN.</summary>
        public int ExecutaParametros(string sql, params object[] valores)
        {
            int n = 0;
            foreach (var ins in Traduz(sql))
                n += ins.Procedimento != null ? ExecutaProcedimento(ins.Procedimento, ins.Argumentos) : ExecutaTexto(ins.Sql, valores);
            return n;
        }

        /// <summary>
        /// Only the first translated statement runs, where SQL Server runs the whole batch.
        /// </summary>
        public DataTable ConsultaParametros(string sql, params object[] valores) => ConsultaTexto(Traduz(sql)[0].Sql, valores);

        /// <summary>The column names of a table.</summary>
        public HashSet<string> Colunas(string tabela)
        {
            var colunas = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow r in ConsultaTexto("SELECT name FROM pragma_table_info(@p1)", new object[] { tabela }).Rows)
                colunas.Add((string)r[0]);
            return colunas;
        }

        public void Dispose()
        {
            DesfazTransaccao();
            Abertas.Remove(Conexao);
            Conexao.Dispose();
        }

        // ---------- running ----------

        SqliteCommand Comando(string sql, object[] valores)
        {
            var cmd = Conexao.CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = transaccao;
            for (int i = 0; i < valores.Length; i++)
                cmd.Parameters.AddWithValue("@p" + (i + 1), ValorSqlite(valores[i]));
            return cmd;
        }

        int ExecutaTexto(string sql, object[] valores)
        {
            using var cmd = Comando(sql, valores);
            return cmd.ExecuteNonQuery();
        }

        DataTable ConsultaTexto(string sql, object[] valores)
        {
            using var cmd = Comando(sql, valores);
            using var r = cmd.ExecuteReader();
            return LeTabela(r);
        }

        internal static object ValorSqlite(object v)
        {
            switch (v)
            {
                case null: return DBNull.Value;
                case DateTime d: return d.ToString(FormatoData, CultureInfo.InvariantCulture);
                default: return v;
            }
        }

        static DateTime? LeData(object v)
        {
            var s = Convert.ToString(v, CultureInfo.InvariantCulture).Trim();
            if (s.Length == 0) return new DateTime(1900, 1, 1);
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return d;
            return null;
        }

        // The result as SQL Server's provider would type it: declared column types give the .NET type
        // (DATETIME -> DateTime, BIT -> bool, FLOAT -> double, INTEGER -> int, TEXT -> string); computed columns take the type of their values.
        static DataTable LeTabela(SqliteDataReader r)
        {
            int n = r.FieldCount;
            var declarados = new string[n];
            var esquema = r.GetSchemaTable();
            for (int i = 0; i < n; i++)
            {
                var origem = esquema.Rows[i]["BaseColumnName"];
                declarados[i] = origem is DBNull || string.IsNullOrEmpty(origem as string) ? null : r.GetDataTypeName(i);
            }
            var linhas = new List<object[]>();
            while (r.Read())
            {
                var v = new object[n];
                r.GetValues(v);
                linhas.Add(v);
            }
            var tabela = new DataTable();
            var nomes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < n; i++)
            {
                Type tipo = declarados[i] != null ? TipoDeclarado(declarados[i]) : null;
                tipo ??= TipoDosValores(linhas, i);
                // In SQL Server a column's declared type fixes the result type; here one value
                // that will not convert makes the whole column typed object.
                if (!linhas.All(l => Converte(l[i], tipo, out _))) tipo = typeof(object);
                foreach (var l in linhas) { Converte(l[i], tipo, out var c); l[i] = c; }
                string nome = r.GetName(i), unico = nome;
                for (int k = 1; !nomes.Add(unico); k++) unico = nome + k;
                tabela.Columns.Add(unico, tipo);
            }
            foreach (var l in linhas) tabela.Rows.Add(l);
            tabela.AcceptChanges();
            return tabela;
        }

        // The column types of the schema (src/Schema.sql) and the .NET type each stands for.
        static Type TipoDeclarado(string declarado)
        {
            switch (declarado.ToUpperInvariant())
            {
                case "BIT": return typeof(bool);
                case "INTEGER": return typeof(int);
                case "FLOAT": return typeof(double);
                case "DATETIME": return typeof(DateTime);
                case "TEXT": return typeof(string);
                default: return null;
            }
        }

        static Type TipoDosValores(List<object[]> linhas, int i)
        {
            var valores = linhas.Select(l => l[i]).Where(v => !(v is DBNull)).ToList();
            if (valores.Count == 0) return typeof(object);
            if (valores.All(v => v is long)) return valores.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? typeof(int) : typeof(long);
            if (valores.All(v => v is long || v is double)) return typeof(double);
            if (valores.All(v => v is string s && DataIso.IsMatch(s))) return typeof(DateTime);
            if (valores.All(v => v is string)) return typeof(string);
            return typeof(object);
        }

        static bool Converte(object v, Type tipo, out object resultado)
        {
            resultado = v;
            if (v is DBNull || tipo == typeof(object) || v.GetType() == tipo) return true;
            try
            {
                if (tipo == typeof(DateTime))
                {
                    var d = LeData(v);
                    if (d == null) return false;
                    resultado = d.Value;
                }
                else if (tipo == typeof(bool))
                {
                    if (v is string s)
                    {
                        if (s == "1" || s.Equals("True", StringComparison.OrdinalIgnoreCase)) resultado = true;
                        else if (s == "0" || s.Equals("False", StringComparison.OrdinalIgnoreCase)) resultado = false;
                        else return false;
                    }
                    else resultado = Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0;
                }
                else if (tipo == typeof(string)) resultado = v is double x ? x.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
                else resultado = Convert.ChangeType(v is string s2 && s2.Trim().Length == 0 ? 0 : v, tipo, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                resultado = v;
                return false;
            }
        }
    }
}
