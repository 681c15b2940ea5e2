/*
 * Declares the operations on Historico records: totals, single and grouped attribute reads,
 * existence checks, editing into CctBEHistorico, saving, removal, and targeted updates of dates,
 * totals and attributes. A record is addressed either by a string Id or by a composite key of
 * Filial, Modulo, TipoDoc, Serie, NumDocInt, NumPrestacao and NumTransferencia, and most
 * operations come in both forms. The order of the key arguments is not the same from method to
 * method, so each call has to follow its own signature.
 */
using System;
using StdBE100;
using CctBE100;

namespace ICctBS100
{
    // Services of Historico, implemented by CctBS100.CctBSHistorico.
    public interface ICctBSHistorico
    {
        /// <summary>
        /// DaTotalDoc takes no NumPrestacao or NumTransferencia, and its key runs Modulo, TipoDoc,
        /// NumDocInt, Serie, Filial, unlike the Filial-first order of Remove or Edita.
        /// </summary>
        double DaTotalDoc(string Modulo, string TipoDoc, int NumDocInt, string Serie, string Filial);
        double DaValorIvaDedutivel(string IdCabec);
        string DaUltimoNumDocExterno(string Filial, string Modulo, string TipoDoc, string Serie, int NumDocInt);
        object DaValorAtributoIDDoc(string IdDoc, int NumPrestacao, string Atributo);
        object DaValorAtributoIDDocLock(string IdDoc, int NumPrestacao, string Atributo);
        object DaValorAtributoIDLock(string Id, string Atributo);
        /// <summary>
        /// The document-keyed attribute methods take TipoDoc, Modulo, Serie, Filial, then
        /// NumTransferencia before NumPrestacao. Remove and Edita use the opposite order, and
        /// because both values are int, a call that swaps them still compiles.
        /// </summary>
        object DaValorAtributoLock(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, string Atributo);
        /// <summary>
        /// With params string[], a caller can list attribute names inline, as in
        /// DaValorAtributosIDDoc(id, 1, "A", "B"), and gets all of them back together in one
        /// StdBECampos.
        /// </summary>
        StdBECampos DaValorAtributosIDDoc(string IdDoc, int NumPrestacao, params string[] Atributos);
        StdBECampos DaValorAtributosIDDocLock(string IdDoc, int NumPrestacao, params string[] Atributos);
        StdBECampos DaValorAtributosIDLock(string Id, params string[] Atributos);
        StdBECampos DaValorAtributosLock(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, params string[] Atributos);
        void Remove(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia);
        void RemoveID(string Id);
        void RemoveDocsGerados(string IdDoc);
        CctBEHistorico Edita(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia);
        CctBEHistorico EditaID(string Id);
        void Actualiza(CctBEHistorico ClsHistorico, string strAvisos = "");
        /// <summary>
        /// StrErro is ref, so a message set inside the call reaches the caller's variable alongside
        /// the bool.
        /// </summary>
        bool ValidaRemocao(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia, ref string StrErro);
        bool ValidaActualizacao(CctBEHistorico ClsHistorico, string StrErro);
        bool Existe(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia);
        bool ExisteID(string Id);
        bool ExisteDocumento(string Modulo, string TipoDoc);
        void ActualizaDataLiquidacao(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia, DateTime DataLiq);
        void IncrementaValorTotal(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia, double Valor);
        void ActualizaValorAtributo(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, string Atributo, object Valor);
        void ActualizaValorAtributoID(string Id, string Atributo, object Valor);
        void ActualizaValorAtributosID(string Id, StdBECampos Atributos);
        void ActualizaValorAtributos(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, StdBECampos Atributos);
        StdBEDefCamposUtil DaDefCamposUtil();
        object DaValorAtributo(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, string Atributo);
        object DaValorAtributoID(string Id, string Atributo);
        StdBECampos DaValorAtributosID(string Id, params string[] Atributos);
        StdBECampos DaValorAtributos(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, params string[] Atributos);
        /// <summary>
        /// Numdoc is a string here, not the int NumDocInt used by the other keys, and the lookup
        /// also takes TipoEntidade and Entidade. When omitted, NumPrestacao is 1 and
        /// NumTransferencia is 0.
        /// </summary>
        bool ExisteDocExterno(string Filial, string Modulo, string TipoDoc, string strSerie, string Numdoc, string TipoEntidade, string Entidade, int NumPrestacao = 1, int NumTransferencia = 0);
        string DaTipoTerceiroOrigem(string IdCabLiq);
        /// <summary>
        /// Saldos is passed by ref, so the implementation may fill the caller's array or replace it
        /// with another one. TipoData and TipoCambio are ints.
        /// </summary>
        StdBELista LstExtracto(string TipoEntidade, string EntidadeInicial, string EntidadeFinal, string TipoConta, string Moeda, string Obra, int TipoData, DateTime DataIni, DateTime DataFim, string MoedaTrab, int TipoCambio, ref double[] Saldos);
    }
}
