// Pending document placed in a payment plan, and the plan's collection of them.
using System;
using System.Linq;

namespace CctBE100
{
    /// <summary>
    /// One pending document placed in a payment plan. IdPlano, IdDocumento, NumPrestacao and
    /// NumTransferencia together form the key that every lookup in CctBEDocsPlanoPagamentos matches
    /// on.
    /// </summary>
    public class CctBEDocPlanoPagamentos
    {
        public string Id { get; set; } = "";
        public string IdPlano { get; set; } = "";
        public string IdDocumento { get; set; } = "";
        public string IdHistorico { get; set; } = "";
        public int NumPrestacao { get; set; }
        public int NumTransferencia { get; set; }
        public string Modulo { get; set; } = "";
        public string Filial { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        public string Serie { get; set; } = "";
        public int NumDoc { get; set; }
        public string TipoEntidade { get; set; } = "";
        public string Entidade { get; set; } = "";
        public string Moeda { get; set; } = "";
        public string TipoConta { get; set; } = "";
        public string Estado { get; set; } = "";
        /// <summary>
        /// DataVenc and DataPrevTes start at the OLE Automation zero date, not DateTime.MinValue.
        /// </summary>
        public DateTime DataVenc { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataPrevTes { get; set; } = new DateTime(1899, 12, 30);
        public string ModoPag { get; set; } = "";
        public double ValorTotal { get; set; }
        public double ValorPendente { get; set; }
        public string IdPlanoAnt { get; set; } = "";
        /// <summary>
        /// Nullable, unlike NumPrestacao and NumTransferencia, so it can hold no number at all.
        /// </summary>
        public int? NumPagamentoAnt { get; set; }
        public bool EmModoEdicao { get; set; }
    }

    public class CctBEDocsPlanoPagamentos : StdBE100.StdBEColeccao<CctBEDocPlanoPagamentos>
    {
        // Document of the plan with this key, or null.
        public CctBEDocPlanoPagamentos GetEditaDocumento(string IdPlano, string IdDocumento, int NumPrestacao, int NumTransferencia)
        {
            // Matches all four key parts, comparing the strings ordinally and case-sensitively,
            // and returns the first match in Itens order. A later item with the same key is never
            // reached, and null comes back when nothing matches.
            return Itens.FirstOrDefault(d => d.IdPlano == IdPlano && d.IdDocumento == IdDocumento && d.NumPrestacao == NumPrestacao && d.NumTransferencia == NumTransferencia);
        }

        public bool GetExisteDocumento(string IdPlano, string IdDocumento, int NumPrestacao, int NumTransferencia)
        {
            // True exactly when GetEditaDocumento finds an item, so it follows the same four-part
            // matching.
            return GetEditaDocumento(IdPlano, IdDocumento, NumPrestacao, NumTransferencia) != null;
        }

        /// <summary>
        /// Removes only the first item with the key, as GetEditaDocumento finds it. An absent key
        /// leaves the collection unchanged without error, and a second item with the same key stays
        /// behind.
        /// </summary>
        public void RemoveDocumento(string IdPlano, string IdDocumento, int NumPrestacao, int NumTransferencia)
        {
            CctBEDocPlanoPagamentos documento = GetEditaDocumento(IdPlano, IdDocumento, NumPrestacao, NumTransferencia);
            if (documento != null)
            {
                Itens.Remove(documento);
            }
        }
    }
}
