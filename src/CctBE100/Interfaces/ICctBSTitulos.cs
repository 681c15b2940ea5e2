/*
 * Declares the services of Titulos with two key shapes. Existe, Edita, Remove and ValidaRemocao
 * name a bill by Filial, TipoDoc, strSerie, NumDocInt and TipoEntidade. The attribute reads and
 * writes use the longer key Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial
 * and NumTransferencia, in that order. The members about generated items each take a
 * NumTransferencia as well.
 */
namespace ICctBS100
{
    // Services of Titulos, implemented by CctBS100.CctBSTitulos.
    public interface ICctBSTitulos
    {
        object DaValorAtributoLock(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, string Atributo);
        StdBE100.StdBECampos DaValorAtributosLock(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, params string[] Atributos);
        bool Existe(string Filial, string TipoDoc, string strSerie, int NumDocInt, string TipoEntidade);
        CctBE100.CctBETitulo Edita(string Filial, string TipoDoc, string strSerie, int NumDocInt, string TipoEntidade);
        void Actualiza(CctBE100.CctBETitulo ClsTitulo, ref string strAvisos);
        void Actualiza(CctBE100.CctBETitulo ClsTitulo);
        bool ValidaActualizacao(CctBE100.CctBETitulo ClsTitulo, ref string StrErro);
        /// <summary>
        /// Remove takes Entidade besides the key used by Existe and Edita.
        /// </summary>
        void Remove(string Filial, string TipoDoc, string strSerie, int NumDocInt, string TipoEntidade, string Entidade);
        void RemoveTituloGerado(string Filial, string TipoDoc, string strSerie, int NumDocInt, string TipoEntidade, string Entidade, int NumTransferencia);
        bool ValidaRemocaoTitGerado(string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, string TipoEntidade, ref string StrErro, int NumPrestacao, int NumTransferencia);
        bool ValidaRemocao(string Filial, string TipoDoc, string strSerie, int NumDocInt, string TipoEntidade, ref string StrErro);
        /// <summary>
        /// Two overloads: this one takes an int by ref beside the bill, the other only the bill;
        /// both return a CctBETitulo.
        /// </summary>
        CctBE100.CctBETitulo PreencheDadosRelacionados(CctBE100.CctBETitulo ClsTitulo, ref int Preenche);
        CctBE100.CctBETitulo PreencheDadosRelacionados(CctBE100.CctBETitulo ClsTitulo);
        /// <summary>
        /// TipoEntidade and Entidade are optional and default to empty strings, so a call with only
        /// DataDoc and CondPag is valid.
        /// </summary>
        System.DateTime CalculaDataVenc(System.DateTime DataDoc, string CondPag, string TipoEntidade = "", string Entidade = "");
        StdBE100.StdBEDefCamposUtil DaDefCamposUtil();
        void ActualizaValorAtributo(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, string Atributo, object Valor);
        void ActualizaValorAtributos(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, StdBE100.StdBECampos Atributos);
        object DaValorAtributo(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, string Atributo);
        StdBE100.StdBECampos DaValorAtributos(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, params string[] Atributos);
        /// <summary>
        /// Returns an int from a key that has Numdoc and Entidade where the other members have
        /// NumDocInt.
        /// </summary>
        int NumInterno(string Filial, string TipoDoc, string strSerie, int Numdoc, string TipoEntidade, string Entidade);
        bool PendenteGeradoComDebitoEncargos(string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, int NumPrestacao, int NumTransferencia, ref string StrErro);
    }
}
