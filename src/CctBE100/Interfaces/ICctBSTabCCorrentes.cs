/*
 * Declares the services of TabCCorrentes, each keyed by a Documento string. They cover reads of
 * one attribute as object or of several named attributes into StdBECampos, in plain and Lock
 * variants, plus existence and usage checks. They also cover the Edita, ValidaActualizacao,
 * Actualiza and Remove cycle on CctBETabCCorrentes, and period operations bounded by two DateTime
 * values.
 */
using System;

namespace ICctBS100
{
    // Services of TabCCorrentes, implemented by CctBS100.CctBSTabCCorrentes.
    public interface ICctBSTabCCorrentes
    {
        object DaValorAtributoLock(string Documento, string Atributo);
        StdBE100.StdBECampos DaValorAtributosLock(string Documento, params string[] Atributos);
        bool Existe(string Documento);
        bool DocMovimentado(string Documento);
        bool ExisteDocContaEstado(string Documento, string TipoConta, string Estado);
        CctBE100.CctBETabCCorrentes Edita(string Documento);
        void Actualiza(CctBE100.CctBETabCCorrentes clsTabCCorrente, string strAvisos = "");
        /// <summary>
        /// The bool is the verdict, and any error text comes back in StrErro, which is passed by
        /// ref so the caller's variable receives it.
        /// </summary>
        bool ValidaActualizacao(CctBE100.CctBETabCCorrentes clsTabCCorrente, ref string StrErro);
        void Remove(string Documento);
        string DaEstadoConta(string Documento, string TipoConta);
        string DaConta(string Documento, string TipoEntidade, bool ComAdiantamentos);
        string DaConta(string Documento, string TipoEntidade);
        StdBE100.StdBELista LstDocCCorrentes();
        string DaNaturezaDoc(string TipoDocumento);
        /// <summary>
        /// Returns nothing: its three answers come back only through the ref bools, so callers must
        /// pass variables, not literals.
        /// </summary>
        void BDDocLigacoes(string TipoDoc, ref bool LigaBNC, ref bool LigaCBL, ref bool MostraCBL);
        bool ExistePeriodo(string strDocumento, DateTime datDataInicial, DateTime datDataFinal);
        void RemovePeriodo(string strDocumento, DateTime datDataInicial, DateTime datDataFinal);
        void ActualizaPeriodo(string strDocumento, DateTime datDataInicial, DateTime datDataFinal);
        /// <summary>
        /// Unlike the other period members it takes no document, only the two dates.
        /// </summary>
        bool ValidaActualizacaoPeriodo(DateTime datDataInicio, DateTime datDataFim, ref string StrErro);
        StdBE100.StdBELista LstPeriodos(string strDocumento);
        void RemoveTodosPeriodos(string strDocumento);
        bool PeriodoBloqueado(string strDocumento, DateTime datData);
        void ActualizaValorAtributo(string Documento, string Atributo, object Valor);
        void ActualizaValorAtributos(string Documento, StdBE100.StdBECampos Atributos);
        StdBE100.StdBEDefCamposUtil DaDefCamposUtil();
        object DaValorAtributo(string Documento, string Atributo);
        StdBE100.StdBECampos DaValorAtributos(string Documento, params string[] Atributos);
        bool SerieMovimentada(string Documento, string Serie);
        bool DocTrataIvaCaixa(string Documento);
        bool ExistemDocumentosCertificados(string TipoDocumento);
        bool ExistemDocumentosCertificados(string TipoDocumento, string Serie);
    }
}
