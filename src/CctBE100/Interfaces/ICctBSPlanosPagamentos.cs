/*
 * Declares the services for CctBEPlanoPagamentos plans, addressed by int NumPlano or string
 * IdPlano: edit, validate, save, process, remove, attribute reads and writes at plan, line and
 * pending level, and pending or settled value queries. AdicionaDocPlanoPagamentos and
 * PreecheDocsPlanoPagamentos take documents by full key or by IdHistorico, and
 * RemoveDocPlanoPagamento takes one by IdHistorico. CalculaPagamentosDocumento takes a plan, a
 * first date, CctBETipos values for allocation type and recurrence, and an occurrence count, and
 * returns a plan.
 */
using System;

namespace ICctBS100
{
    // Services of PlanosPagamentos, implemented by CctBS100.CctBSPlanosPagamentos.
    public interface ICctBSPlanosPagamentos
    {
        /// <summary>
        /// BEPlanoPagamentos is ref, so the implementation may replace the caller's plan object;
        /// the outcome is reported as the bool.
        /// </summary>
        bool RemoveDocPlanoPagamento(ref CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, string IdHistorico);
        bool ValidaActualizacao(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, ref string Erros);
        CctBE100.CctBEPlanoPagamentos Edita(int NumPlano);
        void Remove(int NumPlano);
        CctBE100.CctBEPlanoPagamentos EditaID(string IdPlano);
        bool Existe(int NumPlano);
        bool ExisteID(string IdPlano);
        void RemoveID(string IdPlano);
        void RemoveID(string IdPlano, bool CancelarPlano);
        bool ValidaRemocaoID(string IdPlano, ref string Erros);
        void ActualizaValorAtributo(int NumPlano, string Atributo, object Valor);
        void ActualizaValorAtributoID(string IdPlano, string Atributo, object Valor);
        /// <summary>
        /// Line attributes are addressed by IdPlano and NumPagamento. Document attributes use
        /// IdPlano, IDDocumento, NumPrestacao and NumTransferencia. Pending attributes need both
        /// sets together.
        /// </summary>
        void ActualizaValorAtributoIDDoc(string IdPlano, string IDDocumento, int NumPrestacao, int NumTransferencia, string Atributo, object Valor);
        void ActualizaValorAtributoIDLinha(string IdPlano, int NumPagamento, string Atributo, object Valor);
        void ActualizaValorAtributoIDPendente(string IdPlano, int NumPagamento, string IDDocumento, int NumPrestacao, int NumTransferencia, string Atributo, object Valor);
        void ActualizaValorAtributos(int NumPlano, StdBE100.StdBECampos Atributos);
        void ActualizaValorAtributosID(string IdPlano, StdBE100.StdBECampos Atributos);
        void ActualizaValorAtributosIDLinha(string IdPlano, int NumPagamento, StdBE100.StdBECampos Atributos);
        object DaValorAtributo(int NumPlano, string Atributo);
        object DaValorAtributoID(string IdPlano, string Atributo);
        StdBE100.StdBECampos DaValorAtributos(int NumPlano, params string[] Atributos);
        StdBE100.StdBECampos DaValorAtributosID(string IdPlano, params string[] Atributos);
        object DaValorAtributoLock(int NumPlano, string Atributo);
        object DaValorAtributoIDLock(string IdPlano, string Atributo);
        StdBE100.StdBECampos DaValorAtributosLock(int NumPlano, params string[] Atributos);
        StdBE100.StdBECampos DaValorAtributosIDLock(string IdPlano, params string[] Atributos);
        /// <summary>
        /// There are three field definitions, one per level: plan, lines and pending items.
        /// </summary>
        StdBE100.StdBEDefCamposUtil DaDefCamposUtil();
        StdBE100.StdBEDefCamposUtil DaDefCamposUtilLinhas();
        StdBE100.StdBEDefCamposUtil DaDefCamposUtilPendentes();
        int DaProximoNumPlano();
        bool ExistePlanoPagamentosDoc(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc);
        bool ExistePlanoPagamentosDocId(string IDDocumento);
        void RemoveChequesDocTesouraria(string IdCabecTesouraria);
        int DaNumPlanoPagamentosProcessadoDoc(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc);
        bool ExistemLiquidacoesPlano(int NumPlano);
        double DaValorPendentePlanoPagamento(string IdPlanoPagamento);
        double DaValorLiquidadoPlanoPagamento(string IdPlanoPagamento);
        /// <summary>
        /// The Anterior variant takes NumTransferenciaAnterior and NumPrestacaoAnterior in place of
        /// the current pair.
        /// </summary>
        double DaValorPendenteDocPlanoAnterior(string IdDocumento, string IdPlanoPagamento, int NumTransferenciaAnterior, int NumPrestacaoAnterior);
        double DaValorPendenteDocPlano(string IdDocumento, string IdPlanoPagamento, int NumTransferencia, int NumPrestacao);
        void ActualizaValorPendenteDocPlano(string IdDocumento, string IdPlanoPagamento, int NumTransferencia, int NumPrestacao, double ValorPendente);
        int DaPlanoPagamentosDoc(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao);
        /// <summary>
        /// The shorter overload leaves out CarregarPlanoCancelado.
        /// </summary>
        int DaPlanoPagamentosDoc(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, bool CarregarPlanoCancelado);
        /// <summary>
        /// There are three Actualiza overloads: with Processar and ref Avisos, with ref Avisos
        /// only, and with the plan alone. Because Avisos is ref, warnings can come back to the
        /// caller.
        /// </summary>
        void Actualiza(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, Boolean Processar, ref string Avisos);
        void Actualiza(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, ref string Avisos);
        void Actualiza(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos);
        void Processar(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, ref string Avisos);
        /// <summary>
        /// valorFixo defaults to default(double), which is 0.
        /// </summary>
        CctBE100.CctBEPlanoPagamentos CalculaPagamentosDocumento(CctBE100.CctBEPlanoPagamentos PlanoPagamentos, System.DateTime DataPrimeiraPrestacao, CctBE100.CctBETipos.EnumTipoAfectacaoPlanoPagamentos TipoAfectacao, CctBE100.CctBETipos.EnumRecorrenciaPlanoPagamentos Recorrencia, int NumeroOcorrencias, double valorFixo = default(double));
        /// <summary>
        /// IDs and states are passed as two separate arrays, arrIdHistorico and arrEstado.
        /// </summary>
        CctBE100.CctBEPlanoPagamentos PreecheDocsPlanoPagamentos(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, string[] arrIdHistorico, string[] arrEstado);
        /// <summary>
        /// Both overloads take the plan by ref. The first names the document by its full key plus
        /// TipoConta and Estado; the second uses IdHistorico and Estado.
        /// </summary>
        void AdicionaDocPlanoPagamentos(ref CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, string Modulo, string Filial, string TipoDoc, string Serie, int NumDocInt, int NumPrestacao, int NumTransferencia, string TipoConta, string Estado);
        void AdicionaDocPlanoPagamentos(ref CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, string IdHistorico, string Estado);
        bool ValidaRemocao(int NumPlano, ref string Erros);
    }
}
