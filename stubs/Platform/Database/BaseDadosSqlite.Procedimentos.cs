// Stands in for the company's SQL Server database: the stored procedures that the module runs with EXEC.
using System;
using System.Collections.Generic;

namespace StdPlatBS100
{
    public partial class BaseDadosSqlite
    {
        int ExecutaProcedimento(string nome, string[] args)
        {
            switch (nome.ToUpperInvariant())
            {
                case "GCP_CCT_INSEREPENDENTE":
                    // (IdHistorico, IdHistorico, Modulo, Modulo [, Estado])
                    return InserePendente(args[0], args.Length > 4 ? args[4] : null, null);
                case "GCP_CCT_INSEREPENDENTEPLANOPAG":
                    // (IdHistorico, DataPrevTes)
                    return InserePendente(args[0], null, args[1]);
                default:
                    throw new NotSupportedException("Procedimento desconhecido: " + nome);
            }
        }

        // The open item of a history row: Pendentes gets the Historico row's same-named columns, the pending
        // amounts equal to the totals, and the given state / forecast date when passed.
        int InserePendente(string idHistorico, string estado, string dataPrevTes)
        {
            var hist = Colunas("Historico");
            var colunas = new List<string>();
            var valores = new List<string>();
            void Poe(string coluna, string expr) { colunas.Add("\"" + coluna + "\""); valores.Add(expr); }
            foreach (var c in Colunas("Pendentes"))
            {
                string u = c.ToUpperInvariant();
                if (u == "IDHISTORICO") Poe(c, "H.Id");
                else if (u == "ESTADO") Poe(c, string.IsNullOrEmpty(estado) ? "H.EstadoActual" : "@p2");
                else if (u == "DATAPREVTES" && dataPrevTes != null) Poe(c, "@p3");
                else if (hist.Contains(c)) Poe(c, "H.\"" + c + "\"");
                else if (u == "VALORPENDENTE") Poe(c, "H.ValorTotal");
                else if (u == "VALORRETENCAOPENDENTE") Poe(c, "H.ValorRetencao");
                else if (u == "VALORRETENCAOGARANTIAPENDENTE") Poe(c, "H.ValorRetencaoGarantia");
            }
            string sql = "INSERT INTO Pendentes (" + string.Join(",", colunas) + ") SELECT " + string.Join(",", valores) + " FROM Historico H WHERE H.Id = @p1";
            return ExecutaTexto(sql, new[] { idHistorico, estado, dataPrevTes });
        }
    }
}
