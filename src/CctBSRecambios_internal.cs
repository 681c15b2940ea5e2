/*
 * Implements the business service for recambio documents: filling new documents and lines,
 * validating them, saving, removing and reading or updating single attributes, each write inside
 * an ERP transaction that is retried while VerificaErroLock reports a lock error. Actualiza saves
 * the header, writes one history record per group built by AgregaLinhasRec, saves each line and
 * reduces its original pending item through ActualizaValorPendente, then stores the pending items
 * queued by AdicionaNovoPendente. Remove undoes this: it deletes generated pending items, gives
 * received values back to the original items or rebuilds them from history, reverses credit totals
 * and deletes the header. A document in edit mode is saved as a new version by calling Remove
 * first inside the save. Most members reach the ERP through m_objErpBSO, so the ErpBSO setter must
 * run before they are used.
 */
using System;
using Microsoft.VisualBasic;
using Primavera.Extensibility.Extensions;

namespace CctBS100
{
    public partial class CctBSRecambios
    {

        public string ExtensibilityController = @"CctBSRecambios";
        /// <summary>
        /// Shared ERP entry point used by nearly every method here; it is null until the ErpBSO
        /// setter runs, and the finalizer clears it again.
        /// </summary>
        private ErpBS100.ErpBusiness m_objErpBSO = default(ErpBS100.ErpBusiness);

        /// <summary>
        /// Internal constructor that sets nothing; the caller has to assign ErpBSO afterwards or
        /// the first data access fails on a null reference.
        /// </summary>
        internal CctBSRecambios()
        {
        }

        /// <summary>
        /// The finalizer only drops the ERP reference and releases nothing else.
        /// </summary>
        ~CctBSRecambios()
        {
            m_objErpBSO = null;

        }

        /// <summary>
        /// Write-only property: there is no getter, so the ERP reference cannot be read back
        /// through it.
        /// </summary>
        internal ErpBS100.ErpBusiness ErpBSO
        {
            set
            {
                m_objErpBSO = value;
            }
        }

        /// <summary>
        /// Groups lines by TipoConta, TipoEntidade and Entidade and sums ValorRec per group. The
        /// output array is 1-based: slot 0 holds a default record that the loops here never read.
        /// Each new group gets NumTransferencia equal to its slot, so groups are numbered 1, 2, 3
        /// in order of first appearance. Example: lines (A,C,X,10), (A,C,Y,5), (A,C,X,7) give slot
        /// 1 = X with total 17 and transfer 1, and slot 2 = Y with total 5 and transfer 2.
        /// </summary>
        private void AgregaLinhasRec(CctBE100.CctBELinhasRecambio Linhas, ref TLinhaAgregada[] LinhasAgregadas)
        {

            int i = 0;
            bool existe = false;
            // One working copy is reused for every line. It is reloaded from the array on each
            // comparison and overwritten field by field when a new group starts.
            TLinhaAgregada LinhaAgregada = TLinhaAgregada.CreateInstance();

            // Replaces whatever array the caller passed in. An empty Linhas collection leaves only
            // slot 0, so callers looping from 1 see no groups.
            LinhasAgregadas = new TLinhaAgregada[1];

            foreach (CctBE100.CctBELinhaRecambio Linha in Linhas)
            {

                // Reset for each line so a match found for the previous line does not carry over.
                existe = false;

                // Starts at 1 to skip the unused slot 0.
                i = 1;
                // Linear search over the existing groups. On a match, break leaves i on the
                // matching slot so the write at the end of the loop goes back there.
                while ((i <= LinhasAgregadas.GetUpperBound(0)))
                {
                    LinhaAgregada = LinhasAgregadas[i];
                    // The non-short-circuit & evaluates all three comparisons. String == compares
                    // ordinally and case-sensitively, so keys that differ only in case form
                    // separate groups.
                    if (LinhaAgregada.TipoConta == Linha.TipoConta & LinhaAgregada.TipoEntidade == Linha.TipoEntidade & LinhaAgregada.Entidade == Linha.Entidade)
                    {
                        existe = true;
                        break;
                    }

                    i++;
                }

                if (existe == true)
                {
                    // LinhaAgregada is a struct copy, so the new total only takes effect through
                    // the store into the array at the end of the loop body.
                    LinhaAgregada.TotalRecebido = LinhaAgregada.TotalRecebido + Linha.ValorRec;
                }
                else
                {
                    // Grows the array by one slot and points i at the new last slot. Every key,
                    // total and transfer field of the reused struct is overwritten below, so
                    // nothing leaks from the previous group.
                    i = LinhasAgregadas.GetUpperBound(0);
                    Array.Resize(ref LinhasAgregadas, i + 1 + 1);
                    i = i + 1;
                    LinhaAgregada.Entidade = Linha.Entidade;
                    LinhaAgregada.TipoConta = Linha.TipoConta;
                    LinhaAgregada.TipoEntidade = Linha.TipoEntidade;
                    LinhaAgregada.TotalRecebido = Linha.ValorRec;
                    // Convert.ToInt16 throws OverflowException once there are more than 32767
                    // groups.
                    LinhaAgregada.NumTransferencia = Convert.ToInt16(i);
                }

                // Writes the copy back, into the matched slot or into the newly added slot.
                LinhasAgregadas[i] = LinhaAgregada;

            }
        }

        /// <summary>
        /// Saves a recambio document in a single transaction and repeats the whole attempt while
        /// VerificaErroLock reports a lock error. A document in edit mode is stored as a new
        /// version: the saved copy is removed through Remove inside this transaction, the document
        /// is switched to insert mode, and it is written again with new IDs. Validation failures
        /// throw ExpectedException 3000, which rolls back that removal as well.
        /// </summary>
        public void Actualiza(CctBE100.CctBEDocumentoRecambio ClsDocRec, string strAvisos = "")
        {
            CctBE100.CctBEHistorico ClsHistorico = null;
            CctBE100.CctBELinhaRecambio LinhaRec = null;
            string StrErro = "";
            // Tells the catch block whether this attempt opened a transaction that must be rolled
            // back.
            bool EmTrans = false;
            // Holds the caller's edit state before it is changed below. It is used to skip the
            // project status transition for edited documents.
            bool EditaPendente = false;
            bool EditaRecambio = false;
            // Set once the stored version has been removed in this attempt. The catch block uses
            // it to put the document back in edit mode.
            bool EditaNovaVersao = false;

            int i = 0;
            TLinhaAgregada[] LinhasAgregadas = null;

            // Each pass is one complete attempt. The break after the try ends the loop on success,
            // and continue in the catch starts a new attempt.
            while (true)
            {
                try
                {

                    // This call and the AntesDeGravar event run before the transaction opens, so a
                    // lock retry runs both of them again.
                    FuncoesComunsBS.Documentos.PreencheDadosCBL(@"M", ClsDocRec);

                    // Handlers receive the document object itself and the current warnings text
                    // before anything is written.
                    using (Primavera.Extensibility.BusinessEntities.ExtensibilityService.ExtensibilityResult result = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", new dynamic[] { ClsDocRec, strAvisos}))
                    {
                        if (result.IsSuccess())
                        {
                            // On success the handler result's strAvisos replaces the local
                            // warnings. Result is dynamic, so the member is resolved at run time,
                            // and the null-conditional operator yields null when Result is null.
                            strAvisos = result.Result?.strAvisos;
                        }
                    }


                    // EmTrans is set straight after the transaction starts, so the catch rolls
                    // back only what this attempt actually opened.
                    m_objErpBSO.IniciaTransaccao();

                    EmTrans = true;

                    // The entity and the series row are locked before the series number is read
                    // below, so ProximoNumero works on a locked series.
                    BloqueiaRegistos(ClsDocRec);

                    // An empty branch defaults to the current one, and an empty launch type
                    // defaults to the series attribute TipoLancamento.
                    if (Strings.Len(ClsDocRec.Filial) == 0)
                    {
                        ClsDocRec.Filial = m_objErpBSO.Base.Filiais.CodigoFilial;
                    }
                    if (Strings.Len(ClsDocRec.TipoLancamento) == 0)
                    {
                        ClsDocRec.TipoLancamento = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Series.DaValorAtributo("M", ClsDocRec.Tipodoc, ClsDocRec.Serie, "TipoLancamento"));
                    }

                    EditaPendente = ClsDocRec.EmModoEdicao;

                    if (ClsDocRec.EmModoEdicao == false)
                    {
                        // Numbering and the update timestamp are touched only for documents of the
                        // current branch. Documents of other branches keep the values they carry.
                        if ((ClsDocRec.Filial == m_objErpBSO.Base.Filiais.CodigoFilial))
                        {
                            // This is a VB-style bitwise OR of the NumeracaoAutomatica flag with
                            // -1 when NumDoc converts to zero, or 0 otherwise. It is non-zero when
                            // the series numbers automatically or the document has no number.
                            // Example: flag 0 with NumDoc "0" gives 0 | -1 = -1, so a number is
                            // drawn. Flag 0 with NumDoc "15" gives 0, so 15 is kept.
                            if ((m_objErpBSO.DSO.Plat.Utils.FInt((m_objErpBSO.Base.Series.DaValorAtributo("M", ClsDocRec.Tipodoc, ClsDocRec.Serie, "NumeracaoAutomatica"))) | (UpgradeHelpers.Helpers.StringsHelper.ToDoubleSafe(ClsDocRec.NumDoc) == 0 ? -1 : 0)) != 0)
                            {
                                ClsDocRec.NumDoc = Convert.ToString(m_objErpBSO.Base.Series.ProximoNumero("M", ClsDocRec.Tipodoc, ClsDocRec.Serie, true));
                            }
                            ClsDocRec.DataUltimaActualizacao = System.DateTime.Now;
                        }
                    }
                    else
                    {
                        // The stored version is removed first, which also reverses its effect on
                        // pending items, credit totals and history. double.Parse throws
                        // FormatException when NumDoc is not numeric.
                        Remove(ClsDocRec.Filial, ClsDocRec.Tipodoc, ClsDocRec.Serie, Convert.ToInt32(double.Parse(ClsDocRec.NumDoc)));
                        EditaNovaVersao = true;
                        if ((ClsDocRec.Filial == m_objErpBSO.Base.Filiais.CodigoFilial))
                        {
                            ClsDocRec.DataUltimaActualizacao = System.DateTime.Now;
                        }
                    }
                    // All validation messages collect in StrErro. On failure nothing more is
                    // written, and the exception in the else branch carries the messages.
                    if (ValidaActualizacao(ClsDocRec, ref StrErro))
                    {
                        if (ClsDocRec.EmModoEdicao)
                        {
                            // After a new-version removal EmModoEdicao becomes false. The document
                            // then gets fresh IDs and is inserted rather than updated.
                            ClsDocRec.EmModoEdicao = !(EditaNovaVersao);
                        }

                        // Exchange and rounding differences are zeroed before saving, so the
                        // history records written below carry zero for both.
                        ClsDocRec.DifCambio = 0;
                        ClsDocRec.DifArredondamento = 0;

                        if (ClsDocRec.EmModoEdicao == false)
                        {
                            // The GUID is created only for inserts. It must exist before the lines
                            // are saved because each line stores it as IDCabRec.
                            ClsDocRec.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                        }

                        // The header is written first; the history records and lines below refer
                        // to its ID.
                        m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.Actualiza(ClsDocRec);

                        // Aggregation runs after the header is saved. Each group becomes one
                        // history record whose NumTransferencia equals the group's slot index.
                        AgregaLinhasRec(ClsDocRec.LinhasRecambio, ref LinhasAgregadas);

                        // Starts at 1 because slot 0 of the aggregated array is unused.
                        for (i = 1; i <= LinhasAgregadas.GetUpperBound(0); i++)
                        {
                            // A fresh history object is created for every group, so no values
                            // carry over between groups.
                            ClsHistorico = new CctBE100.CctBEHistorico();
                            PreencheHistorico(ClsDocRec, LinhasAgregadas[i], ClsHistorico);
                            m_objErpBSO.PagamentosRecebimentos.Historico.Actualiza(ClsHistorico);
                        }

                        ClsHistorico = null;

                        // Each line is linked to its header and to the history row of its original
                        // document, looked up by the origin key and the line's NumTransferencia.
                        // The line is then saved with the header's branch, type, serie and number.
                        foreach (CctBE100.CctBELinhaRecambio LinhaRec_foreach in ClsDocRec.LinhasRecambio)
                            {
                            LinhaRec = LinhaRec_foreach;
                            LinhaRec.IDCabRec = ClsDocRec.ID;
                            LinhaRec.IDHistorico = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.Historico.DaValorAtributo(LinhaRec.TipoDocOrig, LinhaRec.ModuloOrig, LinhaRec.SerieOrig, LinhaRec.FilialOrig, LinhaRec.NumDocOrigInt, LinhaRec.NumTransferencia, LinhaRec.NumPrestacao, "ID"));

                            if (ClsDocRec.EmModoEdicao == false)
                            {
                                // Line IDs, like the header ID, are generated only for inserts.
                                LinhaRec.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                            }
                            m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.ActualizaLinhaRecambio(LinhaRec, ClsDocRec.Filial, ClsDocRec.Tipodoc, ClsDocRec.Serie, Convert.ToInt32(double.Parse(ClsDocRec.NumDoc)));

                            // The original document's settlement date becomes the recambio date.
                            // Its pending value is then reduced, or the pending item is removed,
                            // by ActualizaValorPendente.
                            m_objErpBSO.PagamentosRecebimentos.Historico.ActualizaDataLiquidacao(LinhaRec.FilialOrig, LinhaRec.ModuloOrig, LinhaRec.TipoDocOrig, LinhaRec.SerieOrig, LinhaRec.NumDocOrigInt, LinhaRec.NumPrestacao, LinhaRec.NumTransferencia, ClsDocRec.DataDoc);
                            ActualizaValorPendente(LinhaRec, ClsDocRec.Cambio, ClsDocRec.MoedaDaUEM, ClsDocRec.Moeda);

                            LinhaRec = null;
                        }

                        // Pending items queued by AdicionaNovoPendente are saved and also recorded
                        // as recambio lines flagged PendenteGerado. These lines have zero received
                        // value and a ValorPend equal to the item's total.
                        foreach (CctBE100.CctBEPendente ClsPendenteGerado in ClsDocRec.PendentesGerar)
                        {

                            LinhaRec = new CctBE100.CctBELinhaRecambio();

                            // The line takes the pending item's key before the item is saved. Its
                            // numbers are then copied again from the item after saving, so the
                            // line holds whatever the item carries once stored.
                            PreenchePendente(ClsPendenteGerado, ClsDocRec, LinhaRec);

                            // Saved through the business layer before the line that refers to it
                            // is written.
                            m_objErpBSO.PagamentosRecebimentos.Pendentes.Actualiza(ClsPendenteGerado);

                            LinhaRec.NumDocOrig = ClsPendenteGerado.NumDoc;
                            LinhaRec.NumDocOrigInt = ClsPendenteGerado.NumDocInt;
                            LinhaRec.IDCabRec = ClsDocRec.ID;

                            if (ClsDocRec.EmModoEdicao == false)
                            {
                                LinhaRec.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                            }
                            m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.ActualizaLinhaRecambio(LinhaRec, ClsDocRec.Filial, ClsDocRec.Tipodoc, ClsDocRec.Serie, Convert.ToInt32(double.Parse(ClsDocRec.NumDoc)));

                            LinhaRec = null;
                        }

                        if (ClsDocRec.EmModoEdicao == false)
                        {
                            // The series counter moves only for new documents of the current
                            // branch whose first line is not in edit mode, and only when NumDoc
                            // has reached the next number. Example: next number 20 and NumDoc 25
                            // set the counter to 25, while NumDoc 12 leaves it unchanged.
                            if ((ClsDocRec.Filial == m_objErpBSO.Base.Filiais.CodigoFilial) && ClsDocRec.LinhasRecambio.GetEdita(1).EmModoEdicao == false)
                            {
                                if (UpgradeHelpers.Helpers.StringsHelper.ToDoubleSafe(ClsDocRec.NumDoc) >= m_objErpBSO.Base.Series.ProximoNumero("M", ClsDocRec.Tipodoc, ClsDocRec.Serie, false) == true)
                                {
                                    m_objErpBSO.Base.Series.ActualizaNumerador("M", ClsDocRec.Tipodoc, ClsDocRec.Serie, Convert.ToInt32(double.Parse(ClsDocRec.NumDoc)), ClsDocRec.DataDoc);
                                }
                            }
                        }

                        // The project status changes only when the projects licence is active, the
                        // document names a project and the caller did not pass an edited document.
                        if (m_objErpBSO.Projectos.Licenca.Projectos.Base)
                        {
                            if (Strings.Len(ClsDocRec.IDObra) > 0 & EditaPendente == false)
                            {
                                m_objErpBSO.Projectos.Projectos.TransitaEstadoId(ClsDocRec.IDObra, "M", ClsDocRec.Tipodoc, ClsDocRec.Serie, m_objErpBSO.DSO.Plat.Utils.FStr(ClsDocRec.NumDoc));
                            }
                        }
                    }
                    else
                    {
                        // Thrown inside the try, so the catch still rolls back and restores edit
                        // mode before deciding, through VerificaErroLock, whether to rethrow or
                        // retry.
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSRecambios.Actualiza", StrErro);
                    }


                    // Commit comes before DepoisDeGravar, so its handlers see stored data. An
                    // exception from that event reaches the catch with EmTrans false, and no
                    // rollback is attempted.
                    m_objErpBSO.TerminaTransaccao();
                    EmTrans = false;

                    using (Primavera.Extensibility.BusinessEntities.ExtensibilityService.ExtensibilityResult result = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", new dynamic[] { ClsDocRec, strAvisos}))
                    {
                        if (result.IsSuccess())
                        {
                            strAvisos = result.Result?.strAvisos;
                        }
                    }
                }
                catch
                {
                    // The rollback undoes both the new writes and the removal of the previous
                    // version.
                    if (EmTrans == true)
                    {
                        m_objErpBSO.DesfazTransaccao();
                    }

                    // Edit mode is restored so that a retry, or the caller after a rethrow, treats
                    // the document as an existing one again.
                    if (EditaNovaVersao)
                    {
                        ClsDocRec.EmModoEdicao = true;
                        EditaNovaVersao = false;
                    }

                    // A lock error restarts the loop from the top, repeating PreencheDadosCBL and
                    // AntesDeGravar. Any other error is rethrown unchanged. The loop keeps no
                    // retry counter.
                    if (m_objErpBSO.VerificaErroLock() == false)
                    {
                        throw;
                    }
                    else
                    {
                        continue;
                    }
                }
                // Reached only when the try completes without an exception.
                break;
            }

        }

        /// <summary>
        /// Applies one saved line to its original pending item. A line with ValorPend zero removes
        /// the item; otherwise the stored ValorPendente is reduced by the line's ValorRecMoedaOrig.
        /// Example: stored 100 and received 30 leave 70. After that, credit totals are adjusted
        /// when the document type, account type and state manage a credit limit.
        /// </summary>
        private void ActualizaValorPendente(CctBE100.CctBELinhaRecambio clsLinhaRec, double CambioLiq, bool MoedaUEMLiq, string Moeda)
        {

            string StrErro = "";
            double Valor = 0;

            if (Valida(clsLinhaRec, StrErro) == true)
            {
                // An exact comparison of a double. ValorPend set by CalculaValoresARecambiar is
                // already rounded, so a full settlement made there gives exactly zero.
                if (clsLinhaRec.ValorPend == 0)
                {
                    m_objErpBSO.PagamentosRecebimentos.Pendentes.RemovePendente(clsLinhaRec.FilialOrig, clsLinhaRec.ModuloOrig, clsLinhaRec.TipoDocOrig, clsLinhaRec.SerieOrig, clsLinhaRec.NumDocOrigInt, clsLinhaRec.Estado, clsLinhaRec.NumTransferencia, clsLinhaRec.NumPrestacao);
                }
                else
                {
                    // The current ValorPendente is read from storage, not from the line. Several
                    // lines against the same item therefore reduce it cumulatively.
                    Valor = m_objErpBSO.DSO.Plat.Utils.FDbl(m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorAtributo(clsLinhaRec.ModuloOrig, clsLinhaRec.TipoDocOrig, clsLinhaRec.NumDocOrigInt, clsLinhaRec.NumPrestacao, clsLinhaRec.SerieOrig, clsLinhaRec.FilialOrig, clsLinhaRec.Estado, clsLinhaRec.NumTransferencia, "ValorPendente")) - clsLinhaRec.ValorRecMoedaOrig;
                    m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaValorPendente(clsLinhaRec.FilialOrig, clsLinhaRec.ModuloOrig, clsLinhaRec.TipoDocOrig, clsLinhaRec.SerieOrig, clsLinhaRec.NumDocOrigInt, clsLinhaRec.Estado, clsLinhaRec.NumTransferencia, clsLinhaRec.NumPrestacao, Valor);
                }

                if (FuncoesComunsBS.Documentos.daGereLimiteCredito("M", clsLinhaRec.TipoDocOrig, clsLinhaRec.TipoConta, clsLinhaRec.Estado))
                {
                    // Entities of nature C have the received value added to their debit total, and
                    // all other entities have it subtracted. Remove applies the opposite signs.
                    if (FuncoesComunsBS.Entidades.DaNaturezaEntidade(clsLinhaRec.TipoEntidade, clsLinhaRec.Entidade) == "C")
                    {
                        double totalDeb = clsLinhaRec.ValorRecMoedaOrig;
                        // The value is passed by ref, so the callee may change it; the local copy
                        // is discarded afterwards.
                        FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(clsLinhaRec.TipoEntidade, clsLinhaRec.Entidade, ref totalDeb, clsLinhaRec.CambioDocOrig, clsLinhaRec.CambioMBaseDocOrig, clsLinhaRec.CambioMAltDocOrig, false, false);
                    }

                    else
                    {
                        double totalDeb = -1 * clsLinhaRec.ValorRecMoedaOrig;
                        FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(clsLinhaRec.TipoEntidade, clsLinhaRec.Entidade, ref totalDeb, clsLinhaRec.CambioDocOrig, clsLinhaRec.CambioMBaseDocOrig, clsLinhaRec.CambioMAltDocOrig, false, false);
                    }
                }
            }
            else
            {
                // Raised with error code 3000 and an empty source name; StrErro supplies the
                // message.
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "", StrErro);
            }
        }

        private bool Valida(CctBE100.CctBELinhaRecambio clsLinhaRec, string StrErro)
        {

            bool result = default(bool);
            CctBE100.CctBELinhaRecambio Ligacao = null;
            result = true;

            Ligacao = null;

            return result;
        }

        /// <summary>
        /// Forwards to the data layer's lock reader, passing the key in the same order: TipoDoc,
        /// Numdoc, Filial, Serie.
        /// </summary>
        public object DaValorAtributoLock(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.DaValorAtributoLock(TipoDoc, Numdoc, Filial, Serie, Atributo);
        }

        public StdBE100.StdBECampos DaValorAtributosLock(string TipoDoc, int Numdoc, string Filial, string Serie, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.DaValorAtributosLock(TipoDoc, Numdoc, Filial, Serie, Atributos);
        }

        /// <summary>
        /// Collects every failure message instead of stopping at the first, except for a blocked
        /// period, which returns at once. Checks run in this order: duplicate number for new
        /// documents, a set date, an open period, then the line checks and the new-pending checks.
        /// Because of &amp;&amp;, once result is false the later line and pending checks are
        /// skipped and add no messages.
        /// </summary>
        public bool ValidaActualizacao(CctBE100.CctBEDocumentoRecambio ClsDocRec, ref string StrErro)
        {
            bool result = default(bool);

            result = true;

            if (ClsDocRec.EmModoEdicao == false)
            {
                // double.Parse throws FormatException for a non-numeric NumDoc before Existe is
                // consulted.
                if (m_objErpBSO.DSO.Plat.Utils.FBool(Existe(ClsDocRec.Filial, ClsDocRec.Tipodoc, ClsDocRec.Serie, Convert.ToInt32(double.Parse(ClsDocRec.NumDoc)))))
                {
                    result = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9810, "GCP"), new dynamic[] { ClsDocRec.Tipodoc + ClsDocRec.NumDoc}) + Constants.vbNewLine;
                }
            }

            // FromOADate(0) is the OLE Automation zero date, which this code uses as the empty
            // date value throughout.
            if (ClsDocRec.DataDoc == System.DateTime.FromOADate(0))
            {
                result = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9642, "GCP") + Constants.vbNewLine;
            }

            // The period is tested only when there is a document type and a real date, and a
            // blocked period returns immediately.
            if (Strings.Len(ClsDocRec.Tipodoc) > 0 && ClsDocRec.DataDoc > System.DateTime.FromOADate(0))
            {
                if ((m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.PeriodoBloqueado(ClsDocRec.Tipodoc, ClsDocRec.DataDoc)))
                {
                    result = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9065, "GCP") + Constants.vbNewLine + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2826, "GCP");
                    return result;
                }
            }

            result = result && ValidaActualizacaoLinhas(ClsDocRec, ref StrErro);

            return result && ValidaActualizacaoNovosPendentes(ClsDocRec, ref StrErro);

        }

        /// <summary>
        /// Only new documents are checked; in edit mode every line passes. Each line's original
        /// pending item must exist. For lines of the current branch, its entity, currency, account
        /// type and total must also match. Lines of other branches only need the pending item to
        /// exist.
        /// </summary>
        private bool ValidaActualizacaoLinhas(CctBE100.CctBEDocumentoRecambio ClsDocRec, ref string StrErro)
        {

            bool result = default(bool);
            CctBE100.CctBEPendente ClsPendente = null;
            string StrLocal = "";
            int Decimais = 0;
            double TotalRecebido = 0;


            result = true;

            foreach (CctBE100.CctBELinhaRecambio LinhaRec in ClsDocRec.LinhasRecambio)
            {

                // StrLocal describes the original document by type, number and branch, and is
                // inserted into every message for this line.
                StrLocal = m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(237, "GCP") + LinhaRec.TipoDocOrig + LinhaRec.NumDocOrig + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9827, "GCP") + LinhaRec.FilialOrig;

                if (ClsDocRec.EmModoEdicao == false)
                {
                    // Existence is checked by branch, module, type, serie, number, instalment and
                    // transfer.
                    if ((m_objErpBSO.PagamentosRecebimentos.Pendentes.Existe(LinhaRec.FilialOrig, LinhaRec.ModuloOrig, LinhaRec.TipoDocOrig, LinhaRec.SerieOrig, LinhaRec.NumDocOrigInt, LinhaRec.NumPrestacao, LinhaRec.NumTransferencia)))
                    {
                        // string.Compare without a flag is case-sensitive, so the branch codes
                        // must match exactly. The field checks below pass true to ignore case.
                        if (string.Compare(m_objErpBSO.Base.Filiais.CodigoFilial, LinhaRec.FilialOrig) == 0)
                        {
                            ClsPendente = m_objErpBSO.PagamentosRecebimentos.Pendentes.Edita(LinhaRec.FilialOrig, LinhaRec.ModuloOrig, LinhaRec.TipoDocOrig, LinhaRec.SerieOrig, LinhaRec.NumDocOrigInt, LinhaRec.NumPrestacao, LinhaRec.NumTransferencia);
                            // The pending item is passed through ActualizaSinalValoresPendente
                            // before its fields are compared.
                            FuncoesComunsBS.Utils.ActualizaSinalValoresPendente(ClsPendente);
                            // The pending item is compared with the document's entity, not the
                            // line's.
                            if (string.Compare(ClsDocRec.Entidade, ClsPendente.Entidade, true) != 0)
                            {
                                result = false;
                                StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9655, "GCP"), new dynamic[] { StrLocal}) + Constants.vbNewLine;
                            }
                            if (string.Compare(ClsPendente.Moeda, LinhaRec.MoedaDocOrig, true) != 0)
                            {
                                result = false;
                                StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9658, "GCP"), new dynamic[] { StrLocal}) + Constants.vbNewLine;
                            }
                            if (string.Compare(ClsPendente.TipoConta, LinhaRec.TipoConta, true) != 0)
                            {
                                result = false;
                                StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9661, "GCP"), new dynamic[] { StrLocal}) + Constants.vbNewLine;
                            }

                            Decimais = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Moedas.DaValorAtributo(ClsDocRec.Moeda, "DecArredonda"));
                            TotalRecebido = ClsPendente.ValorTotal;
                            // Both sides are rounded to 8 decimals so floating-point noise does
                            // not fail the comparison. The line's ValorOrig must equal the pending
                            // item's full ValorTotal, not its outstanding value.
                            if (PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(TotalRecebido, ((short)(8)))!= PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(LinhaRec.ValorOrig, 8))
                            {
                                result = false;
                                StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9666, "GCP"), new dynamic[] { TotalRecebido, StrLocal}) + Constants.vbNewLine;
                            }
                        }
                    }
                    else
                    {
                        // A missing original pending item is an error for lines of any branch.
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9650, "GCP"), new dynamic[] { StrLocal}) + Constants.vbNewLine;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Forwards to the data layer. ValidaActualizacao uses it to reject a duplicate number for
        /// a new document.
        /// </summary>
        public bool Existe(string Filial, string TipoDoc, string strSerie, int Numdoc)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.Existe(Filial, TipoDoc, strSerie, Numdoc);
        }

        public bool ExisteRecambio(string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, string TipoEntidade, int NumPrestacao = 0)
        {
            // NumPrestacao 0 means no instalment was given and selects the overload without it.
            // PendenteGeradoComRecambio follows the same rule.
            if ((NumPrestacao == 0))
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.ExisteRecambio(Filial, Modulo, TipoDoc, strSerie, Numdoc, TipoEntidade);
            }
            else
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.ExisteRecambio(Filial, Modulo, TipoDoc, strSerie, Numdoc, TipoEntidade, NumPrestacao);
            }
        }

        public bool PendenteGeradoComRecambio(string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, string TipoEntidade, int NumPrestacao = 0)
        {
            if ((NumPrestacao == 0))
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.PendenteGeradoComRecambio(Filial, Modulo, TipoDoc, strSerie, Numdoc, TipoEntidade);
            }
            else
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.PendenteGeradoComRecambio(Filial, Modulo, TipoDoc, strSerie, Numdoc, TipoEntidade, NumPrestacao);
            }
        }

        /// <summary>
        /// Fires AntesDeEditar and DepoisDeEditar around the data-layer load, and their results are
        /// not read. Remove calls this method, so both events also fire during a removal.
        /// </summary>
        public CctBE100.CctBEDocumentoRecambio Edita(string Filial, string TipoDoc, string strSerie, int Numdoc)
        {
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeEditar", new dynamic[] { Filial, TipoDoc, strSerie, Numdoc});
            CctBE100.CctBEDocumentoRecambio retDocRec = m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.Edita(Filial, TipoDoc, strSerie, Numdoc);
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeEditar", new dynamic[] { Filial, TipoDoc, strSerie, Numdoc});
            return retDocRec;
        }

        /// <summary>
        /// Deletes a document in one transaction, with the same lock-retry loop as Actualiza. It
        /// removes the linked treasury and accounting documents and deletes the pending items the
        /// document generated, together with their history. Each line's received value goes back to
        /// the original pending item, or that item is rebuilt from history. Credit totals are
        /// reversed, and the header is deleted last. Actualiza calls this when saving an edited
        /// document, so AntesDeAnular and DepoisDeAnular fire then too.
        /// </summary>
        public void Remove(string Filial, string TipoDoc, string strSerie, int Numdoc)
        {

            string StrErro = "";
            bool EmTrans = false;
            CctBE100.CctBEDocumentoRecambio ClsDocRec = null;
            CctBE100.CctBEPendente ClsPendente = null;
            CctBE100.CctBEHistorico ClsHistorico = null;
            StdBE100.StdBECampos ClsFC = null;
            while (true)
            {
                try
                {
                    // Fired before the transaction opens, so a lock retry fires it again.
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnular", new dynamic[] { Filial, TipoDoc, strSerie, Numdoc});
                    m_objErpBSO.IniciaTransaccao();
                    EmTrans = true;

                    // Validation here checks only whether the stored history date falls in a
                    // blocked period.
                    if (ValidaRemocao(Filial, TipoDoc, strSerie, Numdoc, ref StrErro) == true)
                    {

                        // The locks are taken after loading because their keys, the entity and the
                        // serie, are read from the loaded document.
                        ClsDocRec = Edita(Filial, TipoDoc, strSerie, Numdoc);

                        BloqueiaRegistos(ClsDocRec);

                        // A treasury document linked to this recambio ID under module M is removed
                        // when one exists.
                        TesBE100.TesBEDocumentoTesouraria objDocTes = m_objErpBSO.Tesouraria.Documentos.EditaIDOriginal(ClsDocRec.ID, "M");
                        if (objDocTes != null)
                        {
                            m_objErpBSO.Tesouraria.Documentos.Remove(objDocTes.Filial, objDocTes.Tipodoc, objDocTes.Serie, objDocTes.NumDoc);
                        }

                        if ((!string.IsNullOrEmpty(ClsDocRec.IDCabecMovCbl)))
                        {
                            // The accounting document is removed by ID only when one is linked.
                            m_objErpBSO.Contabilidade.Documentos.RemoveID(ClsDocRec.IDCabecMovCbl);
                        }


                        // Generated pending items are deleted before the lines are reversed.
                        foreach (CctBE100.CctBEPendente ClsPendente_foreach in ClsDocRec.PendentesGerar)
                        {
                            ClsPendente = ClsPendente_foreach;
                            // Generated items are identified by this recambio's branch, type, the
                            // serie parameter and number, together with the item's own key. Its
                            // history row is then removed by the ID the item carries.
                            m_objErpBSO.PagamentosRecebimentos.Pendentes.RemovePendenteGerado(ClsDocRec.Filial, ClsDocRec.Tipodoc, strSerie, Convert.ToInt32(double.Parse(ClsDocRec.NumDoc)), ClsPendente.Filial, ClsPendente.Modulo, ClsPendente.Tipodoc, ClsPendente.Serie, ClsPendente.NumDocInt, ClsPendente.Estado, ClsPendente.NumTransferencia, ClsPendente.NumPrestacao);
                            m_objErpBSO.PagamentosRecebimentos.Historico.RemoveID(ClsPendente.IDHistorico);
                            ClsPendente = null;
                        }

                        foreach (CctBE100.CctBELinhaRecambio ClsLinha_foreach in ClsDocRec.LinhasRecambio)
                        {
                            ClsPendente = new CctBE100.CctBEPendente();
                            // If the original pending item still exists, its outstanding value
                            // grows by what this line received. Example: pending 70 and line
                            // received 30 restore 100.
                            if ((m_objErpBSO.PagamentosRecebimentos.Pendentes.Existe(ClsLinha_foreach.FilialOrig, ClsLinha_foreach.ModuloOrig, ClsLinha_foreach.TipoDocOrig, ClsLinha_foreach.SerieOrig, ClsLinha_foreach.NumDocOrigInt, ClsLinha_foreach.NumPrestacao, ClsLinha_foreach.NumTransferencia)))
                            {
                                ClsPendente = m_objErpBSO.PagamentosRecebimentos.Pendentes.Edita(ClsLinha_foreach.FilialOrig, ClsLinha_foreach.ModuloOrig, ClsLinha_foreach.TipoDocOrig, ClsLinha_foreach.SerieOrig, ClsLinha_foreach.NumDocOrigInt, ClsLinha_foreach.NumPrestacao, ClsLinha_foreach.NumTransferencia);
                                m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaValorPendente(ClsLinha_foreach.FilialOrig, ClsLinha_foreach.ModuloOrig, ClsLinha_foreach.TipoDocOrig, ClsLinha_foreach.SerieOrig, ClsLinha_foreach.NumDocOrigInt, ClsLinha_foreach.Estado, ClsLinha_foreach.NumTransferencia, ClsLinha_foreach.NumPrestacao, ClsPendente.ValorPendente + ClsLinha_foreach.ValorRecMoedaOrig);
                            }
                            else
                            {
                                // When the item was removed on full settlement, it is rebuilt from
                                // the original document's history. ValorPendente is set to the
                                // line's received value minus the document's exchange and rounding
                                // differences.
                                ClsPendente = new CctBE100.CctBEPendente();
                                ClsHistorico = m_objErpBSO.PagamentosRecebimentos.Historico.Edita(ClsLinha_foreach.FilialOrig, ClsLinha_foreach.ModuloOrig, ClsLinha_foreach.TipoDocOrig, ClsLinha_foreach.SerieOrig, ClsLinha_foreach.NumDocOrigInt, ClsLinha_foreach.NumPrestacao, ClsLinha_foreach.NumTransferencia);

                                PreenchePendenteHistorico(ClsHistorico, ClsPendente);
                                // The state comes from the line because PreenchePendenteHistorico
                                // does not set it.
                                ClsPendente.Estado = ClsLinha_foreach.Estado;
                                ClsPendente.IDHistorico = ClsHistorico.ID;

                                if (ClsLinha_foreach.TipoEntidade == "C" || ClsLinha_foreach.TipoEntidade == "D") {
                                    ClsPendente.ValorPendente = ClsLinha_foreach.ValorRecMoedaOrig - (ClsDocRec.DifCambio + ClsDocRec.DifArredondamento);
                                } else {
                                    ClsPendente.ValorPendente = ClsLinha_foreach.ValorRecMoedaOrig -(ClsDocRec.DifCambio + ClsDocRec.DifArredondamento);
                                }

                                // When the history gave no TipoLancamento, the series attribute
                                // for the rebuilt item's module, type and serie supplies one.
                                if (Strings.Len(ClsPendente.TipoLancamento) == 0)
                                {
                                    ClsPendente.TipoLancamento = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Series.DaValorAtributo(ClsPendente.Modulo, ClsPendente.Tipodoc, ClsPendente.Serie, "TipoLancamento"));
                                }
                                // Saved directly through the data layer, whereas Actualiza saves
                                // new pending items through the business service.
                                m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.Actualiza(ClsPendente);

                                // These four history fields are written onto the title by an
                                // attribute update after the pending item is saved. Null values
                                // become empty strings.
                                ClsFC = new StdBE100.StdBECampos();
                                ClsFC.Insere(FuncoesComunsBS.Utils.DaCampoAActualizar("Avalista", ClsHistorico.Avalista ?? "", StdBE100.StdBETipos.EnumTipoCampo.cmpString));
                                ClsFC.Insere(FuncoesComunsBS.Utils.DaCampoAActualizar("NumContribAvalista", ClsHistorico.NumContribuinteAvalista ?? "", StdBE100.StdBETipos.EnumTipoCampo.cmpString));
                                ClsFC.Insere(FuncoesComunsBS.Utils.DaCampoAActualizar("Nib", ClsHistorico.NIB ?? "", StdBE100.StdBETipos.EnumTipoCampo.cmpString));
                                ClsFC.Insere(FuncoesComunsBS.Utils.DaCampoAActualizar("NumAceite", ClsHistorico.NumAceite ?? "", StdBE100.StdBETipos.EnumTipoCampo.cmpString));

                                m_objErpBSO.PagamentosRecebimentos.Titulos.ActualizaValorAtributos(ClsPendente.Modulo, ClsPendente.TipoEntidade, ClsPendente.Tipodoc, ClsPendente.NumDocInt, ClsPendente.NumPrestacao, ClsPendente.Serie, ClsPendente.Filial, ClsPendente.NumTransferencia, ClsFC);

                                ClsFC = null;
                                ClsHistorico = null;
                            }

                            // Credit totals are reversed with signs opposite to
                            // ActualizaValorPendente: nature C subtracts the received value, and
                            // every other nature adds it.
                            if ((FuncoesComunsBS.Documentos.daGereLimiteCredito(ClsLinha_foreach.ModuloOrig, ClsLinha_foreach.TipoDocOrig, ClsLinha_foreach.TipoConta, ClsLinha_foreach.Estado)))
                            {
                                if ((FuncoesComunsBS.Entidades.DaNaturezaEntidade(ClsLinha_foreach.TipoEntidade, ClsLinha_foreach.Entidade) == "C"))
                                {
                                    double totalDeb = -1 * ClsLinha_foreach.ValorRecMoedaOrig;
                                    FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(ClsLinha_foreach.TipoEntidade, ClsLinha_foreach.Entidade, ref totalDeb, ClsLinha_foreach.CambioDocOrig, ClsLinha_foreach.CambioMBaseDocOrig, ClsLinha_foreach.CambioMAltDocOrig, false, false);
                                }

                                else
                                {
                                    double totalDeb = ClsLinha_foreach.ValorRecMoedaOrig;
                                    FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(ClsLinha_foreach.TipoEntidade, ClsLinha_foreach.Entidade, ref totalDeb, ClsLinha_foreach.CambioDocOrig, ClsLinha_foreach.CambioMBaseDocOrig, ClsLinha_foreach.CambioMAltDocOrig, false, false);
                                }
                            }

                            ClsPendente = null;

                        }
                        // The header is removed only after all its lines have been reversed, and
                        // with it its history records, one per aggregated group.
                        m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.Remove(Filial, TipoDoc, strSerie, Numdoc);
                        m_objErpBSO.PagamentosRecebimentos.Historico.RemoveDocsGerados(ClsDocRec.ID);
                        // Records the removal of the header ID under the CabLiq key with the
                        // branch service.
                        m_objErpBSO.Base.Filiais.RegistaRemocao("CabLiq", ClsDocRec.ID);
                    }
                    else
                    {
                        // A failed validation rolls back through the catch block like any other
                        // error.
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "", StrErro);
                    }

                    m_objErpBSO.TerminaTransaccao();

                    EmTrans = false;
                    // DepoisDeAnular fires only after a successful commit.
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnular", new dynamic[] { Filial, TipoDoc, strSerie, Numdoc});
                    ClsDocRec = null;
                }
                catch
                {

                    if (EmTrans == true)
                    {
                        m_objErpBSO.DesfazTransaccao();
                    }
                    // Same retry rule as Actualiza. On any other error the local references are
                    // cleared before rethrowing.
                    if (m_objErpBSO.VerificaErroLock() == false)
                    {
                        ClsDocRec = null;
                        ClsPendente = null;
                        ClsHistorico = null;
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
        /// Returns false only when the history date of the document's first group falls in a
        /// blocked period. A zero date skips the period check and passes.
        /// </summary>
        public bool ValidaRemocao(string Filial, string TipoDoc, string strSerie, int Numdoc, ref string StrErro)
        {

            bool result = default(bool);
            System.DateTime DataMovimento = System.DateTime.FromOADate(0);

            result = true;

            // Reads the date from the history of the document itself (module "M", transfer 1 of
            // its first aggregated group, instalment 1).
            DataMovimento = m_objErpBSO.DSO.Plat.Utils.FData(m_objErpBSO.PagamentosRecebimentos.Historico.DaValorAtributo(TipoDoc, "M", strSerie, Filial, Numdoc, 1, 1, "DataDoc"));

            if ((!Information.IsDBNull(DataMovimento)))
            {
                if (Strings.Len(TipoDoc) > 0 && DataMovimento > System.DateTime.FromOADate(0))
                {
                    if ((m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.PeriodoBloqueado(TipoDoc, DataMovimento)))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9065, "GCP") + Constants.vbNewLine + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2826, "GCP");
                        return result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Preenche chooses what to fill. A single MOEDA, TIPODOCUMENTO or ENTIDADE value fills
        /// just that part. Any other value fills the document type, then the entity, then the
        /// currency if the entity gave one, and otherwise clears the rates. The value -1 is
        /// replaced by MOEDA + ENTIDADE before the switch, and the new value is returned to the
        /// caller through ref.
        /// </summary>
        public CctBE100.CctBEDocumentoRecambio PreencheDadosRelacionados(CctBE100.CctBEDocumentoRecambio ClsDocRec, ref int Preenche)
        {

            if ((Preenche == -1))
            {
                Preenche = ((int)BasBE100.BasBETiposGcp.PreencheRelacaoCCT.MOEDA + (int)BasBE100.BasBETiposGcp.PreencheRelacaoCCT.ENTIDADE);
            }
            switch (Preenche)
            {
                case (int)(BasBE100.BasBETiposGcp.PreencheRelacaoCCT.MOEDA):
                    PreencheDadosMoeda(ClsDocRec);
                    break;
                case (int)(BasBE100.BasBETiposGcp.PreencheRelacaoCCT.TIPODOCUMENTO):
                    PreencheDadosTipoDoc(ClsDocRec);
                    break;
                case (int)(BasBE100.BasBETiposGcp.PreencheRelacaoCCT.ENTIDADE):
                    PreencheDadosEntidade(ClsDocRec);
                    break;
                default:
                    PreencheDadosTipoDoc(ClsDocRec);
                    PreencheDadosEntidade(ClsDocRec);
                    // Order matters here: PreencheDadosEntidade sets Moeda from the entity, so
                    // this length test sees the entity's currency. PreencheDadosTipoDoc runs
                    // first, so DataDoc is already set when the rates are read.
                    if (Strings.Len(ClsDocRec.Moeda) != 0)
                    {
                        PreencheDadosMoeda(ClsDocRec);
                    }
                    else
                    {
                        LimpaDadosMoeda(ClsDocRec);
                    }
                    break;
            }

            return ClsDocRec;
        }

        /// <summary>
        /// Overload that fills with the default Preenche of -1.
        /// </summary>
        public CctBE100.CctBEDocumentoRecambio PreencheDadosRelacionados(CctBE100.CctBEDocumentoRecambio ClsDocRec)
        {
            int Preenche = -1;

            return PreencheDadosRelacionados(ClsDocRec, ref Preenche);
        }

        private CctBE100.CctBEDocumentoRecambio PreencheDadosEntidade(CctBE100.CctBEDocumentoRecambio ClsDocRec)
        {

            CctBE100.CctBEDocumentoRecambio result = null;
            dynamic Entidade = null;

            if (Strings.Len(ClsDocRec.Entidade) == 0)
            {
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSRecambios.PreencheDadosCliente", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9683, "GCP"));
            }
            switch (ClsDocRec.TipoEntidade)
            {
                case "C":
                    Entidade = m_objErpBSO.Base.Clientes.Edita(ClsDocRec.Entidade);
                    break;
                case "F":
                    Entidade = m_objErpBSO.Base.Fornecedores.Edita(ClsDocRec.Entidade);
                    break;
                case "D":
                case "R":
                case "I":
                    Entidade = m_objErpBSO.Base.OutrosTerceiros.Edita(ClsDocRec.Entidade);
                    break;
                default:
                    Entidade = m_objErpBSO.Base.Clientes.Edita(ClsDocRec.Entidade);
                    break;
            }
            ClsDocRec.Moeda = Convert.ToString(Convert.ToString(Entidade.Moeda));
            ClsDocRec.ModoPag = Convert.ToString(Convert.ToString(Entidade.ModoPag));

            result = ClsDocRec;

            Entidade = null;

            return result;
        }

        /// <summary>
        /// Prepares a new document. It requires Tipodoc and TipoEntidade, then sets the current
        /// branch, today's date, the current time, the default serie when none is given, the
        /// account type and the next series number. Filial, DataDoc and NumDoc are overwritten even
        /// if already set.
        /// </summary>
        private CctBE100.CctBEDocumentoRecambio PreencheDadosTipoDoc(CctBE100.CctBEDocumentoRecambio ClsDocRec)
        {

            if (Strings.Len(ClsDocRec.Tipodoc) == 0)
            {
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSRecambios.PreencheDadosTipoDoc", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9058, "GCP"));
            }
            if (Strings.Len(ClsDocRec.TipoEntidade) == 0)
            {
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSRecambios.PreencheDadosTipoDoc", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9685, "GCP"));
            }
            ClsDocRec.Filial = m_objErpBSO.Base.Filiais.CodigoFilial;
            ClsDocRec.DataDoc = System.DateTime.Today;
            ClsDocRec.DataUltimaActualizacao = System.DateTime.Now;
            if (Strings.Len(ClsDocRec.Serie) == 0)
            {
                ClsDocRec.Serie = m_objErpBSO.Base.Series.DaSerieDefeito("M", ClsDocRec.Tipodoc);
            }

            // The account type comes from the TabCCorrentes entry for the document type and entity
            // type.
            ClsDocRec.TipoConta = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaConta(ClsDocRec.Tipodoc, ClsDocRec.TipoEntidade);

            // Actualiza draws a number again when the series has NumeracaoAutomatica set, so this
            // number can still change at save time.
            ClsDocRec.NumDoc = Convert.ToString(m_objErpBSO.Base.Series.ProximoNumero("M", ClsDocRec.Tipodoc, ClsDocRec.Serie, true));

            return ClsDocRec;
        }

        /// <summary>
        /// Cambio takes the currency's stored buy rate. The base and alternative currency rates are
        /// buy rates for DataDoc, so DataDoc must be set before this runs. An empty Moeda throws
        /// error 3000.
        /// </summary>
        private CctBE100.CctBEDocumentoRecambio PreencheDadosMoeda(CctBE100.CctBEDocumentoRecambio ClsDocRec)
        {

            CctBE100.CctBEDocumentoRecambio result = null;
            BasBE100.BasBEMoeda Moed = null;

            if (Strings.Len(ClsDocRec.Moeda) == 0)
            {
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSRecambios.PreencheDadosMoeda", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9057, "GCP"));
            }
            Moed = m_objErpBSO.Base.Moedas.Edita(ClsDocRec.Moeda);
            ClsDocRec.Cambio = Moed.Compra;
            ClsDocRec.CambioMAlt = m_objErpBSO.Base.FuncoesGlobais.PreencheCambioMAlternativa(m_objErpBSO.Base.Moedas.DaCambioCompra(m_objErpBSO.Contexto.MoedaAlternativa, ClsDocRec.DataDoc));
            ClsDocRec.CambioMBase = m_objErpBSO.Base.FuncoesGlobais.PreencheCambioMBase(m_objErpBSO.Base.Moedas.DaCambioCompra(m_objErpBSO.Contexto.MoedaBase, ClsDocRec.DataDoc));
            ClsDocRec.CorreccaoMonetaria = 0;
            ClsDocRec.MoedaDaUEM = Moed.PertenceUEM;

            result = ClsDocRec;

            Moed = null;

            return result;
        }

        /// <summary>
        /// Zeroes every rate field and clears MoedaDaUEM when no currency is known.
        /// </summary>
        private CctBE100.CctBEDocumentoRecambio LimpaDadosMoeda(CctBE100.CctBEDocumentoRecambio ClsDocRec)
        {

            ClsDocRec.Cambio = 0;
            ClsDocRec.CambioMAlt = 0;
            ClsDocRec.CambioMBase = 0;
            ClsDocRec.CorreccaoMonetaria = 0;
            ClsDocRec.MoedaDaUEM = false;

            return ClsDocRec;
        }

        /// <summary>
        /// Builds a line from the title identified by the arguments, gives it the document's date,
        /// adds it to the document and adds its rounded ValorRec to the document total. A
        /// ValorRecMLiq of zero means the title's full ValorTotal.
        /// </summary>
        public CctBE100.CctBEDocumentoRecambio AdicionaLinha(CctBE100.CctBEDocumentoRecambio ClsDocRec, string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, double ValorRecMLiq)
        {

            CctBE100.CctBEDocumentoRecambio result = null;
            CctBE100.CctBELinhaRecambio ClsLinhaTmp = null;
            CctBE100.CctBETitulo ClsTitulo = null;

            // The title is looked up using the document's entity type.
            ClsTitulo = m_objErpBSO.PagamentosRecebimentos.Titulos.Edita(Filial, TipoDoc, strSerie, Numdoc, ClsDocRec.TipoEntidade);
            ClsLinhaTmp = SugereRecambio(ClsTitulo, ClsDocRec.Tipodoc, ClsDocRec.TipoEntidade, ClsDocRec.Entidade, Modulo, ClsDocRec.Cambio, ClsDocRec.MoedaDaUEM, ClsDocRec.Moeda, ValorRecMLiq);
            ClsLinhaTmp.DataDoc = ClsDocRec.DataDoc;
            ClsDocRec.LinhasRecambio.Insere(ClsLinhaTmp);
            ClsDocRec.ValorRec = ClsLinhaTmp.ValorRec + ClsDocRec.ValorRec;

            result = ClsDocRec;

            ClsTitulo = null;
            ClsLinhaTmp = null;


            return result;
        }

        /// <summary>
        /// Copies the key, rates, account type, state, currency and bank account from the title.
        /// NumPrestacao is always 1, and ModuloOrig comes from the caller. A ValorRec of zero is
        /// replaced by the title's ValorTotal before the amounts are computed.
        /// </summary>
        private CctBE100.CctBELinhaRecambio SugereRecambio(CctBE100.CctBETitulo ClsTitulo, string TipoDoc, string TipoEntidade, string Entidade, string Modulo, double CambioMoeda, bool MoedaDaUEM, string Moeda, double ValorRec)
        {

            CctBE100.CctBELinhaRecambio result = null;
            CctBE100.CctBELinhaRecambio ClsLinhaTmp = null;
            double ValRec = 0;

            ClsLinhaTmp = new CctBE100.CctBELinhaRecambio();

            ClsLinhaTmp.FilialOrig = ClsTitulo.Filial;
            ClsLinhaTmp.SerieOrig = ClsTitulo.Serie;
            ClsLinhaTmp.NumDocOrig = ClsTitulo.NumDoc;
            ClsLinhaTmp.NumDocOrigInt = ClsTitulo.NumDocInt;
            ClsLinhaTmp.TipoDocOrig = ClsTitulo.Tipodoc;
            ClsLinhaTmp.CambioDocOrig = ClsTitulo.Cambio;
            ClsLinhaTmp.CambioMBaseDocOrig = ClsTitulo.CambioMBase;
            ClsLinhaTmp.CambioMAltDocOrig = ClsTitulo.CambioMAlt;
            ClsLinhaTmp.CorreccaoMonetaria = 0;
            ClsLinhaTmp.NumPrestacao = 1;
            ClsLinhaTmp.TipoConta = ClsTitulo.TipoConta;
            ClsLinhaTmp.Estado = ClsTitulo.Estado;
            ClsLinhaTmp.TipoEntidade = TipoEntidade;
            ClsLinhaTmp.Entidade = Entidade;
            // AdicionaLinha overwrites this with the document date.
            ClsLinhaTmp.DataDoc = ClsTitulo.DataDoc;
            ClsLinhaTmp.ModuloOrig = Modulo;
            ClsLinhaTmp.MoedaDocOrig = ClsTitulo.Moeda;
            ClsLinhaTmp.MoedaDaUEMDocOrig = ClsTitulo.MoedaDaUEM;
            ClsLinhaTmp.ContaBancosOrig = ClsTitulo.ContaBancaria;

            if (ValorRec == 0)
            {
                ValRec = ClsTitulo.ValorTotal;
            }
            else
            {
                ValRec = ValorRec;
            }

            CalculaValoresARecambiar(ClsTitulo, ClsLinhaTmp, CambioMoeda, MoedaDaUEM, Moeda, ValRec);

            result = ClsLinhaTmp;

            ClsLinhaTmp = null;

            return result;
        }

        /// <summary>
        /// Rounds with the document currency's DecArredonda, or with ArredValor when Moeda is
        /// empty, and derives the remaining pending value. Example with DecArredonda 2: title total
        /// 150, pending 100 and ValorRec 40.456 give ValorOrig 150, ValorRec 40.46 and ValorPend
        /// 59.54. ValorRecMoedaOrig keeps the unrounded 40.456, and that unrounded value is what
        /// ActualizaValorPendente later subtracts.
        /// </summary>
        private void CalculaValoresARecambiar(CctBE100.CctBETitulo ClsTitulo, CctBE100.CctBELinhaRecambio clsLinha, double CambioMoeda, bool MoedaDaUEM, string Moeda, double ValorRec)
        {
            STDPriAPIDivisas.MOEDASTipoArred TipoArred = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
            int Decimais = 0;
            double ValorPendente = 0;

            if (Strings.Len(Moeda) != 0)
            {

                TipoArred = UpgradeHelpers.Helpers.ReflectionHelper.GetPrimitiveValue<STDPriAPIDivisas.MOEDASTipoArred>(m_objErpBSO.Base.Moedas.DaValorAtributo(Moeda, "DecArredonda"));
            }
            // This is the title's outstanding amount, not its total, so receiving all of it gives
            // ValorPend 0.
            ValorPendente = ClsTitulo.ValorPendente;
            clsLinha.ValorOrig = ClsTitulo.ValorTotal;
            clsLinha.ValorRec = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(ValorRec, ((short)(TipoArred)));
            clsLinha.ValorPend = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(ValorPendente - clsLinha.ValorRec, ((short)(TipoArred)));

            if (Strings.Len(Moeda) != 0)
            {

                Decimais = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Moedas.DaValorAtributo(ClsTitulo.Moeda, "DecArredonda"));
            }
            clsLinha.ValorRecMoedaOrig = ValorRec;
        }

        /// <summary>
        /// Builds one history record for an aggregated group. The group total is stored negated in
        /// ValorTotal, and so are the document's exchange and rounding differences. The record is
        /// keyed by module M, the document's type, serie, branch and number, the group's
        /// NumTransferencia and instalment 1. Example: a group total of 17 gives ValorTotal -17.
        /// </summary>
        private void PreencheHistorico(CctBE100.CctBEDocumentoRecambio ClsDocRec, TLinhaAgregada LinhaAgregada, CctBE100.CctBEHistorico ClsHistorico)
        {

            // Follows the document's edit state, which Actualiza has already cleared when saving a
            // new version.
            ClsHistorico.EmModoEdicao = ClsDocRec.EmModoEdicao;
            ClsHistorico.Modulo = "M";
            ClsHistorico.IDDoc = ClsDocRec.ID;
            ClsHistorico.TipoEntidade = LinhaAgregada.TipoEntidade;
            ClsHistorico.Entidade = LinhaAgregada.Entidade;
            ClsHistorico.TipoConta = LinhaAgregada.TipoConta;
            ClsHistorico.ValorTotal = -1 * LinhaAgregada.TotalRecebido;
            ClsHistorico.NumTransferencia = LinhaAgregada.NumTransferencia;
            ClsHistorico.Tipodoc = ClsDocRec.Tipodoc;
            ClsHistorico.NumDoc = ClsDocRec.NumDoc;
            // double.Parse throws FormatException when NumDoc is not numeric.
            ClsHistorico.NumDocInt = Convert.ToInt32(double.Parse(ClsDocRec.NumDoc));
            ClsHistorico.DataDoc = ClsDocRec.DataDoc;
            // The document, statement and introduction dates all take DataDoc.
            ClsHistorico.DataExtracto = ClsDocRec.DataDoc;
            ClsHistorico.DataIntroducao = ClsDocRec.DataDoc;
            ClsHistorico.ValorDesconto = 0;
            ClsHistorico.ModoPag = ClsDocRec.ModoPag;
            ClsHistorico.Moeda = ClsDocRec.Moeda;
            ClsHistorico.Cambio = ClsDocRec.Cambio;
            ClsHistorico.CambioMBase = ClsDocRec.CambioMBase;
            ClsHistorico.CambioMAlt = ClsDocRec.CambioMAlt;
            ClsHistorico.CorreccaoMonetaria = ClsDocRec.CorreccaoMonetaria;
            ClsHistorico.DocImpresso = ClsDocRec.DocImpresso;

            ClsHistorico.NumPrestacao = 1;
            ClsHistorico.DifCambio = -1 * ClsDocRec.DifCambio;
            ClsHistorico.Filial = ClsDocRec.Filial;
            ClsHistorico.Serie = ClsDocRec.Serie;
            ClsHistorico.MoedaDaUEM = ClsDocRec.MoedaDaUEM;
            ClsHistorico.DifArredondamento = -1 * ClsDocRec.DifArredondamento;
            ClsHistorico.ContaBancaria = ClsDocRec.ContaBancaria;
            ClsHistorico.IDCabecMovCbl = ClsDocRec.IDCabecMovCbl;
            ClsHistorico.CBLDiario = ClsDocRec.CBLDiario;
            ClsHistorico.CBLNumDiario = ClsDocRec.CBLNumDiario;
            ClsHistorico.CBLAno = ClsDocRec.CBLAno;

            ClsHistorico.TaxaJuroAnual = ClsDocRec.TaxaJuroAnual;
            ClsHistorico.ComissaoCobranca = ClsDocRec.ComissaoCobranca;
            ClsHistorico.Plafond = ClsDocRec.Plafond;
            ClsHistorico.ComissaoCobrancaEmPercentagem = ClsDocRec.ComissaoCobrancaEmPercentagem;
            ClsHistorico.ImpostoSelo = ClsDocRec.ImpostoSelo;
            ClsHistorico.ImpostoSeloLivrancas = ClsDocRec.ImpostoSeloLivrancas;
            ClsHistorico.Portes = ClsDocRec.Portes;
            ClsHistorico.JurosPostecipados = ClsDocRec.JurosPostecipados;

            ClsHistorico.DataUltimaActualizacao = ClsDocRec.DataUltimaActualizacao;

            ClsHistorico.ContaAmortizacao = ClsDocRec.ContaAmortizacao;
            ClsHistorico.ValorAmortizacao = ClsDocRec.ValorAmortizacao;
            ClsHistorico.EfectuaRegularizacoes = ClsDocRec.EfectuaRegularizacoes;
            ClsHistorico.Posto = ClsDocRec.Posto;
            ClsHistorico.Utilizador = ClsDocRec.Utilizador;
            ClsHistorico.CBLEstado = ClsDocRec.CBLEstado;
            ClsHistorico.IDObra = ClsDocRec.IDObra;
            ClsHistorico.WBSItem = ClsDocRec.WBSItem;
            ClsHistorico.TipoLancamento = ClsDocRec.TipoLancamento;
        }

        /// <summary>
        /// Copies a generated pending item into a recambio line. The entity comes from the
        /// document. ValorOrig, ValorRecMoedaOrig and ValorPend all take the item's total, ValorRec
        /// is 0, and PendenteGerado marks the line as generated.
        /// </summary>
        private void PreenchePendente(CctBE100.CctBEPendente ClsPendente, CctBE100.CctBEDocumentoRecambio ClsDocRec, CctBE100.CctBELinhaRecambio clsLinha)
        {

            clsLinha.FilialOrig = ClsPendente.Filial;
            clsLinha.SerieOrig = ClsPendente.Serie;
            clsLinha.TipoDocOrig = ClsPendente.Tipodoc;
            clsLinha.NumDocOrig = ClsPendente.NumDoc;
            clsLinha.NumDocOrigInt = ClsPendente.NumDocInt;
            clsLinha.ModuloOrig = ClsPendente.Modulo;
            clsLinha.CambioDocOrig = ClsPendente.Cambio;
            clsLinha.CambioMBaseDocOrig = ClsPendente.CambioMBase;
            clsLinha.CambioMAltDocOrig = ClsPendente.CambioMAlt;
            clsLinha.CorreccaoMonetaria = 0;
            clsLinha.ContaBancosOrig = ClsPendente.ContaBancaria;
            clsLinha.MoedaDaUEMDocOrig = ClsPendente.MoedaDaUEM;
            clsLinha.MoedaDocOrig = ClsPendente.Moeda;
            clsLinha.DataDoc = ClsDocRec.DataDoc;
            clsLinha.TipoEntidade = ClsPendente.TipoEntidade;
            clsLinha.Entidade = ClsDocRec.Entidade;
            clsLinha.TipoConta = ClsPendente.TipoConta;
            clsLinha.Estado = ClsPendente.Estado;
            clsLinha.NumPrestacao = 1;
            clsLinha.ValorOrig = ClsPendente.ValorTotal;
            clsLinha.ValorRecMoedaOrig = ClsPendente.ValorTotal;
            clsLinha.ValorPend = ClsPendente.ValorTotal;
            clsLinha.ValorRec = 0;
            clsLinha.PendenteGerado = true;
            clsLinha.IDObra = ClsDocRec.IDObra;

        }

        /// <summary>
        /// Rebuilds a pending item from a history record. DataPrevTes takes DataVenc. ValorPendente
        /// and Estado are not set here; Remove assigns them after this call.
        /// </summary>
        private void PreenchePendenteHistorico(CctBE100.CctBEHistorico ClsHistorico, CctBE100.CctBEPendente ClsPendente)
        {

            ClsPendente.IDHistorico = ClsHistorico.ID;
            ClsPendente.Serie = ClsHistorico.Serie;
            ClsPendente.Tipodoc = ClsHistorico.Tipodoc;
            ClsPendente.Filial = ClsHistorico.Filial;
            ClsPendente.NumDoc = ClsHistorico.NumDoc;
            ClsPendente.NumDocInt = ClsHistorico.NumDocInt;
            ClsPendente.TipoEntidade = ClsHistorico.TipoEntidade;
            ClsPendente.Cambio = ClsHistorico.Cambio;
            ClsPendente.CambioMBase = ClsHistorico.CambioMBase;
            ClsPendente.CambioMAlt = ClsHistorico.CambioMAlt;
            ClsPendente.CodIva = ClsHistorico.CodIva;
            ClsPendente.CondPag = ClsHistorico.CondPag;
            ClsPendente.ContaBancaria = ClsHistorico.ContaBancaria;
            ClsPendente.DataIntroducao = ClsHistorico.DataIntroducao;
            ClsPendente.DataDoc = ClsHistorico.DataDoc;
            ClsPendente.DataVenc = ClsHistorico.DataVenc;
            ClsPendente.DataPrevTes = ClsHistorico.DataVenc;
            ClsPendente.Entidade = ClsHistorico.Entidade;
            ClsPendente.ModoPag = ClsHistorico.ModoPag;
            ClsPendente.Modulo = ClsHistorico.Modulo;
            ClsPendente.Moeda = ClsHistorico.Moeda;
            ClsPendente.MoedaDaUEM = ClsHistorico.MoedaDaUEM;
            ClsPendente.NumAvisosVenc = ClsHistorico.NumAvisosVenc;
            ClsPendente.NumPrestacao = ClsHistorico.NumPrestacao;
            ClsPendente.Observacoes = ClsHistorico.Observacoes;
            ClsPendente.RespCobranca = ClsHistorico.RespCobranca;
            ClsPendente.TipoConta = ClsHistorico.TipoConta;
            ClsPendente.Vendedor = ClsHistorico.Vendedor;
            ClsPendente.TotalIva = ClsHistorico.TotalIva;
            ClsPendente.ValorTotal = ClsHistorico.ValorTotal;
            ClsPendente.IDObra = ClsHistorico.IDObra;
            ClsPendente.EspacoFiscal = ClsHistorico.EspacoFiscal;
            ClsPendente.RegimeIvaReembolsos = ClsHistorico.RegimeIvaReembolsos;
            ClsPendente.TipoOperacao = ClsHistorico.TipoOperacao;

        }

        /// <summary>
        /// Queues a new pending item in PendentesGerar, which Actualiza stores later. Its type,
        /// account type and state come from the TabCCorrentes entry of the recambio type; the
        /// module is M and the instalment is 1. A Valor of zero takes the document's ValorRec, and
        /// an empty Serie takes the default serie for the generated type.
        /// </summary>
        public CctBE100.CctBEDocumentoRecambio AdicionaNovoPendente(CctBE100.CctBEDocumentoRecambio ClsDocRec, string Numdoc = "", System.DateTime DataDoc = default(System.DateTime), double Valor = 0, System.DateTime DataVencimento = default(System.DateTime), string Serie = "")
        {

            // default(DateTime) is mapped to the OLE zero date, the empty date used elsewhere in
            // this class.
            if (DataDoc ==default)
            {
                DataDoc = System.DateTime.FromOADate(0);
            }
            if (DataVencimento == default)
            {
                DataVencimento = System.DateTime.FromOADate(0);
            }

            CctBE100.CctBEPendente ClsPendente = null;
            CctBE100.CctBETabCCorrentes ClsCCorr = null;
            StdBE100.StdBECampos ClsCamp = null;
            ClsPendente = new CctBE100.CctBEPendente();
            ClsCCorr = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.Edita(ClsDocRec.Tipodoc);
            // The pending item's type is the DocumentoAGerar of the recambio type, not the
            // recambio type itself.
            ClsPendente.Tipodoc = ClsCCorr.DocumentoAGerar;
            ClsPendente.Modulo = "M";

            if (ClsPendente.NumDoc == "")
            {
                ClsPendente.NumDoc = Numdoc;
            }

            // A non-numeric Numdoc, including the empty default, throws a plain Exception here.
            if (!Information.IsNumeric(Numdoc))
            {
                throw new Exception();
            }
            ClsPendente.NumDocInt = Convert.ToInt32(double.Parse(Numdoc));

            if (Serie == "")
            {
                ClsPendente.Serie = m_objErpBSO.Base.Series.DaSerieDefeito("M", ClsPendente.Tipodoc);
            }
            else
            {
                ClsPendente.Serie = Serie;
            }
            ClsPendente.Filial = ClsDocRec.Filial;
            ClsPendente.NumPrestacao = 1;
            ClsPendente.TipoConta = ClsCCorr.TipoConta;
            ClsPendente.Estado = ClsCCorr.Estado;
            ClsPendente.TipoEntidade = ClsDocRec.TipoEntidade;
            ClsPendente.Entidade = ClsDocRec.Entidade;
            ClsPendente.IDObra = ClsDocRec.IDObra;

            var tmpselect = ClsPendente.TipoEntidade;

            // Customers and other third parties (R, D, I) take payment terms and seller, and the
            // seller also becomes the collection manager. Any other entity type gets only payment
            // terms, through FuncoesComunsBS.
            switch (tmpselect)
            {
                case "C":
                    ClsCamp = m_objErpBSO.Base.Clientes.DaValorAtributos(ClsPendente.Entidade, new string[] {"CondPag","Vendedor"});
                    ClsPendente.CondPag = m_objErpBSO.DSO.Plat.Utils.FStr(ClsCamp["CondPag"].Valor);
                    ClsPendente.Vendedor = m_objErpBSO.DSO.Plat.Utils.FStr(ClsCamp["Vendedor"].Valor);
                    ClsPendente.RespCobranca = m_objErpBSO.DSO.Plat.Utils.FStr(ClsCamp["Vendedor"].Valor);
                    ClsCamp = null;
                    break;
                case "R":
                case "D":
                case "I":

                    ClsCamp = m_objErpBSO.Base.OutrosTerceiros.DaValorAtributos(ClsPendente.Entidade, ClsPendente.TipoEntidade, new string[] {"CondPag","Vendedor"});
                    ClsPendente.CondPag = m_objErpBSO.DSO.Plat.Utils.FStr(ClsCamp["CondPag"].Valor);
                    ClsPendente.Vendedor = m_objErpBSO.DSO.Plat.Utils.FStr(ClsCamp["Vendedor"].Valor);
                    ClsPendente.RespCobranca = m_objErpBSO.DSO.Plat.Utils.FStr(ClsCamp["Vendedor"].Valor);
                    ClsCamp = null;
                    break;
                default:
                    ClsPendente.CondPag = FuncoesComunsBS.Entidades.DaCondicaoPagamentoEntidade(ClsPendente.TipoEntidade, ClsPendente.Entidade);
                    break;
            }

            // Rates, bank account, payment mode and currency are all taken from the document.
            ClsPendente.Cambio = ClsDocRec.Cambio;
            ClsPendente.CambioMBase = ClsDocRec.CambioMBase;
            ClsPendente.CambioMAlt = ClsDocRec.CambioMAlt;
            ClsPendente.ContaBancaria = ClsDocRec.ContaBancaria;
            ClsPendente.DataDoc = DataDoc;
            ClsPendente.DataVenc = DataVencimento;
            ClsPendente.DataVenc = DataVencimento;
            ClsPendente.ModoPag = ClsDocRec.ModoPag;
            ClsPendente.Moeda = ClsDocRec.Moeda;
            ClsPendente.MoedaDaUEM = ClsDocRec.MoedaDaUEM;


            if (Valor == 0)
            {
                ClsPendente.ValorTotal = ClsDocRec.ValorRec;
            }
            else
            {
                ClsPendente.ValorTotal = Valor;
            }
            // A new item starts with its whole value outstanding.
            ClsPendente.ValorPendente = ClsPendente.ValorTotal;
            ClsPendente.TipoDocLiq = "LNP";

            // VAT is apportioned from each original pending item. First its TotalIva is scaled by
            // the line's ValorRec over its ValorTotal, then by this item's total over the line's
            // ValorOrig. Example: TotalIva 23, ValorTotal 123, line ValorRec 61.5, ValorOrig 123
            // and new total 61.5 give 23 × 61.5 / 123 × 61.5 / 123 = 5.75. A null result adds
            // nothing.
            for (int i = 1; i <= ClsDocRec.LinhasRecambio.NumItens; i++)
            {
                ClsCamp = m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorAtributos(ClsDocRec.LinhasRecambio.GetEdita(i).ModuloOrig, ClsDocRec.LinhasRecambio.GetEdita(i).TipoDocOrig, ClsDocRec.LinhasRecambio.GetEdita(i).NumDocOrigInt, ClsDocRec.LinhasRecambio.GetEdita(i).NumPrestacao, ClsDocRec.LinhasRecambio.GetEdita(i).SerieOrig, ClsDocRec.LinhasRecambio.GetEdita(i).FilialOrig, ClsDocRec.LinhasRecambio.GetEdita(i).Estado, ClsDocRec.LinhasRecambio.GetEdita(i).NumTransferencia, new string[] {"TotalIva","ValorTotal"});
                if ((ClsCamp != null))
                {
                    ClsPendente.TotalIva += (m_objErpBSO.DSO.Plat.Utils.FDbl(ClsCamp["TotalIva"]) * ClsDocRec.LinhasRecambio.GetEdita(i).ValorRec / m_objErpBSO.DSO.Plat.Utils.FDbl(ClsCamp["ValorTotal"]) * ClsPendente.ValorTotal / ClsDocRec.LinhasRecambio.GetEdita(i).ValorOrig);
                }
                ClsCamp = null;

            }

            // Rounded once after the loop, using the item currency's DecArredonda.
            ClsPendente.TotalIva = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(ClsPendente.TotalIva, ((short)(UpgradeHelpers.Helpers.ReflectionHelper.GetPrimitiveValue<short>(m_objErpBSO.Base.Moedas.DaValorAtributo(ClsPendente.Moeda, "DecArredonda")))));

            ClsDocRec.PendentesGerar.Insere(ClsPendente);

            ClsPendente = null;
            ClsCCorr = null;

            return ClsDocRec;
        }

        public System.DateTime CalculaDataVencimento(System.DateTime DataDoc, string CondPag, int Dias = 0, string TipoEntidade = "", string Entidade = "")
        {

            return m_objErpBSO.Base.CondsPagamento.CalculaDataVencimento(DataDoc, CondPag, Dias, TipoEntidade, Entidade);
        }

        /// <summary>
        /// Checks only when pending items are queued. The sum of their ValorTotal, made absolute
        /// and rounded with the currency's DecArredonda, must equal the absolute ValorRec at 8
        /// decimals. Example: items 60 and 40 against ValorRec 100 pass, while 60 and 30 fail with
        /// 90 in the message. Signs are ignored after summing, so -100 matches 100.
        /// </summary>
        private bool ValidaActualizacaoNovosPendentes(CctBE100.CctBEDocumentoRecambio ClsDocRec, ref string StrErro)
        {

            bool result = default(bool);
            double ValorTotal = 0;
            STDPriAPIDivisas.MOEDASTipoArred TipoArred = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;

            TipoArred = UpgradeHelpers.Helpers.ReflectionHelper.GetPrimitiveValue<STDPriAPIDivisas.MOEDASTipoArred>(m_objErpBSO.DSO.Base.Moedas.DaValorAtributo(ClsDocRec.Moeda, "DecArredonda"));

            result = true;

            foreach (CctBE100.CctBEPendente ClsPend in ClsDocRec.PendentesGerar)
            {
                ValorTotal += ClsPend.ValorTotal;
            }

            ValorTotal = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(Math.Abs(ValorTotal), ((short)(TipoArred)));

            if (ClsDocRec.PendentesGerar.NumItens > 0)
            {
                if (PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(System.Math.Abs(ValorTotal), 8) != PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(System.Math.Abs(ClsDocRec.ValorRec), 8))
                {
                    result = false;
                    // The message shows the rounded sum, followed by the document type and number,
                    // then ValorRec.
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10049, "GCP"), new dynamic[] { ValorTotal}) + ClsDocRec.Tipodoc + ClsDocRec.NumDoc + " : " + ClsDocRec.ValorRec.ToString() + Constants.vbNewLine;
                }
            }

            return result;
        }

        /// <summary>
        /// Updates one attribute in its own transaction, using the lock-retry loop. No flag records
        /// whether the transaction began, so DesfazTransaccao runs on every failure.
        /// </summary>
        public void ActualizaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo, dynamic Valor)
        {

            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();

                    m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.ActualizaValorAtributo(TipoDoc, Numdoc, Filial, Serie, Atributo, Valor);

                    m_objErpBSO.TerminaTransaccao();
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();

                    if (m_objErpBSO.VerificaErroLock() == false)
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
        /// A null Atributos throws error 3000. An empty collection returns before any transaction
        /// is opened.
        /// </summary>
        public void ActualizaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, StdBE100.StdBECampos Atributos)
        {
            if ((Atributos is null))
            {
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_CctBSRecambios.ActualizaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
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

                    m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.ActualizaValorAtributos(TipoDoc, Numdoc, Filial, Serie, Atributos);

                    m_objErpBSO.TerminaTransaccao();
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();

                    if (m_objErpBSO.VerificaErroLock() == false)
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
                return m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.DaDefCamposUtil();
            }
            else
            {
                return new StdBE100.StdBEDefCamposUtil();
            }
        }

        public object DaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.DaValorAtributo(TipoDoc, Numdoc, Filial, Serie, Atributo);
        }

        public StdBE100.StdBECampos DaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Recambios.DaValorAtributos(TipoDoc, Numdoc, Filial, Serie, Atributos);
        }

        /// <summary>
        /// Runs the entity lock SQL when FuncoesComunsBS returns one, then locks the SeriesCCT row
        /// for the document's type and serie. Actualiza and Remove both call this only after their
        /// transaction has started.
        /// </summary>
        private void BloqueiaRegistos(CctBE100.CctBEDocumentoRecambio ClsDocRec)
        {
            string StrSQL = FuncoesComunsBS.Entidades.BloqueiaEntidadeSQL(ClsDocRec.TipoEntidade, ClsDocRec.Entidade);
            // An empty SQL string means no entity lock is taken.
            if (Strings.Len(StrSQL) != 0)
            {
                m_objErpBSO.DSO.ExecuteSQL(StrSQL);
            }

            m_objErpBSO.BloqueiaRegistos("SeriesCCT", "TipoDoc", ClsDocRec.Tipodoc, "Serie", ClsDocRec.Serie);
        }
    }
}
