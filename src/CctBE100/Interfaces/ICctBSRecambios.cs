/*
 * Declares the services for CctBEDocumentoRecambio documents, keyed by Filial, TipoDoc, strSerie
 * and Numdoc: edit, validate, save, remove, fill related data, add lines and new pending items,
 * compute due dates, and read or write attributes. AdicionaLinha, AdicionaNovoPendente and
 * PreencheDadosRelacionados each take the document and return a CctBEDocumentoRecambio.
 */
namespace ICctBS100
{
    // Services of Recambios, implemented by CctBS100.CctBSRecambios.
    public interface ICctBSRecambios
    {
        void Actualiza(CctBE100.CctBEDocumentoRecambio ClsDocRec, string strAvisos = "");
        /// <summary>
        /// The attribute methods order the key TipoDoc, Numdoc, Filial, Serie, unlike the Filial,
        /// TipoDoc, strSerie, Numdoc order of Existe, Edita and Remove.
        /// </summary>
        object DaValorAtributoLock(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo);
        bool ValidaActualizacao(CctBE100.CctBEDocumentoRecambio ClsDocRec, ref string StrErro);
        bool Existe(string Filial, string TipoDoc, string strSerie, int Numdoc);
        /// <summary>
        /// When omitted, NumPrestacao is 0 here, whereas ICctBSHistorico.ExisteDocExterno defaults
        /// it to 1.
        /// </summary>
        bool ExisteRecambio(string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, string TipoEntidade, int NumPrestacao = 0);
        bool PendenteGeradoComRecambio(string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, string TipoEntidade, int NumPrestacao = 0);
        CctBE100.CctBEDocumentoRecambio Edita(string Filial, string TipoDoc, string strSerie, int Numdoc);
        void Remove(string Filial, string TipoDoc, string strSerie, int Numdoc);
        bool ValidaRemocao(string Filial, string TipoDoc, string strSerie, int Numdoc, ref string StrErro);
        /// <summary>
        /// Preenche is ref, so the call can set the caller's int in addition to returning the
        /// document.
        /// </summary>
        CctBE100.CctBEDocumentoRecambio PreencheDadosRelacionados(CctBE100.CctBEDocumentoRecambio ClsDocRec, ref int Preenche);
        CctBE100.CctBEDocumentoRecambio PreencheDadosRelacionados(CctBE100.CctBEDocumentoRecambio ClsDocRec);
        CctBE100.CctBEDocumentoRecambio AdicionaLinha(CctBE100.CctBEDocumentoRecambio ClsDocRec, string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, double ValorRecMLiq);
        /// <summary>
        /// Numdoc is a string here. When left out, Numdoc and Serie are empty, Valor is 0, and both
        /// dates are default(DateTime), which is DateTime.MinValue.
        /// </summary>
        CctBE100.CctBEDocumentoRecambio AdicionaNovoPendente(CctBE100.CctBEDocumentoRecambio ClsDocRec, string Numdoc = "", System.DateTime DataDoc = default(System.DateTime), double Valor = 0, System.DateTime DataVencimento = default(System.DateTime), string Serie = "");
        System.DateTime CalculaDataVencimento(System.DateTime DataDoc, string CondPag, int Dias = 0, string TipoEntidade = "", string Entidade = "");
        /// <summary>
        /// Valor is dynamic, so operations on it inside the implementation are bound at run time.
        /// </summary>
        void ActualizaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo, dynamic Valor);
        void ActualizaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, StdBE100.StdBECampos Atributos);
        StdBE100.StdBEDefCamposUtil DaDefCamposUtil();
        object DaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo);
        StdBE100.StdBECampos DaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, params string[] Atributos);
    }
}
