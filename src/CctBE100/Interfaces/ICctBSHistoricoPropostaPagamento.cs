/*
 * Declares the services for HistoricoPropostaPagamento records: saving and editing
 * CctBEHistoricoPropostaPagamento objects, approving or rejecting by idProposta and tipoDoc,
 * reading and writing attributes, and status queries that return bool, StdBELista or DataTable.
 * Records are reached by id, by IdProposta, or by IdCabLiq for the transfer-number edits and
 * attribute reads.
 */
using System.Collections.Generic;
using System.Data;
using StdBE100;
using CctBE100;

namespace ICctBS100
{
    // Services of HistoricoPropostaPagamento, implemented by CctBS100.CctBSHistoricoPropostaPagamento.
    public interface ICctBSHistoricoPropostaPagamento
    {
        void Actualiza(CctBE100.CctBEHistoricoPropostaPagamento cctBEHistoricoPropostaPagamento);
        void AprovarPropostaPagamento(string idProposta, string tipoDoc);
        void RejeitarPropostaPagamento(string idProposta, string tipoDoc, string strJustificacao);
        void ActualizaValorAtributoId(string id, string atributo, object valor);
        void ActualizaValorAtributosId(string id, StdBECampos atributos);
        StdBEDefCamposUtil DaDefCamposUtil();
        object DaValorAtributoId(string id, string atributo);
        /// <summary>
        /// Unlike most attribute readers in these interfaces, atributos is a plain string[], not
        /// params, so callers must build the array themselves.
        /// </summary>
        StdBECampos DaValorAtributosId(string id, string[] atributos);
        CctBEHistoricoPropostaPagamento Edita(string id);
        bool Existe(string IdProposta);
        bool ExisteEmAprovacao(string IdProposta);
        /// <summary>
        /// The implementation must assign all three out parameters on every normal return, so
        /// strTipoDoc, intNumDoc and strSerie always receive values, whatever the bool is.
        /// </summary>
        bool DocumentoEmAprovacao(string strModuloOrig, string strTipoDocOrig, int intNumDocOrig, string strSerieOrig, string strFilialOrig, int intNumPrestacaoOrig, int intNumTransferenciaOrig, out string strTipoDoc, out int intNumDoc, out string strSerie);
        /// <summary>
        /// Both methods take a List of historico ids and return the matching rows as a DataTable.
        /// </summary>
        DataTable DocumentosEmPropostaPagamento(List<string> IDsHistorico);
        DataTable DocumentosEmAprovacao(List<string> IDsHistorico);
        void Remove(string id);
        StdBELista DaHistorico(string strIdProposta);
        CctBEHistoricoPropostaPagamento EditaUltimoNumTranferencia(string stridCabLiq);
        CctBEHistoricoPropostaPagamento EditaPrimeiroNumTranferencia(string IdCabLiq);
        StdBECampos DaValorAtributos(string idCabLiq, string[] atributos);
        object DaValorAtributo(string idCabLiq, string atributo);
        /// <summary>
        /// When left out, blnRejeitar is false and strJustificacao is empty; these two optional
        /// parameters match the extra arguments of RejeitarPropostaPagamento.
        /// </summary>
        CctBEHistoricoPropostaPagamento PreencheBEOHistoricoPropostaPagamento(string idProposta, string tipoDoc, bool blnRejeitar = false, string strJustificacao = "");
        string DaEstadoAtualProposta(string Filial, string TipoDoc, int NumDoc, string Serie);
        StdBELista DaHistoricoLinhas(string IdProposta, string IdHistoricoPendente);
        bool PropostaRejeitada(string IdProposta);
        bool PropostaAprovada(string IdProposta);
        bool ExistePendenteEstadoProposta(string IdProposta, string Estado);
        CctBEHistoricoPropostaPagamento EditaUltimoNumTranferenciaContaEstado(string IsProposta, string TipoConta, string Estado);
    }
}
