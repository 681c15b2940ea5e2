/*
 * Declares the services of Transferencias on CctBEDocumentoTransf documents, reached by two keys:
 * an Id string (EditaID and the members ending in ID) or Filial, TipoDoc, Serie and Numdoc.
 * Besides reads, edits, validation, update, removal and AnulaDocumento, it declares AdicionaLinha
 * and CalculaCambioMedio. AdicionaLinha takes a document plus one instalment's key with Modulo,
 * NumPrestacao, Estado and NumTransferencia, and returns a CctBEDocumentoTransf.
 * PrimaveraOrderedDictionary is the type of the records passed to ActualizaEstadosTrf.
 */
using Primavera.Platform.Collections;
using StdBE100;
using CctBE100;

namespace ICctBS100
{
    // Services of Transferencias, implemented by CctBS100.CctBSTransferencias.
    public interface ICctBSTransferencias
    {
        /// <summary>
        /// EditaID takes the Id alone; Edita takes the four-part key.
        /// </summary>
        CctBE100.CctBEDocumentoTransf EditaID(string Id);
        CctBE100.CctBEDocumentoTransf Edita(string Filial, string TipoDoc, string strSerie, int Numdoc);
        bool ValidaRemocao(CctBE100.CctBEDocumentoTransf ClsDocTransf, ref string StrErro);
        void Actualiza(CctBE100.CctBEDocumentoTransf DocTransferencia, string StrAviso = "");
        bool TransferenciaEstado(CctBE100.CctBEDocumentoTransf objDocTransf);
        bool ValidaActualizacao(CctBE100.CctBEDocumentoTransf DocTransf, ref string StrErro);
        bool ActualizaEstadosTrf(PrimaveraOrderedDictionary Registos, string Estado, string TipoEntidade);
        void AnulaDocumento(string Filial, string TipoDoc, string strSerie, int Numdoc, string Motivo, string Observacoes);
        object DaValorAtributoIDLock(string Id, string Atributo);
        object DaValorAtributoLock(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo);
        StdBECampos DaValorAtributosIDLock(string Id, params string[] Atributos);
        StdBECampos DaValorAtributosLock(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos);
        /// <summary>
        /// Unlike the other Remove members in these services, this one returns a bool.
        /// </summary>
        bool Remove(string Filial, string TipoDoc, string strSerie, int Numdoc, string StrAviso = "");
        bool Existe(string Filial, string TipoDoc, string strSerie, int Numdoc);
        void ActualizaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo, object Valor);
        void ActualizaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, StdBECampos Atributos);
        StdBEDefCamposUtil DaDefCamposUtil();
        StdBEDefCamposUtil DaDefCamposUtilLinhas();
        object DaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo);
        object DaValorAtributoID(string Id, string Atributo);
        StdBECampos DaValorAtributosID(string Id, params string[] Atributos);
        StdBECampos DaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos);
        /// <summary>
        /// ValorRecMLiq is optional and defaults to 0.
        /// </summary>
        CctBEDocumentoTransf AdicionaLinha(CctBEDocumentoTransf ClsDocTransf, string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, int NumPrestacao, string Estado, int NumTransferencia, double ValorRecMLiq = 0);
        CctBEDocumentoTransf CalculaCambioMedio(CctBEDocumentoTransf DocTransferencia);
    }
}
