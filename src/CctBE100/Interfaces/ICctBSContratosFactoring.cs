/*
 * Declares operations on factoring contracts keyed by the Contrato string, plus queries by entity
 * and two transfer operations. TransfereCompraParaFactoring and CancelarContrato share a pattern:
 * a ref avisos string the caller must initialise, an out key that every normal return must assign,
 * and integraTransferenciaCBL defaulting to true. Each is paired with a Valida method returning
 * bool with a ref error string.
 */
using System;
using System.Collections.Generic;
using CctBE100;

namespace ICctBS100
{
    // Services of ContratosFactoring, implemented by CctBS100.CctBSContratosFactoring.
    public interface ICctBSContratosFactoring
    {
        void Actualiza(CctBE100.CctBEContratoFactoring objBEContrato);
        void ActualizaValorAtributo(string Contrato, string Atributo, object Valor);
        void ActualizaValorAtributos(string Contrato, StdBE100.StdBECampos Atributos);
        StdBE100.StdBECampos DaCamposUtil();
        StdBE100.StdBEDefCamposUtil DaDefCamposUtil();
        object DaValorAtributo(string Contrato, string Atributo);
        object DaValorAtributoLock(string Contrato, string Atributo);
        StdBE100.StdBECampos DaValorAtributos(string Contrato, params string[] Atributos);
        StdBE100.StdBECampos DaValorAtributosLock(string Contrato, params string[] Atributos);
        CctBE100.CctBEContratoFactoring Edita(string Contrato);
        bool Existe(string Contrato);
        StdBE100.StdBELista LstContratos();
        void Remove(string Contrato);
        bool ValidaRemocao(string Contrato, ref string StrErro);
        /// <summary>
        /// cmpBEDocumentoCompra is dynamic, so the compiler checks nothing about the object passed;
        /// mismatches surface only when its members are used at run time.
        /// </summary>
        bool TransfereCompraParaFactoring(CctBE100.CctBEContratoFactoring CctBEContratoFactoring, dynamic cmpBEDocumentoCompra, ref string avisos, out string chaveDocTransferencia, bool integraTransferenciaCBL = true);
        bool ValidaTransferenciaDeCompraParaFactoring(CctBE100.CctBEContratoFactoring cctBEContratoFactoring, dynamic cmpBEDocumentoCompra, ref string strErro);
        /// <summary>
        /// These three share one filter: Data is required, TipoEntidadeFactor and EntidadeFactor
        /// default to empty strings, and IncluiInativos defaults to false.
        /// </summary>
        bool EntidadeTemContratosDeFactoring(string TipoEntidade, string Entidade, DateTime Data, string TipoEntidadeFactor = "", string EntidadeFactor = "", bool IncluiInativos = false);
        int DaNumeroContratosDeFactoringDaEntidade(string TipoEntidade, string Entidade, DateTime Data, string TipoEntidadeFactor = "", string EntidadeFactor = "", bool IncluiInativos = false);
        List<CctBE100.CctBEContratoFactoring> ListaContratosFactoringEntidade(string TipoEntidade, string Entidade, DateTime Data, string TipoEntidadeFactor = "", string EntidadeFactor = "", bool IncluiInativos = false);
        int DaNumeroPendentesDoContrato(string Contrato);
        int DaNumeroMovimentosDoContrato(string Contrato);
        /// <summary>
        /// Key order here is Modulo, Filial, Tipodoc, Numdoc, Serie, which differs from the Filial,
        /// TipoDoc, Serie, Numdoc order of ICctBSAceites. NumLinha defaults to 0.
        /// </summary>
        string DaIDTransferenciaFactoring(string Modulo, string Filial, string Tipodoc, int Numdoc, string Serie, int NumLinha = 0);
        bool CancelarContrato(string Contrato, ref string avisos, out string chaveDocTransferencia, bool integraTransferenciaCBL = true);
        bool ValidaCancelarContrato(string Contrato, ref string strErro);
    }
}
