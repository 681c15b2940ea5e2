/*
 * Business-layer service for the other-retention records of an entity pair (TipoEntidade/Entidade
 * with TipoEntidadeRetencao/EntidadeRetencao). It wraps the data layer reached through
 * m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes. Reads pass straight through. Each write
 * runs in a transaction on m_objErpBSO, locks OutrasRetencoes rows, and on failure rolls back and
 * then either loops for another attempt or rethrows, depending on VerificaErroLock. Edita,
 * Actualiza and Remove fire extensibility events around their work, and Actualiza runs
 * ValidaActualizacao before persisting. Recalcula walks pendentes that carry retentions,
 * recomputes them, and writes totals back through ActualizaResumoRetencao and
 * ActualizaValoresTotaisRetencoes inside one transaction.
 */
using System;
using Microsoft.VisualBasic;
using ErpBS100;
using Primavera.Platform;
using Primavera.Extensibility;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;

namespace CctBS100
{
    public class CctBSOutrasRetencoes : CctBSBaseService, ICctBS100.ICctBSOutrasRetencoes
    {
        /// <summary>
        /// The finalizer only drops the reference to the business engine; it releases nothing else.
        /// </summary>
        ~CctBSOutrasRetencoes()
        {
            m_objErpBSO = null;
        }

        /// <summary>
        /// Holds the class name as a plain public string field, which any caller can read or
        /// overwrite.
        /// </summary>
        public string ExtensibilityController = "CctBSOutrasRetencoes";

        /// <summary>
        /// Business engine shared by every member. It starts null and is filled only through the
        /// write-only ErpBSO property, so that property must be set before any other member is
        /// called, since every method dereferences this field.
        /// </summary>
        private ErpBS100.ErpBusiness m_objErpBSO = null;

        /// <summary>
        /// The constructor is internal, so instances come from code in the same assembly, which
        /// must also set ErpBSO.
        /// </summary>
        internal CctBSOutrasRetencoes()
        {
        }

        internal ErpBS100.ErpBusiness ErpBSO { set { m_objErpBSO = value; } }

        /// <summary>
        /// Pass-through to the data layer: the four key values identify one retention row, and
        /// Atributo names the column to read.
        /// </summary>
        public Object DaValorAtributoLock(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.DaValorAtributoLock(TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao, Atributo);
        }

        /// <summary>
        /// Atributos is a params array, so callers can list column names directly; the returned
        /// collection carries the requested fields.
        /// </summary>
        public StdBE100.StdBECampos DaValorAtributosLock(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.DaValorAtributosLock(TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao, Atributos);
        }

        /// <summary>
        /// Reports whether a row exists for the four-part key, without opening a transaction or
        /// taking a lock.
        /// </summary>
        public bool Existe(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.Existe(TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao);
        }

        /// <summary>
        /// Fires AntesDeEditar with the four key values, loads the entity from the data layer, then
        /// fires DepoisDeEditar with the same keys. The event results are not consulted, and the
        /// loaded object is returned as the data layer gave it.
        /// </summary>
        public BasBE100.BasBEOutraRetencao Edita(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao)
        {
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeEditar", TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao);

            BasBE100.BasBEOutraRetencao Edita = null;
            Edita = m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.Edita(TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao);

            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeEditar", TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao);

            return Edita;
        }

        /// <summary>
        /// Saves one retention row. Each attempt runs in this order: AntesDeGravar event, begin
        /// transaction, lock the row, validate, persist, commit, DepoisDeGravar event. A validation
        /// failure raises ExpectedException 3000, whose message is the newline-separated list built
        /// by ValidaActualizacao.
        /// </summary>
        public void Actualiza(BasBE100.BasBEOutraRetencao ObjEntidadeRetencao, string strAvisos = "")
        {
            // Collects validation messages; ValidaActualizacao appends to it by reference.
            string VBErrStr = "";
            // Retry loop: a pass that reaches break has committed, and the catch block decides
            // between another pass and rethrowing.
            while (true)
            {
                try
                {
                    // The event runs inside the try but before the transaction starts, so handler
                    // work is outside the transaction and is repeated on every retry.
                    using (
var eventoAntes = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", ObjEntidadeRetencao, strAvisos )
)
                    {
                        // Only a successful event replaces strAvisos, taking the handler's
                        // strAvisos result; a null Result yields null. Because strAvisos is passed
                        // by value, the replaced text is what the DepoisDeGravar event later
                        // receives.
                        if (eventoAntes.IsSuccess())
                            strAvisos = ((string)(eventoAntes.Result?.strAvisos));
                    }

                    // Everything from here to TerminaTransaccao commits or rolls back as one unit.
                    m_objErpBSO.IniciaTransaccao();

                    // Locks the row by all four key fields taken from the entity. Locking comes
                    // before validation, so the checks and the write happen under the same lock.
                    m_objErpBSO.BloqueiaRegistos("OutrasRetencoes", "TipoEntidade", ObjEntidadeRetencao.TipoEntidade, "Entidade", ObjEntidadeRetencao.Entidade, "TipoEntidadeRetencao", ObjEntidadeRetencao.TipoEntidadeRetencao, "EntidadeRetencao", ObjEntidadeRetencao.EntidadeRetencao);

                    if (ValidaActualizacao(ObjEntidadeRetencao, ref VBErrStr))
                    {
                        m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.Actualiza(ObjEntidadeRetencao);
                    }
                    else
                    {
                        // Throwing inside the try sends control to the catch. The catch rolls back
                        // the transaction, and the exception then leaves the method unless
                        // VerificaErroLock returns true.
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSOutrasRetencoes.Actualiza", VBErrStr);

                    }




                    // The commit comes before DepoisDeGravar, so the after-event sees the saved
                    // data.
                    m_objErpBSO.TerminaTransaccao();

                    using (
var eventoDepois = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", ObjEntidadeRetencao, strAvisos )
)
                    {
                        if (eventoDepois.IsSuccess())
                            strAvisos = ((string)(eventoDepois.Result?.strAvisos));
                    }

                    // Reached only after the commit and the after-event; this leaves the retry
                    // loop.
                    break;



                }
                catch
                {
                    // Rolls back first. A true VerificaErroLock then sends the loop round for a
                    // full new attempt, and any other outcome rethrows the original exception with
                    // its stack trace kept by the bare throw.
                    m_objErpBSO.DesfazTransaccao();

                    if (!(m_objErpBSO.VerificaErroLock()))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Converts ValorTotal to base currency with Cambio and MoedaDaUEM through
        /// CurrencyFunctions.ConverteMOrigMBase. It then stores the result as the entity's total
        /// debit through EntidadesPublicas, inside a retried transaction.
        /// </summary>
        public void ActualizaTotalDebito(double ValorTotal, string Entidade, double Cambio, int MoedaDaUEM)
        {
            double ValorTotalMoedaBase = 0;

            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();

                    // Locks OutrasRetencoes rows by Entidade alone, the only key this method
                    // receives.
                    m_objErpBSO.BloqueiaRegistos("OutrasRetencoes", "Entidade", Entidade);

                    // The conversion sits inside the try, so a conversion failure also goes
                    // through the rollback and the lock check.
                    ValorTotalMoedaBase = CurrencyFunctions.ConverteMOrigMBase(ValorTotal, Cambio, MoedaDaUEM);

                    // Writes the converted amount to the public-entity record, not to
                    // OutrasRetencoes, while the lock taken above is held.
                    m_objErpBSO.DSO.Base.EntidadesPublicas.ActualizaTotalDebito(ValorTotalMoedaBase, Entidade);

                    m_objErpBSO.TerminaTransaccao();



                    break;



                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();

                    if (!(m_objErpBSO.VerificaErroLock()))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Runs every check instead of stopping at the first, so one call reports all problems.
        /// StrErro is extended and never cleared, and each message ends with a newline. Returns
        /// false if any check failed.
        /// </summary>
        public bool ValidaActualizacao(BasBE100.BasBEOutraRetencao ObjEntidadeRetencao, ref string StrErro)
        {
            bool Valida = true;

            // Strings.Len returns 0 for both null and empty strings, so each of these tests
            // rejects a missing value as well as a blank one.
            if (Strings.Len(ObjEntidadeRetencao.PendenteAGerar) == 0)
            {
                Valida = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9832, "GCP") + Environment.NewLine;
            }


            if (Strings.Len(ObjEntidadeRetencao.EntidadeRetencao) == 0)
            {
                Valida = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9833, "GCP") + Environment.NewLine;
            }


            if (Strings.Len(ObjEntidadeRetencao.TipoEntidadeRetencao) == 0)
            {
                Valida = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9836, "GCP") + Environment.NewLine;
            }


            if (Strings.Len(ObjEntidadeRetencao.Entidade) == 0)
            {
                Valida = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9833, "GCP") + Environment.NewLine;
            }


            if (Strings.Len(ObjEntidadeRetencao.TipoEntidade) == 0)
            {
                Valida = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9838, "GCP") + Environment.NewLine;
            }

            // Bitwise test: the ternary yields -1 (all bits set) when Valor exceeds 100, else 0,
            // so the AND is nonzero only when TipoValor is nonzero and Valor > 100. Example:
            // TipoValor 1 with Valor 150 gives 1 & -1 = 1 and fails; Valor 100 gives 1 & 0 = 0 and
            // passes; TipoValor 0 always passes.
            if (((ObjEntidadeRetencao.TipoValor) & ((ObjEntidadeRetencao.Valor > 100) ? -1 : 0)) != 0)
            {
                Valida = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9840, "GCP") + Environment.NewLine;
            }


            if (Strings.Len(ObjEntidadeRetencao.PendenteAGerarEstorno) == 0)
            {
                Valida = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(11481, "GCP") + Environment.NewLine;
            }

            // Both entity references must exist. ExisteEntidade receives the same StrErro by
            // reference, so any message it adds lands in the same list.
            if (!(FuncoesComunsBS.Entidades.ExisteEntidade(ObjEntidadeRetencao.TipoEntidade, ObjEntidadeRetencao.Entidade, ref StrErro)))
            {
                Valida = false;
            }

            // Checks the retention-side entity the same way, using TipoEntidadeRetencao and
            // EntidadeRetencao.
            if (!(FuncoesComunsBS.Entidades.ExisteEntidade(ObjEntidadeRetencao.TipoEntidadeRetencao, ObjEntidadeRetencao.EntidadeRetencao, ref StrErro)))
            {
                Valida = false;
            }

            return Valida;


        }

        /// <summary>
        /// Deletes one retention row. AntesDeAnular fires inside the try and before the
        /// transaction, so it runs again on each retry; DepoisDeAnular fires after the commit.
        /// </summary>
        public void Remove(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao)
        {
            string StrErro = "";
            while (true)
            {
                try
                {
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnular", TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao);

                    m_objErpBSO.IniciaTransaccao();



                    // The lock covers every OutrasRetencoes row of TipoEntidade and Entidade, not
                    // only the row identified by all four keys.
                    m_objErpBSO.BloqueiaRegistos("OutrasRetencoes", "TipoEntidade", TipoEntidade, "Entidade", Entidade);

                    // ValidaRemocao returns true for any input, so the delete always runs. A false
                    // result would skip the delete but still commit and fire DepoisDeAnular.
                    if (ValidaRemocao(TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao, StrErro))
                    {
                        m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.Remove(TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao);
                    }

                    m_objErpBSO.TerminaTransaccao();
                    // DepoisDeAnular follows the commit, so it sees the removal applied.
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnular", TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao);

                    break;
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();
                    if (!(m_objErpBSO.VerificaErroLock()))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes all retention rows of one entity in a retried transaction, with no validation
        /// and no extensibility events.
        /// </summary>
        public void RemoveEntidade(string TipoEntidade, string Entidade)
        {
            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();

                    // The lock key matches the key RemoveEntidade deletes by: TipoEntidade and
                    // Entidade.
                    m_objErpBSO.BloqueiaRegistos("OutrasRetencoes", "TipoEntidade", TipoEntidade, "Entidade", Entidade);

                    m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.RemoveEntidade(TipoEntidade, Entidade);

                    m_objErpBSO.TerminaTransaccao();

                    break;

                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();

                    if (!(m_objErpBSO.VerificaErroLock()))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Accepts every removal: the body returns true without reading any argument.
        /// </summary>
        public bool ValidaRemocao(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, string StrErro)
        {
            return true;

        }

        public StdBE100.StdBECampos DaCamposUtil()
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.DaCamposUtil();
        }

        /// <summary>
        /// Read-only pass-throughs: no transaction or lock is opened for these listings or for the
        /// attribute reads below.
        /// </summary>
        public BasBE100.BasBEOutrasRetencoes ListaOutrasRetencoesEntidade(string TipoEntidade, string Entidade)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.ListaOutrasRetencoesEntidade(TipoEntidade, Entidade);
        }

        public BasBE100.BasBEOutrasRetencoes ListaRetencoesObra(string IdObra, string TipoAuto)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.ListaRetencoesObra(IdObra, TipoAuto);
        }

        public Object DaValorAtributo(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.DaValorAtributo(TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao, Atributo);
        }

        public StdBE100.StdBECampos DaValorAtributos(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.DaValorAtributos(TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao, Atributos);
        }

        /// <summary>
        /// Writes one column of one row in a retried transaction. Unlike Actualiza, it takes no
        /// explicit lock, runs no validation and fires no events.
        /// </summary>
        public void ActualizaValorAtributo(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, string Atributo, Object Valor)
        {
            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();

                    m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.ActualizaValorAtributo(TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao, Atributo, Valor);

                    m_objErpBSO.TerminaTransaccao();



                    break;



                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();

                    if (!(m_objErpBSO.VerificaErroLock()))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// A null Atributos is rejected with ExpectedException 3000 and resource message 8868. An
        /// empty collection returns at once, without opening a transaction.
        /// </summary>
        public void ActualizaValorAtributos(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, StdBE100.StdBECampos Atributos)
        {
            if (Atributos == null)
            {
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_CctBSOutrasRetencoes.ActualizaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));

            }


            if (Atributos.NumItens == 0)
            {
                return;
            }

            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();

                    m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.ActualizaValorAtributos(TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao, Atributos);

                    m_objErpBSO.TerminaTransaccao();



                    break;



                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();

                    if (!(m_objErpBSO.VerificaErroLock()))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// When PossuiExtensibilidadeBD is false, returns a new empty definition object instead of
        /// querying the data layer.
        /// </summary>
        public StdBE100.StdBEDefCamposUtil DaDefCamposUtil()
        {
            if (PossuiExtensibilidadeBD())
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.OutrasRetencoes.DaDefCamposUtil();
            }
            else
            {
                return new StdBE100.StdBEDefCamposUtil();

            }
        }

        /// <summary>
        /// Recomputes retentions for pendentes with a nonzero ValorRetencao or
        /// ValorRetencaoGarantia. The new values are written to the retention summaries, the
        /// pendente, the history record and the source document. All rows share one transaction
        /// begun after the query, so the run commits entirely or not at all. Returns true on
        /// success; a failure is rethrown as ExpectedException, prefixed with the label of the
        /// document being processed.
        /// </summary>
        public bool Recalcula(bool TotalmentePendentes = true)
        {
            bool Recalcula = false;
            StdBE100.StdBELista ObjListaDocumentos = null;
            CctBE100.CctBEPendente ObjPendente = null;
            VndBE100.VndBEDocumentoVenda ObjDocumentoVenda = null;
            CmpBE100.CmpBEDocumentoCompra ObjDocumentoCompra = null;
            CctBE100.CctBEResumoRetencoes ObjResumoRetencoes = null;
            string Sql;
            string StrModulo = "";
            string StrTipoDoc = "";
            string StrSerie = "";
            string StrNumDocInt = "";
            string StrIdHistorico = "";
            string StrIdDoc = "";
            string StrEstado = "";
            int IntNumDocInt = 0;
            string StrNumDoc = "";
            double DblValorPendente = 0.0;
            double DblValorTotal = 0.0;
            double DblValorRetNova = 0.0;
            double DblValorTotalRetGar = 0.0;
            double DblValorTotalRet = 0.0;
            int IntErro = 0;
            string StrErro = "";
            StdBE100.StdBELista ObjDocsVdzCmpzFecho = null;
            string StrTabelaCab = "";
            string StrTabelaLin = "";
            string IDLinhaLiq = "";
            double DblValorRetenModROrigem = 0.0;
            double DblValorRetenModROrigemTotal = 0.0;
            double DblValorRetenModLiquidado = 0.0;
            int Sinal = 0;
            bool Update = false;
            bool HasAddValues = false;
            bool EmTransaccao = false;
            StdBE100.StdBELista ObjLstRetEfetuadas = null;
            try
            {
                Sql = "";

                // DISTINCT also spans the joined LinhasLiq history id, so a pendente settled under
                // several histories comes back once per distinct IdLinhasLiq. IdLinhasLiq is null
                // when no LinhasLiq row matches.
                Sql = Sql + "SELECT  DISTINCT P.IdHistorico, P.Estado, H.IdDoc, P.Modulo, P.TipoDoc, P.Serie, P.NumDocInt, P.NumDoc, P.ValorPendente, P.ValorTotal, L.IdHistorico AS IdLinhasLiq " + Environment.NewLine;
                Sql = Sql + "FROM         Pendentes   P   WITH (NOLOCK)   " + Environment.NewLine;
                Sql = Sql + "LEFT JOIN    Historico   H   WITH (NOLOCK)   ON P.IdHistorico = H.Id " + Environment.NewLine;
                Sql = Sql + "LEFT JOIN    LinhasLiq   L   WITH (NOLOCK)   ON L.TipoDocOrig = P.TipoDoc AND L.NumDocOrigInt = P.NumDocInt AND L.SerieOrig = P.Serie AND L.FilialOrig = P.Filial AND L.NumPrestacao = P.NumPrestacao AND L.NumTransferencia = P.NumTransferencia AND L.ModuloOrig = P.Modulo " + Environment.NewLine;
                Sql = Sql + "WHERE    (   P.ValorRetencao             <> 0" + Environment.NewLine;
                Sql = Sql + "     OR      P.ValorRetencaoGarantia     <> 0" + Environment.NewLine;
                Sql = Sql + "         )" + Environment.NewLine;
                // With TotalmentePendentes set, only pendentes that are still fully open
                // (ValorPendente equals ValorTotal) are taken, and only those with no LinhasLiq
                // row matching on Filial, Modulo, TipoDoc, Serie and NumDocInt. This match ignores
                // NumPrestacao and NumTransferencia, which the join above does use.
                if (TotalmentePendentes)
                {
                    Sql = Sql + "AND P.ValorPendente = P.ValorTotal" + Environment.NewLine;
                    Sql = Sql + "AND NOT EXISTS (SELECT 1 FROM LinhasLiq LL WHERE P.Filial = LL.FilialOrig AND P.Modulo = LL.ModuloOrig AND P.TipoDoc = LL.TipoDocOrig AND P.Serie = LL.SerieOrig AND P.NumDocInt = LL.NumDocOrigInt)";
                }
                // The query runs before the transaction begins, and its rows are read with NOLOCK
                // hints.
                ObjListaDocumentos = m_objErpBSO.Consulta(Sql);
                m_objErpBSO.IniciaTransaccao();
                // EmTransaccao tells the catch whether a rollback is owed; a failure in the query
                // above leaves it false.
                EmTransaccao = true;

                while (!(ObjListaDocumentos.NoFim()))
                {
                    StrIdHistorico = m_objErpBSO.DSO.Plat.Utils.FStr(ObjListaDocumentos.Valor("IdHistorico"));
                    StrModulo = m_objErpBSO.DSO.Plat.Utils.FStr(ObjListaDocumentos.Valor("Modulo"));
                    StrIdDoc = m_objErpBSO.DSO.Plat.Utils.FStr(ObjListaDocumentos.Valor("IdDoc"));
                    StrTipoDoc = m_objErpBSO.DSO.Plat.Utils.FStr(ObjListaDocumentos.Valor("TipoDoc"));
                    StrSerie = m_objErpBSO.DSO.Plat.Utils.FStr(ObjListaDocumentos.Valor("Serie"));
                    // NumDocInt goes through FDbl and then Convert.ToInt32, which rounds to the
                    // nearest integer and sends halves to the even neighbour.
                    IntNumDocInt = Convert.ToInt32(m_objErpBSO.DSO.Plat.Utils.FDbl(ObjListaDocumentos.Valor("NumDocInt")));
                    StrNumDoc = m_objErpBSO.DSO.Plat.Utils.FStr(ObjListaDocumentos.Valor("NumDoc"));
                    // ValorPendente and ValorTotal are parsed from their FStr text with
                    // double.Parse under the current culture. They are later compared for exact
                    // equality.
                    DblValorPendente = double.Parse(m_objErpBSO.DSO.Plat.Utils.FStr(ObjListaDocumentos.Valor("ValorPendente")));
                    DblValorTotal = double.Parse(m_objErpBSO.DSO.Plat.Utils.FStr(ObjListaDocumentos.Valor("ValorTotal")));
                    StrEstado = m_objErpBSO.DSO.Plat.Utils.FStr(ObjListaDocumentos.Valor("Estado"));
                    IDLinhaLiq = m_objErpBSO.DSO.Plat.Utils.FStr(ObjListaDocumentos.Valor("IdLinhasLiq"));

                    // A label such as FA/A Nº 15 is built before any work on the row, so an error
                    // raised while processing it is prefixed with this document.
                    StrNumDocInt = StrTipoDoc + "/" + StrSerie + " Nº " + m_objErpBSO.DSO.Plat.Utils.FStr(IntNumDocInt);
                    // Table names are chosen only when the pendente has a source document: module
                    // V uses CabecDoc/LinhasDoc, and module C uses CabecCompras/LinhasCompras.
                    if (Strings.Len(StrIdDoc) > 0)
                    {
                        if (StrModulo == "V")
                        {
                            StrTabelaCab = "CabecDoc";
                            StrTabelaLin = "LinhasDoc";
                        }
                        else if (StrModulo == "C")
                        {
                            StrTabelaCab = "CabecCompras";
                            StrTabelaLin = "LinhasCompras";
                        }
                    }
                    //Nota de crédito fecho
                    if (StrModulo == "V" || StrModulo == "C")
                    {
                        // Table names are spliced into identifiers: for V the join columns become
                        // Linhas.IdCabecDoc and CabecStatus.IdCabecDoc, on table CabecDocStatus. A
                        // document with a reversal line or a header status 'T' gets its row
                        // skipped by clearing StrIdHistorico.
                        Sql = "SELECT DISTINCT Cabec.Id ";
                        Sql = Sql + "FROM " + StrTabelaCab + " Cabec WITH (NOLOCK) ";
                        Sql = Sql + "INNER JOIN " + StrTabelaLin + " Linhas WITH (NOLOCK) ON Linhas.Id" + StrTabelaCab + " = Cabec.Id ";
                        Sql = Sql + "LEFT JOIN " + StrTabelaCab + "Status CabecStatus WITH (NOLOCK) ON CabecStatus.Id" + StrTabelaCab + " = Cabec.Id ";
                        // Single quotes in the id are doubled so the value stays inside the SQL
                        // string literal.
                        Sql = Sql + "WHERE Cabec.Id = '" + StrIdDoc.Replace("'", "''") + "' ";
                        Sql = Sql + "AND (Linhas.IdLinhaEstorno IS NOT NULL OR CabecStatus.Estado = 'T')";//Ignorar documentos de estorno
                        ObjDocsVdzCmpzFecho = m_objErpBSO.Consulta(Sql);
                        if (!(ObjDocsVdzCmpzFecho.Vazia()))
                        {
                            StrIdHistorico = "";
                        }
                    }

                    //Ignorar liquidação de custo
                    Sql = "SELECT DISTINCT CAB.Id ";
                    // Finds accounting headers raised from this document whose movements carry an
                    // IdApuraMBase or IdApuraMAlt other than the constant excluded in the query. A
                    // match also skips the row.
                    Sql = Sql + "FROM CabecMovCBL CAB WITH (NOLOCK) ";
                    Sql = Sql + "INNER JOIN Movimentos MOV WITH (NOLOCK) ON MOV.IdCabec=CAB.Id ";
                    Sql = Sql + "WHERE CAB.IdDocOrig = '" + StrIdDoc.Replace("'", "''") + "' ";
                    Sql = Sql + "AND ((MOV.IdApuraMBase IS NOT NULL AND MOV.IdApuraMBase<>'00000000-0000-0000-0000-000000000000') OR (MOV.IdApuraMAlt IS NOT NULL AND MOV.IdApuraMAlt<>'00000000-0000-0000-0000-000000000000'))";
                    ObjDocsVdzCmpzFecho = m_objErpBSO.Consulta(Sql);
                    if (!(ObjDocsVdzCmpzFecho.Vazia()))
                    {
                        StrIdHistorico = "";
                    }

                    // An empty StrIdHistorico here means that a check above skipped the row or
                    // that the pendente has no history id.
                    if (Strings.Len(StrIdHistorico) != 0)
                    {
                        // Module M, fully open and with no matched settlement line: retentions are
                        // rebuilt from scratch on the pendente itself.
                        if (StrModulo == "M" && DblValorPendente == DblValorTotal && ((IDLinhaLiq == "")))
                        {
                            ObjPendente = m_objErpBSO.PagamentosRecebimentos.Pendentes.EditaID(StrIdHistorico);
                            // Computes new retentions from the pendente's ValorTotal and TotalIva
                            // and attaches them to the object in memory.
                            ObjResumoRetencoes = m_objErpBSO.PagamentosRecebimentos.Pendentes.CalculaRetencoes(ObjPendente.ValorTotal, ObjPendente.TotalIva, ObjPendente);
                            ObjPendente.Retencoes = ObjResumoRetencoes;
                            // Existing summary rows for the history id are deleted before the new
                            // ones are written, so no retention type from the old summary
                            // survives.
                            m_objErpBSO.DSO.PagamentosRecebimentos.ResumoRetencoes.RemovePendente(StrIdHistorico);
                            if (ObjResumoRetencoes != null)
                            {

                                // The sign follows the open amount: positive gives +1, and zero or
                                // negative gives -1. Example: with ValorPendente -200, a line with
                                // Incidencia 100 and Valor 20 is stored as -100 and -20.
                                if (DblValorPendente > 0.0)
                                {
                                    Sinal = 1;
                                }
                                else
                                {
                                    Sinal = -1;
                                }
                                for (int i = 1; i <= ObjResumoRetencoes.NumItens; i++)
                                {
                                    ObjResumoRetencoes.GetEdita(i).Incidencia = Math.Abs(ObjResumoRetencoes.GetEdita(i).Incidencia) * Sinal;
                                    ObjResumoRetencoes.GetEdita(i).Valor = Math.Abs(ObjResumoRetencoes.GetEdita(i).Valor) * Sinal;
                                    m_objErpBSO.DSO.PagamentosRecebimentos.ResumoRetencoes.Actualiza(ObjResumoRetencoes.GetEdita(i), StrIdHistorico);
                                }
                                // Totals of normal and guarantee retentions. Nothing is settled
                                // yet, so each total is also passed as its own pending value; the
                                // guarantee total is held in DblValorTotalRet.
                                DblValorRetNova = m_objErpBSO.PagamentosRecebimentos.Pendentes.CalculaTotalRetencao(ObjResumoRetencoes);
                                DblValorTotalRet = m_objErpBSO.PagamentosRecebimentos.Pendentes.CalculaTotalRetencaoGarantia(ObjResumoRetencoes);
                                ActualizaValoresTotaisRetencoes(StrModulo, StrIdHistorico, StrEstado, StrIdDoc, DblValorRetNova, DblValorRetNova, DblValorTotalRet, DblValorTotalRet);

                            }
                        }
                        else if (StrModulo == "V" && DblValorPendente == DblValorTotal && ((IDLinhaLiq == "")))
                        {
                            ObjDocumentoVenda = m_objErpBSO.Vendas.Documentos.EditaID(StrIdDoc);
                            ObjResumoRetencoes = FuncoesComunsBS.Documentos.CalculaRetencoesVndComp(ObjDocumentoVenda, "V", 0, 0, "", "", "", false);
                            ObjDocumentoVenda.Retencoes = ObjResumoRetencoes;
                            // Saving the document with the new Retencoes is the only write this
                            // branch makes.
                            m_objErpBSO.Vendas.Documentos.Actualiza(ObjDocumentoVenda);
                        }
                        else if (StrModulo == "C" && DblValorPendente == DblValorTotal && ((IDLinhaLiq == "")))
                        {
                            ObjDocumentoCompra = m_objErpBSO.Compras.Documentos.EditaID(StrIdDoc);
                            ObjResumoRetencoes = FuncoesComunsBS.Documentos.CalculaRetencoesVndComp(ObjDocumentoCompra, "C", 0, 0, "", "", "", false);
                            ObjDocumentoCompra.Retencoes = ObjResumoRetencoes;
                            m_objErpBSO.Compras.Documentos.Actualiza(ObjDocumentoCompra);
                        }
                        else
                        {
                            // This branch covers pendentes that are partly settled or already
                            // linked to settlement lines; it starts from the retentions already
                            // settled for the document.
                            ObjLstRetEfetuadas = LstRetencoesEfetuadas(StrIdDoc);
                            DblValorRetenModROrigemTotal = 0.0;
                            DblValorRetenModLiquidado = 0.0;
                            while (!(ObjLstRetEfetuadas.NoFim()))
                            {
                                // TipoRetencao 2 sums into DblValorRetenModLiquidado and every
                                // other type into DblValorRetenModROrigemTotal; both are reset for
                                // each row above.
                                if (m_objErpBSO.DSO.Plat.Utils.FInt(ObjLstRetEfetuadas.Valor("TipoRetencao")) == 2)
                                {
                                    DblValorRetenModLiquidado += Convert.ToDouble(m_objErpBSO.DSO.Plat.Utils.FDbl(ObjLstRetEfetuadas.Valor("Total")));
                                }
                                else
                                {
                                    DblValorRetenModROrigemTotal += Convert.ToDouble(m_objErpBSO.DSO.Plat.Utils.FDbl(ObjLstRetEfetuadas.Valor("Total")));
                                }

                                ObjLstRetEfetuadas.Seguinte();
                            }
                            //Calcula Retenções associadas ao documento
                            if (StrModulo == "M")
                            {
                                ObjPendente = m_objErpBSO.PagamentosRecebimentos.Pendentes.EditaID(StrIdHistorico);
                                ObjResumoRetencoes = m_objErpBSO.PagamentosRecebimentos.Pendentes.CalculaRetencoes(ObjPendente.ValorTotal, ObjPendente.TotalIva, ObjPendente);
                            }
                            else if (StrModulo == "C")
                            {
                                ObjDocumentoCompra = m_objErpBSO.Compras.Documentos.EditaID(StrIdDoc);
                                ObjResumoRetencoes = FuncoesComunsBS.Documentos.CalculaRetencoesVndComp(ObjDocumentoCompra, StrModulo, 0, 0, "", "", "", false);
                            }
                            else
                            {
                                // Any module other than M and C, V included, is handled as a sales
                                // document.
                                ObjDocumentoVenda = m_objErpBSO.Vendas.Documentos.EditaID(StrIdDoc);
                                ObjResumoRetencoes = FuncoesComunsBS.Documentos.CalculaRetencoesVndComp(ObjDocumentoVenda, StrModulo, 0, 0, "", "", "", false);

                            }

                            // Accumulators are reset for each row. Update and HasAddValues record
                            // whether a sign flip happened for guarantee and for normal
                            // retentions.
                            DblValorTotalRetGar = 0;
                            DblValorRetNova = 0;
                            Update = false;
                            HasAddValues = false;
                            // When the document total is negative and a running sum turns
                            // positive, the sum is negated and its flag is set. Example:
                            // DblValorTotal -500 with one normal retention of Valor 30 gives
                            // DblValorRetNova -30 and HasAddValues true.
                            foreach (CctBE100.CctBEResumoRetencao ObjResumoRetencao in ObjResumoRetencoes)
                            {
                                if (ObjResumoRetencao.TipoRetencao == 2)
                                {
                                    DblValorTotalRetGar += ObjResumoRetencao.Valor;
                                    if (DblValorTotal < 0 && DblValorTotalRetGar > 0)
                                    {
                                        DblValorTotalRetGar = 0 - DblValorTotalRetGar;
                                        Update = true;
                                    }

                                }
                                else
                                {
                                    DblValorRetNova += ObjResumoRetencao.Valor;
                                    if (DblValorTotal < 0 && DblValorRetNova > 0)
                                    {
                                        DblValorRetNova = 0 - DblValorRetNova;
                                        HasAddValues = true;
                                    }
                                }
                            }
                            // Pending amounts are the recomputed totals minus the absolute settled
                            // amounts, and DblValorRetenModLiquidado now turns from a settled sum
                            // into the pending guarantee amount. Example: recomputed 30 with 40
                            // settled gives -10, which is clamped to 0 below because no flip
                            // occurred. A flipped -30 with 10 settled gives -40, which is kept.
                            DblValorRetenModROrigem = DblValorRetNova - Math.Abs(DblValorRetenModROrigemTotal);
                            DblValorRetenModLiquidado = DblValorTotalRetGar - Math.Abs(DblValorRetenModLiquidado);
                            // Negative pending values are zeroed only when the matching sum was
                            // not flipped.
                            if (DblValorRetenModROrigem < 0)
                            {
                                if (!HasAddValues)
                                {
                                    DblValorRetenModROrigem = 0;
                                }

                            }
                            if (DblValorRetenModLiquidado < 0)
                            {
                                if (!Update)
                                {
                                    DblValorRetenModLiquidado = 0;
                                }

                            }
                            //Atualizar resumo de retenções
                            ActualizaResumoRetencao(StrIdHistorico, ObjResumoRetencoes);
                            //Atualizar Valor Total de Retenções no documento e na linha
                            ActualizaValoresTotaisRetencoes(StrModulo, StrIdHistorico, StrEstado, StrIdDoc, DblValorRetNova, DblValorRetenModROrigem, DblValorTotalRetGar, DblValorRetenModLiquidado);
                        }
                    }
                    // The cursor advances for every row, skipped ones included; without this step
                    // the loop would never end.
                    ObjListaDocumentos.Seguinte();
                }
                // A single commit follows all rows. EmTransaccao is cleared right after it, so the
                // catch cannot roll back a committed transaction.
                m_objErpBSO.TerminaTransaccao();
                EmTransaccao = false;
                Recalcula = true;
                ObjListaDocumentos = null;
                ObjPendente = null;
                ObjDocumentoVenda = null;
                ObjDocumentoCompra = null;
                ObjLstRetEfetuadas = null;
            }
            catch (Exception e)
            {
                // The error number comes from the VB Information.Err object and the message from
                // the caught exception. The document label prefixes the message, giving for
                // example FA/A Nº 15 - message.
                IntErro = Information.Err().Number;
                StrErro = e.Message;
                if (Strings.Len(StrNumDocInt) > 0)
                {
                    StrErro = StrNumDocInt + " - " + StrErro;
                }
                // Rolls back only if the transaction was begun, then rethrows as
                // ExpectedException, so a failure never reaches the return below.
                if (EmTransaccao)
                {
                    m_objErpBSO.DesfazTransaccao();
                }
                throw new Primavera.Platform.Exceptions.ExpectedException(IntErro, "_ICctBSOutrasRetencoes.Recalcula", StrErro);
            }
            return Recalcula;
        }

        private StdBE100.StdBELista LstRetencoesEfetuadas(string IdDoc)
        {
            string Sql = "";
            Sql = Sql + "SELECT H.IdDoc, H.TipoDoc, H.Serie, H.NumDocint, RL.TipoRetencao, Total = SUM(RL.Valor)" + Environment.NewLine;
            Sql = Sql + "from        ResumoRetencaoLiq   RL  with (nolock)" + Environment.NewLine;
            Sql = Sql + "INNER JOIN  LinhasLiq           LL  with (nolock) ON RL.IdLinhaLiq  = LL.Id" + Environment.NewLine;
            Sql = Sql + "INNER JOIN  Historico           H   with (nolock) ON H.Id           = LL.IdHistorico" + Environment.NewLine;
            Sql = Sql + "WHERE H.IdDoc = '@1@'" + Environment.NewLine;
            Sql = Sql + "GROUP BY H.IdDoc, H.TipoDoc, H.Serie, H.NumDocint, RL.TipoRetencao" + Environment.NewLine;
            Sql = m_objErpBSO.DSO.Plat.Sql.FormatSQL(Sql, IdDoc);
            return m_objErpBSO.Consulta(Sql);
        }

        private bool ActualizaResumoRetencao(string IDHistorico, CctBE100.CctBEResumoRetencoes objResumoRetencoes)
        {
            bool ActualizaResumoRetencao = false;
            CctBE100.CctBEResumoRetencao ObjResumoRetencao = null;
            string Sql = "";
            string SqlFormatado = "";

            Sql = "";

            Sql = Sql + "UPDATE RR" + Environment.NewLine;
            Sql = Sql + "SET [Valor]         = @3@" + Environment.NewLine;
            Sql = Sql + ",[Percentagem]   = @4@" + Environment.NewLine;
            Sql = Sql + ",[Incidencia]    = @5@" + Environment.NewLine;
            Sql = Sql + "FROM [ResumoRetencao]    RR" + Environment.NewLine;
            Sql = Sql + "WHERE [IdHistorico]      = '@1@'" + Environment.NewLine;
            Sql = Sql + "AND   [TipoRetencao]     = '@2@'" + Environment.NewLine;

            foreach (CctBE100.CctBEResumoRetencao ResumoRetencao in objResumoRetencoes)
            {
                ObjResumoRetencao = ResumoRetencao;
                SqlFormatado = m_objErpBSO.DSO.Plat.Sql.FormatSQL(Sql, IDHistorico, ObjResumoRetencao.TipoRetencao, ObjResumoRetencao.Valor, ObjResumoRetencao.Percentagem, ObjResumoRetencao.Incidencia);
                m_objErpBSO.DSO.ExecuteSQL(SqlFormatado);
                ObjResumoRetencao = null;
            }
            ActualizaResumoRetencao = true;
            ObjResumoRetencao = null;
            return ActualizaResumoRetencao;

        }




        /// <summary>
        /// Writes retention totals to three places: four fields on the pendente (identified by
        /// history id and estado), two fields on the history record, and TotalRetencao and
        /// TotalRetencaoGarantia on the sales or purchase document when strIdDoc is set. Module M
        /// and any other module get no document update. A fresh StdBECampos is built for each
        /// target, so fields do not carry over between writes.
        /// </summary>
        public void ActualizaValoresTotaisRetencoes(string strModulo, string strIdHistorico, string strEstado, string strIdDoc, double dblValorRet, double dblValorRetPend, double dblValorRetGar, double dblValorRetGarPend)
        {
            //actualizar campos do histórico
            StdBE100.StdBECampos objCampos = null;
            StdBE100.StdBECampo objCampo = null;

            objCampos = new StdBE100.StdBECampos();

            objCampo = new StdBE100.StdBECampo();
            objCampo.Nome = "ValorRetencao";
            objCampo.Valor = dblValorRet;
            objCampos.Insere(objCampo);

            objCampo = new StdBE100.StdBECampo();
            objCampo.Nome = "ValorRetencaoPendente";
            objCampo.Valor = dblValorRetPend;
            objCampos.Insere(objCampo);

            objCampo = new StdBE100.StdBECampo();
            objCampo.Nome = "ValorRetencaoGarantia";
            objCampo.Valor = dblValorRetGar;
            objCampos.Insere(objCampo);

            objCampo = new StdBE100.StdBECampo();
            objCampo.Nome = "ValorRetencaoGarantiaPendente";
            objCampo.Valor = dblValorRetGarPend;
            objCampos.Insere(objCampo);

            // actualizar campos dos pendentes
            m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaValorAtributosID(strIdHistorico, strEstado, objCampos);

            objCampos = new StdBE100.StdBECampos();

            objCampo = new StdBE100.StdBECampo();
            objCampo.Nome = "ValorRetencao";
            objCampo.Valor = dblValorRet;
            objCampos.Insere(objCampo);

            objCampo = new StdBE100.StdBECampo();
            objCampo.Nome = "ValorRetencaoGarantia";
            objCampo.Valor = dblValorRetGar;
            objCampos.Insere(objCampo);
            // actualizar campos do Historico
            m_objErpBSO.PagamentosRecebimentos.Historico.ActualizaValorAtributosID(strIdHistorico, objCampos);

            // A null or empty strIdDoc skips the document update.
            if (Strings.Len(strIdDoc) != 0)
            {

                objCampos = new StdBE100.StdBECampos();

                objCampo = new StdBE100.StdBECampo();
                objCampo.Nome = "TotalRetencao";
                objCampo.Valor = dblValorRet;
                objCampos.Insere(objCampo);

                objCampo = new StdBE100.StdBECampo();
                objCampo.Nome = "TotalRetencaoGarantia";
                objCampo.Valor = dblValorRetGar;
                objCampos.Insere(objCampo);

                // actualizar campos dos documentos
                if (strModulo == "V")
                {
                    m_objErpBSO.Vendas.Documentos.ActualizaValorAtributosID(strIdDoc, objCampos);
                }
                else if (strModulo == "C")
                {
                    m_objErpBSO.Compras.Documentos.ActualizaValorAtributosID(strIdDoc, objCampos);

                }
            }
            objCampos = null;
            objCampo = null;
        }



    }
}
