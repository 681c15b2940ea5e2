// Stand-in for the ERP data service of settlements (CabLiq/LinhasLiq documents of kind LIQ).
namespace ICctDS100
{
    using System;
    using CctBE100;

    public class CctDSLiquidacoes : CctDSDocLiq
    {
        public CctDSLiquidacoes(ErpDS100.ErpDSO dso) : base(dso, "LIQ", "LinhasLiquidacao", "") { }

        // A document (cancelled ones too: a cancellation checks its own lines) settles the origin document instalment transfer.
        public bool ExisteLiquidacao(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumTransferencia, int NumPrestacao)
        {
            return Escalar("SELECT 1 FROM LinhasLiq l INNER JOIN CabLiq c ON c.Id = l.IdCabLiq WHERE l.FilialOrig = @p1 AND l.ModuloOrig = @p2 AND l.TipoDocOrig = @p3 AND l.SerieOrig = @p4 AND l.NumDocOrigInt = @p5"
                + " AND l.NumTransferencia = @p6 AND l.NumPrestacao = @p7 AND IFNULL(l.PendenteGerado, 0) = 0 LIMIT 1", Filial, Modulo, TipoDoc, Serie, NumDoc, NumTransferencia, NumPrestacao) != null;
        }

        // Highest transfer number recorded for the document instalment.
        public int DaUltimoNumeroTransferencia(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao)
        {
            return Convert.ToInt32(Escalar("SELECT IFNULL(MAX(NumTransferencia), 0) FROM Historico WHERE Filial = @p1 AND Modulo = @p2 AND TipoDoc = @p3 AND Serie = @p4 AND NumDocInt = @p5 AND NumPrestacao = @p6",
                Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao));
        }
    }
}
