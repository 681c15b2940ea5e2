// Stand-in for the ERP data service of bill renewals (CabLiq/LinhasLiq documents of kind REF).
namespace ICctDS100
{
    using CctBE100;

    public class CctDSReformas : CctDSDocLiq
    {
        public CctDSReformas(ErpDS100.ErpDSO dso) : base(dso, "REF", "LinhasReforma", "IdCabLiq=IDCabRef") { }

        // The document with the lines it settles; the lines of the bills it generated give TitulosGerar (those still there), as bills to generate again.
        public CctBEDocumentoReforma Edita(string Filial, string TipoDoc, string Serie, int Numdoc)
        {
            CctBEDocumentoReforma doc = EditaDoc<CctBEDocumentoReforma>(Filial, TipoDoc, Serie, Numdoc);
            if (doc == null) return null;
            foreach (CctBELinhaReforma l in TiraLinhasGeradas(doc.LinhasReforma, x => x.PendenteGerado))
            {
                CctBETitulo t = DSO.PagamentosRecebimentos.Titulos.Edita(l.FilialOrig, l.TipoDocOrig, l.SerieOrig, l.NumDocOrigInt, l.TipoEntidade);
                if (t == null) continue;
                t.EmModoEdicao = false;
                doc.TitulosGerar.Insere(t);
            }
            return doc;
        }
        public void Actualiza(CctBEDocumentoReforma ClsDocRef) { GravaCab(ClsDocRef); }
        public void ActualizaLinhaReforma(CctBELinhaReforma clsLinha, string Filial, string TipoDoc, string Serie, int NumDoc) { GravaLinhaDoc(clsLinha, clsLinha.IDCabRef, Filial, TipoDoc, Serie, NumDoc); }

        public bool ExisteReforma(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, string TipoEntidade) { return ExisteLinhaOrigem(false, Filial, Modulo, TipoDoc, Serie, Numdoc, TipoEntidade, 0); }
        public bool ExisteReforma(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, string TipoEntidade, int NumPrestacao) { return ExisteLinhaOrigem(false, Filial, Modulo, TipoDoc, Serie, Numdoc, TipoEntidade, NumPrestacao); }
        public bool PendenteGeradoComReforma(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, string TipoEntidade) { return ExisteLinhaOrigem(true, Filial, Modulo, TipoDoc, Serie, Numdoc, TipoEntidade, 0); }
        public bool PendenteGeradoComReforma(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, string TipoEntidade, int NumPrestacao) { return ExisteLinhaOrigem(true, Filial, Modulo, TipoDoc, Serie, Numdoc, TipoEntidade, NumPrestacao); }
    }
}
