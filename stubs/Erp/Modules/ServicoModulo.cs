// Stand-in for the other ERP modules' data access: entity properties <-> table columns by name, in SQL on the company database.
namespace ModulosBS100
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using StdBE100;
    using StdPlatBS100;

    public abstract class ServicoModulo
    {
        protected readonly ErpDS100.ErpDSO DSO;

        protected ServicoModulo(ErpDS100.ErpDSO dso)
        {
            DSO = dso;
        }

        protected BaseDadosSqlite BD { get { return DSO.BaseDados; } }

        private static string[] Lista(string chaves)
        {
            return chaves.Split(',').Select(c => c.Trim()).ToArray();
        }

        private static string Where(string chaves, int primeiro)
        {
            return " WHERE " + string.Join(" AND ", Lista(chaves).Select((c, i) => "[" + c + "] = @p" + (primeiro + i)));
        }

        private static object[] Parametros(IEnumerable<object> valores)
        {
            return valores.Select(v => v == null ? DBNull.Value : v is Enum ? (object)Convert.ToInt32(v) : v).ToArray();
        }

        protected DataTable Consulta(string sql, params object[] valores)
        {
            return BD.ConsultaParametros(sql, Parametros(valores));
        }

        protected int Executa(string sql, params object[] valores)
        {
            return BD.ExecutaParametros(sql, Parametros(valores));
        }

        // The columns of a table.
        private HashSet<string> Colunas(string tabela)
        {
            var cols = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow r in BD.ConsultaParametros("PRAGMA table_info(" + tabela + ")").Rows)
            {
                cols.Add(Convert.ToString(r["name"]));
            }
            return cols;
        }

        // A value as the database answers it (typed by the column's declared type), null for NULL.
        private static object Valor(object valor)
        {
            return valor is DBNull ? null : valor;
        }

        protected static object Converte(object valor, Type tipo)
        {
            if (valor == null || valor is DBNull)
            {
                if (tipo == typeof(string)) return "";
                if (tipo == typeof(DateTime)) return new DateTime(1899, 12, 30);
                return tipo.IsValueType ? Activator.CreateInstance(tipo) : null;
            }
            if (tipo.IsInstanceOfType(valor)) return valor;
            if (tipo.IsEnum) return Enum.ToObject(tipo, Convert.ToInt32(valor, CultureInfo.InvariantCulture));
            return Convert.ChangeType(valor, tipo, CultureInfo.InvariantCulture);
        }

        protected bool ExisteReg(string tabela, string chaves, params object[] valores)
        {
            return Consulta("SELECT 1 FROM [" + tabela + "]" + Where(chaves, 1) + " LIMIT 1", valores).Rows.Count > 0;
        }

        protected int ApagaReg(string tabela, string chaves, params object[] valores)
        {
            return Executa("DELETE FROM [" + tabela + "]" + Where(chaves, 1), valores);
        }

        // One column of the row with these key values (null when there is no such row).
        protected object ValorReg(string tabela, string chaves, object[] valores, string atributo)
        {
            DataTable dt = Consulta("SELECT [" + atributo + "] FROM [" + tabela + "]" + Where(chaves, 1) + " LIMIT 1", valores);
            return dt.Rows.Count == 0 ? null : Valor(dt.Rows[0][0]);
        }

        // Several columns of the row with these key values (null when there is no such row).
        protected StdBECampos ValoresReg(string tabela, string chaves, object[] valores, string[] atributos)
        {
            DataTable dt = Consulta("SELECT " + string.Join(", ", atributos.Select(a => "[" + a + "]")) + " FROM [" + tabela + "]" + Where(chaves, 1) + " LIMIT 1", valores);
            if (dt.Rows.Count == 0) return null;
            var campos = new StdBECampos();
            foreach (string a in atributos)
            {
                campos.Insere(new StdBECampo { Nome = a, Valor = Valor(dt.Rows[0][a]) });
            }
            return campos;
        }

        protected int GravaValor(string tabela, string chaves, object[] valores, string atributo, object valor)
        {
            return Executa("UPDATE [" + tabela + "] SET [" + atributo + "] = @p1" + Where(chaves, 2), new[] { valor }.Concat(valores).ToArray());
        }

        protected int GravaValores(string tabela, string chaves, object[] valores, StdBECampos campos)
        {
            var lista = campos == null ? new List<StdBECampo>() : campos.Cast<StdBECampo>().ToList();
            if (lista.Count == 0) return 0;
            string set = string.Join(", ", lista.Select((c, i) => "[" + c.Nome + "] = @p" + (i + 1)));
            return Executa("UPDATE [" + tabela + "] SET " + set + Where(chaves, lista.Count + 1), lista.Select(c => c.Valor).Concat(valores).ToArray());
        }

        private static IEnumerable<PropertyInfo> Propriedades(Type t)
        {
            return t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0);
        }

        // Entities read from the rows: each property takes the column of its name.
        protected List<T> LeRegs<T>(DataTable dt) where T : new()
        {
            var lista = new List<T>();
            foreach (DataRow r in dt.Rows)
            {
                T entidade = new T();
                foreach (PropertyInfo p in Propriedades(typeof(T)).Where(p => p.CanWrite && dt.Columns.Contains(p.Name)))
                {
                    p.SetValue(entidade, Converte(r[p.Name], p.PropertyType));
                }
                lista.Add(entidade);
            }
            return lista;
        }

        // The entity in the row with these key values (null when there is none).
        protected T LeReg<T>(string tabela, string chaves, params object[] valores) where T : class, new()
        {
            return LeRegs<T>(Consulta("SELECT * FROM [" + tabela + "]" + Where(chaves, 1) + " LIMIT 1", valores)).FirstOrDefault();
        }

        // Writes the entity's properties that are columns of the table: updates the row with its key values, or inserts it.
        protected void GravaReg(string tabela, string chaves, object entidade)
        {
            var cols = Colunas(tabela);
            var valores = Propriedades(entidade.GetType())
                .Where(p => p.CanRead && cols.Contains(p.Name))
                .ToDictionary(p => p.Name, p => p.GetValue(entidade), StringComparer.OrdinalIgnoreCase);
            object[] chave = Lista(chaves).Select(c => valores[c]).ToArray();
            if (ExisteReg(tabela, chaves, chave))
            {
                var campos = valores.Keys.Where(k => !Lista(chaves).Contains(k, StringComparer.OrdinalIgnoreCase)).ToList();
                if (campos.Count == 0) return;
                string set = string.Join(", ", campos.Select((c, i) => "[" + c + "] = @p" + (i + 1)));
                Executa("UPDATE [" + tabela + "] SET " + set + Where(chaves, campos.Count + 1), campos.Select(c => valores[c]).Concat(chave).ToArray());
            }
            else
            {
                Executa("INSERT INTO [" + tabela + "] (" + string.Join(", ", valores.Keys.Select(k => "[" + k + "]")) + ") VALUES ("
                    + string.Join(", ", valores.Keys.Select((k, i) => "@p" + (i + 1))) + ")", valores.Values.ToArray());
            }
        }
    }
}
