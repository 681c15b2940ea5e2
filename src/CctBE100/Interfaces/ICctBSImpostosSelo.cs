/*
 * Declares the services for ImpostosSelo records, each keyed by TipoEntidade, Entidade and Conta:
 * edit, save, remove, existence checks and attribute reads and writes. ListaImpostosSelo and
 * RemoveImpostosSeloEntidade take only TipoEntidade and Entidade. The list comes back as
 * CctBEImpostosSelo, while Edita and Actualiza deal in a single CctBEImpostoSelo.
 */
using StdBE100;
using CctBE100;

namespace ICctBS100
{
    // Services of ImpostosSelo, implemented by CctBS100.CctBSImpostosSelo.
    public interface ICctBSImpostosSelo
    {
        object DaValorAtributoLock(string TipoEntidade, string Entidade, string Conta, string Atributo);
        /// <summary>
        /// Atributos is a plain string[] here, not params.
        /// </summary>
        StdBECampos DaValorAtributosLock(string TipoEntidade, string Entidade, string Conta, string[] Atributos);
        CctBEImpostosSelo ListaImpostosSelo(string TipoEntidade, string Entidade);
        void RemoveImpostosSelo(string TipoEntidade, string Entidade, string Conta);
        void RemoveImpostosSeloEntidade(string TipoEntidade, string Entidade);
        void ActualizaValorAtributo(string TipoEntidade, string Entidade, string Conta, string Atributo, object Valor);
        void ActualizaValorAtributos(string TipoEntidade, string Entidade, string Conta, StdBECampos Atributos);
        /// <summary>
        /// Field definitions are requested per TipoEntidade.
        /// </summary>
        StdBEDefCamposUtil DaDefCamposUtil(string TipoEntidade);
        object DaValorAtributo(string TipoEntidade, string Entidade, string Conta, string Atributo);
        StdBECampos DaValorAtributos(string TipoEntidade, string Entidade, string Conta, string[] Atributos);
        void Actualiza(CctBEImpostoSelo clsImpostoSelo);
        CctBEImpostoSelo Edita(string TipoEntidade, string Entidade, string Conta);
        void Remove(string TipoEntidade, string Entidade, string Conta);
        bool Existe(string TipoEntidade, string Entidade, string Conta);
        bool ValidaRemocao(string Conta, string StrErro);
    }
}
