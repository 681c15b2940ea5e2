// Stand-in for the ERP data service of bill acceptances (CabLiq/LinhasLiq documents of kind ACE).
namespace ICctDS100
{
    using CctBE100;

    public class CctDSAceites : CctDSDocLiq
    {
        public CctDSAceites(ErpDS100.ErpDSO dso) : base(dso, "ACE", "DocumentosAceites", "IdCabLiq=IDCabAc, NumDocOrigInt=NumDocOrig, NumPrestacao=NumPrestacaoOrig") { }

        // The document with its own lines (the lines of the pending items it generated are not the document's).
        public CctBEDocumentoAceite Edita(string Filial, string TipoDoc, string Serie, int Numdoc)
        {
            CctBEDocumentoAceite doc = EditaDoc<CctBEDocumentoAceite>(Filial, TipoDoc, Serie, Numdoc);
            if (doc != null) TiraLinhasGeradas(doc.DocumentosAceites, x => x.PendenteGerado);
            return doc;
        }

        public void GravaCabAceite(CctBEDocumentoAceite DocAceite) { GravaCab(DocAceite); }
        public void GravaLinhaAceite(CctBEDocumentoAceite clsDocAceite, int Indice, bool Origem) { GravaLinha(clsDocAceite, clsDocAceite.DocumentosAceites.GetEdita(Indice), Indice, Origem); }
        public void RemoveCabAceite(string Filial, string TipoDoc, string Serie, int NumDoc) { Remove(Filial, TipoDoc, Serie, NumDoc); }
        public void RemoveLinhaAceite(string Filial, string TipoDoc, string Serie, int NumDoc, string TipoDocOrig, int NumDocOrig, string TipoEntidade, string Entidade) { RemoveLinhas(Filial, TipoDoc, Serie, NumDoc, TipoDocOrig, NumDocOrig, TipoEntidade, Entidade); }
        public void RemoveHistorico(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, string TipoEntidade) { RemoveHistoricoDoc(Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao, TipoEntidade); }
        public void ActualizaTituloAceite(CctBETitulo clsTitulo, CctBEHistorico clsHistorico) { GravaTituloHistorico(clsTitulo, clsHistorico); }

        public bool EUltimaOperacao(CctBEDocumentoAceite clsDocAceite, int nrAceite)
        {
            CctBELinhaAceite l = clsDocAceite.DocumentosAceites.GetEdita(nrAceite);
            return UltimaOperacao(clsDocAceite.ID, l.FilialOrig, l.ModuloOrig, l.TipoDocOrig, l.SerieOrig, l.NumDocOrig, l.NumPrestacaoOrig);
        }
    }
}
