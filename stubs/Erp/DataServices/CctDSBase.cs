// Stand-in for the ERP's generic data-service part of the current-account module: entity properties <-> table columns by name.
namespace ICctDS100
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using StdBE100;
    using StdPlatBS100;

    public abstract class CctDSBase
    {
        // A collection property of an entity stored in its own table, linked by "LineColumn=HeaderProperty" pairs.
        protected sealed class Linhas
        {
            public string Propriedade, Tabela;
            public string[] Colunas, Campos;
            public Dictionary<string, string> Alias;
            public Linhas[] Sub;

            // alias: "Column=ItemProperty" pairs for item properties stored under another column name.
            public Linhas(string propriedade, string tabela, string ligacao, string alias = "", params Linhas[] sub)
            {
                Propriedade = propriedade;
                Tabela = tabela;
                Colunas = Pares(ligacao).Keys.ToArray();
                Campos = Pares(ligacao).Values.ToArray();
                Alias = Pares(alias);
                Sub = sub;
            }
        }

        protected static Dictionary<string, string> Pares(string pares)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string[] p in pares.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=')))
            {
                d[p[0].Trim()] = p[p.Length - 1].Trim();
            }
            return d;
        }

        protected readonly ErpDS100.ErpDSO DSO;
        protected readonly string Tabela;
        protected readonly string[] Chaves;
        protected Linhas[] DefLinhas = new Linhas[0];
        protected Dictionary<string, string> AliasCab = Pares("");
        private readonly Dictionary<string, HashSet<string>> m_colunas = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

        protected CctDSBase(ErpDS100.ErpDSO dso, string tabela, string chaves)
        {
            DSO = dso;
            Tabela = tabela;
            Chaves = Lista(chaves);
        }

        protected BaseDadosSqlite BD { get { return DSO.BaseDados; } }

        protected static string[] Lista(string colunas)
        {
            return string.IsNullOrEmpty(colunas) ? new string[0] : colunas.Split(',').Select(c => c.Trim()).ToArray();
        }

        // The column names of a table.
        protected HashSet<string> Colunas(string tabela)
        {
            HashSet<string> cols;
            if (!m_colunas.TryGetValue(tabela, out cols))
            {
                cols = BD.Colunas(tabela);
                m_colunas[tabela] = cols;
            }
            return cols;
        }

        private static string Where(string[] colunas, int primeiro)
        {
            if (colunas.Length == 0) return "";
            return " WHERE " + string.Join(" AND ", colunas.Select((c, i) => "[" + c + "] = @p" + (primeiro + i)));
        }

        private static object ValorParametro(object valor)
        {
            if (valor == null) return DBNull.Value;
            if (valor is Enum) return Convert.ToInt32(valor);
            return valor;
        }

        private static object[] Parametros(IEnumerable<object> valores)
        {
            return valores.Select(ValorParametro).ToArray();
        }

        // A value read (already typed by its column), null for NULL.
        private static object ValorBD(object valor)
        {
            return valor is DBNull ? null : valor;
        }

        protected static object Converte(object valor, Type tipo)
        {
            Type baseTipo = Nullable.GetUnderlyingType(tipo);
            if (valor == null || valor is DBNull)
            {
                if (baseTipo != null || !tipo.IsValueType) return tipo == typeof(string) ? "" : null;
                if (tipo == typeof(DateTime)) return new DateTime(1899, 12, 30);
                return Activator.CreateInstance(tipo);
            }
            tipo = baseTipo ?? tipo;
            if (tipo.IsInstanceOfType(valor)) return valor;
            if (tipo == typeof(string)) return Convert.ToString(valor, CultureInfo.InvariantCulture);
            if (tipo.IsEnum) return Enum.ToObject(tipo, Convert.ToInt32(valor, CultureInfo.InvariantCulture));
            return Convert.ChangeType(valor, tipo, CultureInfo.InvariantCulture);
        }

        protected DataTable Consulta(string sql, params object[] valores)
        {
            return BD.ConsultaParametros(sql, Parametros(valores));
        }

        protected int Executa(string sql, params object[] valores)
        {
            return BD.ExecutaParametros(sql, Parametros(valores));
        }

        // First column of the first row, typed by SQLite's storage class (null when none).
        protected object Escalar(string sql, params object[] valores)
        {
            DataTable dt = Consulta(sql, valores);
            return dt.Rows.Count == 0 || dt.Rows[0][0] is DBNull ? null : dt.Rows[0][0];
        }

        protected StdBELista Lista(DataTable dt)
        {
            return new StdBELista(dt);
        }

        // Builds "@pN, @pN+1, ..." for an IN list starting at parameter N.
        protected static string ListaIn(int primeiro, int quantos)
        {
            return string.Join(", ", Enumerable.Range(primeiro, quantos).Select(i => "@p" + i));
        }

        protected DataTable Registos(string tabela, string[] colunas, object[] valores, string ordem = "rowid")
        {
            return Consulta("SELECT * FROM [" + tabela + "]" + Where(colunas, 1) + " ORDER BY " + ordem, valores);
        }

        protected bool ExisteReg(string tabela, string[] colunas, params object[] valores)
        {
            return Consulta("SELECT 1 FROM [" + tabela + "]" + Where(colunas, 1) + " LIMIT 1", valores).Rows.Count > 0;
        }

        protected int ApagaReg(string tabela, string[] colunas, params object[] valores)
        {
            return Executa("DELETE FROM [" + tabela + "]" + Where(colunas, 1), valores);
        }

        protected object ValorReg(string tabela, string[] colunas, object[] valores, string atributo)
        {
            DataTable dt = Consulta("SELECT [" + atributo + "] FROM [" + tabela + "]" + Where(colunas, 1) + " LIMIT 1", valores);
            return dt.Rows.Count == 0 ? null : ValorBD(dt.Rows[0][0]);
        }

        protected StdBECampos ValoresReg(string tabela, string[] colunas, object[] valores, string[] atributos)
        {
            DataTable dt = Consulta("SELECT " + string.Join(", ", atributos.Select(a => "[" + a + "]")) + " FROM [" + tabela + "]" + Where(colunas, 1) + " LIMIT 1", valores);
            if (dt.Rows.Count == 0) return null;
            return Campos(dt.Rows[0], atributos);
        }

        private static StdBECampos Campos(DataRow linha, IEnumerable<string> atributos)
        {
            var campos = new StdBECampos();
            foreach (string a in atributos)
            {
                campos.Insere(new StdBECampo { Nome = a, Valor = ValorBD(linha[a]) });
            }
            return campos;
        }

        protected void GravaValor(string tabela, string[] colunas, object[] valores, string atributo, object valor)
        {
            Executa("UPDATE [" + tabela + "] SET [" + atributo + "] = @p1" + Where(colunas, 2), new[] { valor }.Concat(valores).ToArray());
        }

        protected void GravaValores(string tabela, string[] colunas, object[] valores, StdBECampos campos)
        {
            var lista = campos.Cast<StdBECampo>().ToList();
            string set = string.Join(", ", lista.Select((c, i) => "[" + c.Nome + "] = @p" + (i + 1)));
            Executa("UPDATE [" + tabela + "] SET " + set + Where(colunas, lista.Count + 1), lista.Select(c => c.Valor).Concat(valores).ToArray());
        }

        protected StdBEDefCamposUtil DefCamposUtil(string tabela)
        {
            var def = new StdBEDefCamposUtil();
            foreach (string c in Colunas(tabela).Where(c => c.StartsWith("CDU_", StringComparison.OrdinalIgnoreCase)))
            {
                def.Insere(new StdBEDefCampoUtil { Nome = c });
            }
            return def;
        }

        // The user fields (CDU_*) of a table, with no values.
        protected StdBECampos CamposUtil(string tabela)
        {
            var campos = new StdBECampos();
            foreach (string c in Colunas(tabela).Where(c => c.StartsWith("CDU_", StringComparison.OrdinalIgnoreCase)))
            {
                campos.Insere(new StdBECampo { Nome = c });
            }
            return campos;
        }

        private static bool Simples(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(DateTime);
        }

        private static IEnumerable<PropertyInfo> Propriedades(Type t)
        {
            return t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0);
        }

        private static PropertyInfo Propriedade(object o, string nome)
        {
            return Propriedades(o.GetType()).FirstOrDefault(p => string.Equals(p.Name, nome, StringComparison.OrdinalIgnoreCase));
        }

        protected static object LePropriedade(object o, string nome)
        {
            PropertyInfo p = Propriedade(o, nome);
            return p == null ? null : p.GetValue(o);
        }

        // Fills an entity's simple properties and user fields from a row (aliased properties from their column).
        protected static void Preenche(object entidade, DataRow linha, IDictionary<string, string> alias = null)
        {
            foreach (PropertyInfo p in Propriedades(entidade.GetType()).Where(p => p.CanWrite))
            {
                if (Simples(p.PropertyType) && linha.Table.Columns.Contains(p.Name))
                {
                    p.SetValue(entidade, Converte(linha[p.Name], p.PropertyType));
                }
            }
            foreach (var a in (alias ?? new Dictionary<string, string>()).Where(a => linha.Table.Columns.Contains(a.Key)))
            {
                PropertyInfo p = Propriedade(entidade, a.Value);
                p.SetValue(entidade, Converte(linha[a.Key], p.PropertyType));
            }
            PropertyInfo pcu = Propriedade(entidade, "CamposUtil");
            if (pcu != null)
            {
                var nomes = linha.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(c => c.StartsWith("CDU_", StringComparison.OrdinalIgnoreCase));
                pcu.SetValue(entidade, Campos(linha, nomes));
            }
        }

        protected T Carrega<T>(string tabela, DataRow linha, Linhas[] defs = null) where T : new()
        {
            T entidade = new T();
            Preenche(entidade, linha, tabela == Tabela ? AliasCab : null);
            foreach (Linhas def in defs ?? new Linhas[0])
            {
                CarregaLinhas(entidade, def);
            }
            PropertyInfo pe = Propriedade(entidade, "EmModoEdicao");
            if (pe != null) pe.SetValue(entidade, true);
            return entidade;
        }

        // Reads the first row matching the columns into a new entity with its lines (null when none).
        protected T LeReg<T>(string tabela, string[] colunas, params object[] valores) where T : new()
        {
            DataTable dt = Registos(tabela, colunas, valores);
            return dt.Rows.Count == 0 ? default(T) : Carrega<T>(tabela, dt.Rows[0], tabela == Tabela ? DefLinhas : null);
        }

        protected List<T> LeRegs<T>(DataTable dt, string tabela) where T : new()
        {
            return dt.Rows.Cast<DataRow>().Select(r => Carrega<T>(tabela, r)).ToList();
        }

        // The item type of a line collection (an StdBEColeccao<T>).
        private static Type TipoItem(Type colecao)
        {
            Type t = colecao;
            while (!(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(StdBEColeccao<>))) t = t.BaseType;
            return t.GetGenericArguments()[0];
        }

        // Link values of a line: the header's properties, or the values already written to the header's row.
        private object[] ValoresLigacao(object cab, Linhas def, IDictionary<string, object> linhaCab = null)
        {
            return def.Campos.Select(c => linhaCab != null && linhaCab.ContainsKey(c) ? linhaCab[c] : LePropriedade(cab, c)).ToArray();
        }

        private void CarregaLinhas(object cab, Linhas def)
        {
            object col = LePropriedade(cab, def.Propriedade);
            Type tipo = TipoItem(col.GetType());
            MethodInfo insere = col.GetType().GetMethod("Insere");
            foreach (DataRow r in Registos(def.Tabela, def.Colunas, ValoresLigacao(cab, def)).Rows)
            {
                object item = Activator.CreateInstance(tipo);
                Preenche(item, r, def.Alias);
                PropertyInfo pe = Propriedade(item, "EmModoEdicao");
                if (pe != null) pe.SetValue(item, true);
                foreach (Linhas sub in def.Sub) CarregaLinhas(item, sub);
                insere.Invoke(col, new[] { item });
            }
        }

        private void ApagaLinhas(object[] valores, Linhas def)
        {
            if (def.Sub.Length > 0)
            {
                foreach (DataRow r in Registos(def.Tabela, def.Colunas, valores).Rows)
                {
                    foreach (Linhas sub in def.Sub) ApagaLinhas(sub.Campos.Select(c => r[c]).ToArray(), sub);
                }
            }
            ApagaReg(def.Tabela, def.Colunas, valores);
        }

        // Inserts a row with the object's properties that are columns of the table, its user fields and the extra values.
        protected void Insere(object o, string tabela, IDictionary<string, object> extra, IDictionary<string, string> alias = null)
        {
            var valores = ValoresObjecto(o, tabela, extra, alias);
            Executa("INSERT INTO [" + tabela + "] (" + string.Join(", ", valores.Keys.Select(k => "[" + k + "]")) + ") VALUES (" + ListaIn(1, valores.Count) + ")", valores.Values.ToArray());
        }

        private Dictionary<string, object> ValoresObjecto(object o, string tabela, IDictionary<string, object> extra, IDictionary<string, string> alias)
        {
            var cols = Colunas(tabela);
            var valores = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (PropertyInfo p in Propriedades(o.GetType()).Where(p => p.CanRead && Simples(p.PropertyType) && cols.Contains(p.Name)))
            {
                valores[p.Name] = p.GetValue(o);
            }
            var cu = LePropriedade(o, "CamposUtil") as StdBECampos;
            if (cu != null)
            {
                foreach (StdBECampo c in cu.Cast<StdBECampo>().Where(c => cols.Contains(c.Nome))) valores[c.Nome] = c.Valor;
            }
            foreach (var a in (alias ?? new Dictionary<string, string>()).Where(a => cols.Contains(a.Key)))
            {
                valores[a.Key] = LePropriedade(o, a.Value);
            }
            if (extra != null)
            {
                foreach (var e in extra.Where(e => cols.Contains(e.Key))) valores[e.Key] = e.Value;
            }
            return valores;
        }

        private void GravaLinhas(object cab, Linhas def, IDictionary<string, object> linhaCab = null)
        {
            object[] ligacao = ValoresLigacao(cab, def, linhaCab);
            ApagaLinhas(ligacao, def);
            var col = (System.Collections.IEnumerable)LePropriedade(cab, def.Propriedade);
            var extra = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < def.Colunas.Length; i++) extra[def.Colunas[i]] = ligacao[i];
            foreach (object item in col)
            {
                Insere(item, def.Tabela, extra, def.Alias);
                foreach (Linhas sub in def.Sub) GravaLinhas(item, sub, extra);
            }
        }

        // Writes an entity to a table: a new entity (EmModoEdicao false) is inserted, so the table's key refuses a duplicate;
        // any other updates the row with its key values when it exists, inserts it otherwise; then rewrites its lines.
        protected void GravaEntidade(object entidade, string tabela, string[] chaves, Linhas[] defs = null, IDictionary<string, object> extra = null, IDictionary<string, string> alias = null)
        {
            var todos = ValoresObjecto(entidade, tabela, extra, alias);
            object[] valoresChave = chaves.Select(c => todos.ContainsKey(c) ? todos[c] : LePropriedade(entidade, c)).ToArray();
            if (!Equals(LePropriedade(entidade, "EmModoEdicao"), false) && ExisteReg(tabela, chaves, valoresChave))
            {
                foreach (string c in chaves) todos.Remove(c);
                if (todos.Count > 0)
                {
                    string set = string.Join(", ", todos.Keys.Select((k, i) => "[" + k + "] = @p" + (i + 1)));
                    Executa("UPDATE [" + tabela + "] SET " + set + Where(chaves, todos.Count + 1), todos.Values.Concat(valoresChave).ToArray());
                }
            }
            else
            {
                Insere(entidade, tabela, extra, alias);
            }
            foreach (Linhas def in defs ?? new Linhas[0]) GravaLinhas(entidade, def);
        }

        // Removes the rows matching the columns together with their lines.
        protected void RemoveReg(string tabela, string[] colunas, params object[] valores)
        {
            if (tabela == Tabela && DefLinhas.Length > 0)
            {
                foreach (DataRow r in Registos(tabela, colunas, valores).Rows)
                {
                    foreach (Linhas def in DefLinhas) ApagaLinhas(def.Campos.Select(c => r[c]).ToArray(), def);
                }
            }
            ApagaReg(tabela, colunas, valores);
        }

        // The service's own table and key columns, in the order the callers pass the key values.
        protected bool Existe_(params object[] chave) { return ExisteReg(Tabela, Chaves, chave); }

        protected T Edita_<T>(params object[] chave) where T : new() { return LeReg<T>(Tabela, Chaves, chave); }

        protected void Actualiza_(object entidade) { GravaEntidade(entidade, Tabela, Chaves, DefLinhas, null, AliasCab); }

        protected void Remove_(params object[] chave) { RemoveReg(Tabela, Chaves, chave); }

        protected object Valor_(string atributo, params object[] chave) { return ValorReg(Tabela, Chaves, chave, atributo); }

        protected StdBECampos Valores_(string[] atributos, params object[] chave) { return ValoresReg(Tabela, Chaves, chave, atributos); }

        protected void GravaValor_(string atributo, object valor, params object[] chave) { GravaValor(Tabela, Chaves, chave, atributo, valor); }

        protected void GravaValores_(StdBECampos campos, params object[] chave) { GravaValores(Tabela, Chaves, chave, campos); }
    }
}
