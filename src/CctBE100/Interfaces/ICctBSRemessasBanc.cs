/*
 * Declares the services for CctBERemessaBanc documents, reached in three ways: by Filial, TipoDoc,
 * Serie and Numdoc; by a string Id; or by ContaBancaria with NumRemessa. Besides edit, validate,
 * save and remove, it adds lines, runs CalculaCambioMedio, and handles approval through
 * PodeSubmeterParaAprovacao, SubmeterParaAprovacao and ActualizaObservacoesProposta. The last of
 * these takes CctBEHistoricoPropostaPagamentoLinhas.
 */
using StdBE100;
using CctBE100;

namespace ICctBS100
{
    // Services of RemessasBanc, implemented by CctBS100.CctBSRemessasBanc.
    public interface ICctBSRemessasBanc
    {
        /// <summary>
        /// The four ref strings carry values out beside the bool, so callers must initialise them
        /// first.
        /// </summary>
        bool DaValoresContaDomiciliacao(string TipoEntidade, string Entidade, string Conta, ref string IBAN, ref string SWIFT, ref string Mandato, ref string Estado);
        /// <summary>
        /// The first overload adds DocTrataTransacaoElectronica; both overloads report through ref
        /// Erros and ref Avisos.
        /// </summary>
        bool ValidaActualizacaoEX(CctBE100.CctBERemessaBanc RemessaBancaria, ref string Erros, ref string Avisos, bool DocTrataTransacaoElectronica);
        bool ValidaActualizacaoEX(CctBE100.CctBERemessaBanc RemessaBancaria, ref string Erros, ref string Avisos);
        bool ValidaAnulacaoRemessa(string IdRemessa, ref string Erro);
        CctBE100.CctBERemessaBanc Edita(string Filial, string TipoDoc, string Serie, int Numdoc);
        CctBE100.CctBERemessaBanc EditaID(string Id);
        CctBE100.CctBERemessaBanc EditaNumRemessa(string ContaBancaria, int NumRemessa);
        bool ExisteID(string Id);
        /// <summary>
        /// These removals return a bool, and StrAviso defaults to an empty string.
        /// </summary>
        bool Remove(string Filial, string TipoDoc, string Serie, int Numdoc, string StrAviso = "");
        bool RemoveID(string Id, string StrAviso = "");
        bool RemoveNumRemessa(string ContaBancaria, int NumRemessa, string StrAviso = "");
        bool ValidaRemocao(CctBE100.CctBERemessaBanc objRemessaBanc, ref string StrErro);
        bool TransferenciaEstado(CctBE100.CctBERemessaBanc objRemessaBanc);
        bool ValidaActualizacao(CctBE100.CctBERemessaBanc RemessaBancaria, ref string Erros);
        bool Existe(string Filial, string TipoDoc, string Serie, int Numdoc);
        void ActualizaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo, object Valor);
        void ActualizaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, StdBE100.StdBECampos Atributos);
        StdBE100.StdBEDefCamposUtil DaDefCamposUtil();
        StdBE100.StdBEDefCamposUtil DaDefCamposUtilLinhas();
        object DaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo);
        object DaValorAtributoID(string Id, string Atributo);
        StdBE100.StdBECampos DaValorAtributosID(string Id, params string[] Atributos);
        StdBE100.StdBECampos DaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos);
        /// <summary>
        /// When left out, ValorRecMLiq is 0. The line is named by its full key plus NumPrestacao,
        /// Estado and NumTransferencia, and the remessa comes back as the return value.
        /// </summary>
        CctBE100.CctBERemessaBanc AdicionaLinha(CctBE100.CctBERemessaBanc objRemessaBanc, string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, int NumPrestacao, string Estado, int NumTransferencia, double ValorRecMLiq = 0);
        /// <summary>
        /// Takes a CctBERemessaBanc and returns a CctBERemessaBanc.
        /// </summary>
        CctBERemessaBanc CalculaCambioMedio(CctBERemessaBanc RemessaBanc);
        bool PodeSubmeterParaAprovacao(CctBERemessaBanc objRemessaBanc);
        void ActualizaObservacoesProposta(CctBERemessaBanc Proposta, CctBEHistoricoPropostaPagamentoLinhas Observacoes);
        void SubmeterParaAprovacao(CctBERemessaBanc objRemessaBanc);
        /// <summary>
        /// With ref StrAviso, the call can hand warnings back; the second overload takes only the
        /// remessa.
        /// </summary>
        void Actualiza(CctBERemessaBanc objRemessaBanc, ref string StrAviso);
        void Actualiza(CctBERemessaBanc objRemessaBanc);
        void ActualizaValorAtributoID(string Id, string Atributo, object Valor);
        void ActualizaValorAtributosID(string Id, StdBECampos Atributos);
        object DaValorAtributoIDLock(string Id, string Atributo);
        object DaValorAtributoLock(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo);
        StdBECampos DaValorAtributosIDLock(string Id, params string[] Atributos);
        StdBECampos DaValorAtributosLock(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos);
        bool ExisteNumRemessa(string ContaBancaria, int NumRemessa);
    }
}
