// Stand-in for the ERP data service of bill discounts (CabLiq/LinhasLiq documents of kind DES).
namespace ICctDS100
{
    using CctBE100;

    public class CctDSDescontos : CctDSDocLiq
    {
        public CctDSDescontos(ErpDS100.ErpDSO dso) : base(dso, "DES", "DocumentosDescontados", "IdCabLiq=IDCabDesc, NumDocOrigInt=NumDocOrig, NumPrestacao=NumPrestacaoOrig") { }

        // The document with its own lines (the lines of the pending items it generated are not the document's).
        public CctBEDocumentoDesconto Edita(string Filial, string TipoDoc, string Serie, int Numdoc)
        {
            CctBEDocumentoDesconto doc = EditaDoc<CctBEDocumentoDesconto>(Filial, TipoDoc, Serie, Numdoc);
            if (doc != null) TiraLinhasGeradas(doc.DocumentosDescontados, x => x.PendenteGerado);
            return doc;
        }

        public void GravaCabDesconto(CctBEDocumentoDesconto DocDesconto) { GravaCab(DocDesconto); }
        public void GravaLinhaDesconto(CctBEDocumentoDesconto clsDocDesconto, int Indice, bool Origem) { GravaLinha(clsDocDesconto, clsDocDesconto.DocumentosDescontados.GetEdita(Indice), Indice, Origem); }
        public void RemoveCabDesconto(string Filial, string TipoDoc, string Serie, int NumDoc) { Remove(Filial, TipoDoc, Serie, NumDoc); }
        public void RemoveLinhaDesconto(string Filial, string TipoDoc, string Serie, int NumDoc, string TipoDocOrig, int NumDocOrig, string TipoEntidade, string Entidade) { RemoveLinhas(Filial, TipoDoc, Serie, NumDoc, TipoDocOrig, NumDocOrig, TipoEntidade, Entidade); }
        public void RemoveHistorico(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, string TipoEntidade) { RemoveHistoricoDoc(Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao, TipoEntidade); }
        public void ActualizaTituloDescontado(CctBETitulo clsTitulo, CctBEHistorico clsHistorico) { GravaTituloHistorico(clsTitulo, clsHistorico); }

        public bool EUltimaOperacao(CctBEDocumentoDesconto clsDocDesconto, int nrDesconto)
        {
            CctBELinhaDesconto l = clsDocDesconto.DocumentosDescontados.GetEdita(nrDesconto);
            return UltimaOperacao(clsDocDesconto.ID, l.FilialOrig, l.ModuloOrig, l.TipoDocOrig, l.SerieOrig, l.NumDocOrig, l.NumPrestacaoOrig);
        }
    }
}
