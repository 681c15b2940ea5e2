// Stand-in for the ERP data service of bill acceptances (CabLiq/LinhasLiq documents of kind ACE).
namespace ICctDS100
{
    using CctBE100;
    using StdBE100;

    public class CctDSAceites : CctDSDocLiq
    {
        public CctDSAceites(ErpDS100.ErpDSO dso) : base(dso, "ACE", "DocumentosAceites", "IdCabLiq=IDCabAc, NumDocOrigInt=NumDocOrig, NumPrestacao=NumPrestacaoOrig") { }

        public bool Existe(string Filial, string TipoDoc, string Serie, int Numdoc) { return Existe_(Filial, TipoDoc, Serie, Numdoc); }
        // The document with its own lines (the lines of the pending items it generated are not the document's).
        public CctBEDocumentoAceite Edita(string Filial, string TipoDoc, string Serie, int Numdoc)
        {
            CctBEDocumentoAceite doc = EditaDoc<CctBEDocumentoAceite>(Filial, TipoDoc, Serie, Numdoc);
            if (doc != null) TiraLinhasGeradas(doc.DocumentosAceites, x => x.PendenteGerado);
            return doc;
        }
        public object DaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo) { return Valor_(Atributo, Filial, TipoDoc, Serie, Numdoc); }
        public object DaValorAtributoLock(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo) { return Valor_(Atributo, Filial, TipoDoc, Serie, Numdoc); }
        public StdBECampos DaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos) { return Valores_(Atributos, Filial, TipoDoc, Serie, Numdoc); }
        public StdBECampos DaValorAtributosLock(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos) { return Valores_(Atributos, Filial, TipoDoc, Serie, Numdoc); }
        public void ActualizaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo, object Valor) { GravaValor_(Atributo, Valor, Filial, TipoDoc, Serie, Numdoc); }
        public void ActualizaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, StdBECampos Atributos) { GravaValores_(Atributos, Filial, TipoDoc, Serie, Numdoc); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }

        public void GravaCabAceite(CctBEDocumentoAceite DocAceite) { GravaCab(DocAceite); }
        public void GravaLinhaAceite(CctBEDocumentoAceite clsDocAceite, int Indice, bool Origem) { GravaLinha(clsDocAceite, clsDocAceite.DocumentosAceites.GetEdita(Indice), Indice, Origem); }
        public void RemoveCabAceite(string Filial, string TipoDoc, string Serie, int NumDoc) { RemoveCab(Filial, TipoDoc, Serie, NumDoc); }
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
