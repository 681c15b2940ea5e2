/*
 * Builds, saves and cancels documents of module "M" that settle pending items of one entity (the
 * lines) and can generate new titles in their place. PreencheDadosRelacionados, AdicionaLinha and
 * AdicionaNovoTitulo fill the document object that Actualiza saves. Actualiza validates it, then
 * writes the header, one history record per aggregated group, the lines and the new titles, and
 * lowers pending balances and credit totals. Remove reverses those effects. Both run inside a
 * transaction, fire extensibility events and restart from the top when the error is a lock error.
 * Every member goes through m_objErpBSO, which must be set through ErpBSO first.
 */
using System;
using Microsoft.VisualBasic;
using System.Data;
using UpgradeHelpers.Helpers;
using ErpBS100;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;
using Primavera.Platform.Exceptions;
using u2lpri = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri;
namespace CctBS100
{
    /// <summary>
    /// Business service over the data layer at m_objErpBSO.DSO.PagamentosRecebimentos.Reformas. It
    /// adds validation, transactions, history, pending-balance and credit bookkeeping around the
    /// plain reads and writes of that layer.
    /// </summary>
    public class CctBSReformas : CctBSBaseService, ICctBS100.ICctBSReformas
    {
        /// <summary>
        /// Running total for one group of reform lines that share TipoConta, TipoEntidade and
        /// Entidade. It is a value type, so a copy taken from the array must be written back before
        /// the change is kept.
        /// </summary>
        struct TLinhaAgregada
        {
            public string TipoConta;
            public string TipoEntidade;
            public string Entidade;
            /// <summary>
            /// Sum of ValorRec over every line of the group, in the document's own currency.
            /// </summary>
            public double TotalRecebido;
            /// <summary>
            /// One-based position of the group in the aggregate array. It becomes the history
            /// record's NumTransferencia.
            /// </summary>
            public short NumTransferencia;
            /// <summary>
            /// Starts the three key strings as empty rather than null, so a new instance has
            /// defined keys before any comparison.
            /// </summary>
            public static TLinhaAgregada CreateInstance()
            {
                TLinhaAgregada result = new TLinhaAgregada();
                result.TipoConta = String.Empty;
                result.TipoEntidade = String.Empty;
                result.Entidade = String.Empty;
                return result;
            }
        }
        /// <summary>
        /// Controller name exposed to the extensibility layer for this service.
        /// </summary>
        public string ExtensibilityController = "CctBSReformas";
        /// <summary>
        /// Shared business context used by every method. It stays null until ErpBSO is assigned,
        /// and any call made before then fails on first use.
        /// </summary>
        private ErpBS100.ErpBusiness m_objErpBSO = null;

        internal CctBSReformas()
        {
        }
        /// <summary>
        /// Only drops the reference to the business context. It does not close transactions or
        /// release locks.
        /// </summary>
        ~CctBSReformas()
        {
            m_objErpBSO = null;
        }
        /// <summary>
        /// Write-only injection point for the business context. No getter is provided, so other
        /// members read the field directly.
        /// </summary>
        internal ErpBS100.ErpBusiness ErpBSO
        {
            set
            {
                m_objErpBSO = value;
            }
        }
        /// <summary>
        /// Groups the document's lines by TipoConta, TipoEntidade and Entidade into a one-based
        /// array with slot 0 unused. Example: lines (A, 100), (B, 50), (A, 30) for the same account
        /// and entity type give slot 1 = A with 130 and NumTransferencia 1, and slot 2 = B with 50
        /// and NumTransferencia 2. An empty Linhas leaves only slot 0, so callers that loop from 1
        /// do nothing.
        /// </summary>
        private void AgregaLinhasRef(CctBE100.CctBELinhasReforma Linhas, ref TLinhaAgregada[] LinhasAgregadas)
        {
            int i = 0;
            bool Encontrou = false;
            TLinhaAgregada clsLinhaAgregada = TLinhaAgregada.CreateInstance();
            // The output is rebuilt from scratch on each call. Whatever the ref argument held
            // before is discarded.
            LinhasAgregadas = ArraysHelper.InitializeArray<TLinhaAgregada>(1);

            foreach (CctBE100.CctBELinhaReforma clsLinha in Linhas)
            {
                Encontrou = false;
                // Linear search over the groups found so far. A break leaves i on the matching
                // slot, which the write-back below depends on.
                for (i = 1; i <= LinhasAgregadas.GetUpperBound(0); i++)
                {
                    clsLinhaAgregada = LinhasAgregadas[i];
                    if (clsLinhaAgregada.TipoConta == clsLinha.TipoConta && clsLinhaAgregada.TipoEntidade == clsLinha.TipoEntidade && clsLinhaAgregada.Entidade == clsLinha.Entidade)
                    {
                        Encontrou = true;
                        break;
                    }
                }

                if (Encontrou)
                {
                    // Adds to the local copy only. The assignment after the if/else stores it back
                    // into slot i.
                    clsLinhaAgregada.TotalRecebido = clsLinhaAgregada.TotalRecebido + clsLinha.ValorRec;
                }
                else
                {
                    // Grows the array by one while keeping existing slots. With upper bound i, the
                    // new length i+2 gives upper bound i+1, which becomes the new slot.
                    i = LinhasAgregadas.GetUpperBound(0);
                    LinhasAgregadas = ArraysHelper.RedimPreserve(LinhasAgregadas, new int[] { i + 2 });
                    i = i + 1;
                    clsLinhaAgregada.Entidade = clsLinha.Entidade;
                    clsLinhaAgregada.TipoConta = clsLinha.TipoConta;
                    clsLinhaAgregada.TipoEntidade = clsLinha.TipoEntidade;
                    clsLinhaAgregada.TotalRecebido = clsLinha.ValorRec;
                    // Every key and the total are overwritten here, so leftovers in
                    // clsLinhaAgregada from the search loop do not leak into the new group.
                    clsLinhaAgregada.NumTransferencia = (short)i;
                }
                // Shared by both branches. It stores the found slot's new total, or fills the
                // newly created slot.
                LinhasAgregadas[i] = clsLinhaAgregada;

            }

        }
        /// <summary>
        /// Saves a document in one transaction. In edit mode, the stored copy is cancelled through
        /// Remove and the document is written again as a new one. After the header, one history
        /// record is written per aggregated group. Each line is then linked to its original title's
        /// history, stamped with the settlement date, and its pending balance and credit are
        /// updated. New titles are stored with matching lines. Numerators and project state move
        /// only for new documents.
        /// </summary>
        public void Actualiza(CctBE100.CctBEDocumentoReforma ClsDocRef, string strAvisos = "")
        {
            CctBE100.CctBEHistorico clsHistorico = null;
            CctBE100.CctBELinhaReforma clsLinha = null;
            string StrErro = "";
            bool TemTrans = false;
            bool EditarHistorico = false;
            bool EditarLinhas = false;
            short i = 0;
            TLinhaAgregada[] LinhasAgregadas = null;
            // Saved before the loop because the body switches EmModoEdicao to false in edit mode.
            // Each lock retry must begin again from the caller's original value.
            bool EmModoEdicaoOriginal = ClsDocRef.EmModoEdicao;

            //   Cada vez que uma entidade é editada  o seu saldo é actualizado (com valor_pend)
            // Quand o valor_pendent = zero então o registo é removido da tabela das pendencias
            FuncoesComunsBS.Documentos.PreencheDadosCBL("M", ClsDocRef);
            // Retry loop. A lock error rolls back and returns here via continue, while any other
            // exception leaves the method. The accounting fields filled just above are set once
            // and are not refilled on a retry.
            while (true)
            {
                try
                {
                    // Restores the mode that a failed earlier pass may have changed. Without this,
                    // a retried edit would skip Remove and insert a duplicate.
                    ClsDocRef.EmModoEdicao = EmModoEdicaoOriginal;
                    using (Primavera.Extensibility.BusinessEntities.ExtensibilityService.ExtensibilityResult result = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", new object[] { ClsDocRef, strAvisos }))
                    {
                        if (result.IsSuccess())
                        {
                            // A handler can return a new warning text. strAvisos is a value
                            // parameter, so the text only travels on to the DepoisDeGravar event
                            // and never back to the caller.
                            strAvisos = ((dynamic)result.Result)?.strAvisos;
                        }
                    }
                    // TemTrans marks that a transaction is open, so the catch block rolls back
                    // only what was started.
                    m_objErpBSO.IniciaTransaccao();                    TemTrans = true;

                    // Locks the entity and the series row inside the transaction before numbers
                    // are read. An empty Filial then takes the current branch.
                    BloqueiaRegistos(ClsDocRef);                    if (Strings.Len(ClsDocRef.Filial) == 0)
                    {
                        ClsDocRef.Filial = m_objErpBSO.Base.Filiais.CodigoFilial;
                    }
                    if (Strings.Len(ClsDocRef.TipoLancamento) == 0)
                    {
                        // An empty TipoLancamento takes the series attribute for this document
                        // type and series.
                        ClsDocRef.TipoLancamento = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Series.DaValorAtributo("M", ClsDocRef.Tipodoc, ClsDocRef.Serie, "TipoLancamento"));
                    }

                    // Remembers whether the call was an edit, since EmModoEdicao is changed below.
                    // The project-state step at the end depends on this value.
                    EditarHistorico = ClsDocRef.EmModoEdicao;
                    if (!ClsDocRef.EmModoEdicao)
                    {
                        if (ClsDocRef.Filial == m_objErpBSO.Base.Filiais.CodigoFilial)
                        {
                            // FInt of the series attribute is OR-ed with -1 when NumDoc is 0. A
                            // new number is taken when automatic numbering is on or when no number
                            // was given. Example: attribute 0 and NumDoc 0 give 0 | -1 = -1, so
                            // the next number is used. Documents of another branch keep their
                            // number.
                            if ((m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Series.DaValorAtributo("M", ClsDocRef.Tipodoc, ClsDocRef.Serie, "NumeracaoAutomatica")) | (ClsDocRef.NumDoc == 0 ? -1 : 0)) != 0)
                            {
                                ClsDocRef.NumDoc = m_objErpBSO.Base.Series.ProximoNumero("M", ClsDocRef.Tipodoc, ClsDocRef.Serie, true);
                            }
                            ClsDocRef.DataUltimaActualizacao = DateTime.Now;
                        }
                    }
                    else
                    {
                        // Deletes the stored copy, undoing its pending, credit and history
                        // effects, inside this same transaction before the new content is written.
                        // EditarLinhas records that this happened.
                        Remove(ClsDocRef.Filial, ClsDocRef.Tipodoc, ClsDocRef.Serie, ClsDocRef.NumDoc);
                        EditarLinhas = true;

                        if (ClsDocRef.Filial == m_objErpBSO.Base.Filiais.CodigoFilial)
                        {
                            ClsDocRef.DataUltimaActualizacao = DateTime.Now;
                        }

                    }

                    // In edit mode EmModoEdicao is still true here. The duplicate-number check and
                    // the pending-existence check on lines therefore do not run for edits.
                    if (ValidaActualizacao(ClsDocRef, ref StrErro))
                    {
                        if (ClsDocRef.EmModoEdicao)
                        {
                            // After Remove, an edited document is saved as new. It gets a fresh
                            // header ID below, and its lines get fresh IDs.
                            ClsDocRef.EmModoEdicao = !EditarLinhas;
                        }
                        // The differences are cleared before PreencheHistorico copies them. The
                        // history records of this save therefore carry zero in both fields.
                        ClsDocRef.DifCambio = 0;
                        ClsDocRef.DifArredondamento = 0;

                        if (!ClsDocRef.EmModoEdicao)
                        {
                            // A new GUID for every new or re-inserted header. Lines and history
                            // records are tied to it below.
                            ClsDocRef.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid();
                        }

                        // The header is written before lines and history, which reference
                        // ClsDocRef.ID.
                        m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.Actualiza(ClsDocRef);

                        // One history record per entity and account group, not per line. Remove
                        // clears these records through RemoveDocsGerados with the header ID.
                        AgregaLinhasRef(ClsDocRef.LinhasReforma, ref LinhasAgregadas);


                        // Loops from 1 because slot 0 of the aggregate array is never filled.
                        for (i = 1; i <= LinhasAgregadas.GetUpperBound(0); i++)
                        {
                            clsHistorico = new CctBE100.CctBEHistorico();
                            PreencheHistorico(ClsDocRef, LinhasAgregadas[i], clsHistorico);
                            m_objErpBSO.PagamentosRecebimentos.Historico.Actualiza(clsHistorico);
                        }

                        clsHistorico = null;

                        // Lines already in LinhasReforma settle existing titles. Each one gets the
                        // header ID and, for new documents, its own GUID.
                        foreach (CctBE100.CctBELinhaReforma linhaReforma in ClsDocRef.LinhasReforma)
                        {
                            clsLinha = linhaReforma;
                            clsLinha.IDCabRef = ClsDocRef.ID;
                            if (!ClsDocRef.EmModoEdicao)
                            {
                                clsLinha.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid();
                            }
                            // IDHistorico points at the history record of the original title being
                            // settled, keyed by that title's document, installment and transfer
                            // number. It does not point at the records written above.
                            clsLinha.IDHistorico = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.Historico.DaValorAtributo(clsLinha.TipoDocOrig, clsLinha.ModuloOrig, clsLinha.SerieOrig, clsLinha.FilialOrig, clsLinha.NumDocOrigInt, clsLinha.NumTransferencia, clsLinha.NumPrestacao, "ID"));
                            m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.ActualizaLinhaReforma(clsLinha, ClsDocRef.Filial, ClsDocRef.Tipodoc, ClsDocRef.Serie, ClsDocRef.NumDoc);
                            m_objErpBSO.PagamentosRecebimentos.Historico.ActualizaDataLiquidacao(clsLinha.FilialOrig, clsLinha.ModuloOrig, clsLinha.TipoDocOrig, clsLinha.SerieOrig, clsLinha.NumDocOrigInt, clsLinha.NumPrestacao, clsLinha.NumTransferencia, ClsDocRef.DataDoc);
                            // Runs after the line is stored, so the pending balance drops by the
                            // line's ValorRecMoedaOrig in the same transaction.
                            ActualizaValorPendente(clsLinha, ClsDocRef.Cambio, ClsDocRef.MoedaDaUEM, ClsDocRef.Moeda);

                            clsLinha = null;
                        }

                        // Each generated title is saved and also stored as a reform line.
                        // PreencheTitulo marks that line with PendenteGerado, ValorRec 0 and the
                        // full title value as pending.
                        foreach (CctBE100.CctBETitulo clsTitulo in ClsDocRef.TitulosGerar)
                        {
                            clsLinha = new CctBE100.CctBELinhaReforma();
                            PreencheTitulo(clsTitulo, ClsDocRef, clsLinha);
                            m_objErpBSO.PagamentosRecebimentos.Titulos.Actualiza(clsTitulo);
                            // Copied again after the title is saved, so the line carries the
                            // numbers the title holds after Actualiza.
                            clsLinha.NumDocOrig = clsTitulo.NumDoc;
                            clsLinha.NumDocOrigInt = clsTitulo.NumDocInt;

                            if (!ClsDocRef.EmModoEdicao)
                            {
                                clsLinha.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid();
                            }

                            // Replaces the title ID that PreencheTitulo put in IDCabRef, so the
                            // line belongs to this header.
                            clsLinha.IDCabRef = ClsDocRef.ID;

                            m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.ActualizaLinhaReforma(clsLinha, ClsDocRef.Filial, ClsDocRef.Tipodoc, ClsDocRef.Serie, ClsDocRef.NumDoc);
                            clsLinha = null;
                        }

                        if (!ClsDocRef.EmModoEdicao)
                        {
                            //Actualiza o numero so se for um documento em modo de criaçao e da filial
                            if (ClsDocRef.Filial == m_objErpBSO.Base.Filiais.CodigoFilial)
                            {
                                //Actualiza os numeradores
                                if (!ClsDocRef.LinhasReforma.GetEdita(1).EmModoEdicao)
                                {
                                    // The series is checked with its last argument false here,
                                    // whereas the call that assigned the number passed true. The
                                    // numerator is moved only when this document's number is at or
                                    // past the series' next number, so it never goes backwards.
                                    if (ClsDocRef.NumDoc >= m_objErpBSO.Base.Series.ProximoNumero("M", ClsDocRef.Tipodoc, ClsDocRef.Serie, false))
                                    {
                                        m_objErpBSO.Base.Series.ActualizaNumerador("M", ClsDocRef.Tipodoc, ClsDocRef.Serie, ClsDocRef.NumDoc, ClsDocRef.DataDoc);
                                    }

                                }
                            }
                        }
                        // Project state changes only with the projects licence, when IDObra is set
                        // and the call was not an edit. Re-saving an edited document does not move
                        // the project again.
                        if (m_objErpBSO.Projectos.Licenca.Projectos.Base)
                        {
                            if (Strings.Len(ClsDocRef.IDObra) > 0 && !EditarHistorico)
                            {
                                m_objErpBSO.Projectos.Projectos.TransitaEstadoId(ClsDocRef.IDObra, "M", ClsDocRef.Tipodoc, ClsDocRef.Serie, m_objErpBSO.DSO.Plat.Utils.FStr(ClsDocRef.NumDoc));
                            }
                        }
                    }

                    else
                    {
                        // Code 3000 carries every message gathered by ValidaActualizacao,
                        // separated by new lines. The catch rolls back, and since this is not a
                        // lock error, it rethrows.
                        throw new ExpectedException(3000, "CctBSReformas.Actualiza", StrErro);
                    }

                    // Committed before DepoisDeGravar fires, so handlers see saved data, and an
                    // exception from them is not rolled back.
                    m_objErpBSO.TerminaTransaccao();
                    TemTrans = false;
                    // TemTrans is already false here, so an exception thrown by this event skips
                    // the rollback and reaches the lock check in the catch.
                    using (Primavera.Extensibility.BusinessEntities.ExtensibilityService.ExtensibilityResult result = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", new object[] { ClsDocRef, strAvisos }))
                    {
                       if (result.IsSuccess())
                        {
                            strAvisos = ((dynamic)result.Result)?.strAvisos;
                        }
                    }

                }
                catch (Exception excep)
                {

                    // The rollback covers every write since IniciaTransaccao, including Remove in
                    // edit mode.
                    if (TemTrans)
                    {
                        m_objErpBSO.DesfazTransaccao();
                    }
                    // Only a lock error retries. The whole pass runs again, and AntesDeGravar
                    // fires again each time.
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                    else
                    {
                        continue;
                    }
                }
                break;
            }


        }
        /// <summary>
        /// Lowers the original title's pending balance by what this line settles, in the title's
        /// currency, and adjusts the entity's credit total. CambioLiq, MoedaUEMLiq and Moeda are
        /// accepted but not read here.
        /// </summary>
        private void ActualizaValorPendente(CctBE100.CctBELinhaReforma clsLinhaRef, double CambioLiq, bool MoedaUEMLiq, string Moeda)
        {
            string StrErro = "";
            double Valor = 0;

            //   Cada vez que uma entidade é editada  o seu saldo é actualizado (com valor_pend)
            // Quand o valor_pendent = zero então o registo é removido da tabela das pendencias
            if (Valida(clsLinhaRef, StrErro))
            {
                // A line whose own ValorPend is zero fully settles the title, so the pending
                // record is removed rather than set to zero.
                if (clsLinhaRef.ValorPend == 0)
                {
                    m_objErpBSO.PagamentosRecebimentos.Pendentes.RemovePendente(clsLinhaRef.FilialOrig, clsLinhaRef.ModuloOrig, clsLinhaRef.TipoDocOrig, clsLinhaRef.SerieOrig, clsLinhaRef.NumDocOrigInt, clsLinhaRef.Estado, clsLinhaRef.NumTransferencia, clsLinhaRef.NumPrestacao);
                }
                else
                {
                    // Reads the stored pending balance and subtracts the settled amount. Example:
                    // stored 500 and ValorRecMoedaOrig 200 write back 300.
                    Valor = m_objErpBSO.DSO.Plat.Utils.FDbl(m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorAtributo(clsLinhaRef.ModuloOrig, clsLinhaRef.TipoDocOrig, clsLinhaRef.NumDocOrigInt, clsLinhaRef.NumPrestacao, clsLinhaRef.SerieOrig, clsLinhaRef.FilialOrig, clsLinhaRef.Estado, clsLinhaRef.NumTransferencia, "ValorPendente")) - clsLinhaRef.ValorRecMoedaOrig;
                    m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaValorPendente(clsLinhaRef.FilialOrig, clsLinhaRef.ModuloOrig, clsLinhaRef.TipoDocOrig, clsLinhaRef.SerieOrig, clsLinhaRef.NumDocOrigInt, clsLinhaRef.Estado, clsLinhaRef.NumTransferencia, clsLinhaRef.NumPrestacao, Valor);
                }
                // Credit totals move only for document types and accounts whose configuration
                // manages a credit limit.
                if (FuncoesComunsBS.Documentos.daGereLimiteCredito("M", clsLinhaRef.TipoDocOrig, clsLinhaRef.TipoConta, clsLinhaRef.Estado))
                {
                    // The sign depends on the entity's nature: "C" passes the settled amount as it
                    // is, and any other nature passes its negative. Valor is passed by ref and is
                    // not read afterwards.
                    if (FuncoesComunsBS.Entidades.DaNaturezaEntidade(clsLinhaRef.TipoEntidade, clsLinhaRef.Entidade) == "C")
                    {
                        //O que foi pago aumenta o credito
                        Valor = clsLinhaRef.ValorRecMoedaOrig;
                        FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(clsLinhaRef.TipoEntidade, clsLinhaRef.Entidade, ref Valor, clsLinhaRef.CambioDocOrig, clsLinhaRef.CambioMBaseDocOrig, clsLinhaRef.CambioMAltDocOrig, false, false);
                    }
                    else
                    {
                        //O que foi pago diminui o credito
                        Valor = -1 * clsLinhaRef.ValorRecMoedaOrig;
                        FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(clsLinhaRef.TipoEntidade, clsLinhaRef.Entidade, ref Valor, clsLinhaRef.CambioDocOrig, clsLinhaRef.CambioMBaseDocOrig, clsLinhaRef.CambioMAltDocOrig, false, false);
                    }
                }

            }

            else
            {
                throw new ExpectedException(3000, "", StrErro);
            }

        }
        private bool Valida(CctBE100.CctBELinhaReforma clsLinhaRef, string StrErro)
        {
            bool result = false;
            result = true;

            return result;
        }
        /// <summary>
        /// Lock-read pass-throughs to the data layer, with no extensibility events and no
        /// transaction of their own.
        /// </summary>
        public object DaValorAtributoLock(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.DaValorAtributoLock(TipoDoc, Numdoc, Filial, Serie, Atributo);
        }
        public StdBE100.StdBECampos DaValorAtributosLock(string TipoDoc, int Numdoc, string Filial, string Serie, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.DaValorAtributosLock(TipoDoc, Numdoc, Filial, Serie, Atributos);
        }
        /// <summary>
        /// Collects every header error into StrErro, one message per line. A closed period returns
        /// at once without checking lines or new titles. The &amp;&amp; chain stops early: line
        /// errors are added only when the header passed, and new-title errors only when the lines
        /// passed too.
        /// </summary>
        public bool ValidaActualizacao(CctBE100.CctBEDocumentoReforma ClsDocRef, ref string StrErro)
        {
            bool result = false;
            result = true;
            // New documents must not reuse an existing branch, type, series and number.
            if (!ClsDocRef.EmModoEdicao)
            {
                if (Convert.ToBoolean(m_objErpBSO.DSO.Plat.Utils.FBool(Existe(ClsDocRef.Filial, ClsDocRef.Tipodoc, ClsDocRef.Serie, ClsDocRef.NumDoc))))
                {
                    result = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10062, "GCP") + ClsDocRef.Tipodoc + ClsDocRef.NumDoc.ToString() + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9105, "GCP") + Environment.NewLine;
                }
            }
            // The OLE Automation zero date stands for "no date", so that value fails validation.
            if (ClsDocRef.DataDoc == DateTime.FromOADate(0))
            {
                result = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9642, "GCP") + Environment.NewLine;
            }
            // Blocked-period check runs only when both a type and a real date are present.
            if (Strings.Len(ClsDocRef.Tipodoc) > 0 && ClsDocRef.DataDoc > DateTime.FromOADate(0))
            {
                if (m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.PeriodoBloqueado(ClsDocRef.Tipodoc, ClsDocRef.DataDoc))
                {
                    result = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9065, "GCP") + Environment.NewLine + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2826, "GCP");
                    return result;
                }
            }

            // Short-circuit: ValidaActualizacaoLinhas is not called once result is false.
            result = result && ValidaActualizacaoLinhas(ClsDocRef, ref StrErro);
            return result && ValidaActualizacaoNovosTitulos(ClsDocRef, ref StrErro);
        }
        /// <summary>
        /// For new documents, every line's original installment must still have a pending record.
        /// All missing ones are reported, not just the first.
        /// </summary>
        private bool ValidaActualizacaoLinhas(CctBE100.CctBEDocumentoReforma ClsDocRef, ref string StrErro)
        {
            bool result = false;
            string StrReferencia = "";
            result = true;
            foreach (CctBE100.CctBELinhaReforma clsLinha in ClsDocRef.LinhasReforma)
            {
                // Reference text that names the original document and branch in the error message.
                // It is built for every line, even when no error follows.
                StrReferencia = m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(237, "GCP") + clsLinha.TipoDocOrig + clsLinha.NumDocOrig + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9827, "GCP") + clsLinha.FilialOrig;
                // Edits skip this check, because Actualiza has already removed the stored copy by
                // this point.
                if (!ClsDocRef.EmModoEdicao)
                {
                    if (!m_objErpBSO.PagamentosRecebimentos.Pendentes.Existe(clsLinha.FilialOrig, clsLinha.ModuloOrig, clsLinha.TipoDocOrig, clsLinha.SerieOrig, clsLinha.NumDocOrigInt, clsLinha.NumPrestacao, clsLinha.NumTransferencia))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9650, "GCP"), StrReferencia) + Environment.NewLine;
                    }
                }
            }

            return result;

        }
        /// <summary>
        /// Checks the data layer by branch, type, series and number.
        /// </summary>
        public bool Existe(string Filial, string TipoDoc, string strSerie, int Numdoc)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.Existe(Filial, TipoDoc, strSerie, Numdoc);
        }
        /// <summary>
        /// NumPrestacao 0 means no installment filter, so the overload without it is used. Any
        /// other value narrows the check to that installment.
        /// </summary>
        public bool ExisteReforma(string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, string TipoEntidade, int NumPrestacao = 0)
        {
            if (NumPrestacao == 0)
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.ExisteReforma(Filial, Modulo, TipoDoc, strSerie, Numdoc, TipoEntidade);
            }
            else
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.ExisteReforma(Filial, Modulo, TipoDoc, strSerie, Numdoc, TipoEntidade, NumPrestacao);
            }
        }
        /// <summary>
        /// Same installment rule as ExisteReforma: 0 asks across all installments.
        /// </summary>
        public bool PendenteGeradoComReforma(string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, string TipoEntidade, int NumPrestacao = 0)
        {
            if (NumPrestacao == 0)
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.PendenteGeradoComReforma(Filial, Modulo, TipoDoc, strSerie, Numdoc, TipoEntidade);
            }
            else
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.PendenteGeradoComReforma(Filial, Modulo, TipoDoc, strSerie, Numdoc, TipoEntidade, NumPrestacao);
            }
        }
        /// <summary>
        /// Loads a stored document between the AntesDeEditar and DepoisDeEditar events. Event
        /// results are ignored.
        /// </summary>
        public CctBE100.CctBEDocumentoReforma Edita(string Filial, string TipoDoc, string strSerie, int Numdoc)
        {
            // Dados da recepção
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeEditar", new object[] { Filial, TipoDoc, strSerie, Numdoc });
            // Dados devolvidos
            CctBE100.CctBEDocumentoReforma result = m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.Edita(Filial, TipoDoc, strSerie, Numdoc);
            // Fires even when the load returned nothing, with the same key arguments as before.
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeEditar", new object[] { Filial, TipoDoc, strSerie, Numdoc });
            return result;
        }
        /// <summary>
        /// Cancels a renegotiation. It deletes the linked treasury and accounting documents and the
        /// generated bills, then adds the renewed amount back to each original title, recreated
        /// from its history when it is gone. It reverses the credit movements and finally deletes
        /// the document, its history and its lines. Lock errors roll back and retry the whole cancellation.
        /// </summary>
        public void Remove(string Filial, string TipoDoc, string strSerie, int Numdoc)
        {
            string StrErro = "";
            bool TemTrans = false;
            CctBE100.CctBEDocumentoReforma clsDocRef = null;
            TesBE100.TesBEDocumentoTesouraria objDocAux = null;
            CctBE100.CctBEHistorico clsHist = null;
            CctBE100.CctBETitulo clsTitulo = null;
            // Same retry pattern as Actualiza: rollback, then continue on a lock error or rethrow
            // otherwise. When Actualiza calls Remove, this runs inside the transaction Actualiza
            // opened.
            while (true)
            {
                try
                {
                    // Fires before the transaction starts, and again on every retry.
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnular", new object[] { Filial, TipoDoc, strSerie, Numdoc });
                    m_objErpBSO.IniciaTransaccao();                    TemTrans = true;
                    // Loaded inside the transaction, so the document and its lines match what is
                    // about to be deleted.
                    clsDocRef = Edita(Filial, TipoDoc, strSerie, Numdoc);
                    // ValidaRemocao also covers a null document, which fails with its own message.
                    if (ValidaRemocao(clsDocRef, ref StrErro))
                    {
                        // Locks the entity and the series row before any deletion, the same order
                        // as in Actualiza.
                        BloqueiaRegistos(clsDocRef);
                        //
                        //            - Remove Documento
                        //
                        objDocAux = m_objErpBSO.Tesouraria.Documentos.EditaIDOriginal(clsDocRef.ID, "M");
                        // The treasury document is found by this document's ID and module "M". It
                        // is removed only when one exists.
                        if ((objDocAux != null))
                        {
                            m_objErpBSO.Tesouraria.Documentos.Remove(objDocAux.Filial, objDocAux.Tipodoc, objDocAux.Serie, objDocAux.NumDoc);
                        }
                        // A linked accounting entry is removed by its ID. An empty IDCabecMovCbl
                        // means none was written.
                        if (!string.IsNullOrEmpty(clsDocRef.IDCabecMovCbl))
                        {
                            m_objErpBSO.Contabilidade.Documentos.RemoveID(clsDocRef.IDCabecMovCbl);
                        }
                        // Titles generated by this document are deleted before the originals are
                        // restored.
                        foreach (CctBE100.CctBETitulo tituloGerado in clsDocRef.TitulosGerar)
                        {
                            clsTitulo = tituloGerado;
                            m_objErpBSO.PagamentosRecebimentos.Titulos.RemoveTituloGerado(clsTitulo.Filial, clsTitulo.Tipodoc, clsTitulo.Serie, clsTitulo.NumDocInt, clsTitulo.TipoEntidade, clsTitulo.Entidade, 0);
                            clsTitulo = null;
                        }

                        foreach (CctBE100.CctBELinhaReforma clsLinha in clsDocRef.LinhasReforma)
                        {

                            clsTitulo = new CctBE100.CctBETitulo();
                            // Each original title is rebuilt from the history record of its
                            // settlement, keeping the history ID as the title ID, when its
                            // pending item is gone.
                            clsHist = m_objErpBSO.PagamentosRecebimentos.Historico.Edita(clsLinha.FilialOrig, clsLinha.ModuloOrig, clsLinha.TipoDocOrig, clsLinha.SerieOrig, clsLinha.NumDocOrigInt, clsLinha.NumPrestacao, clsLinha.NumTransferencia);
                            PreencheTituloHistorico(clsHist, clsTitulo);
                            clsTitulo.ID = clsHist.ID;
                            clsTitulo.Estado = clsLinha.Estado;
                            // Both branches compute the same amount: the settled value in the
                            // title's currency, minus the header's exchange and rounding
                            // differences.
                            if (clsLinha.TipoEntidade == "C" || clsLinha.TipoEntidade == "D")
                            {
                                // liquidação
                                clsTitulo.ValorPendente = clsLinha.ValorRecMoedaOrig - (clsDocRef.DifCambio + clsDocRef.DifArredondamento);
                            }
                            else
                            {
                                // liquidação
                                clsTitulo.ValorPendente = clsLinha.ValorRecMoedaOrig - (clsDocRef.DifCambio + clsDocRef.DifArredondamento);
                            }
                            // A restored title without a TipoLancamento takes it from its own
                            // module, type and series.
                            if (Strings.Len(clsTitulo.TipoLancamento) == 0)
                            {
                                clsTitulo.TipoLancamento = Convert.ToString(m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Series.DaValorAtributo(clsTitulo.Modulo, clsTitulo.Tipodoc, clsTitulo.Serie, "TipoLancamento")));
                            }
                            // A title whose pending item is still there gets the renewed amount back.
                            if (m_objErpBSO.PagamentosRecebimentos.Pendentes.Existe(clsLinha.FilialOrig, clsLinha.ModuloOrig, clsLinha.TipoDocOrig, clsLinha.SerieOrig, clsLinha.NumDocOrigInt, clsLinha.NumPrestacao, clsLinha.NumTransferencia))
                            {
                                // Adds the settled amount back to the existing pending record.
                                m_objErpBSO.PagamentosRecebimentos.Pendentes.IncrementarValorPendente(clsLinha.FilialOrig, clsLinha.ModuloOrig, clsLinha.TipoDocOrig, clsLinha.SerieOrig, clsLinha.NumDocOrigInt, clsLinha.ValorRecMoedaOrig, clsLinha.Estado, clsLinha.NumPrestacao, clsLinha.NumTransferencia);
                            }
                            else
                            {
                                // No pending record remains, so the whole title is written back
                                // through the data layer with the ValorPendente computed above.
                                m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.Actualiza(clsTitulo);
                            }
                            // The same credit-limit rule as on save, read here from the rebuilt
                            // title.
                            if (FuncoesComunsBS.Documentos.daGereLimiteCredito("M", clsTitulo.Tipodoc, clsTitulo.TipoConta, clsTitulo.Estado))
                            {
                                // Credit is restored with the amount the line renewed. Customers ("C")
                                // and "D" entities increase, and suppliers and "R", "O", "I"
                                // entities decrease. Any other entity type changes no credit.
                                switch (clsTitulo.TipoEntidade)
                                {

                                    case "C":
                                        m_objErpBSO.Base.Clientes.ActualizaTotalDebito(clsLinha.ValorRecMoedaOrig, clsTitulo.Entidade, Cambio: clsTitulo.Cambio, CambioMBase: clsTitulo.CambioMBase, CambioMAlt: clsTitulo.CambioMAlt, FazCommit: false);

                                        break;
                                    case "F":
                                        m_objErpBSO.Base.Fornecedores.ActualizaTotalDebito(-1 * clsLinha.ValorRecMoedaOrig, clsTitulo.Entidade, Cambio: clsTitulo.Cambio, CambioMBase: clsTitulo.CambioMBase, CambioMAlt: clsTitulo.CambioMAlt, FazCommit: false);
                                        break;

                                    case "D":
                                        m_objErpBSO.Base.OutrosTerceiros.ActualizaTotalDebito(clsLinha.ValorRecMoedaOrig, clsTitulo.Entidade, Cambio: clsTitulo.Cambio, CambioMBase: clsTitulo.CambioMBase, CambioMAlt: clsTitulo.CambioMAlt, FazCommit: false);
                                        break;
                                    case "R":
                                    case "O":
                                    case "I":
                                        m_objErpBSO.Base.OutrosTerceiros.ActualizaTotalDebito(-1 * clsLinha.ValorRecMoedaOrig, clsTitulo.Entidade, Cambio: clsTitulo.Cambio, CambioMBase: clsTitulo.CambioMBase, CambioMAlt: clsTitulo.CambioMAlt, FazCommit: false);
                                        break;
                                }
                            }
                            clsHist = null;
                        }
                        // The header and lines are deleted only after every original title has
                        // been restored.
                        m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.Remove(Filial, TipoDoc, strSerie, Numdoc);
                        // Removes the document's own history records, one per aggregated group.
                        m_objErpBSO.PagamentosRecebimentos.Historico.RemoveDocsGerados(clsDocRef.ID);
                        // Registers the deletion of the header ID under "CabLiq" with the branch
                        // service.
                        m_objErpBSO.Base.Filiais.RegistaRemocao("CabLiq", clsDocRef.ID);
                    }
                    else
                    {
                        throw new ExpectedException(3000, "", StrErro);
                    }
                    // Committed before DepoisDeAnular fires, so the event runs after the deletion
                    // is final.
                    m_objErpBSO.TerminaTransaccao();
                    TemTrans = false;

                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnular", new object[] { Filial, TipoDoc, strSerie, Numdoc });
                    clsDocRef = null;
                }
                catch (Exception excep)
                {

                    // Rolls back only when this pass opened a transaction.
                    if (TemTrans)
                    {
                        m_objErpBSO.DesfazTransaccao();
                    }
                    // The locals are cleared before rethrowing. On a lock error the loop runs
                    // again from AntesDeAnular.
                    if (!m_objErpBSO.VerificaErroLock())
                    {

                        clsDocRef = null;
                        clsTitulo = null;
                        clsHist = null;

                        throw;
                    }
                    else

                    {
                        continue;
                    }
                }
                break;
            }


        }
        /// <summary>
        /// Gathers every error into StrErro instead of stopping at the first. A blocked period
        /// returns at once. A null document yields a single message.
        /// </summary>
        public bool ValidaRemocao(CctBE100.CctBEDocumentoReforma ClsDocRef, ref string StrErro)
        {
            bool result = false;
            result = true;
            // A null document here means Edita found nothing for the requested key.
            if ((ClsDocRef != null))
            {
                foreach (CctBE100.CctBELinhaReforma clsLinhaRef in ClsDocRef.LinhasReforma)
                {
                    // Each original document must still show a reform for the header's entity
                    // type.
                    if (!Convert.ToBoolean(m_objErpBSO.PagamentosRecebimentos.Reformas.ExisteReforma(clsLinhaRef.FilialOrig, clsLinhaRef.ModuloOrig, clsLinhaRef.TipoDocOrig, clsLinhaRef.SerieOrig, clsLinhaRef.NumDocOrigInt, ClsDocRef.TipoEntidade)))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9520, "GCP"), clsLinhaRef.FilialOrig, clsLinhaRef.SerieOrig, clsLinhaRef.TipoDocOrig, clsLinhaRef.NumDocOrig) + Environment.NewLine;
                    }


                    // The history of installment 1 under the line's transfer number must exist,
                    // since Remove rebuilds missing titles from it.
                    if (!Convert.ToBoolean(m_objErpBSO.PagamentosRecebimentos.Historico.Existe(clsLinhaRef.FilialOrig, clsLinhaRef.ModuloOrig, clsLinhaRef.TipoDocOrig, clsLinhaRef.SerieOrig, clsLinhaRef.NumDocOrigInt, 1, clsLinhaRef.NumTransferencia)))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9867, "GCP") + clsLinhaRef.ModuloOrig + " - " + clsLinhaRef.TipoDocOrig + " - " + clsLinhaRef.NumDocOrig + Environment.NewLine;
                    }

                }
                // The blocked-period check runs when the document has a type and a date past the
                // OLE Automation zero date.
                if (!Convert.IsDBNull(ClsDocRef.DataDoc))
                {
                    if (Strings.Len(ClsDocRef.Tipodoc) > 0 && ClsDocRef.DataDoc > DateTime.FromOADate(0))
                    {
                        if (m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.PeriodoBloqueado(ClsDocRef.Tipodoc, ClsDocRef.DataDoc))
                        {
                            result = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9065, "GCP") + Environment.NewLine + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2826, "GCP");
                            // Returns immediately, leaving StrErro without a trailing new line
                            // after the second message.
                            return result;
                        }
                    }
                }

            }
            else
            {
                // Both resource messages are joined into one line of StrErro.
                result = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10079, "GCP") + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10080, "GCP") + Environment.NewLine;
            }

            return result;
        }
        /// <summary>
        /// Fills parts of the header according to Preenche. -1 is turned into PreencheTodasRel, and
        /// because Preenche is ref, the caller sees that value afterwards.
        /// </summary>
        public CctBE100.CctBEDocumentoReforma PreencheDadosRelacionados(CctBE100.CctBEDocumentoReforma ClsDocRef, ref int Preenche)
        {
            if (Preenche == -1)
            {
                Preenche = (int)BasBE100.BasBETiposGcp.PreencheRelacaoCCT.PreencheTodasRel;
            }
            switch ((BasBE100.BasBETiposGcp.PreencheRelacaoCCT)Preenche)
            {

                case BasBE100.BasBETiposGcp.PreencheRelacaoCCT.PreencheMoeda:
                    PreencheDadosMoeda(ClsDocRef);
                    break;

                case BasBE100.BasBETiposGcp.PreencheRelacaoCCT.PreencheTipoDoc:
                    PreencheDadosTipoDoc(ClsDocRef);
                    break;

                case BasBE100.BasBETiposGcp.PreencheRelacaoCCT.PreencheEntidade:
                    PreencheDadosEntidade(ClsDocRef);
                    break;

                // Fills everything. The order matters: PreencheDadosTipoDoc sets DataDoc,
                // PreencheDadosEntidade sets Moeda, and the currency step needs both. When the
                // entity has no currency, the rates are zeroed instead of failing.
                default:
                    PreencheDadosTipoDoc(ClsDocRef);
                    PreencheDadosEntidade(ClsDocRef);
                    if (Strings.Len(ClsDocRef.Moeda) != 0)
                    {
                        PreencheDadosMoeda(ClsDocRef);
                    }
                    else
                    {
                        LimpaDadosMoeda(ClsDocRef);
                    }
                    break;
            }

            return ClsDocRef;
        }

        /// <summary>
        /// Convenience overload that always fills every part.
        /// </summary>
        public CctBE100.CctBEDocumentoReforma PreencheDadosRelacionados(CctBE100.CctBEDocumentoReforma ClsDocRef)
        {
            int Preenche = -1;
            return PreencheDadosRelacionados(ClsDocRef, ref Preenche);
        }
        /// <summary>
        /// Copies the entity's currency and payment mode into the header. Throws code 3000 when
        /// Entidade is empty.
        /// </summary>
        private CctBE100.CctBEDocumentoReforma PreencheDadosEntidade(CctBE100.CctBEDocumentoReforma ClsDocRef)
        {
            CctBE100.CctBEDocumentoReforma result = null;
            dynamic RsEntidade = null;
            if (Strings.Len(ClsDocRef.Entidade) == 0)
            {
                throw new ExpectedException(3000, "CctBSReformas.PreencheDadosCliente", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9683, "GCP"));
            }

            // Types "D", "R" and "I" are read from OutrosTerceiros. Any type outside these cases,
            // including "O", is read as a customer.
            switch (ClsDocRef.TipoEntidade)
            {
                case "C":
                    RsEntidade = m_objErpBSO.Base.Clientes.Edita(ClsDocRef.Entidade);
                    break;
                case "F":
                    RsEntidade = m_objErpBSO.Base.Fornecedores.Edita(ClsDocRef.Entidade);
                    break;
                case "D":
                case "R":
                case "I":
                    RsEntidade = m_objErpBSO.Base.OutrosTerceiros.Edita(ClsDocRef.Entidade);
                    break;
                default:
                    RsEntidade = m_objErpBSO.Base.Clientes.Edita(ClsDocRef.Entidade);
                    break;
            }
            // Read late-bound, so the object from any of the branches serves as long as it has
            // Moeda and ModoPag.
            ClsDocRef.Moeda = Convert.ToString(RsEntidade.Moeda);
            ClsDocRef.ModoPag = Convert.ToString(RsEntidade.ModoPag);
            result = ClsDocRef;
            RsEntidade = null;
            return result;
        }
        /// <summary>
        /// Needs Tipodoc and TipoEntidade and throws code 3000 if either is empty. It then resets
        /// the header's branch to the current one, its date to today and its update time to now.
        /// </summary>
        private CctBE100.CctBEDocumentoReforma PreencheDadosTipoDoc(CctBE100.CctBEDocumentoReforma ClsDocRef)
        {
            if (Strings.Len(ClsDocRef.Tipodoc) == 0)
            {
                throw new ExpectedException(3000, "CctBSReformas.PreencheDadosTipoDoc", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9058, "GCP"));
            }
            if (Strings.Len(ClsDocRef.TipoEntidade) == 0)
            {
                throw new ExpectedException(3000, "CctBSReformas.PreencheDadosTipoDoc", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9685, "GCP"));
            }


            ClsDocRef.Filial = m_objErpBSO.Base.Filiais.CodigoFilial;
            ClsDocRef.DataDoc = DateTime.Today;
            ClsDocRef.DataUltimaActualizacao = DateTime.Now;

            // Only an empty series takes the default for the type, so a series the caller chose is
            // kept.
            if (Strings.Len(ClsDocRef.Serie) == 0)
            {
                ClsDocRef.Serie = m_objErpBSO.Base.Series.DaSerieDefeito("M", ClsDocRef.Tipodoc, null);
            }

            // The current-account type follows the document type and the entity type.
            ClsDocRef.TipoConta = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaConta(ClsDocRef.Tipodoc, ClsDocRef.TipoEntidade);


            // Takes the next number with true as the last argument, the same call Actualiza makes
            // for new documents.
            ClsDocRef.NumDoc = m_objErpBSO.Base.Series.ProximoNumero("M", ClsDocRef.Tipodoc, ClsDocRef.Serie, true);


            return ClsDocRef;
        }
        /// <summary>
        /// Loads the currency's rates into the header. The alternative and base rates are taken at
        /// DataDoc, so DataDoc must be set first. Throws code 3000 when Moeda is empty.
        /// </summary>
        private CctBE100.CctBEDocumentoReforma PreencheDadosMoeda(CctBE100.CctBEDocumentoReforma ClsDocRef)
        {
            CctBE100.CctBEDocumentoReforma result = null;
            BasBE100.BasBEMoeda objMoeda = null;
            if (Strings.Len(ClsDocRef.Moeda) == 0)
            {
                throw new ExpectedException(3000, "CctBSReformas.PreencheDadosMoeda", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9057, "GCP"));
            }
            objMoeda = m_objErpBSO.Base.Moedas.Edita(ClsDocRef.Moeda);
            // Cambio is the currency's stored buy rate, not a rate taken at DataDoc.
            ClsDocRef.Cambio = objMoeda.Compra;
            ClsDocRef.CambioMAlt = m_objErpBSO.Base.FuncoesGlobais.PreencheCambioMAlternativa(m_objErpBSO.Base.Moedas.DaCambioCompra(m_objErpBSO.Contexto.MoedaAlternativa, ClsDocRef.DataDoc));
            ClsDocRef.CambioMBase = m_objErpBSO.Base.FuncoesGlobais.PreencheCambioMBase(m_objErpBSO.Base.Moedas.DaCambioCompra(m_objErpBSO.Contexto.MoedaBase, ClsDocRef.DataDoc));
            ClsDocRef.CorreccaoMonetaria = 0;
            ClsDocRef.MoedaDaUEM = objMoeda.PertenceUEM;
            result = ClsDocRef;
            objMoeda = null;
            return result;
        }
        /// <summary>
        /// Zeroes every rate and the monetary correction, and marks the currency as outside the
        /// UEM.
        /// </summary>
        private CctBE100.CctBEDocumentoReforma LimpaDadosMoeda(CctBE100.CctBEDocumentoReforma ClsDocRef)
        {
            ClsDocRef.Cambio = 0;
            ClsDocRef.CambioMAlt = 0;
            ClsDocRef.CambioMBase = 0;
            ClsDocRef.CorreccaoMonetaria = 0;
            ClsDocRef.MoedaDaUEM = false;
            return ClsDocRef;
        }
        /// <summary>
        /// Loads the title, builds a line from it at the header's rates, and adds the line's amount
        /// to the header total. Example: header ValorRec 100 plus a line of 40 gives 140.
        /// ValorRecMLiq 0 settles the title's whole ValorTotal.
        /// </summary>
        public CctBE100.CctBEDocumentoReforma AdicionaLinha(CctBE100.CctBEDocumentoReforma ClsDocRef, string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, double ValorRecMLiq)
        {
            CctBE100.CctBEDocumentoReforma result = null;
            CctBE100.CctBELinhaReforma clsLinhaRef = null;
            CctBE100.CctBETitulo clsTitulo = null;
            clsTitulo = m_objErpBSO.PagamentosRecebimentos.Titulos.Edita(Filial, TipoDoc, strSerie, Numdoc, ClsDocRef.TipoEntidade);
            clsLinhaRef = SugereReforma(clsTitulo, ClsDocRef.Tipodoc, ClsDocRef.TipoEntidade, ClsDocRef.Entidade, Modulo, ClsDocRef.Cambio, ClsDocRef.MoedaDaUEM, ClsDocRef.Moeda, ValorRecMLiq);
            // Replaces the title's date that SugereReforma copied, so the line carries the
            // document's date.
            clsLinhaRef.DataDoc = ClsDocRef.DataDoc;
            ClsDocRef.LinhasReforma.Insere(clsLinhaRef);
            // The header total grows with each added line. Repeated calls for the same title add
            // it twice.
            ClsDocRef.ValorRec = clsLinhaRef.ValorRec + ClsDocRef.ValorRec;
            result = ClsDocRef;
            clsTitulo = null;
            clsLinhaRef = null;
            return result;
        }
        /// <summary>
        /// Builds an unsaved line for the first installment of ClsTitulo. Its entity comes from the
        /// header arguments, and its module from Modulo.
        /// </summary>
        private CctBE100.CctBELinhaReforma SugereReforma(CctBE100.CctBETitulo ClsTitulo, string TipoDoc, string TipoEntidade, string Entidade, string Modulo, double CambioMoeda, bool MoedaDaUEM, string Moeda, double ValorRec)
        {
            CctBE100.CctBELinhaReforma result = null;
            CctBE100.CctBELinhaReforma ClsLinhaRef = null;
            double ValorPrestacao = 0;
            ClsLinhaRef = new CctBE100.CctBELinhaReforma();
            ClsLinhaRef.FilialOrig = ClsTitulo.Filial;
            ClsLinhaRef.SerieOrig = ClsTitulo.Serie;
            ClsLinhaRef.NumDocOrig = ClsTitulo.NumDoc;
            ClsLinhaRef.NumDocOrigInt = ClsTitulo.NumDocInt;
            ClsLinhaRef.TipoDocOrig = ClsTitulo.Tipodoc;
            ClsLinhaRef.CambioDocOrig = ClsTitulo.Cambio;
            ClsLinhaRef.CambioMBaseDocOrig = ClsTitulo.CambioMBase;
            ClsLinhaRef.CambioMAltDocOrig = ClsTitulo.CambioMAlt;
            ClsLinhaRef.CorreccaoMonetaria = 0;
            // Lines created here always point at installment 1.
            ClsLinhaRef.NumPrestacao = 1;
            ClsLinhaRef.TipoConta = ClsTitulo.TipoConta;
            ClsLinhaRef.Estado = ClsTitulo.Estado;
            ClsLinhaRef.TipoEntidade = TipoEntidade;
            ClsLinhaRef.Entidade = Entidade;
            ClsLinhaRef.DataDoc = ClsTitulo.DataDoc;
            ClsLinhaRef.ModuloOrig = Modulo;
            ClsLinhaRef.MoedaDocOrig = ClsTitulo.Moeda;
            ClsLinhaRef.MoedaDaUEMDocOrig = ClsTitulo.MoedaDaUEM;
            ClsLinhaRef.ContaBancosOrig = ClsTitulo.ContaBancaria;

            // A zero amount means the title's full ValorTotal. Any other value is used as given.
            if (ValorRec == 0)

            {
                ValorPrestacao = ClsTitulo.ValorTotal;
            }
            else
            {
                ValorPrestacao = ValorRec;
            }
            CalculaValoresAReformar(ClsTitulo, ClsLinhaRef, CambioMoeda, MoedaDaUEM, Moeda, ValorPrestacao);

            result = ClsLinhaRef;
            ClsLinhaRef = null;
            return result;
        }
        /// <summary>
        /// Fills the line's amounts. ValorOrig and ValorPend are converted from the title's rate to
        /// CambioMoeda using the document currency's rounding. ValorRec is that amount rounded.
        /// ValorRecMoedaOrig is the settled amount converted back to the title's rate. Example: a
        /// pending amount of 250 after conversion and ValorRec 100 leave ValorPend 150.
        /// </summary>
        private void CalculaValoresAReformar(CctBE100.CctBETitulo ClsTitulo, CctBE100.CctBELinhaReforma clsLinha, double CambioMoeda, bool MoedaDaUEM, string Moeda, double ValorRec)
        {

            STDPriAPIDivisas.MOEDASTipoArred DecArrOri = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
            STDPriAPIDivisas.MOEDASTipoArred DecArrEsp = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
            double ValorPend = 0;

            // With an empty Moeda, both roundings keep MOEDAS_ArredValor instead of reading a
            // currency's DecArredonda.
            if (Strings.Len(Moeda) != 0)
            {
                DecArrOri = (STDPriAPIDivisas.MOEDASTipoArred)(ReflectionHelper.GetPrimitiveValue<STDPriAPIDivisas.MOEDASTipoArred>(m_objErpBSO.Base.Moedas.DaValorAtributo(Moeda, "DecArredonda")));
            }

            // Pending balance of the title expressed in the document's currency, before this line
            // is deducted.
            ValorPend = STDPriAPIDivisas.TransfMOrigMEsp(ClsTitulo.ValorPendente, ClsTitulo.Cambio, CambioMoeda, (int)DecArrOri);

            //        'Como o valor do titulo tem que ser guardado na moeda original,
            //        'faço uma trasnferencia do valor original em euros para a sua
            //        'moeda original
            clsLinha.ValorOrig = STDPriAPIDivisas.TransfMOrigMEsp(ClsTitulo.ValorTotal, ClsTitulo.Cambio, CambioMoeda, (int)DecArrOri);

            //        'Arredonda o valor
            clsLinha.ValorRec = u2lpri.Arredonda(ValorRec, (short)DecArrOri);

            //        'Ajusta e arredonda o valor pendente
            clsLinha.ValorPend = u2lpri.Arredonda(ValorPend - clsLinha.ValorRec, (short)DecArrOri);


            // The title currency's rounding is read only when the document currency is set, and it
            // is used for the conversion back into the title's currency.
            if (Strings.Len(Moeda) != 0)
            {
                DecArrEsp = (STDPriAPIDivisas.MOEDASTipoArred)(ReflectionHelper.GetPrimitiveValue<STDPriAPIDivisas.MOEDASTipoArred>(m_objErpBSO.Base.Moedas.DaValorAtributo(ClsTitulo.Moeda, "DecArredonda")));
            }

            //Transferir o valor liquidado para a moeda original
            clsLinha.ValorRecMoedaOrig = STDPriAPIDivisas.TransfMOrigMEsp(ValorRec, CambioMoeda, ClsTitulo.Cambio, (int)DecArrEsp);

        }
        /// <summary>
        /// Fills a history record for one aggregated group, which marks the document as a movement
        /// against that entity and account. It is indexed by the group's NumTransferencia, with
        /// installment 1.
        /// </summary>
        private void PreencheHistorico(CctBE100.CctBEDocumentoReforma ClsDocRef, TLinhaAgregada LinhaAgregada, CctBE100.CctBEHistorico ClsHistorico)
        {
            //
            //      - Dados do Doc
            //
            ClsHistorico.IDDoc = ClsDocRef.ID;
            // Follows the header's mode at save time, which is false after an edit has been
            // re-inserted.
            ClsHistorico.EmModoEdicao = ClsDocRef.EmModoEdicao;
            ClsHistorico.Modulo = "M";
            ClsHistorico.Tipodoc = ClsDocRef.Tipodoc;
            ClsHistorico.NumDoc = Convert.ToString(ClsDocRef.NumDoc);
            ClsHistorico.NumDocInt = ClsDocRef.NumDoc;
            ClsHistorico.TipoEntidade = LinhaAgregada.TipoEntidade;
            ClsHistorico.Entidade = LinhaAgregada.Entidade;
            ClsHistorico.TipoConta = LinhaAgregada.TipoConta;
            // Stored negative. Example: a group total of 130 becomes -130.
            ClsHistorico.ValorTotal = -1 * LinhaAgregada.TotalRecebido;
            ClsHistorico.NumTransferencia = LinhaAgregada.NumTransferencia;
            ClsHistorico.DataDoc = ClsDocRef.DataDoc;
            ClsHistorico.DataExtracto = ClsDocRef.DataDoc;
            ClsHistorico.DataIntroducao = ClsDocRef.DataDoc;
            ClsHistorico.ValorDesconto = 0;
            ClsHistorico.ModoPag = ClsDocRef.ModoPag;
            ClsHistorico.Moeda = ClsDocRef.Moeda;
            ClsHistorico.Cambio = ClsDocRef.Cambio;
            ClsHistorico.CambioMBase = ClsDocRef.CambioMBase;
            ClsHistorico.CambioMAlt = ClsDocRef.CambioMAlt;
            ClsHistorico.CorreccaoMonetaria = ClsDocRef.CorreccaoMonetaria;
            ClsHistorico.DocImpresso = ClsDocRef.DocImpresso;
            ClsHistorico.NumPrestacao = 1;
            // Both differences are negated, but Actualiza zeroes them before calling, so they are
            // written as zero there.
            ClsHistorico.DifCambio = -1 * ClsDocRef.DifCambio;
            ClsHistorico.Filial = ClsDocRef.Filial;
            ClsHistorico.Serie = ClsDocRef.Serie;
            ClsHistorico.MoedaDaUEM = ClsDocRef.MoedaDaUEM;
            ClsHistorico.DifArredondamento = -1 * ClsDocRef.DifArredondamento;
            ClsHistorico.ContaBancaria = ClsDocRef.ContaBancaria;
            ClsHistorico.IDCabecMovCbl = ClsDocRef.IDCabecMovCbl;
            ClsHistorico.CBLDiario = ClsDocRef.CBLDiario;
            ClsHistorico.CBLNumDiario = ClsDocRef.CBLNumDiario;
            ClsHistorico.CBLEstado = ClsDocRef.CBLEstado;
            ClsHistorico.CBLAno = ClsDocRef.CBLAno;
            ClsHistorico.TaxaJuroAnual = ClsDocRef.TaxaJuroAnual;
            ClsHistorico.ComissaoCobranca = ClsDocRef.ComissaoCobranca;
            ClsHistorico.Plafond = ClsDocRef.Plafond;
            ClsHistorico.ComissaoCobrancaEmPercentagem = ClsDocRef.ComissaoCobrancaEmPercentagem;
            ClsHistorico.ImpostoSelo = ClsDocRef.ImpostoSelo;
            ClsHistorico.ImpostoSeloLivrancas = ClsDocRef.ImpostoSeloLivrancas;
            ClsHistorico.Portes = ClsDocRef.Portes;
            ClsHistorico.JurosPostecipados = ClsDocRef.JurosPostecipados;
            ClsHistorico.DataUltimaActualizacao = ClsDocRef.DataUltimaActualizacao;
            ClsHistorico.ContaAmortizacao = ClsDocRef.ContaAmortizacao;
            ClsHistorico.ValorAmortizacao = ClsDocRef.ValorAmortizacao;
            ClsHistorico.EfectuaRegularizacoes = ClsDocRef.EfectuaRegularizacoes;
            ClsHistorico.Posto = ClsDocRef.Posto;
            ClsHistorico.Utilizador = ClsDocRef.Utilizador;
            ClsHistorico.IDObra = ClsDocRef.IDObra;
            ClsHistorico.WBSItem = ClsDocRef.WBSItem;
            ClsHistorico.TipoLancamento = ClsDocRef.TipoLancamento;
        }

        /// <summary>
        /// Builds the line that stands for a newly generated title. It carries the title's full
        /// value as original, settled-in-original-currency and pending amounts, with ValorRec 0 and
        /// PendenteGerado set.
        /// </summary>
        private void PreencheTitulo(CctBE100.CctBETitulo ClsTitulo, CctBE100.CctBEDocumentoReforma ClsDocRef, CctBE100.CctBELinhaReforma clsLinha)
        {

            //
            //      - Dados do Doc
            //
            clsLinha.IDCabRef = ClsTitulo.ID;
            // The title's own key becomes the line's "original document" key. Remove uses that key
            // to delete the generated title.
            clsLinha.FilialOrig = ClsTitulo.Filial;
            clsLinha.SerieOrig = ClsTitulo.Serie;
            clsLinha.TipoDocOrig = ClsTitulo.Tipodoc;
            clsLinha.NumDocOrig = ClsTitulo.NumDoc;
            clsLinha.NumDocOrigInt = ClsTitulo.NumDocInt;
            clsLinha.ModuloOrig = ClsTitulo.Modulo;
            clsLinha.CambioDocOrig = ClsTitulo.Cambio;
            clsLinha.CambioMBaseDocOrig = ClsTitulo.CambioMBase;
            clsLinha.CambioMAltDocOrig = ClsTitulo.CambioMAlt;
            clsLinha.CorreccaoMonetaria = 0;
            clsLinha.ContaBancosOrig = ClsTitulo.ContaBancaria;
            clsLinha.MoedaDaUEMDocOrig = ClsTitulo.MoedaDaUEM;
            clsLinha.MoedaDocOrig = ClsTitulo.Moeda;
            clsLinha.DataDoc = ClsDocRef.DataDoc;
            // TipoEntidade comes from the title, while Entidade comes from the header.
            clsLinha.TipoEntidade = ClsTitulo.TipoEntidade;
            clsLinha.Entidade = ClsDocRef.Entidade;
            clsLinha.TipoConta = ClsTitulo.TipoConta;
            clsLinha.Estado = ClsTitulo.Estado;
            clsLinha.NumPrestacao = 1;
            // All three amounts equal ValorTotal, with no currency conversion, since the title is
            // created at the header's rates.
            clsLinha.ValorOrig = ClsTitulo.ValorTotal;
            clsLinha.ValorRecMoedaOrig = ClsTitulo.ValorTotal;
            clsLinha.ValorPend = ClsTitulo.ValorTotal;
            clsLinha.ValorRec = 0;
            // Flags the line as created by the document rather than settling an existing pending
            // item.
            clsLinha.PendenteGerado = true;
            clsLinha.IDObra = ClsTitulo.IDObra;




        }


        /// <summary>
        /// Rebuilds a title from a history record, copying its identity, dates, rates, accounting
        /// links and ValorTotal. ValorPendente, Estado and ID are set by the caller.
        /// </summary>
        private void PreencheTituloHistorico(CctBE100.CctBEHistorico ClsHistorico, CctBE100.CctBETitulo ClsTitulo)
        {
            ClsTitulo.Modulo = ClsHistorico.Modulo;
            ClsTitulo.Filial = ClsHistorico.Filial;
            ClsTitulo.Serie = ClsHistorico.Serie;
            ClsTitulo.Tipodoc = ClsHistorico.Tipodoc;
            ClsTitulo.NumDoc = ClsHistorico.NumDoc;
            ClsTitulo.NumDocInt = ClsHistorico.NumDocInt;
            ClsTitulo.NumPrestacao = ClsHistorico.NumPrestacao;
            ClsTitulo.TipoEntidade = ClsHistorico.TipoEntidade;
            ClsTitulo.Entidade = ClsHistorico.Entidade;
            ClsTitulo.DataDoc = ClsHistorico.DataDoc;
            ClsTitulo.DataVenc = ClsHistorico.DataVenc;
            // The forecast treasury date takes the due date, since the history supplies no
            // separate value.
            ClsTitulo.DataPrevTes = ClsHistorico.DataVenc;
            ClsTitulo.Moeda = ClsHistorico.Moeda;
            ClsTitulo.Cambio = ClsHistorico.Cambio;
            ClsTitulo.CambioMBase = ClsHistorico.CambioMBase;
            ClsTitulo.CambioMAlt = ClsHistorico.CambioMAlt;
            ClsTitulo.MoedaDaUEM = ClsHistorico.MoedaDaUEM;
            ClsTitulo.TipoConta = ClsHistorico.TipoConta;
            ClsTitulo.CodIva = ClsHistorico.CodIva;
            ClsTitulo.CondPag = ClsHistorico.CondPag;
            ClsTitulo.ModoPag = ClsHistorico.ModoPag;
            ClsTitulo.Vendedor = ClsHistorico.Vendedor;
            ClsTitulo.RespCobranca = ClsHistorico.RespCobranca;
            ClsTitulo.NumAvisosVenc = ClsHistorico.NumAvisosVenc;
            ClsTitulo.ContaBancaria = ClsHistorico.ContaBancaria;
            ClsTitulo.MoedaContaBancaria = ClsHistorico.MoedaContaBancaria;
            ClsTitulo.CambioMoedaContaBancaria = ClsHistorico.CambioMoedaContaBancaria;
            ClsTitulo.EntidadeRemessa = ClsHistorico.EntidadeRemessa;
            ClsTitulo.ContraValor = ClsHistorico.ContraValor;
            ClsTitulo.NumAceite = ClsHistorico.NumAceite;
            ClsTitulo.Avalista = ClsHistorico.Avalista;
            ClsTitulo.NumContribuinteAvalista = ClsHistorico.NumContribuinteAvalista;
            ClsTitulo.NIB = ClsHistorico.NIB;
            ClsTitulo.Plafond = ClsHistorico.Plafond;
            ClsTitulo.TaxaJuroAnual = ClsHistorico.TaxaJuroAnual;
            ClsTitulo.JurosPostecipados = ClsHistorico.JurosPostecipados;
            ClsTitulo.ComissaoCobranca = ClsHistorico.ComissaoCobranca;
            ClsTitulo.ComissaoCobrancaEmPercentagem = ClsHistorico.ComissaoCobrancaEmPercentagem;
            ClsTitulo.ImpostoSelo = ClsHistorico.ImpostoSelo;
            ClsTitulo.ImpostoSeloLivrancas = ClsHistorico.ImpostoSeloLivrancas;
            ClsTitulo.Portes = ClsHistorico.Portes;
            ClsTitulo.TotalIva = ClsHistorico.TotalIva;
            // ValorTotal is the stored history value. The pending amount to restore is computed in
            // Remove.
            ClsTitulo.ValorTotal = ClsHistorico.ValorTotal;
            ClsTitulo.IDCabecMovCbl = ClsHistorico.IDCabecMovCbl;
            ClsTitulo.CBLDiario = ClsHistorico.CBLDiario;
            ClsTitulo.CBLEstado = ClsHistorico.CBLEstado;
            ClsTitulo.CBLNumDiario = ClsHistorico.CBLNumDiario;
            ClsTitulo.Observacoes = ClsHistorico.Observacoes;
            ClsTitulo.IDObra = ClsHistorico.IDObra;






        }
        /// <summary>
        /// Completes a new title and appends it to TitulosGerar. Its VAT is the VAT share of each
        /// settled line, scaled by the new title's value. Because clsNovoTitulo is ref, the
        /// caller's variable is null on return.
        /// </summary>
        public CctBE100.CctBEDocumentoReforma AdicionaNovoTitulo(CctBE100.CctBEDocumentoReforma ClsDocRef, ref CctBE100.CctBETitulo clsNovoTitulo)
        {
            StdBE100.StdBECampos RecCamposCliente = null;
            clsNovoTitulo.Modulo = "M";
            // Automatic numbering for the title's own series overrides any NumDocInt the caller
            // set.
            if (Convert.ToBoolean(m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.Base.Series.DaValorAtributo(clsNovoTitulo.Modulo, clsNovoTitulo.Tipodoc, clsNovoTitulo.Serie, "NumeracaoAutomatica"))))
            {
                clsNovoTitulo.NumDocInt = m_objErpBSO.Base.Series.ProximoNumero(clsNovoTitulo.Modulo, clsNovoTitulo.Tipodoc, clsNovoTitulo.Serie);
            }
            // A textual number that reads as zero takes the internal number.
            if (StringsHelper.ToDoubleSafe(clsNovoTitulo.NumDoc) == 0)
            {
                clsNovoTitulo.NumDoc = clsNovoTitulo.NumDocInt.ToString();
            }

            clsNovoTitulo.Filial = ClsDocRef.Filial;
            clsNovoTitulo.NumPrestacao = 1;
            // The state comes from the header's document type.
            clsNovoTitulo.Estado = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(ClsDocRef.Tipodoc, "Estado"));
            clsNovoTitulo.TipoEntidade = ClsDocRef.TipoEntidade;
            clsNovoTitulo.Entidade = ClsDocRef.Entidade;
            clsNovoTitulo.DataDoc = clsNovoTitulo.DataDoc;
            clsNovoTitulo.DataVenc = clsNovoTitulo.DataVenc;
            clsNovoTitulo.DataPrevTes = clsNovoTitulo.DataVenc;
            clsNovoTitulo.Moeda = ClsDocRef.Moeda;
            clsNovoTitulo.MoedaDaUEM = ClsDocRef.MoedaDaUEM;
            clsNovoTitulo.Cambio = ClsDocRef.Cambio;
            clsNovoTitulo.CambioMBase = ClsDocRef.CambioMBase;
            clsNovoTitulo.CambioMAlt = ClsDocRef.CambioMAlt;
            clsNovoTitulo.ContaBancaria = ClsDocRef.ContaBancaria;
            clsNovoTitulo.IDObra = ClsDocRef.IDObra;
            // Fills the payment terms from the entity's master record. "C" and unlisted types also
            // copy the salesperson, who doubles as the person responsible for collection. "B" has
            // no payment terms.
            switch (clsNovoTitulo.TipoEntidade)
            {
                case "C":
                    RecCamposCliente = m_objErpBSO.Base.Clientes.DaValorAtributos(clsNovoTitulo.Entidade, "CondPag", "Vendedor");
                    clsNovoTitulo.CondPag = m_objErpBSO.DSO.Plat.Utils.FStr(RecCamposCliente["CondPag"].Valor);
                    clsNovoTitulo.Vendedor = m_objErpBSO.DSO.Plat.Utils.FStr(RecCamposCliente["Vendedor"].Valor);
                    clsNovoTitulo.RespCobranca = m_objErpBSO.DSO.Plat.Utils.FStr(RecCamposCliente["Vendedor"].Valor);
                    RecCamposCliente = null;
                    break;
                case "F":
                    clsNovoTitulo.CondPag = Convert.ToString(m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Fornecedores.DaValorAtributo(clsNovoTitulo.Entidade, "CondPag")));
                    break;
                case "S":
                    clsNovoTitulo.CondPag = Convert.ToString(m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Socios.DaValorAtributo(clsNovoTitulo.Entidade, "CondPag")));
                    break;
                case "E":
                    clsNovoTitulo.CondPag = Convert.ToString(m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.EntidadesPublicas.DaValorAtributo(clsNovoTitulo.Entidade, "CondPag")));
                    break;
                case "U":
                    clsNovoTitulo.CondPag = Convert.ToString(m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.OutrosTerceiros.DaValorAtributo(clsNovoTitulo.Entidade, clsNovoTitulo.TipoEntidade, "CondPag")));
                    break;
                case "B":
                    clsNovoTitulo.CondPag = "";
                    break;
                default:
                    RecCamposCliente = m_objErpBSO.Base.OutrosTerceiros.DaValorAtributos(clsNovoTitulo.Entidade, clsNovoTitulo.TipoEntidade, "CondPag", "Vendedor");
                    clsNovoTitulo.CondPag = m_objErpBSO.DSO.Plat.Utils.FStr(RecCamposCliente["CondPag"].Valor);
                    clsNovoTitulo.Vendedor = m_objErpBSO.DSO.Plat.Utils.FStr(RecCamposCliente["Vendedor"].Valor);
                    clsNovoTitulo.RespCobranca = m_objErpBSO.DSO.Plat.Utils.FStr(RecCamposCliente["Vendedor"].Valor);
                    RecCamposCliente = null;
                    break;
            }

            // A new title starts fully pending.
            clsNovoTitulo.ValorPendente = clsNovoTitulo.ValorTotal;
            // Every title created here is marked with liquidation type "RFT".
            clsNovoTitulo.TipoDocLiq = "RFT";
            int i = 0;
            // Collections are one-based here, matching GetEdita(1) in Actualiza.
            for (i = 1; i <= ClsDocRef.LinhasReforma.NumItens; i++)
            {
                RecCamposCliente = m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorAtributos(ClsDocRef.LinhasReforma.GetEdita(i).ModuloOrig, ClsDocRef.LinhasReforma.GetEdita(i).TipoDocOrig, ClsDocRef.LinhasReforma.GetEdita(i).NumDocOrigInt, ClsDocRef.LinhasReforma.GetEdita(i).NumPrestacao, ClsDocRef.LinhasReforma.GetEdita(i).SerieOrig, ClsDocRef.LinhasReforma.GetEdita(i).FilialOrig, ClsDocRef.LinhasReforma.GetEdita(i).Estado, ClsDocRef.LinhasReforma.GetEdita(i).NumTransferencia, "TotalIva", "ValorTotal");
                if ((RecCamposCliente != null))
                {
                    // The VAT share is pendingVAT × lineValorRec / pendingValorTotal ×
                    // newValorTotal / lineValorOrig. Example: VAT 23 on a total of 123, a line
                    // settling 123 of 123, and a new title of 61.5 give 23 × 123/123 × 61.5/123 =
                    // 11.5. Lines with no pending record add nothing.
                    clsNovoTitulo.TotalIva = clsNovoTitulo.TotalIva + ((m_objErpBSO.DSO.Plat.Utils.FDbl(RecCamposCliente["TotalIva"]) * ClsDocRef.LinhasReforma.GetEdita(i).ValorRec / m_objErpBSO.DSO.Plat.Utils.FDbl(RecCamposCliente["ValorTotal"])) * clsNovoTitulo.ValorTotal / ClsDocRef.LinhasReforma.GetEdita(i).ValorOrig);
                }


                RecCamposCliente = null;
            }
            //O IVA tem que ser arredondado, porque se nao o numdoc+tipodoc+filial+serie+totalIva nao dá unico como é um campo chave
            clsNovoTitulo.TotalIva = u2lpri.Arredonda(clsNovoTitulo.TotalIva, ReflectionHelper.GetPrimitiveValue<short>(m_objErpBSO.Base.Moedas.DaValorAtributo(clsNovoTitulo.Moeda, "DecArredonda")));
            // The title is only added to the collection. Actualiza stores it.
            ClsDocRef.TitulosGerar.Insere(clsNovoTitulo);
            clsNovoTitulo = null;
            return ClsDocRef;
        }
        /// <summary>
        /// Delegates to the payment-conditions service. Dias defaults to 0, and the entity
        /// arguments to empty.
        /// </summary>
        public DateTime CalculaDataVencimento(DateTime DataDoc, string CondPag, int Dias = 0, string TipoEntidade = "", string Entidade = "")
        {
            return m_objErpBSO.Base.CondsPagamento.CalculaDataVencimento(DataDoc, CondPag, Dias, TipoEntidade, Entidade);
        }
        /// <summary>
        /// When new titles exist, the rounded sum of |ValorAmortizacao| and |sum of their
        /// ValorTotal| must equal |ValorRec| to 8 decimals. Example: titles of 60 and 30 plus an
        /// amortisation of 10 give 100, which passes for ValorRec 100. With no new titles the check
        /// passes.
        /// </summary>
        private bool ValidaActualizacaoNovosTitulos(CctBE100.CctBEDocumentoReforma ClsDocRef, ref string StrErro)
        {
            bool result = false;
            double valor = 0;
            STDPriAPIDivisas.MOEDASTipoArred DecArrOri = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
            // Rounding is read for the header currency, through the data layer's currency service.
            DecArrOri = (STDPriAPIDivisas.MOEDASTipoArred)(ReflectionHelper.GetPrimitiveValue<STDPriAPIDivisas.MOEDASTipoArred>(m_objErpBSO.DSO.Base.Moedas.DaValorAtributo(ClsDocRef.Moeda, "DecArredonda")));
            result = true;
            foreach (CctBE100.CctBETitulo clsTitulo in ClsDocRef.TitulosGerar)
            {
                valor = (valor + clsTitulo.ValorTotal);
            }
            // Rounded to the currency's decimals first. The comparison below then uses 8 decimals
            // on both sides.
            valor = u2lpri.Arredonda(Math.Abs(ClsDocRef.ValorAmortizacao) + Math.Abs(valor), (short)DecArrOri);
            // The message shows the computed sum, the document reference and the header total.
            if ((ClsDocRef.TitulosGerar.NumItens > 0) && !(u2lpri.Arredonda(Math.Abs(valor), (short)8) == u2lpri.Arredonda(Math.Abs(ClsDocRef.ValorRec), (short)8)))
            {
                result = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10084, "GCP"), valor) + ClsDocRef.Tipodoc + ClsDocRef.NumDoc.ToString() + " : " + ClsDocRef.ValorRec.ToString() + Environment.NewLine;
            }
            return result;
        }
        /// <summary>
        /// Writes one attribute in its own transaction, restarting on lock errors.
        /// </summary>
        public void ActualizaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo, object Valor)
        {
            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.ActualizaValorAtributo(TipoDoc, Numdoc, Filial, Serie, Atributo, Valor);
                    m_objErpBSO.TerminaTransaccao();
                }
                catch (Exception excep)
                {

                    // Rolls back unconditionally, since the transaction is opened as the first
                    // step of the try.
                    m_objErpBSO.DesfazTransaccao();

                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                    else

                    {
                        continue;
                    }
                }
                break;
            }


        }
        /// <summary>
        /// Writes several attributes in one transaction, with the same lock-retry rule as
        /// ActualizaValorAtributo.
        /// </summary>
        public void ActualizaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, StdBE100.StdBECampos Atributos)
        {
            // Null is an error with code 3000. An empty collection returns before any transaction
            // is opened.
            if (Atributos == null)
            {
                throw new ExpectedException(3000, "_CctBSReformas.ActualizaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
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
                    m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.ActualizaValorAtributos(TipoDoc, Numdoc, Filial, Serie, Atributos);
                    m_objErpBSO.TerminaTransaccao();
                }
                catch (Exception excep)
                {

                    m_objErpBSO.DesfazTransaccao();

                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                    else

                    {
                        continue;
                    }
                }
                break;
            }


        }
        /// <summary>
        /// Without database extensibility, an empty definition is returned instead of querying the
        /// data layer.
        /// </summary>
        public StdBE100.StdBEDefCamposUtil DaDefCamposUtil()
        {
            if (PossuiExtensibilidadeBD())
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.DaDefCamposUtil();
            }
            else
            {
                return new StdBE100.StdBEDefCamposUtil();
            }
        }
        /// <summary>
        /// Plain reads through the data layer, with no events or locking.
        /// </summary>
        public object DaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.DaValorAtributo(TipoDoc, Numdoc, Filial, Serie, Atributo);
        }
        public StdBE100.StdBECampos DaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Reformas.DaValorAtributos(TipoDoc, Numdoc, Filial, Serie, Atributos);
        }
        /// <summary>
        /// Locks the records that saving or cancelling will change. Callers invoke it after opening
        /// the transaction, so the locks last until commit or rollback.
        /// </summary>
        private void BloqueiaRegistos(CctBE100.CctBEDocumentoReforma ClsDocRef)
        {
            // The entity lock is built as SQL for the entity type and code. An empty statement
            // means there is nothing to lock for that entity.
            string SqlBloqueioEntidade = FuncoesComunsBS.Entidades.BloqueiaEntidadeSQL(ClsDocRef.TipoEntidade, ClsDocRef.Entidade);

            if (Strings.Len(SqlBloqueioEntidade) != 0)
            {
                m_objErpBSO.DSO.ExecuteSQL(SqlBloqueioEntidade);
            }

            // Locks the "SeriesCCT" row for this type and series, so numbering is read and
            // advanced by one transaction at a time.
            m_objErpBSO.BloqueiaRegistos("SeriesCCT", new object[] { "TipoDoc", ClsDocRef.Tipodoc, "Serie", ClsDocRef.Serie });


        }


    }

}
