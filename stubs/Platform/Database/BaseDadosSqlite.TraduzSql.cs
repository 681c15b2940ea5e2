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
        enum TipoTok { Palavra, Identificador, Texto, Numero, Parametro, Simbolo, Grupo }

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
        { "SELECT", "INSERT", "UPDATE", "DELETE", "IF", "ELSE", "EXEC", "END", "ALTER" };

        static readonly HashSet<string> PalavrasJuncao = new(StringComparer.OrdinalIgnoreCase)
        { "ON", "INNER", "LEFT", "RIGHT", "FULL", "OUTER", "CROSS", "JOIN", "WHERE", "SET", "GROUP", "ORDER", "UNION", "APPLY" };

        internal static List<Instrucao> Traduz(string tsql)
        {
            var lista = Agrupa(Tokeniza(tsql));
            TiraDicas(lista);
            TrocaFuncoes(lista);
            TrocaApply(lista);
            var resultado = new List<Instrucao>();
            int pos = 0;
            while (pos < lista.Count)
            {
                if (lista[pos].Simb(";")) { pos++; continue; }
                foreach (var instr in LeInstrucao(lista, ref pos))
                    resultado.Add(instr);
            }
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
                    r.Add(new Tok(TipoTok.Texto, s.Substring(i, Math.Min(j + 1, n) - i)));
                    i = j + 1; continue;
                }
                if (c == '[' || c == '"')
                {
                    char fim = c == '[' ? ']' : '"';
                    int j = s.IndexOf(fim, i + 1);
                    if (j < 0) j = n;
                    string nome = s.Substring(i + 1, j - i - 1);
                    r.Add(new Tok(TipoTok.Identificador, "\"" + nome.Replace("\"", "\"\"") + "\""));
                    i = j + 1; continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    int j = i;
                    while (j < n && (char.IsDigit(s[j]) || s[j] == '.')) j++;
                    if (j < n && (s[j] == 'e' || s[j] == 'E') && j + 1 < n && (char.IsDigit(s[j + 1]) || ((s[j + 1] == '+' || s[j + 1] == '-') && j + 2 < n && char.IsDigit(s[j + 2]))))
                    { j += 2; while (j < n && char.IsDigit(s[j])) j++; }
                    r.Add(new Tok(TipoTok.Numero, s.Substring(i, j - i)));
                    i = j; continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '#' || c == '@')
                {
                    int j = i + 1;
                    while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '$' || s[j] == '#' || s[j] == '@')) j++;
                    r.Add(new Tok(c == '@' ? TipoTok.Parametro : TipoTok.Palavra, s.Substring(i, j - i)));
                    i = j; continue;
                }
                if (i + 1 < n)
                {
                    string duplo = s.Substring(i, 2);
                    if (duplo == "<>" || duplo == "<=" || duplo == ">=" || duplo == "!=" || duplo == "||" || duplo == "==")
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
                else if (t.Simb(")") && pilha.Count > 0) { var g = new Tok(TipoTok.Grupo, null, actual); actual = pilha.Pop(); actual.Add(g); }
                else actual.Add(t);
            }
            while (pilha.Count > 0) { var g = new Tok(TipoTok.Grupo, null, actual); actual = pilha.Pop(); actual.Add(g); }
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
        static bool Nome(Tok t) => t.Tipo == TipoTok.Identificador || (t.Tipo == TipoTok.Palavra && !PalavrasJuncao.Contains(t.Texto) && !IniciosInstrucao.Contains(t.Texto));
        static string NomeSimples(Tok t) => t.Tipo == TipoTok.Identificador ? t.Texto.Substring(1, t.Texto.Length - 2).Replace("\"\"", "\"") : t.Texto;

        static int Procura(List<Tok> l, int desde, int ate, params string[] palavras)
        {
            for (int i = desde; i < ate; i++)
                foreach (var p in palavras)
                    if (l[i].E(p)) return i;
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
                if (t.Filhos.Count == 1 && t.Filhos[0].E("NOLOCK") && i > 0)
                {
                    if (l[i - 1].E("WITH")) { l.RemoveRange(i - 1, 2); i -= 2; }
                    else if (l[i - 1].Tipo == TipoTok.Palavra || l[i - 1].Tipo == TipoTok.Identificador) { l.RemoveAt(i); i--; }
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
                else if (l[i].E("ISNULL") && i + 1 < l.Count && l[i + 1].Tipo == TipoTok.Grupo) l[i] = Pal("IFNULL");
            }
        }

        // CROSS APPLY (SELECT TOP 1 * FROM T [a] WHERE ...) X -> JOIN T X ON X.rowid = (SELECT [a|T].rowid FROM T [a] WHERE ... LIMIT 1)
        static void TrocaApply(List<Tok> l)
        {
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].Tipo == TipoTok.Grupo) { TrocaApply(l[i].Filhos); continue; }
                if (!(l[i].E("CROSS") && i + 1 < l.Count && l[i + 1].E("APPLY"))) continue;
                if (i + 3 >= l.Count || l[i + 2].Tipo != TipoTok.Grupo)
                    throw new NotSupportedException("APPLY não suportado: " + Escreve(l));
                var sub = l[i + 2].Filhos;
                int k = i + 3;
                if (l[k].E("AS")) k++;
                if (k >= l.Count || !Nome(l[k]) || sub.Count < 6 || !sub[0].E("SELECT") || !sub[1].E("TOP") || sub[2].Texto != "1" || !sub[3].Simb("*") || !sub[4].E("FROM") || !Nome(sub[5]))
                    throw new NotSupportedException("APPLY não suportado: " + Escreve(l));
                var alias = l[k];
                var tabela = sub[5];
                var refInterna = sub.Count > 6 && Nome(sub[6]) ? sub[6] : tabela;
                var novaSub = new List<Tok> { Pal("SELECT"), Pal("TOP"), new Tok(TipoTok.Numero, "1"), refInterna, new Tok(TipoTok.Simbolo, "."), Pal("rowid") };
                novaSub.AddRange(sub.Skip(4));
                var novo = new List<Tok> { Pal("JOIN"), tabela, alias, Pal("ON"), alias, new Tok(TipoTok.Simbolo, "."), Pal("rowid"), new Tok(TipoTok.Simbolo, "="), Grupo(novaSub) };
                l.RemoveRange(i, k - i + 1);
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
                int casos = 0;
                while (pos < l.Count && !(casos == 0 && IniciaInstrucao(l[pos])))
                {
                    if (l[pos].E("CASE")) casos++;
                    if (l[pos].E("END")) casos--;
                    condicao.Add(l[pos++]);
                }
                TrataSelects(condicao);
                if (pos >= l.Count) throw new NotSupportedException("IF sem instrução: " + Escreve(condicao));
                var entao = LeInstrucao(l, ref pos).ToList();
                List<Instrucao> senao = new List<Instrucao>();
                if (pos < l.Count && l[pos].E("ELSE"))
                {
                    pos++;
                    senao = LeInstrucao(l, ref pos).ToList();
                }
                var r = new List<Instrucao>();
                foreach (var ins in entao) r.Add(Guarda(ins, new List<Tok> { Grupo(condicao) }));
                foreach (var ins in senao) r.Add(Guarda(ins, new List<Tok> { Pal("NOT"), Grupo(condicao) }));
                return r;
            }

            int inicio = pos;
            var tipo = l[pos];
            pos++;
            int casosAbertos = 0;
            bool temSelect = tipo.E("SELECT");
            while (pos < l.Count)
            {
                var t = l[pos];
                if (t.Simb(";")) break;
                if (t.E("CASE")) casosAbertos++;
                if (t.E("END") && casosAbertos > 0) { casosAbertos--; pos++; continue; }
                if (IniciaInstrucao(t) && casosAbertos == 0)
                {
                    bool continua = t.E("SELECT") && ((tipo.E("INSERT") && !temSelect) || l[pos - 1].E("UNION"));
                    if (!continua) break;
                }
                if (t.E("SELECT") || t.E("VALUES")) temSelect = true;
                pos++;
            }
            var toks = l.GetRange(inicio, pos - inicio);
            return new[] { TraduzInstrucao(toks) };
        }

        static Instrucao TraduzInstrucao(List<Tok> toks)
        {
            if (toks[0].E("EXEC"))
            {
                if (toks.Count < 2 || !Nome(toks[1])) throw new NotSupportedException("EXEC não suportado: " + Escreve(toks));
                var args = new List<string>();
                foreach (var a in DivideVirgulas(toks, 2, toks.Count).Where(a => a.Count > 0))
                    args.Add(Literal(a));
                return new Instrucao { Sql = Escreve(toks), Procedimento = NomeSimples(toks[1]), Argumentos = args.ToArray() };
            }
            TrataSelects(toks);
            if (toks[0].E("UPDATE")) toks = TraduzUpdate(toks);
            else if (toks[0].E("DELETE")) toks = TraduzDelete(toks);
            else if (toks[0].E("INSERT")) TraduzValores(toks);
            return new Instrucao { Sql = Escreve(toks) };
        }

        // The procedures take text arguments only.
        static string Literal(List<Tok> v)
        {
            if (v.Count == 1 && v[0].Tipo == TipoTok.Texto) return v[0].Texto.Substring(1, v[0].Texto.Length - 2).Replace("''", "'");
            throw new NotSupportedException("Argumento de EXEC não suportado: " + Escreve(v));
        }

        // In every SELECT (at any depth): "TOP n" -> "LIMIT n" at the end; "alias = expr" in the select list -> "expr AS alias".
        static void TrataSelects(List<Tok> l)
        {
            foreach (var t in l)
                if (t.Tipo == TipoTok.Grupo) TrataSelects(t.Filhos);
            for (int i = 0; i < l.Count; i++)
            {
                if (!l[i].E("SELECT")) continue;
                int fim = l.Count;
                for (int j = i + 1; j < l.Count; j++)
                    if (l[j].E("UNION") || (IniciaInstrucao(l[j]) && !l[j].E("SELECT") && !l[j].E("END"))) { fim = j; break; }
                int p = i + 1;
                if (p < fim && l[p].E("DISTINCT")) p++;
                if (p < fim && l[p].E("TOP"))
                {
                    if (p + 1 >= fim) throw new NotSupportedException("TOP sem valor");
                    var n = l[p + 1];
                    if (fim < l.Count && l[fim].E("UNION"))
                        throw new NotSupportedException("TOP em SELECT composto não suportado: " + Escreve(l));
                    l.RemoveRange(p, 2);
                    fim -= 2;
                    l.Insert(fim, Pal("LIMIT"));
                    l.Insert(fim + 1, n);
                    fim += 2;
                }
                int de = Procura(l, p, fim, "FROM");
                if (de < 0) de = fim;
                var itens = DivideVirgulas(l, p, de);
                bool mudou = false;
                for (int k = 0; k < itens.Count; k++)
                {
                    var it = itens[k];
                    if (it.Count >= 3 && (it[0].Tipo == TipoTok.Palavra || it[0].Tipo == TipoTok.Identificador || it[0].Tipo == TipoTok.Texto) && it[1].Simb("="))
                    {
                        string nome = it[0].Tipo == TipoTok.Texto ? it[0].Texto.Substring(1, it[0].Texto.Length - 2).Replace("''", "'") : NomeSimples(it[0]);
                        var novo = it.Skip(2).ToList();
                        novo.Add(Pal("AS"));
                        novo.Add(Ident(nome));
                        itens[k] = novo;
                        mudou = true;
                    }
                }
                if (mudou)
                {
                    var novaLista = JuntaVirgulas(itens);
                    l.RemoveRange(p, de - p);
                    l.InsertRange(p, novaLista);
                }
            }
        }

        // UPDATE x SET x.c = e FROM T x INNER JOIN U u ON cond WHERE w
        //   -> UPDATE T AS x SET c = e FROM U u WHERE (cond) AND (w)
        static List<Tok> TraduzUpdate(List<Tok> t)
        {
            int set = Procura(t, 1, t.Count, "SET");
            if (set != 2 || !Nome(t[1])) throw new NotSupportedException("UPDATE não suportado: " + Escreve(t));
            int de = Procura(t, set + 1, t.Count, "FROM");
            int onde = Procura(t, de < 0 ? set + 1 : de + 1, t.Count, "WHERE");
            int fimSet = de >= 0 ? de : (onde >= 0 ? onde : t.Count);
            var atribuicoes = DivideVirgulas(t, set + 1, fimSet);
            foreach (var a in atribuicoes)
                if (a.Count > 3 && Nome(a[0]) && a[1].Simb(".") && a[3].Simb("=")) a.RemoveRange(0, 2);
            var r = new List<Tok> { t[0] };
            if (de < 0)
            {
                r.Add(t[1]);
                r.Add(t[set]);
                r.AddRange(JuntaVirgulas(atribuicoes));
                if (onde >= 0) r.AddRange(t.Skip(onde));
                return r;
            }

            // FROM: refs joined by [INNER] JOIN ... ON; ON conditions go to WHERE.
            var refs = new List<(Tok tabela, Tok alias)>();
            var condicoes = new List<Tok>();
            int fimDe = onde >= 0 ? onde : t.Count;
            int i = de + 1;
            refs.Add(LeReferencia(t, ref i, fimDe));
            while (i < fimDe)
            {
                while (i < fimDe && !t[i].E("JOIN"))
                {
                    if (!t[i].E("INNER")) throw new NotSupportedException("UPDATE ... FROM só com INNER JOIN: " + Escreve(t));
                    i++;
                }
                i++;
                refs.Add(LeReferencia(t, ref i, fimDe));
                if (i < fimDe && t[i].E("ON"))
                {
                    int ini = ++i;
                    while (i < fimDe && !t[i].E("INNER") && !t[i].E("JOIN")) i++;
                    condicoes.Add(Grupo(t.GetRange(ini, i - ini)));
                }
            }

            string alvo = NomeSimples(t[1]);
            int idx = refs.FindIndex(x => x.alias != null ? string.Equals(NomeSimples(x.alias), alvo, StringComparison.OrdinalIgnoreCase)
                                                          : string.Equals(NomeSimples(x.tabela), alvo, StringComparison.OrdinalIgnoreCase));
            if (idx < 0) throw new NotSupportedException("UPDATE: alvo não está no FROM: " + Escreve(t));
            var alvoRef = refs[idx];
            refs.RemoveAt(idx);

            r.Add(alvoRef.tabela);
            if (alvoRef.alias != null) { r.Add(Pal("AS")); r.Add(alvoRef.alias); }
            r.Add(t[set]);
            r.AddRange(JuntaVirgulas(atribuicoes));
            if (refs.Count > 0)
            {
                r.Add(Pal("FROM"));
                r.AddRange(JuntaVirgulas(refs.Select(x => x.alias != null ? new List<Tok> { x.tabela, x.alias } : new List<Tok> { x.tabela })));
            }
            if (onde >= 0) condicoes.Add(Grupo(t.GetRange(onde + 1, t.Count - onde - 1)));
            if (condicoes.Count > 0)
            {
                r.Add(Pal("WHERE"));
                for (int k = 0; k < condicoes.Count; k++)
                {
                    if (k > 0) r.Add(Pal("AND"));
                    r.Add(condicoes[k]);
                }
            }
            return r;
        }

        static (Tok tabela, Tok alias) LeReferencia(List<Tok> t, ref int i, int fim)
        {
            if (i >= fim || !Nome(t[i])) throw new NotSupportedException("UPDATE ... FROM não suportado: " + Escreve(t));
            var tabela = t[i++];
            if (i < fim && t[i].E("AS")) i++;
            Tok alias = null;
            if (i < fim && Nome(t[i])) alias = t[i++];
            return (tabela, alias);
        }

        // DELETE T WHERE ... -> DELETE FROM T WHERE ...
        static List<Tok> TraduzDelete(List<Tok> t)
        {
            if (t.Count > 1 && !t[1].E("FROM"))
            {
                if (t.Count > 2 && t[2].E("FROM")) throw new NotSupportedException("DELETE alias FROM ... não suportado: " + Escreve(t));
                t.Insert(1, Pal("FROM"));
            }
            return t;
        }

        // INSERT ... VALUES (...): 'True'/'False' -> 1/0 and dates written in the current culture -> ISO, as SQL Server converts them for bit/datetime columns.
        static void TraduzValores(List<Tok> t)
        {
            int v = Procura(t, 1, t.Count, "VALUES");
            if (v < 0) return;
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
                    if (s.Equals("True", StringComparison.OrdinalIgnoreCase)) f[k] = new Tok(TipoTok.Numero, "1");
                    else if (s.Equals("False", StringComparison.OrdinalIgnoreCase)) f[k] = new Tok(TipoTok.Numero, "0");
                    else if (s.Length >= 6 && !DataIso.IsMatch(s) && DateTime.TryParseExact(s, padroes, CultureInfo.CurrentCulture, DateTimeStyles.None, out var d))
                        f[k] = new Tok(TipoTok.Texto, "'" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'");
                }
            }
        }

        // Guard of an IF branch (an UPDATE or an INSERT ... SELECT): the statement runs only when the condition holds.
        static Instrucao Guarda(Instrucao ins, List<Tok> guarda)
        {
            var t = Agrupa(Tokeniza(ins.Sql));
            int s = Procura(t, 1, t.Count, "SELECT");
            if (t[0].E("UPDATE")) AcrescentaCondicao(t, 1, t.Count, guarda);
            else if (t[0].E("INSERT") && s >= 0) AcrescentaCondicao(t, s + 1, t.Count, guarda);
            else throw new NotSupportedException("Instrução dentro de IF não suportada: " + ins.Sql);
            return new Instrucao { Sql = Escreve(t) };
        }

        static void AcrescentaCondicao(List<Tok> t, int desde, int ate, List<Tok> condicao)
        {
            int onde = Procura(t, desde, ate, "WHERE");
            int fim = Procura(t, onde >= 0 ? onde : desde, ate, "GROUP", "ORDER", "LIMIT", "UNION");
            if (fim < 0) fim = ate;
            if (onde >= 0)
            {
                var w = Grupo(t.GetRange(onde + 1, fim - onde - 1));
                t.RemoveRange(onde + 1, fim - onde - 1);
                var novo = new List<Tok> { w, Pal("AND") };
                novo.AddRange(condicao);
                t.InsertRange(onde + 1, novo);
            }
            else
            {
                var novo = new List<Tok> { Pal("WHERE") };
                novo.AddRange(condicao);
                t.InsertRange(fim, novo);
            }
        }
    }
}
