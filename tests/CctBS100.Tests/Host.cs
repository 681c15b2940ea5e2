using System;
using System.IO;
using System.Linq;
using ErpBS100;
using StdPlatBS100;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CctBS100.Tests
{
    /// <summary>
    /// The host's part for a test: a database of its own made from the schema, the ERP stand-in on
    /// it, and CctBS joined as the ERP's PagamentosRecebimentos.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        public BaseDadosSqlite BaseDados { get; }
        public ErpBusiness Erp { get; }
        public CctBS Cct { get; }

        public Host()
        {
            BaseDados = BaseDadosSqlite.Cria(":memory:", Path.Combine(AppContext.BaseDirectory, "Schema.sql"));
            Erp = new ErpBusiness(BaseDados);
            Cct = new CctBS();
            Cct.ErpBSO = Erp;
            Erp.PagamentosRecebimentos = Cct;
        }

        /// <summary>
        /// Inserts one row: names and values alternate ("Moeda", "EUR", "Descricao", "Euro").
        /// </summary>
        public void Insere(string tabela, params object[] colunasValores)
        {
            var colunas = Enumerable.Range(0, colunasValores.Length / 2).Select(i => (string)colunasValores[2 * i]).ToArray();
            var valores = Enumerable.Range(0, colunasValores.Length / 2).Select(i => colunasValores[2 * i + 1]).ToArray();
            var parametros = string.Join(",", Enumerable.Range(1, valores.Length).Select(i => "@p" + i));
            BaseDados.ExecutaParametros($"INSERT INTO {tabela} ({string.Join(",", colunas)}) VALUES ({parametros})", valores);
        }

        /// <summary>
        /// The first column of the first row of a query with parameters @p1..@pN, or null.
        /// </summary>
        public object Valor(string sql, params object[] valores)
        {
            var tabela = BaseDados.ConsultaParametros(sql, valores);
            return tabela.Rows.Count == 0 ? null : tabela.Rows[0][0];
        }

        public void Dispose()
        {
            BaseDados.Dispose();
        }
    }
}
