// Stand-in for the ERP data service of bill redraws (CabLiq/LinhasLiq documents of kind REC).
namespace ICctDS100
{
    using CctBE100;

    public class CctDSRecambios : CctDSDocLiq
    {
        public CctDSRecambios(ErpDS100.ErpDSO dso) : base(dso, "REC", "LinhasRecambio", "IdCabLiq=IDCabRec") { }

        // The document with the lines it settles; the lines of the pending items it generated give PendentesGerar (those still there).
        public CctBEDocumentoRecambio Edita(string Filial, string TipoDoc, string Serie, int Numdoc)
        {
            CctBEDocumentoRecambio doc = EditaDoc<CctBEDocumentoRecambio>(Filial, TipoDoc, Serie, Numdoc);
            if (doc == null) return null;
            foreach (CctBELinhaRecambio l in TiraLinhasGeradas(doc.LinhasRecambio, x => x.PendenteGerado))
            {
                CctBEPendente p = DSO.PagamentosRecebimentos.Pendentes.Edita(l.FilialOrig, l.ModuloOrig, l.TipoDocOrig, l.SerieOrig, l.NumDocOrigInt, l.NumPrestacao, l.NumTransferencia);
                if (p != null) doc.PendentesGerar.Insere(p);
            }
            return doc;
        }
        public void Actualiza(CctBEDocumentoRecambio ClsDocRec) { GravaCab(ClsDocRec); }
        public void ActualizaLinhaRecambio(CctBELinhaRecambio LinhaRec, string Filial, string TipoDoc, string Serie, int NumDoc) { GravaLinhaDoc(LinhaRec, LinhaRec.IDCabRec, Filial, TipoDoc, Serie, NumDoc); }

        public bool ExisteRecambio(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, string TipoEntidade) { return ExisteLinhaOrigem(false, Filial, Modulo, TipoDoc, Serie, Numdoc, TipoEntidade, 0); }
        public bool ExisteRecambio(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, string TipoEntidade, int NumPrestacao) { return ExisteLinhaOrigem(false, Filial, Modulo, TipoDoc, Serie, Numdoc, TipoEntidade, NumPrestacao); }
        public bool PendenteGeradoComRecambio(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, string TipoEntidade) { return ExisteLinhaOrigem(true, Filial, Modulo, TipoDoc, Serie, Numdoc, TipoEntidade, 0); }
        public bool PendenteGeradoComRecambio(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, string TipoEntidade, int NumPrestacao) { return ExisteLinhaOrigem(true, Filial, Modulo, TipoDoc, Serie, Numdoc, TipoEntidade, NumPrestacao); }
    }
}
