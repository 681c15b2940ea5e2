/*
 * Manages Aceite documents of current accounts. Actualiza validates and saves a header with its
 * lines, and Remove validates and deletes one; both rewrite the origin titles, pendings and
 * history to follow the Aceite. Every database call goes through the ErpBusiness object in
 * m_objErpBSO, which the internal ErpBSO setter must provide before any method runs. Writes run in
 * a transaction inside a retry loop: on failure the transaction is undone, and the whole pass
 * repeats only while VerificaErroLock returns true. Saving an existing document first calls Remove
 * and then writes it again as new. AdicionaLinha, SugereAceite and CalculaValoresAAceitar build
 * lines from a title before saving.
 */
using System;
using UpgradeHelpers.Helpers;
using Microsoft.VisualBasic;
using CctBE100;
using StdBE100;
using Primavera.Platform.Exceptions;

namespace CctBS100
{
    /// <summary>
    /// Extensibility events in this class are raised with this instance, ModuloActual and either
    /// the document keys or the document itself as arguments.
    /// </summary>
    public class CctBSAceites : CctBSBaseService, ICctBS100.ICctBSAceites
    {
        public string ExtensibilityController = "CctBSAceites";
        /// <summary>
        /// Shared ERP context used by every method here. It must be set through ErpBSO before any
        /// public method is called, since all of them dereference it.
        /// </summary>
        ErpBS100.ErpBusiness m_objErpBSO = null;

        /// <summary>
        /// Clears the reference to the shared ERP context when the object is collected.
        /// </summary>
        ~CctBSAceites()
        {
            m_objErpBSO = null;
        }

        /// <summary>
        /// Write-only, assembly-internal injection point for the ERP context. With no getter, the
        /// context is only read through m_objErpBSO.
        /// </summary>
        internal ErpBS100.ErpBusiness ErpBSO
        {
            set
            {
                m_objErpBSO = value;
            }
        }

        /// <summary>
        /// Deletes an Aceite document identified by branch, type, series and number, and returns
        /// true on success. A failed validation or a missing document throws ExpectedException 3000
        /// instead of returning false. Inside the transaction it locks the entity and the series,
        /// then deletes the linked treasury document and accounting entry. Next it removes each
        /// line and restores its origin title, and finally deletes the header and history and
        /// registers the removal.
        /// </summary>
        public bool Remove(string Filial, string TipoDoc, string strSerie, int Numdoc, string StrAviso = "")
        {
            bool Remove = false;
            string StrErro = "";
            var nrAceite = 0;
            CctBE100.CctBEDocumentoAceite clsDocAceite = null;
            string StrTipoContrapartidaAceite = "";
            TesBE100.TesBEDocumentoTesouraria clsDocTesourariaOrig = null;
            CctBE100.CctBELinhaAceite clsLinhaAceite = null;

            // Retry loop. The try block returns on success, and the catch either rethrows or falls
            // through to start again after a lock error, so AntesDeAnular is raised again on every
            // retry.
            while (true)
            {
                try
                {
                    // Raised before IniciaTransaccao, so it runs outside the transaction this
                    // method opens.
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnular", Filial, TipoDoc, strSerie, Numdoc);

                    // Iniciar transacção
                    m_objErpBSO.IniciaTransaccao();

                    // --------------------------------------
                    // Cabecalho do Doc de Aceites
                    // --------------------------------------
                    clsLinhaAceite = null;

                    // Verficar se se pode apagar a liquidação
                    if (ValidaRemocao(Filial, TipoDoc, strSerie, Numdoc, ref StrErro))
                    {
                        // nrAceite is the 1-based line position. It starts at 1 and advances once
                        // per foreach pass, so it is 1 for the first line and 2 for the second,
                        // and GetEdita and EUltimaOperacao receive it.
                        nrAceite = 1;
                        // The document is read again through Edita, which also raises the
                        // AntesDeEditar and DepoisDeEditar events, although ValidaRemocao has
                        // already loaded it.
                        clsDocAceite = Edita(Filial, TipoDoc, strSerie, Numdoc);

                        if (clsDocAceite != null)
                        {

                            // Actualizar campos únicos de Controlo na Entidade
                            var StrSQL = FuncoesComunsBS.Entidades.BloqueiaEntidadeSQL(clsDocAceite.TipoEntidade, clsDocAceite.Entidade);
                            // Strings.Len treats null as length 0, so both a null and an empty
                            // result from BloqueiaEntidadeSQL skip the ExecuteSQL call.
                            if (Strings.Len(StrSQL) != 0)
                            {
                                m_objErpBSO.DSO.ExecuteSQL(StrSQL);
                            }
                            // Locks the series rows by TipoDoc and Serie before anything is
                            // deleted.
                            m_objErpBSO.BloqueiaRegistos("SeriesTesouraria", "TipoDoc", TipoDoc, "Serie", strSerie);

                            // Editar documento de tesouraria, caso exista
                            clsDocTesourariaOrig = m_objErpBSO.Tesouraria.Documentos.EditaIDOriginal(clsDocAceite.ID, "M");
                            // EditaIDOriginal searches for a treasury document whose original ID
                            // is this Aceite's ID. A null result means none is linked, and nothing
                            // is removed.
                            if (clsDocTesourariaOrig != null)
                            {
                                m_objErpBSO.Tesouraria.Documentos.Remove(clsDocTesourariaOrig.Filial, clsDocTesourariaOrig.Tipodoc, clsDocTesourariaOrig.Serie, clsDocTesourariaOrig.NumDoc);
                            }

                            // Remover CBL
                            if (!string.IsNullOrEmpty(clsDocAceite.IDCabecMovCbl))
                            {
                                // The accounting entry is removed by its header ID, and only when
                                // the Aceite carries a non-empty one.
                                m_objErpBSO.Contabilidade.Documentos.RemoveID(clsDocAceite.IDCabecMovCbl, null, null);
                            }

                            // --------------------------------------
                            // Apagar Linhas
                            // --------------------------------------

                            foreach (CctBELinhaAceite clsLinhaDestaque in clsDocAceite.DocumentosAceites)
                            {
                                // The line to remove is fetched by its position nrAceite, while
                                // PendenteGerado below is read from the enumerated item
                                // clsLinhaDestaque.
                                clsLinhaAceite = clsDocAceite.DocumentosAceites.GetEdita(nrAceite);

                                // Linhas em Aceites
                                m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.RemoveLinhaAceite(clsDocAceite.Filial, clsDocAceite.Tipodoc, clsDocAceite.Serie, clsDocAceite.NumDoc, clsLinhaAceite.TipoDocOrig, clsLinhaAceite.NumDocOrig, clsDocAceite.TipoEntidade, clsDocAceite.Entidade);

                                // Actualizar Tabela Pendentes e histórico apenas na última operação
                                if (m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.EUltimaOperacao(clsDocAceite, nrAceite))
                                {
                                    // só temos de actualizar e apagar os Titulos e Historico se for de Origem (Doc que foi Gerado Este Aceite)
                                    if (!clsLinhaDestaque.PendenteGerado)
                                    {
                                        // "R" restores the title and history from the line's
                                        // stored original account type, state and bank account. It
                                        // runs only when EUltimaOperacao reports the last
                                        // operation and the enumerated line has PendenteGerado
                                        // false.
                                        ActualizaTituloAceite("R", clsDocAceite, nrAceite);
                                    }
                                }
                                nrAceite += 1;
                            }

                            // Apaga Cab Aceites
                            m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.RemoveCabAceite(clsDocAceite.Filial, clsDocAceite.Tipodoc, clsDocAceite.Serie, clsDocAceite.NumDoc);
                            m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.RemoveHistorico(clsDocAceite.Filial, clsDocAceite.Modulo, clsDocAceite.Tipodoc, clsDocAceite.Serie, clsDocAceite.NumDoc, 1, clsDocAceite.TipoEntidade);
                        }
                        else
                        {
                            Remove = false;
                            // Reached when ValidaRemocao passed but Edita returned null. The
                            // message is resource 9518 formatted with type, number and series. The
                            // catch below rolls back and rethrows it unless VerificaErroLock
                            // returns true.
                            throw new ExpectedException(3000, "_CctBSAceites.Remove", m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9518, "GCP"), TipoDoc, Numdoc, strSerie) + "\r\n");
                        }

                        // Remover genericamente o que esta registado melhor para na Documentos_CamposUtilizador/DOCUMENTOS_Alteracoes_CP
                        m_objErpBSO.Base.Filiais.RegistaRemocao("CabLiq", clsDocAceite.ID);
                    }
                    else
                    {
                        Remove = false;
                        // StrErro holds every message ValidaRemocao collected, each one ending in
                        // CRLF.
                        throw new ExpectedException(3000, "_CctBSAceites.Remove", StrErro);
                    }

                    // confirmar transacção
                    m_objErpBSO.TerminaTransaccao();

                    // The after event fires only once the transaction has been committed.
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnular", Filial, TipoDoc, strSerie, Numdoc);

                    Remove = true;
                    return Remove;
                }
                catch
                {
                    // Every failure, including the ExpectedException thrown above, is rolled back
                    // first. Only when VerificaErroLock returns true does the loop run again;
                    // otherwise the original exception propagates.
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        Remove = false;
                        throw;
                    }
                }
            }

        }

        /// <summary>
        /// Loads an Aceite document through the data layer between the AntesDeEditar and
        /// DepoisDeEditar events, and returns the data layer's result as it is. Remove treats a
        /// null result as a missing document.
        /// </summary>
        public CctBE100.CctBEDocumentoAceite Edita(string Filial, string TipoDoc, string strSerie, int Numdoc)
        {
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeEditar", Filial, TipoDoc, strSerie, Numdoc);

            CctBE100.CctBEDocumentoAceite Edita = m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.Edita(Filial, TipoDoc, strSerie, Numdoc);

            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeEditar", Filial, TipoDoc, strSerie, Numdoc);

            return Edita;
        }

        /// <summary>
        /// Checks whether a document may be deleted, returning false and appending localized
        /// messages to StrErro rather than throwing. For each line, both a liquidation and a
        /// history entry of the origin document must still exist; each failing check adds its own
        /// message and the loop carries on.
        /// </summary>
        public bool ValidaRemocao(string Filial, string TipoDoc, string Serie, int Numdoc, ref string StrErro)
        {
            bool ValidaRemocao = false;
            CctBE100.CctBEDocumentoAceite ClsDocAceite = null;

            // Editar Liquidação


            ClsDocAceite = m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.Edita(Filial, TipoDoc, Serie, Numdoc);

            // Starts as true and is only ever set to false. StrErro is appended to and never
            // reset, so the caller's earlier text stays in front.
            ValidaRemocao = true;

            if (ClsDocAceite != null)
            {
                // ver se existe apenas a ultima operação de liquidação
                foreach (CctBE100.CctBELinhaAceite clsLinha in ClsDocAceite.DocumentosAceites)
                {
                    if (!m_objErpBSO.PagamentosRecebimentos.Liquidacoes.ExisteLiquidacao(clsLinha.FilialOrig, clsLinha.ModuloOrig, clsLinha.TipoDocOrig, clsLinha.SerieOrig, clsLinha.NumDocOrig, clsLinha.NumTransferencia, clsLinha.NumPrestacaoOrig))
                    {
                        ValidaRemocao = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9520, "GCP"), clsLinha.FilialOrig, clsLinha.SerieOrig, clsLinha.TipoDocOrig, clsLinha.NumDocOrig) + "\r\n";

                    }
                    if (!m_objErpBSO.PagamentosRecebimentos.Historico.Existe(clsLinha.FilialOrig, clsLinha.ModuloOrig, clsLinha.TipoDocOrig, clsLinha.SerieOrig, clsLinha.NumDocOrig, clsLinha.NumPrestacaoOrig, clsLinha.NumTransferencia))
                    {
                        ValidaRemocao = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9521, "GCP"), clsLinha.ModuloOrig, clsLinha.TipoDocOrig, clsLinha.NumDocOrig) + "\r\n";

                    }
                }

                // Validar a data do vencimento
                if (!Convert.IsDBNull(ClsDocAceite.DataDoc))
                {
                    // The period check is skipped when Tipodoc is empty or DataDoc is not later
                    // than DateTime.FromOADate(0).
                    if (Strings.Len(ClsDocAceite.Tipodoc) > 0 && ClsDocAceite.DataDoc > DateTime.FromOADate(0))
                    {
                        if (m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.PeriodoBloqueado(ClsDocAceite.Tipodoc, ClsDocAceite.DataDoc))
                        {
                            ValidaRemocao = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9065, "GCP") + "\r\n" + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2826, "GCP");
                            // Returns at once on a blocked period, but the messages from the line
                            // loop above are already in StrErro.
                            return ValidaRemocao;
                        }
                    }
                }
            }

            else
            {

                // A missing document is reported with its type and number only, using resource
                // 9522.
                ValidaRemocao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9522, "GCP"), TipoDoc, Numdoc) + "\r\n";

            }

            return ValidaRemocao;
        }

        // *******************************************************
        // FUNÇÕES INTERNAS
        // *******************************************************


        private void AgregaLinhasAc(CctBE100.CctBELinhasAceite Linhas, ref TLinhaAgregada[] LinhasAgregadas)
        {
            int n = 0;
            bool DocAgregadoExiste = false;
            var clsLinhaAgregada = TLinhaAgregada.CreateInstance();
            // Resets the output to one empty element. With no lines the upper bound stays 0, and
            // the caller's 1-based loop does nothing.
            LinhasAgregadas = ArraysHelper.InitializeArray<TLinhaAgregada>(1);

            foreach (CctBE100.CctBELinhaAceite LinhaAux in Linhas)
            {
                DocAgregadoExiste = false;
                n = 1;
                // Linear search over the existing groups from slot 1. For the first line the upper
                // bound is 0, so the body never runs.
                for (; n <= LinhasAgregadas.GetUpperBound(0); n++)
                {
                    clsLinhaAgregada = LinhasAgregadas[n];
                    if (clsLinhaAgregada.TipoConta == LinhaAux.TipoConta && clsLinhaAgregada.TipoEntidade == LinhaAux.TipoEntidade && clsLinhaAgregada.Entidade == LinhaAux.Entidade)
                    {
                        DocAgregadoExiste = true;
                        break;
                    }
                }

                if (DocAgregadoExiste)
                {
                    // TLinhaAgregada is a struct, so this adds to a copy. Thanks to the break, n
                    // still points at the match when the copy is written back at the end of the
                    // iteration.
                    clsLinhaAgregada.TotalRecebido += LinhaAux.Valor;
                }
                else
                {
                    n = LinhasAgregadas.GetUpperBound(0);

                    // Grows the array by one slot: with upper bound n it becomes length n + 2, and
                    // n then moves to the new last index. For example, bound 1 becomes length 3
                    // and n = 2.
                    LinhasAgregadas = ArraysHelper.RedimPreserve<TLinhaAgregada[]>(LinhasAgregadas, new int[] { n + 2 });
                    n = n + 1;
                    clsLinhaAgregada.Entidade = LinhaAux.Entidade;
                    clsLinhaAgregada.TipoConta = LinhaAux.TipoConta;
                    clsLinhaAgregada.TipoEntidade = LinhaAux.TipoEntidade;
                    clsLinhaAgregada.TotalRecebido = LinhaAux.Valor;
                    // The new slot index becomes the group's NumTransferencia, which
                    // PreencheHistorico copies into the history record.
                    clsLinhaAgregada.NumTransferencia = (short)n;
                }
                // Needed in both branches because the struct was changed by value.
                LinhasAgregadas[n] = clsLinhaAgregada;
            }
        }

        /// <summary>
        /// Saves an Aceite document in one retried transaction: it validates it, then writes the
        /// header, one history record per entity group, each line twice, the origin title changes
        /// and the series counter. An existing document (EmModoEdicao true) is first deleted
        /// through Remove inside that transaction and then written again, and only new documents
        /// get a new header ID. A failed validation throws ExpectedException 3000 with the
        /// collected messages.
        /// </summary>
        public void Actualiza(CctBE100.CctBEDocumentoAceite DocAceite, string StrAviso = "")
        {
            CctBE100.CctBELinhaAceite clsLinhaAceite = null;
            string StrErro = ""; // descrição dos erros de validação
            double ValorRecMoedaOrig = 0; // Valor recebido na Moeda Origem
            string MoedaDocOrig = "";  // Moeda Origem do Doc
            double CambioDocOrig = 0;// Câmbio Origem do Doc
            bool MoedaDaUEMDocOrig = false; // Moeda da UEM
            double CambioMBaseDocOrig = 0;
            double CambioMAltDocOrig = 0;
            bool BlnEdicao = false;
            CctBE100.CctBEHistorico ClsHistorico = null;
            TLinhaAgregada[] OutLinhasAgregadas = null;
            StdBE100.StdBECampos CamposUtilizador = null;
            string strSQL = "";

            // Runs once before the retry loop, so the accounting data filled here is not
            // recomputed on a retry.
            FuncoesComunsBS.Documentos.PreencheDadosCBL("M", DocAceite);
            BlnEdicao = DocAceite.EmModoEdicao;

            while (true)
            {
                try
                {
                    using (var eventResult = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", DocAceite, StrAviso))
                    {
                        if (eventResult.IsSuccess())
                        {
                            // When the handler succeeds, its strAvisos result replaces StrAviso; a
                            // null Result sets StrAviso to null.
                            StrAviso = (string)eventResult.Result?.strAvisos;
                        }
                    }

                    // Iniciar transacção
                    m_objErpBSO.IniciaTransaccao();

                    strSQL = null;
                    strSQL = FuncoesComunsBS.Entidades.BloqueiaEntidadeSQL(DocAceite.TipoEntidade, DocAceite.Entidade);
                    if (Strings.Len(strSQL) != 0)
                    {
                        m_objErpBSO.DSO.ExecuteSQL(strSQL);
                    }
                    // Locks the series row before a number may be drawn from it below.
                    m_objErpBSO.BloqueiaRegistos("SeriesCCT", "TipoDoc", DocAceite.Tipodoc, "Serie", DocAceite.Serie);

                    // se a filial estiver em branco atribuir a actual
                    if (Strings.Len(DocAceite.Filial) == 0)
                    {
                        // An empty Filial defaults to the current branch, which also makes the
                        // numbering check below apply.
                        DocAceite.Filial = m_objErpBSO.Base.Filiais.CodigoFilial;
                    }
                    // Preenche do TipoLancamento
                    if (Strings.Len(DocAceite.TipoLancamento) == 0)
                    {
                        // TipoLancamento falls back to the series attribute, and FStr turns
                        // whatever the attribute returns into a string.
                        DocAceite.TipoLancamento = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Series.DaValorAtributo(DocAceite.Modulo, DocAceite.Tipodoc, DocAceite.Serie, "TipoLancamento"));
                    }

                    // Actualiza o Data ultima Actualzação
                    if (DocAceite.DataUltimaActualizacao == DateTime.FromOADate(0))
                    {
                        // FromOADate(0) marks the unset value. Only then is the current time
                        // stamped, so a value the caller set is kept.
                        DocAceite.DataUltimaActualizacao = System.DateTime.Now;
                    }
                    // Edit mode is captured before the loop and restored on each pass, since it is
                    // cleared below. Later steps use BlnEdicao to keep the existing IDs.
                    DocAceite.EmModoEdicao = BlnEdicao;
                    if (!DocAceite.EmModoEdicao)
                    {
                        // actualizar as series apenas se a filial for igual à actual
                        // para que a numeração de cada filial seja independente
                        if (DocAceite.Filial == m_objErpBSO.Base.Filiais.CodigoFilial)
                        {
                            // Draws a new number when NumeracaoAutomatica converts to a non-zero
                            // integer or when NumDoc is 0, because the OR with -1 forces a
                            // non-zero result. Example: attribute 0 with NumDoc 0 gives 0 | -1 =
                            // -1, so a number is drawn; attribute 0 with NumDoc 15 gives 0, and 15
                            // is kept.
                            if ((m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Series.DaValorAtributo("M", DocAceite.Tipodoc, DocAceite.Serie, "NumeracaoAutomatica")) | (DocAceite.NumDoc == 0 ? -1 : 0)) != 0)
                            {
                                DocAceite.NumDoc = (int)m_objErpBSO.Base.Series.ProximoNumero("M", DocAceite.Tipodoc, DocAceite.Serie, true);
                            }
                        }
                    }
                    else
                    {
                        // Remove deletes the stored header, lines, history and linked treasury and
                        // accounting documents before the new version is written. Its transaction
                        // calls and retry loop run nested inside this method's transaction.
                        Remove(DocAceite.Filial, DocAceite.Tipodoc, DocAceite.Serie, DocAceite.NumDoc);
                        // After this, EmModoEdicao is false on both branches, so later checks of
                        // it in this pass, including in GravaLinhaAceite and the project step, see
                        // a new document. BlnEdicao keeps the original mode.
                        DocAceite.EmModoEdicao = false;
                    }

                    // Validation runs after numbering and after any Remove, so in edit mode it
                    // checks against the state the deletion left.
                    if (ValidaActualizacao(DocAceite, ref StrErro))
                    {
                        // Preencher campos adicionais
                        if (!BlnEdicao)
                        {
                            // Only new documents get a fresh header ID; an edited document keeps
                            // the ID it was loaded with.
                            DocAceite.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                        }

                        // --------------------------------------
                        // Preenche TipoConta e Estado pelo TipoDoc
                        // --------------------------------------
                        StdBE100.StdBECampos objCampos = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributos(DocAceite.Tipodoc, "TipoConta", "Estado");
                        // The destination account type and state come from the attributes of the
                        // Aceite's document type. When none are returned, the document keeps its
                        // earlier TipoContaDestino and EstadoDestino, which ActualizaTituloAceite
                        // later copies with operation "A".
                        if (objCampos != null)
                        {
                            DocAceite.TipoContaDestino = m_objErpBSO.DSO.Plat.Utils.FStr((object)objCampos["TipoConta"].Valor);
                            DocAceite.EstadoDestino = m_objErpBSO.DSO.Plat.Utils.FStr((object)objCampos["Estado"].Valor);
                        }
                        objCampos = null;
                        // --------------------------------------
                        // Cabecalho do Doc de Aceites
                        // --------------------------------------
                        m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.GravaCabAceite(DocAceite);

                        // --------------------------------------
                        // Actualizar Historico e pendentes do doc de Origem
                        // --------------------------------------
                        // History is written once per aggregated entity group, not once per line.
                        // The groups are 1-based.
                        AgregaLinhasAc(DocAceite.DocumentosAceites, ref OutLinhasAgregadas);


                        int n = 0;
                        // Each group gets a new CctBEHistorico, so no field carries over from the
                        // previous group.
                        for (n = 1; n <= OutLinhasAgregadas.GetUpperBound(0); n++)
                        {
                            // Preenche a variavel ClsHistorico
                            ClsHistorico = new CctBE100.CctBEHistorico();
                            PreencheHistorico(DocAceite, OutLinhasAgregadas[n], ref ClsHistorico);
                            m_objErpBSO.PagamentosRecebimentos.Historico.Actualiza(ClsHistorico, "");
                        }
                        ClsHistorico = null;

                        // --------------------------------------
                        // Linhas del Doc
                        // --------------------------------------
                        int intTotLinhas = DocAceite.DocumentosAceites.NumItens;
                        for (int LinhasToSave = 1; LinhasToSave <= intTotLinhas; LinhasToSave++)
                        {
                            clsLinhaAceite = DocAceite.DocumentosAceites.GetEdita(LinhasToSave);

                            // --------------------------------------
                            // Preencher campo IDHistorico lrig tabela Documentos_aceites (Linha de Destaque)
                            // --------------------------------------
                            clsLinhaAceite.IDHistorico = m_objErpBSO.DSO.Plat.Utils.FStr(
                                ((object)
                                    (m_objErpBSO.PagamentosRecebimentos.Historico
                                        .DaValorAtributo(
                                        clsLinhaAceite.TipoDocOrig,
                                        clsLinhaAceite.ModuloOrig,
                                        clsLinhaAceite.SerieOrig,
                                        clsLinhaAceite.FilialOrig,
                                        clsLinhaAceite.NumDocOrig,
                                        clsLinhaAceite.NumTransferencia,
                                        clsLinhaAceite.NumPrestacaoOrig,
                                        "ID"))));

                            // --------------------------------------
                            // Preencher Campo ValorRecMoedaOrig de Pendentes do doc de origem
                            // --------------------------------------
                            m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorOriginal(clsLinhaAceite.FilialOrig, clsLinhaAceite.ModuloOrig, clsLinhaAceite.TipoDocOrig, clsLinhaAceite.SerieOrig, clsLinhaAceite.NumDocOrig, clsLinhaAceite.Estado, ref ValorRecMoedaOrig, ref MoedaDocOrig, ref CambioDocOrig, ref MoedaDaUEMDocOrig, ref CambioMBaseDocOrig, ref CambioMAltDocOrig, clsLinhaAceite.NumPrestacaoOrig, clsLinhaAceite.NumTransferencia);

                            clsLinhaAceite.ValorRecMoedaOrig = ValorRecMoedaOrig;
                            clsLinhaAceite.MoedaDocOrig = MoedaDocOrig;
                            clsLinhaAceite.CambioDocOrig = CambioDocOrig;
                            clsLinhaAceite.MoedaDaUEMDocOrig = MoedaDaUEMDocOrig;
                            clsLinhaAceite.CambioMAltDocOrig = CambioMAltDocOrig;
                            clsLinhaAceite.CambioMBaseDocOrig = CambioMBaseDocOrig;
                            clsLinhaAceite.CorreccaoMonetaria = 0;
                            // Ties the line to the header ID set above.
                            clsLinhaAceite.IDCabAc = DocAceite.ID;
                            if (!BlnEdicao)
                            {
                                clsLinhaAceite.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                            }

                            // Each line is written twice, first with true and then with false as
                            // the data layer's last argument. GravaLinhaLiqNPendente gives the
                            // second write a fresh line ID.
                            GravaLinhaAceite(DocAceite, LinhasToSave);
                            GravaLinhaLiqNPendente(DocAceite, LinhasToSave);

                            // Stamps the origin history entry with this Aceite's DataDoc as its
                            // liquidation date.
                            m_objErpBSO.PagamentosRecebimentos.Historico.ActualizaDataLiquidacao(clsLinhaAceite.FilialOrig, clsLinhaAceite.ModuloOrig, clsLinhaAceite.TipoDocOrig, clsLinhaAceite.SerieOrig, clsLinhaAceite.NumDocOrig, clsLinhaAceite.NumPrestacaoOrig, clsLinhaAceite.NumTransferencia, DocAceite.DataDoc);

                            // --------------------------------------
                            // Actualizar Titulo do Documento de origem
                            // --------------------------------------
                            ActualizaTituloAceite("A", DocAceite, LinhasToSave);
                        }

                        // Runs after every line is saved, and moves the series counter only when
                        // NumDoc is not below the next number.
                        ActualizaNumerador(DocAceite);

                        // Project state changes only with the Projectos base licence and a
                        // non-empty IDObra. The document number is passed as a string.
                        if (m_objErpBSO.Projectos.Licenca.Projectos.Base)
                        {
                            if (Strings.Len(DocAceite.IDObra) > 0 && !DocAceite.EmModoEdicao)
                            {
                                m_objErpBSO.Projectos.Projectos.TransitaEstadoId(DocAceite.IDObra, "M", DocAceite.Tipodoc, DocAceite.Serie, m_objErpBSO.DSO.Plat.Utils.FStr(DocAceite.NumDoc));
                            }
                        }
                    }
                    else
                    {
                        // Thrown inside the transaction, so the catch below rolls back everything
                        // written so far in this pass.
                        throw new ExpectedException(3000, "_CctBSAceites.Actualiza", StrErro);
                    }
                    // confirmar transacção
                    m_objErpBSO.TerminaTransaccao();

                    using (var eventResult = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", DocAceite, StrAviso))
                    {
                        if (eventResult.IsSuccess())
                        {
                            StrAviso = (string)eventResult.Result?.strAvisos;
                        }
                    }

                    return;
                }
                catch
                {
                    // Rolls back, then repeats the whole pass, including the AntesDeGravar event
                    // and the Remove of an edited document, only when VerificaErroLock returns
                    // true.
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                }
            }


        }

        /// <summary>
        /// Moves the series counter only when NumDoc is not below the number the series would give
        /// next. Example: with next number 10, NumDoc 12 calls ActualizaNumerador with 12 and
        /// DataDoc, while NumDoc 7 leaves the counter alone, so a lower manually chosen number
        /// never moves it back.
        /// </summary>
        private void ActualizaNumerador(CctBE100.CctBEDocumentoAceite clsDocAceite)
        {
            double ProximoNum = m_objErpBSO.Base.Series.ProximoNumero("M", clsDocAceite.Tipodoc, clsDocAceite.Serie, false);
            // Caso o número tenha sido alterado manualmente 
            if (!(clsDocAceite.NumDoc < ProximoNum))
            {
                m_objErpBSO.Base.Series.ActualizaNumerador("M", clsDocAceite.Tipodoc, clsDocAceite.Serie, clsDocAceite.NumDoc, clsDocAceite.DataDoc);
            }

        }

        /// <summary>
        /// Writes the line at position Indice through the data layer with true as the last
        /// argument. A new line ID is made only when the document is not in edit mode; Actualiza
        /// has already cleared that flag, so each call from there makes a new ID. The header ID is
        /// copied onto the line before the write.
        /// </summary>
        private void GravaLinhaAceite(CctBE100.CctBEDocumentoAceite clsDocAceite, int Indice)
        {
            CctBE100.CctBELinhaAceite clsLinhaAceite = null;

            clsLinhaAceite = clsDocAceite.DocumentosAceites.GetEdita(Indice);
            // --------------------------------------
            // Preencher campos adicionais
            // --------------------------------------
            if (!clsDocAceite.EmModoEdicao)
            {
                clsDocAceite.DocumentosAceites.GetEdita(Indice).ID = (string)m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
            }
            clsDocAceite.DocumentosAceites.GetEdita(Indice).IDCabAc = clsDocAceite.ID;

            m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.GravaLinhaAceite(clsDocAceite, Indice, true);
        }

        /// <summary>
        /// Second write of the same line, with false as the data layer's last argument. It always
        /// assigns a new GUID, so this record's ID differs from the one GravaLinhaAceite used, and
        /// the line object keeps this latest ID afterwards.
        /// </summary>
        private void GravaLinhaLiqNPendente(CctBE100.CctBEDocumentoAceite clsDocAceite, int Indice)
        {
            CctBE100.CctBELinhaAceite clsLinhaAceite = null;

            clsLinhaAceite = clsDocAceite.DocumentosAceites.GetEdita(Indice);

            // --------------------------------------
            // Preencher campos adicionais
            // --------------------------------------
            clsDocAceite.DocumentosAceites.GetEdita(Indice).IDCabAc = clsDocAceite.ID;
            clsDocAceite.DocumentosAceites.GetEdita(Indice).ID = (string)m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
            m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.GravaLinhaAceite(clsDocAceite, Indice, false);
        }

        /// <summary>
        /// Rewrites the origin title and its history entry for the line at Indice, and saves both
        /// in one data-layer call. With operacao "R", the account type, state and bank account come
        /// from the line's stored origin values. Any other value, "A" in Actualiza, takes the
        /// Aceite's destination values and bank account. NumAceite, Avalista, its tax number and
        /// NIB are copied from the Aceite in both cases.
        /// </summary>
        private void ActualizaTituloAceite(string operacao, CctBE100.CctBEDocumentoAceite clsDocAceite, int Indice)
        {
            CctBE100.CctBETitulo clsTitulo = null;
            CctBE100.CctBELinhaAceite clsLinhaAceite = null;
            CctBE100.CctBEHistorico clsHistorico = null;
            string lTipoConta = "";
            string lEstado = "";
            string ContaBancaria = "";

            clsLinhaAceite = clsDocAceite.DocumentosAceites.GetEdita(Indice);
            if (operacao == "R")
            {
                lTipoConta = clsLinhaAceite.TipoConta;
                lEstado = clsLinhaAceite.Estado;
                ContaBancaria = clsLinhaAceite.ContaBancosOrig;
            }
            else
            {
                lTipoConta = clsDocAceite.TipoContaDestino;
                lEstado = clsDocAceite.EstadoDestino;
                ContaBancaria = clsDocAceite.ContaBancaria;
            }

            // Editar Titulo
            clsTitulo = null;
            clsTitulo = m_objErpBSO.PagamentosRecebimentos.Titulos.Edita(clsLinhaAceite.FilialOrig, clsLinhaAceite.TipoDocOrig, clsLinhaAceite.SerieOrig, clsLinhaAceite.NumDocOrig, clsDocAceite.TipoEntidade);
            clsTitulo.EmModoEdicao = true;
            clsTitulo.TipoConta = lTipoConta;
            clsTitulo.Estado = lEstado;
            clsTitulo.NumAceite = clsDocAceite.NumAceite;
            clsTitulo.ContaBancaria = ContaBancaria;
            clsTitulo.Avalista = clsDocAceite.Avalista;
            clsTitulo.NumContribuinteAvalista = clsDocAceite.NumContribuinteAvalista;
            clsTitulo.NIB = clsDocAceite.NIB;

            // Editar Historico
            clsHistorico = null;
            // History is looked up by the origin keys plus NumPrestacaoOrig and NumTransferencia.
            // The state is set on the title only, not on the history.
            clsHistorico = m_objErpBSO.PagamentosRecebimentos.Historico.Edita(clsLinhaAceite.FilialOrig, clsLinhaAceite.ModuloOrig, clsLinhaAceite.TipoDocOrig, clsLinhaAceite.SerieOrig, clsLinhaAceite.NumDocOrig, clsLinhaAceite.NumPrestacaoOrig, clsLinhaAceite.NumTransferencia);
            clsHistorico.EmModoEdicao = true;
            clsHistorico.TipoConta = lTipoConta;
            clsHistorico.NumAceite = clsDocAceite.NumAceite;
            clsHistorico.ContaBancaria = ContaBancaria;
            clsHistorico.Avalista = clsDocAceite.Avalista;
            clsHistorico.NumContribuinteAvalista = clsDocAceite.NumContribuinteAvalista;
            clsHistorico.NIB = clsDocAceite.NIB;
            // The history's DataExtracto is taken from the origin title's date.
            clsHistorico.DataExtracto = clsTitulo.DataDoc;

            // Preenche do TipoLancamento
            if (Strings.Len(clsTitulo.TipoLancamento) == 0)
            {
                clsTitulo.TipoLancamento = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Series.DaValorAtributo(clsTitulo.Modulo, clsTitulo.Tipodoc, clsTitulo.Serie, "TipoLancamento"));
            }

            // Guardar titulo e historico
            m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.ActualizaTituloAceite(clsTitulo, clsHistorico);

        }

        /// <summary>
        /// Fills one history record for an entity group from the Aceite header and the group. The
        /// amount is the group's summed TotalRecebido, and NumTransferencia is the group's slot
        /// number. NumPrestacao is fixed at 1 and CorreccaoMonetaria at 0. DataDoc, DataExtracto
        /// and DataIntroducao all take the Aceite date, and TransferenciaEstado is always true.
        /// </summary>
        private void PreencheHistorico(CctBE100.CctBEDocumentoAceite clsDocAceite, TLinhaAgregada LinhaAgregada, ref CctBE100.CctBEHistorico ClsHistorico)
        {
            ClsHistorico.IDDoc = clsDocAceite.ID;
            ClsHistorico.Modulo = clsDocAceite.Modulo;
            ClsHistorico.Filial = clsDocAceite.Filial;
            ClsHistorico.Tipodoc = clsDocAceite.Tipodoc;
            ClsHistorico.Serie = clsDocAceite.Serie;
            // NumDoc is stored both as text here and as an integer in NumDocInt.
            ClsHistorico.NumDoc = clsDocAceite.NumDoc.ToString();
            ClsHistorico.TipoEntidade = LinhaAgregada.TipoEntidade;
            ClsHistorico.Entidade = LinhaAgregada.Entidade;
            ClsHistorico.TipoConta = LinhaAgregada.TipoConta;
            ClsHistorico.ValorTotal = LinhaAgregada.TotalRecebido;
            ClsHistorico.NumTransferencia = LinhaAgregada.NumTransferencia;
            ClsHistorico.NumDocInt = clsDocAceite.NumDoc;
            ClsHistorico.DataDoc = clsDocAceite.DataDoc;
            ClsHistorico.DataExtracto = clsDocAceite.DataDoc;
            ClsHistorico.DataIntroducao = clsDocAceite.DataDoc;
            ClsHistorico.Moeda = clsDocAceite.Moeda;
            ClsHistorico.Cambio = clsDocAceite.Cambio;
            ClsHistorico.CambioMBase = clsDocAceite.CambioMBase;
            ClsHistorico.CambioMAlt = clsDocAceite.CambioMAlt;
            ClsHistorico.CorreccaoMonetaria = 0;
            ClsHistorico.NumPrestacao = 1;
            ClsHistorico.Observacoes = clsDocAceite.Observacoes;
            ClsHistorico.MoedaDaUEM = clsDocAceite.MoedaDaUEM;
            ClsHistorico.IDCabecMovCbl = clsDocAceite.IDCabecMovCbl;
            ClsHistorico.CBLDiario = clsDocAceite.CBLDiario;
            ClsHistorico.CBLNumDiario = clsDocAceite.CBLNumDiario;
            ClsHistorico.CBLEstado = clsDocAceite.CBLEstado;
            ClsHistorico.CBLAno = clsDocAceite.CBLAno;
            ClsHistorico.NumAceite = clsDocAceite.NumAceite;
            ClsHistorico.ContaBancaria = clsDocAceite.ContaBancaria;
            ClsHistorico.Avalista = clsDocAceite.Avalista;
            ClsHistorico.NumContribuinteAvalista = clsDocAceite.NumContribuinteAvalista;
            ClsHistorico.NIB = clsDocAceite.NIB;
            ClsHistorico.Utilizador = ClsHistorico.Utilizador;
            ClsHistorico.Posto = ClsHistorico.Posto;
            ClsHistorico.DataUltimaActualizacao = clsDocAceite.DataUltimaActualizacao;
            ClsHistorico.TransferenciaEstado = true;
            ClsHistorico.IDObra = clsDocAceite.IDObra;
            ClsHistorico.TipoLancamento = clsDocAceite.TipoLancamento;
        }

        /// <summary>
        /// Returns whether the Aceite may be saved, appending localized messages to StrErro instead
        /// of throwing. The document type's TipoDocumento attribute must be 5, and there must be at
        /// least one line. Each line's origin history and pending must exist, and its Valor must
        /// equal the converted pending value. The date's period must be open, and the Aceite's
        /// document type must accept each line's origin account type and state.
        /// </summary>
        public bool ValidaActualizacao(CctBE100.CctBEDocumentoAceite clsDocAceite, ref string StrErro)
        {
            bool ValidaActualizacao = false;
            CctBE100.CctBELinhaAceite clsLinhaAceite = null;
            int intLinhaAceite = 0;
            double ValorRecMoedaOrig = 0; // Valor recebido na Moeda Origem
            string MoedaDocOrig = "";  // Moeda Origem do Doc
            double CambioDocOrig = 0;// Câmbio Origem do Doc
            bool MoedaDaUEMDocOrig = false; // Moeda da UEM
            double CambioMBaseDocOrig = 0;
            double CambioMAltDocOrig = 0;
            double ValorRecTransMO = 0;
            STDPriAPIDivisas.MOEDASTipoArred ArredValor = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
            string strTipoConta = "";
            string strEstado = "";
            StdBE100.StdBECampos objCampos = null;

            ValidaActualizacao = true;

            // FInt converts the attribute to an integer. Any value other than 5 skips every other
            // check and reports the type together with the value read.
            intLinhaAceite = (int)m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(clsDocAceite.Tipodoc, "TipoDocumento"));
            if (intLinhaAceite == 5)
            {
                // Validar linhas
                if (!(clsDocAceite.DocumentosAceites.NumItens < 1))
                {
                    // i holds the line count, and j walks from 1 to i.
                    for (int i = clsDocAceite.DocumentosAceites.NumItens, j = 1; j <= i; j++)
                    {
                        clsLinhaAceite = clsDocAceite.DocumentosAceites.GetEdita(j);
                        // VALIDAR SE EXISTE O DOCUMENTO ORIGEM NA TABELA MOVIMENTOS TESOURARIA
                        if (!m_objErpBSO.PagamentosRecebimentos.Historico.Existe(clsLinhaAceite.FilialOrig, clsLinhaAceite.ModuloOrig, clsLinhaAceite.TipoDocOrig, clsLinhaAceite.SerieOrig, clsLinhaAceite.NumDocOrig, clsLinhaAceite.NumPrestacaoOrig, clsLinhaAceite.NumTransferencia))
                        {
                            ValidaActualizacao = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9523, "GCP"), clsLinhaAceite.FilialOrig, clsLinhaAceite.SerieOrig, clsLinhaAceite.TipoDocOrig, clsLinhaAceite.NumDocOrig) + "\r\n";
                        }
                        // Verificar se o valor do pendente não foi alterado
                        if (!m_objErpBSO.PagamentosRecebimentos.Pendentes.Existe(clsLinhaAceite.FilialOrig, clsLinhaAceite.ModuloOrig, clsLinhaAceite.TipoDocOrig, clsLinhaAceite.SerieOrig, clsLinhaAceite.NumDocOrig, clsLinhaAceite.NumPrestacaoOrig, clsLinhaAceite.NumTransferencia))
                        {
                            ValidaActualizacao = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9525, "GCP"), clsLinhaAceite.FilialOrig, clsLinhaAceite.SerieOrig, clsLinhaAceite.TipoDocOrig, clsLinhaAceite.NumDocOrig) + "\r\n";
                        }

                        // Ir buscar valores do documento de origem
                        m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorOriginal(clsLinhaAceite.FilialOrig, clsLinhaAceite.ModuloOrig, clsLinhaAceite.TipoDocOrig, clsLinhaAceite.SerieOrig, clsLinhaAceite.NumDocOrig, clsLinhaAceite.Estado, ref ValorRecMoedaOrig, ref MoedaDocOrig, ref CambioDocOrig, ref MoedaDaUEMDocOrig, ref CambioMAltDocOrig, ref CambioMBaseDocOrig, clsLinhaAceite.NumPrestacaoOrig, clsLinhaAceite.NumTransferencia);

                        // Valor a aceitar está na moeda do documento de aceite e não na moeda origem do titulo pelo que temos de converter o valor para validar
                        ArredValor = (STDPriAPIDivisas.MOEDASTipoArred)UpgradeHelpers.Helpers.ReflectionHelper.GetPrimitiveValue<STDPriAPIDivisas.MOEDASTipoArred>(m_objErpBSO.Base.Moedas.DaValorAtributo(clsDocAceite.Moeda, "DecArredonda"));
                        // The pending value is converted from the origin rate to the Aceite rate
                        // and rounded by the Aceite currency's DecArredonda setting. Valor is then
                        // compared with this rounded result for exact equality.
                        ValorRecTransMO = STDPriAPIDivisas.TransfMOrigMEsp(ValorRecMoedaOrig, CambioDocOrig, clsDocAceite.Cambio, (int)ArredValor);

                        if (!(clsLinhaAceite.Valor == ValorRecTransMO))
                        {
                            ValidaActualizacao = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9527, "GCP"), clsDocAceite.Tipodoc, clsLinhaAceite.TipoDocOrig, clsLinhaAceite.NumDocOrig, clsLinhaAceite.NumPrestacaoOrig) + "\r\n";
                        }
                    }

                    // Validar a data do vencimento no periodo
                    if (Strings.Len(clsDocAceite.Tipodoc) > 0 && clsDocAceite.DataDoc > DateTime.FromOADate(0))
                    {
                        if (m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.PeriodoBloqueado(clsDocAceite.Tipodoc, clsDocAceite.DataDoc))
                        {

                            ValidaActualizacao = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9065, "GCP") + "\r\n"
                                + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2826, "GCP");

                            // A blocked period returns at once and skips the entity compatibility
                            // loop below; messages from earlier lines stay in StrErro.
                            return ValidaActualizacao;
                        }
                    }
                }
                else
                {
                    ValidaActualizacao = false;
                    // With no lines, the compatibility loop below has nothing to check, so only
                    // this message is added.
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9530, "GCP") + "\r\n";
                }

                // Validar se o Doc de Aceite é compativel com as Entidade que estão no Doc em Apreço
                foreach (CctBE100.CctBELinhaAceite clsLinha in clsDocAceite.DocumentosAceites)
                {
                    clsLinhaAceite = clsLinha;
                    // When no attributes come back, strTipoConta and strEstado keep the previous
                    // line's values, or empty strings for the first line, and those are the values
                    // checked.
                    objCampos = m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorAtributos(clsLinhaAceite.ModuloOrig, clsLinhaAceite.TipoDocOrig, clsLinhaAceite.NumDocOrig, clsLinhaAceite.NumPrestacaoOrig, clsLinhaAceite.SerieOrig, clsLinhaAceite.FilialOrig, clsLinhaAceite.Estado, clsLinhaAceite.NumTransferencia, "TipoConta", "Estado");
                    if (objCampos != null)
                    {
                        strTipoConta = m_objErpBSO.DSO.Plat.Utils.FStr((object)objCampos["TipoConta"].Valor);
                        strEstado = m_objErpBSO.DSO.Plat.Utils.FStr((object)objCampos["Estado"].Valor);
                    }
                    objCampos = null;


                    // ExisteDocContaEstado decides whether the Aceite's document type accepts a
                    // pending with this account type and state; a refusal adds message 9533.
                    if (!(m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.ExisteDocContaEstado(clsDocAceite.Tipodoc, strTipoConta, strEstado)))
                    {
                        ValidaActualizacao = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9533, "GCP"), clsLinhaAceite.TipoDocOrig, clsLinhaAceite.NumDocOrig, clsDocAceite.Tipodoc) + "\r\n";
                    }
                    clsLinhaAceite = null;
                }
            }
            else
            {

                ValidaActualizacao = false;
                // The message includes the integer read from TipoDocumento, which helps show which
                // attribute value was rejected.
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9534, "GCP"), clsDocAceite.Tipodoc, intLinhaAceite) + "\r\n";

            }


            return ValidaActualizacao;
        }

        /// <summary>
        /// Answers through the data layer directly, with no events and no transaction.
        /// </summary>
        public bool Existe(string Filial, string TipoDoc, string strSerie, int Numdoc)
        {
            bool Existe = false;
            Existe = m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.Existe(Filial, TipoDoc, strSerie, Numdoc);
            return Existe;
        }

        /// <summary>
        /// Adds one line for an origin title to the given document and returns that same document
        /// object; nothing is saved. The title is loaded with the Aceite's entity type. A
        /// ValorRecMLiq of 0 makes the title's full ValorTotal the received amount.
        /// </summary>
        public CctBE100.CctBEDocumentoAceite AdicionaLinha(CctBE100.CctBEDocumentoAceite clsDocAceite, string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, double ValorRecMLiq)
        {
            CctBE100.CctBEDocumentoAceite AdicionaLinha = null;
            // aux para guardar a linha a atacar
            CctBE100.CctBELinhaAceite clsLinhaAceite = null;
            // Classe do Titulo
            CctBE100.CctBETitulo clsTitulo = null;

            clsTitulo = m_objErpBSO.PagamentosRecebimentos.Titulos.Edita(Filial, TipoDoc, strSerie, Numdoc, clsDocAceite.TipoEntidade);
            clsLinhaAceite = SugereAceite(clsTitulo, clsDocAceite.Tipodoc, clsDocAceite.TipoEntidade, clsDocAceite.Entidade, Modulo, clsDocAceite.Cambio, clsDocAceite.MoedaDaUEM, clsDocAceite.Moeda, ValorRecMLiq);
            // Insere a linha no doc em limpo
            clsDocAceite.DocumentosAceites.Insere(clsLinhaAceite);
            AdicionaLinha = clsDocAceite;
            clsTitulo = null;
            clsLinhaAceite = null;

            return AdicionaLinha;
        }

        /// <summary>
        /// Builds a new line from a title: the origin keys, rates, currency, entity, account type,
        /// state and bank account are copied. The installment is fixed at 1, the module comes from
        /// the caller, and the amounts are filled by CalculaValoresAAceitar.
        /// </summary>
        private CctBE100.CctBELinhaAceite SugereAceite(CctBE100.CctBETitulo ClsTitulo, string TipoDoc, string TipoEntidade, string Entidade, string Modulo, double CambioMoeda, bool MoedaDaUEM, string Moeda, double ValorRec)
        {
            CctBE100.CctBELinhaAceite SugereAceite = null;
            CctBE100.CctBELinhaAceite clsLinha = null;
            double ValorPendente = 0;

            clsLinha = new CctBE100.CctBELinhaAceite();


            clsLinha.FilialOrig = ClsTitulo.Filial;
            clsLinha.SerieOrig = ClsTitulo.Serie;
            clsLinha.NumDocOrig = ClsTitulo.NumDocInt;
            clsLinha.TipoDocOrig = ClsTitulo.Tipodoc;
            clsLinha.CambioDocOrig = ClsTitulo.Cambio;
            clsLinha.CambioMBaseDocOrig = ClsTitulo.CambioMBase;
            clsLinha.CambioMAltDocOrig = ClsTitulo.CambioMAlt;
            clsLinha.CorreccaoMonetaria = 0;
            clsLinha.NumPrestacaoOrig = 1;
            clsLinha.TipoEntidade = ClsTitulo.TipoEntidade;
            clsLinha.Entidade = ClsTitulo.Entidade;
            clsLinha.TipoConta = ClsTitulo.TipoConta;
            clsLinha.Estado = ClsTitulo.Estado;
            clsLinha.ModuloOrig = Modulo;
            clsLinha.MoedaDocOrig = ClsTitulo.Moeda;
            clsLinha.MoedaDaUEMDocOrig = ClsTitulo.MoedaDaUEM;
            clsLinha.ContaBancosOrig = ClsTitulo.ContaBancaria;

            // Valor a recber do pedido - se for 0 vai usar o valor total do doc de origem como inicializaçãp
            if (ValorRec == 0)
            {
                ValorPendente = ClsTitulo.ValorTotal;
            }
            else
            {
                ValorPendente = ValorRec;
            }

            // actualizar informação do documento a ligar
            CalculaValoresAAceitar(ClsTitulo, clsLinha, CambioMoeda, MoedaDaUEM, Moeda, ValorPendente);

            SugereAceite = clsLinha;
            clsLinha = null;

            return SugereAceite;
        }

        /// <summary>
        /// Sets the line's Valor in the Aceite currency and ValorRecMoedaOrig in the title
        /// currency. Rounding defaults to MOEDAS_ArredValor and is read from DecArredonda only when
        /// Moeda is not empty.
        /// </summary>
        private void CalculaValoresAAceitar(CctBE100.CctBETitulo ClsTitulo, CctBE100.CctBELinhaAceite clsLinha, double CambioMoeda, bool MoedaDaUEM, string Moeda, double ValorRec)
        {
            STDPriAPIDivisas.MOEDASTipoArred ArredValor = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
            STDPriAPIDivisas.MOEDASTipoArred intMoedasTipoArred = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
            double ValorPendenteAux = 0;

            // arredondar o pendente
            if (Strings.Len(Moeda) != 0)
            {
                // Rounding of the Aceite currency, applied to Valor.
                ArredValor = (STDPriAPIDivisas.MOEDASTipoArred)UpgradeHelpers.Helpers.ReflectionHelper.GetPrimitiveValue<STDPriAPIDivisas.MOEDASTipoArred>(m_objErpBSO.Base.Moedas.DaValorAtributo(Moeda, "DecArredonda"));
            }

            // Usar conversão para Pendente e arredondar a valor da moeda do documento de aceite e este valor estar igual ao do doc de aceite
            // para efeitos de liquidação

            ValorPendenteAux = STDPriAPIDivisas.TransfMOrigMEsp(ClsTitulo.ValorPendente, ClsTitulo.Cambio, CambioMoeda, (int)ArredValor);
            // The line value comes from the title's pending value, converted from the title rate into the
            // acceptance rate. ValidaActualizacao compares against this same conversion.
            clsLinha.Valor = ValorPendenteAux;


            // arredondar o pendente - vai estar no moeda do doc destaques/lote
            if (Strings.Len(Moeda) != 0)
            {
                // Rounding of the title currency, applied to ValorRecMoedaOrig. It is looked up
                // only when the Aceite currency is set.
                intMoedasTipoArred = (STDPriAPIDivisas.MOEDASTipoArred)UpgradeHelpers.Helpers.ReflectionHelper.GetPrimitiveValue<STDPriAPIDivisas.MOEDASTipoArred>(m_objErpBSO.Base.Moedas.DaValorAtributo(ClsTitulo.Moeda, "DecArredonda"));
            }

            // Valor Recebido na moeda do documento de origem
            clsLinha.ValorRecMoedaOrig = STDPriAPIDivisas.TransfMOrigMEsp(ValorRec, CambioMoeda, ClsTitulo.Cambio, (int)intMoedasTipoArred);

        }

        /// <summary>
        /// Writes one attribute of a stored Aceite in its own transaction, repeating the whole
        /// write while VerificaErroLock returns true. No extensibility events are raised.
        /// </summary>
        public void ActualizaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo, dynamic Valor)
        {
            while (true)
            {
                try
                {
                    // Iniciar transacção
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.ActualizaValorAtributo(Filial, TipoDoc, Serie, Numdoc, Atributo, Valor);
                    // confirmar transacção
                    m_objErpBSO.TerminaTransaccao();

                    return;
                }
                catch
                {
                    // Se deu erro de lock tentar de novo
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                }
            }

        }

        public void ActualizaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, StdBE100.StdBECampos Atributos)
        {
            // A null collection throws ExpectedException 3000 before any transaction is opened,
            // and an empty one returns without touching the database.
            if (Atributos == null)
            {
                throw new ExpectedException(3000, "_CctBSAceites.ActualizaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
            }
            if (Atributos.NumItens == 0)
            {
                return;
            }

            while (true)
            {
                try
                {
                    // Iniciar transacção
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.ActualizaValorAtributos(Filial, TipoDoc, Serie, Numdoc, Atributos);
                    // confirmar transacção
                    m_objErpBSO.TerminaTransaccao();

                    return;
                }
                catch
                {
                    // Se deu erro de lock tentar de novo
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                }
            }
        }

        public StdBE100.StdBEDefCamposUtil DaDefCamposUtil()
        {
            // Without database extensibility, an empty definition object is returned instead of
            // calling the data layer.
            if (base.PossuiExtensibilidadeBD())
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.DaDefCamposUtil();
            }
            else
            {
                return new StdBE100.StdBEDefCamposUtil();
            }
        }

        /// <summary>
        /// Reads straight from the data layer, without events or a transaction.
        /// </summary>
        public dynamic DaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo)
        {
            dynamic DaValorAtributo = null;
            DaValorAtributo = m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.DaValorAtributo(Filial, TipoDoc, Serie, Numdoc, Atributo);
            return DaValorAtributo;
        }

        public StdBE100.StdBECampos DaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.DaValorAtributos(Filial, TipoDoc, Serie, Numdoc, Atributos);
        }

        /// <summary>
        /// Passes straight to the data layer's Lock variant, without events or a transaction opened
        /// here.
        /// </summary>
        public dynamic DaValorAtributoLock(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo)
        {
            dynamic DaValorAtributoLock = null;
            DaValorAtributoLock = m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.DaValorAtributoLock(Filial, TipoDoc, Serie, Numdoc, Atributo);
            return DaValorAtributoLock;
        }

        public StdBE100.StdBECampos DaValorAtributosLock(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Aceites.DaValorAtributosLock(Filial, TipoDoc, Serie, Numdoc, Atributos);
        }

        /// <summary>
        /// Internal constructor: instances are created inside the assembly, and ErpBSO must be set
        /// afterwards.
        /// </summary>
        internal CctBSAceites()
        {
        }

        /// <summary>
        /// One entity group built by AgregaLinhasAc: its key (TipoConta, TipoEntidade, Entidade),
        /// the summed amount and its slot number.
        /// </summary>
        private struct TLinhaAgregada
        {
            public string TipoConta;
            public string TipoEntidade;
            public string Entidade;
            public double TotalRecebido;
            public short NumTransferencia;
            /// <summary>
            /// Gives empty strings instead of the struct default of null, so the key comparisons
            /// start from empty text.
            /// </summary>
            public static TLinhaAgregada CreateInstance()
            {
                TLinhaAgregada result = new TLinhaAgregada();
                result.TipoConta = string.Empty;
                result.TipoEntidade = string.Empty;
                result.Entidade = string.Empty;
                return result;
            }

        }
    }

}
