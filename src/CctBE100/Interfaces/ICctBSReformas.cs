/*
 * Declares the services for CctBEDocumentoReforma documents, with the same shape as
 * ICctBSRecambios: a key of Filial, TipoDoc, strSerie and Numdoc, plus validate, save, remove,
 * fill related data, add lines, due dates and attributes. New items are added through
 * AdicionaNovoTitulo with a CctBETitulo rather than through a pending-item method.
 */
using System;

namespace ICctBS100
{
    // Services of Reformas, implemented by CctBS100.CctBSReformas.
    public interface ICctBSReformas
    {
        void Actualiza(CctBE100.CctBEDocumentoReforma ClsDocRef, string strAvisos = "");
        /// <summary>
        /// Here too the attribute methods take TipoDoc, Numdoc, Filial, Serie, unlike the
        /// Filial-first order of Existe and Edita.
        /// </summary>
        StdBE100.StdBECampos DaValorAtributosLock(string TipoDoc, int Numdoc, string Filial, string Serie, params string[] Atributos);
        bool ValidaActualizacao(CctBE100.CctBEDocumentoReforma ClsDocRef, ref string StrErro);
        bool Existe(string Filial, string TipoDoc, string strSerie, int Numdoc);
        /// <summary>
        /// NumPrestacao defaults to 0 when left out.
        /// </summary>
        bool ExisteReforma(string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, string TipoEntidade, int NumPrestacao = 0);
        bool PendenteGeradoComReforma(string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, string TipoEntidade, int NumPrestacao = 0);
        CctBE100.CctBEDocumentoReforma Edita(string Filial, string TipoDoc, string strSerie, int Numdoc);
        void Remove(string Filial, string TipoDoc, string strSerie, int Numdoc);
        CctBE100.CctBEDocumentoReforma PreencheDadosRelacionados(CctBE100.CctBEDocumentoReforma ClsDocRef, ref int Preenche);
        CctBE100.CctBEDocumentoReforma PreencheDadosRelacionados(CctBE100.CctBEDocumentoReforma ClsDocRef);
        CctBE100.CctBEDocumentoReforma AdicionaLinha(CctBE100.CctBEDocumentoReforma ClsDocRef, string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, double ValorRecMLiq);
        /// <summary>
        /// clsNovoTitulo is ref, so the caller's CctBETitulo variable may be replaced, while the
        /// document comes back as the return value.
        /// </summary>
        CctBE100.CctBEDocumentoReforma AdicionaNovoTitulo(CctBE100.CctBEDocumentoReforma ClsDocRef, ref CctBE100.CctBETitulo clsNovoTitulo);
        /// <summary>
        /// When left out, Dias is 0 and TipoEntidade and Entidade are empty.
        /// </summary>
        DateTime CalculaDataVencimento(DateTime DataDoc, string CondPag, int Dias = 0, string TipoEntidade = "", string Entidade = "");
        void ActualizaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo, object Valor);
        void ActualizaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, StdBE100.StdBECampos Atributos);
        StdBE100.StdBEDefCamposUtil DaDefCamposUtil();
        object DaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo);
    }
}
