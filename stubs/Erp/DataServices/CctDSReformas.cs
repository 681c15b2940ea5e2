// Stand-in for the ERP data service of bill renewals (CabLiq/LinhasLiq documents of kind REF).
namespace ICctDS100
{
    using CctBE100;
    using StdBE100;

    public class CctDSReformas : CctDSDocLiq
    {
        public CctDSReformas(ErpDS100.ErpDSO dso) : base(dso, "REF", "LinhasReforma", "IdCabLiq=IDCabRef") { }

        public bool Existe(string Filial, string TipoDoc, string Serie, int Numdoc) { return Existe_(Filial, TipoDoc, Serie, Numdoc); }
        // The document with the lines it settles; the lines of the bills it generated give TitulosGerar (those still there).
        public CctBEDocumentoReforma Edita(string Filial, string TipoDoc, string Serie, int Numdoc)
        {
            CctBEDocumentoReforma doc = EditaDoc<CctBEDocumentoReforma>(Filial, TipoDoc, Serie, Numdoc);
            if (doc == null) return null;
            foreach (CctBELinhaReforma l in TiraLinhasGeradas(doc.LinhasReforma, x => x.PendenteGerado))
            {
                CctBETitulo t = DSO.PagamentosRecebimentos.Titulos.Edita(l.FilialOrig, l.TipoDocOrig, l.SerieOrig, l.NumDocOrigInt, l.TipoEntidade);
                if (t != null) doc.TitulosGerar.Insere(t);
            }
            return doc;
        }
        public void Actualiza(CctBEDocumentoReforma ClsDocRef) { GravaCab(ClsDocRef); }
        public void ActualizaLinhaReforma(CctBELinhaReforma clsLinha, string Filial, string TipoDoc, string Serie, int NumDoc) { GravaLinhaDoc(clsLinha, clsLinha.IDCabRef, Filial, TipoDoc, Serie, NumDoc); }
        public void Remove(string Filial, string TipoDoc, string Serie, int Numdoc) { RemoveCab(Filial, TipoDoc, Serie, Numdoc); }
        public object DaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo) { return Valor_(Atributo, Filial, TipoDoc, Serie, Numdoc); }
        public object DaValorAtributoLock(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo) { return Valor_(Atributo, Filial, TipoDoc, Serie, Numdoc); }
        public StdBECampos DaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, params string[] Atributos) { return Valores_(Atributos, Filial, TipoDoc, Serie, Numdoc); }
        public StdBECampos DaValorAtributosLock(string TipoDoc, int Numdoc, string Filial, string Serie, params string[] Atributos) { return Valores_(Atributos, Filial, TipoDoc, Serie, Numdoc); }
        public void ActualizaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo, object Valor) { GravaValor_(Atributo, Valor, Filial, TipoDoc, Serie, Numdoc); }
        public void ActualizaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, StdBECampos Atributos) { GravaValores_(Atributos, Filial, TipoDoc, Serie, Numdoc); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }

        public bool ExisteReforma(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, string TipoEntidade) { return ExisteLinhaOrigem(false, Filial, Modulo, TipoDoc, Serie, Numdoc, TipoEntidade, 0); }
        public bool ExisteReforma(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, string TipoEntidade, int NumPrestacao) { return ExisteLinhaOrigem(false, Filial, Modulo, TipoDoc, Serie, Numdoc, TipoEntidade, NumPrestacao); }
        public bool PendenteGeradoComReforma(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, string TipoEntidade) { return ExisteLinhaOrigem(true, Filial, Modulo, TipoDoc, Serie, Numdoc, TipoEntidade, 0); }
        public bool PendenteGeradoComReforma(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, string TipoEntidade, int NumPrestacao) { return ExisteLinhaOrigem(true, Filial, Modulo, TipoDoc, Serie, Numdoc, TipoEntidade, NumPrestacao); }
    }
}
