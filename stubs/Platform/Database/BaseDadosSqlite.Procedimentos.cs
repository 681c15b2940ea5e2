// Stands in for the company's SQL Server database: the stored procedures that the module runs with EXEC.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace StdPlatBS100
{
    public partial class BaseDadosSqlite
    {
        int ExecutaProcedimento(string nome, object[] args)
        {
            switch (nome.ToUpperInvariant())
            {
                case "GCP_CCT_INSEREPENDENTE":
                    // (IdHistorico, IdHistorico, Modulo, Modulo [, Estado])
                    return InserePendente(Convert.ToString(args[0], CultureInfo.InvariantCulture), args.Length > 4 ? Convert.ToString(args[4], CultureInfo.InvariantCulture) : null, null);
                case "GCP_CCT_INSEREPENDENTEPLANOPAG":
                    // (IdHistorico, DataPrevTes)
                    return InserePendente(Convert.ToString(args[0], CultureInfo.InvariantCulture), null, args.Length > 1 ? args[1] : null);
                default:
                    throw new NotSupportedException("Procedimento desconhecido: " + nome);
            }
        }

        List<string> Colunas(string tabela)
        {
            var t = ConsultaTexto("SELECT name FROM pragma_table_info(@p1)", new object[] { tabela });
            return t.Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToString(r[0])).ToList();
        }

        // The open item of a history row: Pendentes gets the Historico row's same-named columns, the pending
        // amounts equal to the totals, and the given state / forecast date when passed.
        int InserePendente(string idHistorico, string estado, object dataPrevTes)
        {
            var hist = new HashSet<string>(Colunas("Historico"), StringComparer.OrdinalIgnoreCase);
            var colunas = new List<string>();
            var valores = new List<string>();
            void Poe(string coluna, string expr) { colunas.Add("\"" + coluna + "\""); valores.Add(expr); }
            foreach (var c in Colunas("Pendentes"))
            {
                string u = c.ToUpperInvariant();
                if (u == "IDHISTORICO") Poe(c, "H.Id");
                else if (u == "ESTADO" && !string.IsNullOrEmpty(estado)) Poe(c, "@p2");
                else if (u == "ESTADO" && hist.Contains("Estado")) Poe(c, "H.Estado");
                else if (u == "ESTADO" && hist.Contains("EstadoActual")) Poe(c, "H.EstadoActual");
                else if (u == "DATAPREVTES" && dataPrevTes != null) Poe(c, "@p3");
                else if (u == "ID") Poe(c, "NEWID()");
                else if (hist.Contains(c)) Poe(c, "H.\"" + c + "\"");
                else if (u == "VALORPENDENTE" && hist.Contains("ValorTotal")) Poe(c, "H.ValorTotal");
                else if (u == "VALORRETENCAOPENDENTE" && hist.Contains("ValorRetencao")) Poe(c, "H.ValorRetencao");
                else if (u == "VALORRETENCAOGARANTIAPENDENTE" && hist.Contains("ValorRetencaoGarantia")) Poe(c, "H.ValorRetencaoGarantia");
            }
            string sql = "INSERT INTO Pendentes (" + string.Join(",", colunas) + ") SELECT " + string.Join(",", valores) + " FROM Historico H WHERE H.Id = @p1";
            return ExecutaTexto(sql, new[] { idHistorico, estado, dataPrevTes });
        }
    }
}
