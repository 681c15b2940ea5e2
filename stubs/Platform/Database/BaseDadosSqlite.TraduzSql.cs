// Stands in for the company's SQL Server database: rewrites the T-SQL forms of the module's statements into SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace StdPlatBS100
{
    public partial class BaseDadosSqlite
    {
        enum TipoTok { Palavra, Identificador, Texto, Numero, Simbolo, Grupo }

        sealed class Tok
        {
            public TipoTok Tipo;
            public string Texto;
            public List<Tok> Filhos;
            public Tok(TipoTok tipo, string texto, List<Tok> filhos = null) { Tipo = tipo; Texto = texto; Filhos = filhos; }
            public bool E(string palavra) => Tipo == TipoTok.Palavra && string.Equals(Texto, palavra, StringComparison.OrdinalIgnoreCase);
            public bool Simb(string s) => Tipo == TipoTok.Simbolo && Texto == s;
        }

        /// <summary>One translated statement; Procedimento is set for an EXEC, with its literal arguments.</summary>
        internal sealed class Instrucao
        {
            public string Sql;
            public string Procedimento;
            public string[] Argumentos;
        }

        static readonly HashSet<string> IniciosInstrucao = new(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "INSERT", "UPDATE", "DELETE", "IF", "ELSE" };

        internal static List<Instrucao> Traduz(string tsql)
        {
            var lista = Agrupa(Tokeniza(tsql));
            TiraDicas(lista);
            TrocaFuncoes(lista);
            TrocaApply(lista);
            var resultado = new List<Instrucao>();
            int pos = 0;
            while (pos < lista.Count)
                resultado.AddRange(LeInstrucao(lista, ref pos));
            return resultado;
        }

        // ---------- tokens ----------

        static List<Tok> Tokeniza(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '\'')
                {
                    int j = i + 1;
                    while (j < n) { if (s[j] == '\'') { if (j + 1 < n && s[j + 1] == '\'') j += 2; else break; } else j++; }
                    r.Add(new Tok(TipoTok.Texto, s.Substring(i, j + 1 - i)));
                    i = j + 1; continue;
                }
                if (c == '[')
                {
                    // T-SQL reads ]] inside a bracketed name as one ]; here the name ends at the
                    // first ], so such a name is cut short.
                    int j = s.IndexOf(']', i + 1);
                    r.Add(Ident(s.Substring(i + 1, j - i - 1)));
                    i = j + 1; continue;
                }
                if (char.IsDigit(c))
                {
                    int j = i;
                    while (j < n && (char.IsDigit(s[j]) || s[j] == '.')) j++;
                    if (j < n && (s[j] == 'e' || s[j] == 'E') && j + 1 < n && (char.IsDigit(s[j + 1]) || ((s[j + 1] == '+' || s[j + 1] == '-') && j + 2 < n && char.IsDigit(s[j + 2]))))
                    { j += 2; while (j < n && char.IsDigit(s[j])) j++; }
                    r.Add(new Tok(TipoTok.Numero, s.Substring(i, j - i)));
                    i = j; continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '@')
                {
                    int j = i + 1;
                    while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] == '_')) j++;
                    r.Add(Pal(s.Substring(i, j - i)));
                    i = j; continue;
                }
                if (i + 1 < n)
                {
                    string duplo = s.Substring(i, 2);
                    if (duplo == "<>" || duplo == "<=" || duplo == ">=" || duplo == "||")
                    { r.Add(new Tok(TipoTok.Simbolo, duplo)); i += 2; continue; }
                }
                r.Add(new Tok(TipoTok.Simbolo, c.ToString()));
                i++;
            }
            return r;
        }

        static List<Tok> Agrupa(List<Tok> toks)
        {
            var pilha = new Stack<List<Tok>>();
            var actual = new List<Tok>();
            foreach (var t in toks)
            {
                if (t.Simb("(")) { pilha.Push(actual); actual = new List<Tok>(); }
                else if (t.Simb(")")) { var g = Grupo(actual); actual = pilha.Pop(); actual.Add(g); }
                else actual.Add(t);
            }
            return actual;
        }

        static string Escreve(List<Tok> toks)
        {
            var sb = new StringBuilder();
            Tok ant = null;
            foreach (var t in toks)
            {
                if (ant != null && !ant.Simb(".") && !t.Simb(".") && !t.Simb(",") && !(ant.Tipo == TipoTok.Palavra && t.Tipo == TipoTok.Grupo))
                    sb.Append(' ');
                sb.Append(t.Tipo == TipoTok.Grupo ? "(" + Escreve(t.Filhos) + ")" : t.Texto);
                ant = t;
            }
            return sb.ToString();
        }

        static Tok Grupo(List<Tok> filhos) => new Tok(TipoTok.Grupo, null, filhos);
        static Tok Pal(string s) => new Tok(TipoTok.Palavra, s);
        static Tok Ident(string nome) => new Tok(TipoTok.Identificador, "\"" + nome.Replace("\"", "\"\"") + "\"");

        static int Procura(List<Tok> l, int desde, int ate, string palavra)
        {
            for (int i = desde; i < ate; i++)
                if (l[i].E(palavra)) return i;
            return -1;
        }

        static List<List<Tok>> DivideVirgulas(List<Tok> l, int desde, int ate)
        {
            var r = new List<List<Tok>> { new List<Tok>() };
            for (int i = desde; i < ate; i++)
            {
                if (l[i].Simb(",")) r.Add(new List<Tok>());
                else r[r.Count - 1].Add(l[i]);
            }
            return r;
        }

        static List<Tok> JuntaVirgulas(IEnumerable<List<Tok>> itens)
        {
            var r = new List<Tok>();
            foreach (var it in itens)
            {
                if (r.Count > 0) r.Add(new Tok(TipoTok.Simbolo, ","));
                r.AddRange(it);
            }
            return r;
        }

        // ---------- rewrites that do not depend on the statement ----------

        // "WITH (NOLOCK)" and "(NOLOCK)" after a table or alias are dropped.
        static void TiraDicas(List<Tok> l)
        {
            for (int i = 0; i < l.Count; i++)
            {
                var t = l[i];
                if (t.Tipo != TipoTok.Grupo) continue;
                if (t.Filhos.Count == 1 && t.Filhos[0].E("NOLOCK"))
                {
                    if (l[i - 1].E("WITH")) { l.RemoveRange(i - 1, 2); i -= 2; }
                    else { l.RemoveAt(i); i--; }
                    continue;
                }
                TiraDicas(t.Filhos);
            }
        }

        // ISNULL(a, b) -> IFNULL(a, b) (ISNULL is an operator in SQLite).
        static void TrocaFuncoes(List<Tok> l)
        {
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].Tipo == TipoTok.Grupo) TrocaFuncoes(l[i].Filhos);
                else if (l[i].E("ISNULL")) l[i] = Pal("IFNULL");
            }
        }

        // CROSS APPLY (SELECT TOP 1 * FROM T WHERE ...) X -> JOIN T X ON X.rowid = (SELECT TOP 1 T.rowid FROM T WHERE ... LIMIT 1)
        static void TrocaApply(List<Tok> l)
        {
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].Tipo == TipoTok.Grupo) { TrocaApply(l[i].Filhos); continue; }
                if (!(l[i].E("CROSS") && l[i + 1].E("APPLY"))) continue;
                var sub = l[i + 2].Filhos;
                var alias = l[i + 3];
                // Only SELECT TOP 1 * FROM T ... fits, as index 5 holds T only there; SQL Server's
                // CROSS APPLY takes any table expression.
                var tabela = sub[5];
                var novaSub = new List<Tok> { Pal("SELECT"), Pal("TOP"), new Tok(TipoTok.Numero, "1"), tabela, new Tok(TipoTok.Simbolo, "."), Pal("rowid") };
                novaSub.AddRange(sub.Skip(4));
                var novo = new List<Tok> { Pal("JOIN"), tabela, alias, Pal("ON"), alias, new Tok(TipoTok.Simbolo, "."), Pal("rowid"), new Tok(TipoTok.Simbolo, "="), Grupo(novaSub) };
                l.RemoveRange(i, 4);
                l.InsertRange(i, novo);
                i += novo.Count - 1;
            }
        }

        // ---------- statements ----------

        static bool IniciaInstrucao(Tok t) => t.Tipo == TipoTok.Palavra && IniciosInstrucao.Contains(t.Texto);

        // Reads one statement (or one IF with its branches) from the top level of the batch.
        static IEnumerable<Instrucao> LeInstrucao(List<Tok> l, ref int pos)
        {
            if (l[pos].E("IF"))
            {
                pos++;
                var condicao = new List<Tok>();
                while (!IniciaInstrucao(l[pos])) condicao.Add(l[pos++]);
                // A branch is the one statement that follows; a BEGIN ... END block, which T-SQL
                // allows, is not recognised, and BEGIN would be read into the condition.
                var entao = LeInstrucao(l, ref pos).ToList();
                var senao = new List<Instrucao>();
                if (pos < l.Count && l[pos].E("ELSE"))
                {
                    pos++;
                    senao = LeInstrucao(l, ref pos).ToList();
                }
                var r = new List<Instrucao>();
                // SQL Server tests the IF condition once; here each branch statement re-tests it,
                // with the THEN ones listed first, so a THEN statement that changes the tested
                // rows can let ELSE statements run too.
                foreach (var ins in entao) r.Add(Guarda(ins, new List<Tok> { Grupo(condicao) }));
                foreach (var ins in senao) r.Add(Guarda(ins, new List<Tok> { Pal("NOT"), Grupo(condicao) }));
                return r;
            }

            int inicio = pos;
            var tipo = l[pos];
            pos++;
            int casosAbertos = 0;
            while (pos < l.Count)
            {
                var t = l[pos];
                if (t.E("CASE")) casosAbertos++;
                if (t.E("END")) casosAbertos--;
                if (IniciaInstrucao(t) && casosAbertos == 0 && !(t.E("SELECT") && tipo.E("INSERT"))) break;
                pos++;
            }
            return new[] { TraduzInstrucao(l.GetRange(inicio, pos - inicio)) };
        }

        static Instrucao TraduzInstrucao(List<Tok> toks)
        {
            if (toks[0].E("EXEC"))
                return new Instrucao { Procedimento = toks[1].Texto, Argumentos = DivideVirgulas(toks, 2, toks.Count).Select(Literal).ToArray() };
            TrataSelects(toks);
            if (toks[0].E("UPDATE")) toks = TraduzUpdate(toks);
            else if (toks[0].E("DELETE")) TraduzDelete(toks);
            else if (toks[0].E("INSERT")) TraduzValores(toks);
            return new Instrucao { Sql = Escreve(toks) };
        }

        // The procedures take text arguments only.
        static string Literal(List<Tok> v) => v[0].Texto.Substring(1, v[0].Texto.Length - 2).Replace("''", "'");

        // In every SELECT (at any depth): "TOP n" -> "LIMIT n" at the end; "alias = expr" in the select list -> "expr AS alias".
        static void TrataSelects(List<Tok> l)
        {
            foreach (var t in l)
                if (t.Tipo == TipoTok.Grupo) TrataSelects(t.Filhos);
            for (int i = 0; i < l.Count; i++)
            {
                if (!l[i].E("SELECT")) continue;
                int p = i + 1;
                // TOP n becomes a row count at the end of this token list; T-SQL's TOP n PERCENT
                // and WITH TIES are not handled.
                if (l[p].E("TOP"))
                {
                    l.Add(Pal("LIMIT"));
                    l.Add(l[p + 1]);
                    l.RemoveRange(p, 2);
                }
                int de = Procura(l, p, l.Count, "FROM");
                if (de < 0) de = l.Count;
                var itens = DivideVirgulas(l, p, de);
                for (int k = 0; k < itens.Count; k++)
                {
                    var it = itens[k];
                    // A variable assignment SELECT @v = expr, which T-SQL stores into @v, becomes
                    // a column named @v here, since @ words are Palavra tokens too.
                    if (it.Count >= 3 && it[0].Tipo == TipoTok.Palavra && it[1].Simb("="))
                    {
                        itens[k] = it.Skip(2).ToList();
                        itens[k].Add(Pal("AS"));
                        itens[k].Add(Ident(it[0].Texto));
                    }
                }
                l.RemoveRange(p, de - p);
                l.InsertRange(p, JuntaVirgulas(itens));
            }
        }

        // UPDATE x SET x.c = e FROM T x INNER JOIN U u ON cond WHERE w
        //   -> UPDATE T AS x SET c = e FROM U u WHERE (cond) AND (w)
        static List<Tok> TraduzUpdate(List<Tok> t)
        {
            int de = Procura(t, 3, t.Count, "FROM");
            if (de < 0) return t;
            int onde = Procura(t, de + 1, t.Count, "WHERE");
            var atribuicoes = DivideVirgulas(t, 3, de);
            foreach (var a in atribuicoes)
                if (a[1].Simb(".")) a.RemoveRange(0, 2);

            // FROM: "T x", then "INNER JOIN U u ON cond" each; the ON conditions go to WHERE.
            var refs = new List<(Tok tabela, Tok alias)> { (t[de + 1], t[de + 2]) };
            var condicoes = new List<Tok>();
            int i = de + 3;
            // Each join must read INNER JOIN U u ON ...; joins of other kinds or without an alias,
            // which SQL Server accepts, do not fit these fixed offsets.
            while (i < onde)
            {
                refs.Add((t[i + 2], t[i + 3]));
                int ini = i += 5;
                while (i < onde && !t[i].E("INNER")) i++;
                condicoes.Add(Grupo(t.GetRange(ini, i - ini)));
            }

            int idx = refs.FindIndex(x => string.Equals(x.alias.Texto, t[1].Texto, StringComparison.OrdinalIgnoreCase));
            var alvo = refs[idx];
            refs.RemoveAt(idx);

            var r = new List<Tok> { t[0], alvo.tabela, Pal("AS"), alvo.alias, t[2] };
            r.AddRange(JuntaVirgulas(atribuicoes));
            if (refs.Count > 0)
            {
                r.Add(Pal("FROM"));
                r.AddRange(JuntaVirgulas(refs.Select(x => new List<Tok> { x.tabela, x.alias })));
            }
            condicoes.Add(Grupo(t.GetRange(onde + 1, t.Count - onde - 1)));
            r.Add(Pal("WHERE"));
            for (int k = 0; k < condicoes.Count; k++)
            {
                if (k > 0) r.Add(Pal("AND"));
                r.Add(condicoes[k]);
            }
            return r;
        }

        // DELETE T WHERE ... -> DELETE FROM T WHERE ...
        static void TraduzDelete(List<Tok> t)
        {
            if (!t[1].E("FROM")) t.Insert(1, Pal("FROM"));
        }

        // INSERT ... VALUES (...): 'True'/'False' -> 1/0 and dates written in the current culture -> ISO, as SQL Server converts them for bit/datetime columns.
        static void TraduzValores(List<Tok> t)
        {
            int v = Procura(t, 1, t.Count, "VALUES");
            if (v < 0) return;
            // SQL Server reads date strings by the session's DATEFORMAT and language, not by the
            // .NET current culture used here.
            var padroes = CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns('G')
                .Concat(CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns('d')).ToArray();
            for (int i = v + 1; i < t.Count; i++)
            {
                if (t[i].Tipo != TipoTok.Grupo) continue;
                var f = t[i].Filhos;
                for (int k = 0; k < f.Count; k++)
                {
                    if (f[k].Tipo != TipoTok.Texto) continue;
                    string s = f[k].Texto.Substring(1, f[k].Texto.Length - 2);
                    // SQL Server converts only for bit or datetime target columns; here every
                    // quoted True, False or date in VALUES is rewritten, whatever the column's
                    // type.
                    if (s.Equals("True", StringComparison.OrdinalIgnoreCase)) f[k] = new Tok(TipoTok.Numero, "1");
                    else if (s.Equals("False", StringComparison.OrdinalIgnoreCase)) f[k] = new Tok(TipoTok.Numero, "0");
                    else if (s.Length >= 6 && !DataIso.IsMatch(s) && DateTime.TryParseExact(s, padroes, CultureInfo.CurrentCulture, DateTimeStyles.None, out var d))
                        f[k] = new Tok(TipoTok.Texto, "'" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'");
                }
            }
        }

        // Guard of an IF branch (an UPDATE or an INSERT ... SELECT, with a WHERE): the statement runs only when the condition holds.
        static Instrucao Guarda(Instrucao ins, List<Tok> guarda)
        {
            var t = Agrupa(Tokeniza(ins.Sql));
            int onde = Procura(t, 1, t.Count, "WHERE");
            var w = Grupo(t.GetRange(onde + 1, t.Count - onde - 1));
            t.RemoveRange(onde + 1, t.Count - onde - 1);
            t.Add(w);
            t.Add(Pal("AND"));
            t.AddRange(guarda);
            return new Instrucao { Sql = Escreve(t) };
        }
    }
}
