/*
 * Declares the services for CctBEPendente items: existence checks, edits of single items or
 * CctBEPendentes lists, saves and transfer saves, removals, value updates, attribute access, and
 * retention calculations. Items are keyed by Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao
 * and NumTransferencia, some also by Estado, or by IdHistorico. CalculaRetencoes returns a
 * CctBEResumoRetencoes, which is the type CalculaTotalRetencao and CalculaTotalRetencaoGarantia
 * take.
 */
using StdBE100;
using CctBE100;

namespace ICctBS100
{
    // Pending items, implemented by CctBS100.CctBSPendentes.
    public interface ICctBSPendentes
    {
        bool Existe(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, int NumTransferencia);
        /// <summary>
        /// Here Estado sits between NumDoc and NumPrestacao. EditaPendenteEstado, RemovePendente
        /// and ActualizaValorPendente instead put NumTransferencia before NumPrestacao after
        /// Estado. Both are int, so the compiler won't flag a swap.
        /// </summary>
        bool ExistePendenteEstado(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string Estado, int NumPrestacao, int NumTransferencia);
        bool ExistePendenteEstadoID(string IdHistorico, string Estado);
        CctBEPendente Edita(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, int NumTransferencia);
        CctBEPendente EditaID(string IdHistorico);
        CctBEPendente EditaPendenteEstadoID(string IdHistorico, string Estado);
        CctBEPendente EditaPendenteEstado(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string Estado, int NumTransferencia, int NumPrestacao);
        CctBEPendentes EditaPendentesDoc(string Modulo, string TipoDoc, int NumDoc, string Serie, string Filial, bool SoPendentes);
        CctBEPendentes EditaPendentesContratoFactoring(string Contrato);
        void Actualiza(CctBEPendente Pendente);
        void ActualizaTransferencia(CctBEPendente Pendente, string Avisos);
        void ActualizaPendenteTransferencia(CctBEPendente Pendente, string Avisos);
        void RemovePendente(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string Estado, int NumTransferencia, int NumPrestacao);
        /// <summary>
        /// The first four arguments name one item without Modulo. The Orig arguments name a second
        /// item, including ModuloOrig and EstadoOrig.
        /// </summary>
        void RemovePendenteGerado(string Filial, string TipoDoc, string Serie, int NumDoc, string FilialOrig, string ModuloOrig, string TipoDocOrig, string SerieOrig, int NumDocOrig, string EstadoOrig, int NumTransferenciaOrig, int NumPrestacaoOrig);
        void ActualizaValorPendente(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string Estado, int NumTransferencia, int NumPrestacao, double ValorPendente);
        /// <summary>
        /// Valor comes right after NumDoc, before Estado, and NumPrestacao precedes
        /// NumTransferencia.
        /// </summary>
        void IncrementarValorPendente(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, double Valor, string Estado, int NumPrestacao, int NumTransferencia);
        /// <summary>
        /// The six ref arguments carry values out, so callers must initialise them before the call.
        /// NumPrestacao and NumTransferencia follow them at the end.
        /// </summary>
        void DaValorOriginal(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string Estado, ref double ValorRec, ref string Moeda, ref double Cambio, ref bool MoedaDaUEM, ref double CambioMBase, ref double CambioMAlt, int NumPrestacao, int NumTransferencia);
        /// <summary>
        /// The attribute methods start with Modulo, TipoDoc, NumDoc, NumPrestacao and put Filial
        /// after Serie, which is yet another key order.
        /// </summary>
        object DaValorAtributo(string Modulo, string TipoDoc, int NumDoc, int NumPrestacao, string Serie, string Filial, string Estado, int NumTransferencia, string Atributo);
        StdBECampos DaValorAtributos(string Modulo, string TipoDoc, int NumDoc, int NumPrestacao, string Serie, string Filial, string Estado, int NumTransferencia, params string[] Atributos);
        void ActualizaValorAtributo(string Modulo, string TipoDoc, int NumDoc, int NumPrestacao, string Serie, string Filial, string Estado, int NumTransferencia, string Atributo, object Valor);
        void ActualizaValorAtributos(string Modulo, string TipoDoc, int NumDoc, int NumPrestacao, string Serie, string Filial, string Estado, int NumTransferencia, StdBECampos Atributos);
        void ActualizaValorAtributosID(string IdHistorico, string Estado, StdBECampos Atributos);
        CctBEResumoRetencoes CalculaRetencoes(double ValorTotal, double TotalIva, CctBEPendente Pendente);
        double CalculaTotalRetencao(CctBEResumoRetencoes Retencoes);
        double CalculaTotalRetencaoGarantia(CctBEResumoRetencoes Retencoes);
    }
}
