/*
 * Supports the transfer service with helpers for pending and history records, the two public
 * reads, and removal validation. Each transfer document holds a 1-based collection of lines,
 * `DocumentosTransferir`, reached through `GetEdita(n)`. Each line is keyed by origin branch,
 * module, type, series, number, instalment and transfer number. The private helpers use that key
 * to find or remove lines, build a new pending record from the matching history record, and check
 * history and pending existence. `EditaID` and `Edita` wrap the data layer read between
 * extensibility events. `ValidaRemocao` checks each line's liquidations and history and returns
 * false with appended messages when a removal cannot proceed.
 */
using ErpBS100;
using StdBE100;
using CmpBE100;
using VndBE100;
using CblBE100;
using StdPlatBS100;
using ICmpBS100;
using BasBE100;
using InvBE100;
using System;
using VBasic = Microsoft.VisualBasic;

using BSO = ICctBS100;
using BE = CctBE100;

namespace CctBS100
{
    public partial class CctBSTransferencias : CctBSBaseService, BSO.ICctBSTransferencias
    {
        /// <summary>
        /// Gives the amount a line contributes to a rebuilt pending record. For a bank remittance
        /// the line's discount is added back, so ValorRec 100 with ValorDesconto 5 gives 105.
        /// Otherwise it is ValorRec alone.
        /// </summary>
        private double ValorRec(bool RemessaBanc, BE.CctBELinhaTransf BELinhaTransf)
        {
            double functionReturnValue = 0;
            functionReturnValue = BELinhaTransf.ValorRec;
            if (RemessaBanc)
            {
                functionReturnValue = functionReturnValue + BELinhaTransf.ValorDesconto;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Finds the first line whose pending was generated and whose origin key matches. The
        /// origin number is compared to `NumDocOrigInt`. The line's transfer number must also be at
        /// least `NumTransferencia`. Returns that line's transfer number and removes the line from
        /// the collection, or returns 0 when no line matches.
        /// </summary>
        private int DaNumeroTransferencia(BE.CctBEDocumentoTransf ClsDocTransf, string Filial, string TipoDoc, string strSerie, int Numdoc, int NumPrestacao, int NumTransferencia)
        {
            int functionReturnValue = 0;
            int n = 0;
            // `n` tracks the 1-based position of `tmpLocal`, so `GetEdita(n)` and `Remove(n)`
            // address the same line as the loop variable.
            n = 1;
            functionReturnValue = 0;

            foreach (BE.CctBELinhaTransf tmpLocal in ClsDocTransf.DocumentosTransferir)
            {
                if (ClsDocTransf.DocumentosTransferir.GetEdita(n).PendenteGerado)
                {
                    if (Filial == tmpLocal.FilialOrig & strSerie == tmpLocal.SerieOrig & TipoDoc == tmpLocal.TipoDocOrig & Numdoc == tmpLocal.NumDocOrigInt & NumPrestacao == tmpLocal.NumPrestacaoOrig)
                    {
                        // Because the test is `>=`, a line whose transfer number equals the one
                        // passed in still matches.
                        if (tmpLocal.NumTransferencia >= NumTransferencia)
                        {
                            functionReturnValue = tmpLocal.NumTransferencia;
                            // At most one line is removed per call. The break ends the loop right
                            // after removing the line, so enumeration never goes on over the
                            // changed collection.
                            ClsDocTransf.DocumentosTransferir.Remove(n);
                            break;
                        }
                    }
                }
                // `n` must advance on every line, matched or not, or it falls out of step with the
                // enumeration.
                n++;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Builds a new, unsaved pending record from the history record of line `Indice`. The
        /// history is looked up by the line's full origin key including its transfer number.
        /// Identity, dates, entity, currency and classification fields are copied from the history.
        /// The amounts come from the transfer line instead, either converted or raw depending on
        /// the line's monetary correction flag.
        /// </summary>
        private BE.CctBEPendente CriarObjPendente(BE.CctBEDocumentoTransf ClsDocTransf, int Indice, int intDecArredonda, bool RemessaBanc)
        {
            BE.CctBEPendente functionReturnValue = null;
            BE.CctBELinhaTransf BELinhaTransf = null;
            BE.CctBEHistorico BEHistorico ;
            BE.CctBEPendente BEPendente = null;
            BELinhaTransf = ClsDocTransf.DocumentosTransferir.GetEdita(Indice);
            // The history record must exist for this key. Its fields are read directly below
            // without any check.
            BEHistorico = m_objErpBSO.DSO.PagamentosRecebimentos.Historico.Edita(BELinhaTransf.FilialOrig, BELinhaTransf.ModuloOrig, BELinhaTransf.TipoDocOrig, BELinhaTransf.SerieOrig, BELinhaTransf.NumDocOrigInt, BELinhaTransf.NumPrestacaoOrig, BELinhaTransf.NumTransferencia);
            BEPendente = new BE.CctBEPendente();
            // Marked as not in edit mode, so the result is treated as a new pending record rather
            // than an update.
            BEPendente.EmModoEdicao = false;
            BEPendente.IDHistorico = BEHistorico.ID;
            BEPendente.Modulo = BEHistorico.Modulo;
            BEPendente.Filial = BEHistorico.Filial;
            BEPendente.Serie = BEHistorico.Serie;
            BEPendente.Tipodoc = BEHistorico.Tipodoc;
            BEPendente.NumDoc = BEHistorico.NumDoc;
            BEPendente.NumDocInt = BEHistorico.NumDocInt;
            BEPendente.NumPrestacao = BEHistorico.NumPrestacao;
            BEPendente.DataDoc = BEHistorico.DataDoc;
            BEPendente.DataVenc = BEHistorico.DataVenc;
            BEPendente.DataIntroducao = BEHistorico.DataIntroducao;
            // The planned treasury date starts out equal to the due date taken from history.
            BEPendente.DataPrevTes = BEHistorico.DataVenc;
            BEPendente.TipoEntidade = BEHistorico.TipoEntidade;
            BEPendente.Entidade = BEHistorico.Entidade;
            BEPendente.Moeda = BEHistorico.Moeda;
            BEPendente.MoedaDaUEM = BEHistorico.MoedaDaUEM;
            BEPendente.Cambio = BEHistorico.Cambio;
            BEPendente.CambioMAlt = BEHistorico.CambioMAlt;
            BEPendente.CambioMBase = BEHistorico.CambioMBase;
            BEPendente.TipoConta = BEHistorico.TipoConta;
            BEPendente.ModoPag = BEHistorico.ModoPag;
            BEPendente.CodIva = BEHistorico.CodIva;
            BEPendente.CondPag = BEHistorico.CondPag;
            BEPendente.ContaBancaria = BEHistorico.ContaBancaria;
            BEPendente.NumAvisosVenc = BEHistorico.NumAvisosVenc;
            BEPendente.RespCobranca = BEHistorico.RespCobranca;
            BEPendente.TipoEntidadeComercial = BEHistorico.TipoEntidadeComercial;
            BEPendente.EntidadeComercial = BEHistorico.EntidadeComercial;
            BEPendente.EspacoFiscal = BEHistorico.EspacoFiscal;
            BEPendente.RegimeIvaReembolsos = BEHistorico.RegimeIvaReembolsos;
            BEPendente.TipoOperacao = BEHistorico.TipoOperacao;

            BEPendente.ValorTotal = BEHistorico.ValorTotal;

            // A value of 1 means the line's amounts must be re-expressed in the origin document's
            // currency terms.
            if (ClsDocTransf.DocumentosTransferir.GetEdita(Indice).CorreccaoMonetaria == 1)
            {
                // The received value (with the discount added back for remittances) is converted
                // using the transfer document's exchange rate and the origin document's rate. The
                // result is rounded to `intDecArredonda` decimals.
                BEPendente.ValorPendente = STDPriAPIDivisas.TransfMOrigMEsp(ValorRec(RemessaBanc, ClsDocTransf.DocumentosTransferir.GetEdita(Indice)), ClsDocTransf.Cambio, ClsDocTransf.DocumentosTransferir.GetEdita(Indice).CambioDocOrig, intDecArredonda);

                BEPendente.ValorRetencao = ClsDocTransf.DocumentosTransferir.GetEdita(Indice).ValorRetTransfMoedaOrig;
                // Retention and pending retention are both set to the full value, so the new
                // pending record starts with its whole retention outstanding.
                BEPendente.ValorRetencaoPendente = ClsDocTransf.DocumentosTransferir.GetEdita(Indice).ValorRetTransfMoedaOrig;
                // ValorRetencaoGarantia and its pending counterpart both use the converted value.
                BEPendente.ValorRetencaoGarantia = ClsDocTransf.DocumentosTransferir.GetEdita(Indice).ValorRetGarTransfMoedaOrig;
                BEPendente.ValorRetencaoGarantiaPendente = ClsDocTransf.DocumentosTransferir.GetEdita(Indice).ValorRetGarTransfMoedaOrig;
            }
            else
            {
                // Without monetary correction the received value and the retentions are taken from
                // the line unconverted.
                BEPendente.ValorPendente = ValorRec(RemessaBanc, ClsDocTransf.DocumentosTransferir.GetEdita(Indice));
                BEPendente.ValorRetencao = ClsDocTransf.DocumentosTransferir.GetEdita(Indice).ValorRetencao;
                BEPendente.ValorRetencaoPendente = ClsDocTransf.DocumentosTransferir.GetEdita(Indice).ValorRetencao;
                BEPendente.ValorRetencaoGarantia = ClsDocTransf.DocumentosTransferir.GetEdita(Indice).ValorRetencaoGarantia;
                BEPendente.ValorRetencaoGarantiaPendente = ClsDocTransf.DocumentosTransferir.GetEdita(Indice).ValorRetencaoGarantia;
            }

            BEPendente.TotalIva = BEHistorico.TotalIva;
            BEPendente.Vendedor = BEHistorico.Vendedor;
            // The accounting link fields are cleared here, not copied from history, so the new
            // pending record starts without any ledger entry reference.
            BEPendente.IDCabecMovCbl = "";
            BEPendente.CBLDiario = "";
            BEPendente.CBLNumDiario = 0;
            BEPendente.Posto = "";
            BEPendente.PercentagemRetencao = BEHistorico.PercentagemRetencao;
            BEPendente.Origem = BEHistorico.Origem;
            BEPendente.NumTransferencia = BEHistorico.NumTransferencia;
            BEPendente.ContaDomiciliacao = BEHistorico.ContaDomiciliacao;
            BEPendente.NumRemessa = BEHistorico.NumRemessa;
            BEPendente.CambioADataDoc = BEHistorico.CambioADataDoc;
            BEPendente.IDObra = BEHistorico.IDObra;
            BEPendente.WBSItem = BEHistorico.WBSItem;
            BEPendente.TipoLancamento = BEHistorico.TipoLancamento;
            BEPendente.TipoTerceiro = BEHistorico.TipoTerceiro;
            // Payment plan data is carried over only when the history has a plan id of non-zero
            // length after `FStr`. In that case `IDItem` takes the history's `IDDoc`.
            if (VBasic.Strings.Len(m_objErpBSO.DSO.Plat.Utils.FStr(BEHistorico.IdPlano)) > 0)
            {
                BEPendente.IdPlano = BEHistorico.IdPlano;
                BEPendente.NumPagamento = BEHistorico.NumPagamento;
                BEPendente.IDItem = BEHistorico.IDDoc;
            }
            BEPendente.CamposUtil = BEHistorico.CamposUtil;
            functionReturnValue = BEPendente;
            BEHistorico = null;
            BEPendente = null;
            return functionReturnValue;
        }

        /// <summary>
        /// Reports whether a history record exists for line `Indice`'s origin key and transfer
        /// number. Any exception, such as an invalid index, is swallowed and returns false.
        /// </summary>
        private bool ExisteHistorico(BE.CctBEDocumentoTransf ClsDocTransf, int Indice)
        {
            bool functionReturnValue = false;
            try
            {
                functionReturnValue = false;
                BE.CctBELinhaTransf BELinhaTransf = null;
                BELinhaTransf = ClsDocTransf.DocumentosTransferir.GetEdita(Indice);
                return m_objErpBSO.PagamentosRecebimentos.Historico.Existe(BELinhaTransf.FilialOrig, BELinhaTransf.ModuloOrig, BELinhaTransf.TipoDocOrig, BELinhaTransf.SerieOrig, BELinhaTransf.NumDocOrigInt, BELinhaTransf.NumPrestacaoOrig, BELinhaTransf.NumTransferencia);
            }
            catch
            {
                functionReturnValue = false;
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Reports whether a pending record exists in the line's state for its origin key and
        /// transfer number, owned by the expected entity. With `EOrigem` the expected entity is the
        /// line's origin entity. Otherwise it is the document's destination entity. Exceptions
        /// yield false.
        /// </summary>
        private bool ExistePendente(BE.CctBEDocumentoTransf ClsDocTransf, int Indice, bool EOrigem)
        {
            bool functionReturnValue = false;
            string strTipoEntidade = "";
            string strEntidade = "";
            string strEntidade2 = "";
            try
            {
                functionReturnValue = false;
                BE.CctBELinhaTransf BELinhaTransf = null;
                BELinhaTransf = ClsDocTransf.DocumentosTransferir.GetEdita(Indice);
                if (EOrigem)
                {
                    strTipoEntidade = BELinhaTransf.TipoEntidadeOrigem;
                    strEntidade = BELinhaTransf.EntidadeOrigem;
                }
                else
                {
                    strTipoEntidade = ClsDocTransf.TipoEntidadeDestino;
                    strEntidade = ClsDocTransf.EntidadeDestino;
                }
                // The existence result is assigned and tested in one step. The entity check below
                // can then only lower it to false.
                if (functionReturnValue = m_objErpBSO.PagamentosRecebimentos.Pendentes.ExistePendenteEstado(BELinhaTransf.FilialOrig, BELinhaTransf.ModuloOrig, BELinhaTransf.TipoDocOrig, BELinhaTransf.SerieOrig, BELinhaTransf.NumDocOrigInt, BELinhaTransf.Estado, BELinhaTransf.NumPrestacaoOrig, BELinhaTransf.NumTransferencia))
                {
                    strEntidade2 = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorAtributo(BELinhaTransf.ModuloOrig, BELinhaTransf.TipoDocOrig, BELinhaTransf.NumDocOrigInt, BELinhaTransf.NumPrestacaoOrig, BELinhaTransf.SerieOrig, BELinhaTransf.FilialOrig, BELinhaTransf.Estado, BELinhaTransf.NumTransferencia, "Entidade"));
                    // Only the entity code is compared, ignoring case. The entity type chosen
                    // above is not part of the comparison.
                    if (string.Compare(strEntidade2, strEntidade, true) != 0)
                    {
                        functionReturnValue = false;
                    }
                }
            }
            catch
            {
                functionReturnValue = false;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Raises "AntesDeEditarID" and then reads the document by id from the data layer.
        /// "DepoisDeEditarID" is raised only if the read does not throw. The read's result is
        /// returned as is.
        /// </summary>
        public BE.CctBEDocumentoTransf EditaID(string Id)
        {
            m_objErpBSO.Extensibility.TriggerEvent(this, this.ModuloActual, "AntesDeEditarID", Id);
            BE.CctBEDocumentoTransf functionReturnValue = m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.EditaID(Id);
            m_objErpBSO.Extensibility.TriggerEvent(this, this.ModuloActual, "DepoisDeEditarID", Id);
            return functionReturnValue;
        }

        /// <summary>
        /// Same event-wrapped pattern as `EditaID`, reading the document by branch, type, series
        /// and number.
        /// </summary>
        public BE.CctBEDocumentoTransf Edita(string Filial, string TipoDoc, string strSerie, int Numdoc)
        {
            m_objErpBSO.Extensibility.TriggerEvent(this, this.ModuloActual, "AntesDeEditar", Filial, TipoDoc, strSerie, Numdoc);
            BE.CctBEDocumentoTransf functionReturnValue = m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.Edita(Filial, TipoDoc, strSerie, Numdoc);
            m_objErpBSO.Extensibility.TriggerEvent(this, this.ModuloActual, "DepoisDeEditar", Filial, TipoDoc, strSerie, Numdoc);
            return functionReturnValue;
        }

        /// <summary>
        /// Checks whether a transfer document can be removed. It starts from true and sets false on
        /// each failed check. `StrErro` is appended to and never cleared, so messages build up on
        /// top of whatever the caller passed in. A null document fails at once with message 9871.
        /// </summary>
        public bool ValidaRemocao(BE.CctBEDocumentoTransf ClsDocTransf, ref string StrErro)
        {
            bool functionReturnValue = false;
            functionReturnValue = true;

            if (ClsDocTransf != null)
            {
                foreach (BE.CctBELinhaTransf Linha in ClsDocTransf.DocumentosTransferir)
                {
                   // Lines that move the balance to another entity need the history record that
                   // removal would restore. When no pending was generated, they also need the
                   // liquidation.
                   if (Linha.TransfereEntidade)
                    {
                        if(Linha.PendenteGerado)
                        {
                            if(!m_objErpBSO.PagamentosRecebimentos.Historico.Existe(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrigInt, Linha.NumPrestacaoOrig, Linha.NumTransferencia))
                            {
                                functionReturnValue = false;
                                StrErro += m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9867, "GCP") + Linha.FilialOrig + " - " + Linha.SerieOrig + " - " + Linha.TipoDocOrig + " - " + Linha.NumDocOrig + Environment.NewLine;
                            }
                        }
                        else
                        {
                            // The liquidation is keyed by transfer number before instalment, the
                            // reverse of the history lookup's argument order.
                            if (!m_objErpBSO.PagamentosRecebimentos.Liquidacoes.ExisteLiquidacao(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrigInt, Linha.NumTransferencia, Linha.NumPrestacaoOrig))
                            {
                                functionReturnValue = false;
                                StrErro += m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9520, "GCP"), Linha.FilialOrig, Linha.SerieOrig, Linha.TipoDocOrig, Linha.NumDocOrigInt) + Environment.NewLine;
                            }
                            if (!m_objErpBSO.PagamentosRecebimentos.Historico.Existe(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrigInt, Linha.NumPrestacaoOrig, Linha.NumTransferencia))
                            {
                                functionReturnValue = false;
                                StrErro += m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9867, "GCP") + Linha.FilialOrig + " - " + Linha.SerieOrig + " - " + Linha.TipoDocOrig + " - " + Linha.NumDocOrigInt + Environment.NewLine;
                            }
                        }                     
                    } //IF TRANSFERE ENTIDADE
                    else
                    {
                        // For other lines, a liquidation is required only when no pending was
                        // generated for the line.
                        if(!Linha.PendenteGerado)
                        {
                            if (!m_objErpBSO.PagamentosRecebimentos.Liquidacoes.ExisteLiquidacao(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrigInt, Linha.NumTransferencia, Linha.NumPrestacaoOrig))
                            {
                                functionReturnValue = false;
                                StrErro += m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9520, "GCP"), Linha.FilialOrig, Linha.SerieOrig, Linha.TipoDocOrig, Linha.NumDocOrig) + Environment.NewLine;
                            }
                        }
                        // The transfer type is worked out from the line and the document's
                        // destination state, entity, account type, third-party type and the
                        // keep-entity flag. Both branches that follow require the line's history
                        // to exist and add the same message when it does not.
                        TipoTransferencia transfEstado = DaTipoTransferencia(Linha, ClsDocTransf.EstadoDestino, ClsDocTransf.TipoEntidadeDestino, ClsDocTransf.EntidadeDestino, ClsDocTransf.TipoContaDestino, ClsDocTransf.MantemEntidadePendentes, ClsDocTransf.TipoTerceiroDestino);
                        if (transfEstado != TipoTransferencia.TpTransfEstado)
                        {
                            if (!m_objErpBSO.PagamentosRecebimentos.Historico.Existe(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrigInt, Linha.NumPrestacaoOrig, Linha.NumTransferencia))
                            {
                                functionReturnValue = false;
                                StrErro += m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9867, "GCP") + Linha.ModuloOrig + " - " + Linha.TipoDocOrig + " - " + Linha.NumDocOrigInt + Environment.NewLine;
                            }
                        }
                        else
                        {
                            if (!m_objErpBSO.PagamentosRecebimentos.Historico.Existe(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrigInt, Linha.NumPrestacaoOrig, Linha.NumTransferencia))
                            {
                                functionReturnValue = false;
                                StrErro += m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9867, "GCP") + Linha.ModuloOrig + " - " + Linha.TipoDocOrig + " - " + Linha.NumDocOrigInt + Environment.NewLine;
                            }
                        }
                        // When this check reports true, the liquidation is treated as not being
                        // the last one for the origin document. The check can also add its own
                        // text to `StrErro`. It then gets message 5342, and the break skips all
                        // remaining lines, so later lines add no messages.
                        if (FuncoesComunsBS.Documentos.VerificaSeUltimaLiquidacao(ClsDocTransf.Tipodoc, m_objErpBSO.DSO.Plat.Utils.FInt(ClsDocTransf.NumDoc), ClsDocTransf.Serie, ClsDocTransf.DataDoc, Linha.ModuloOrig, Linha.SerieOrig, Linha.FilialOrig, Linha.TipoDocOrig, Linha.NumDocOrigInt, Linha.NumPrestacaoOrig, Linha.NumTransferencia, ClsDocTransf.DataUltimaActualizacao, ClsDocTransf.TipoEntidade, Linha.TipoConta, Linha.Estado,ref StrErro))
                        {
                            functionReturnValue = false;
                            StrErro += m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(5342, "GCP") + Environment.NewLine;
                            break;
                        }

                    } //END IF TRANSFERENCIA ENTIDADE
                }

                // Only a document already saved (in edit mode), on a licensed branch setup with a
                // valid branch database, is checked against the last export.
                if (ClsDocTransf.EmModoEdicao)
                {
                    if (m_objErpBSO.Base.Filiais.LicencaDeFilial == true & m_objErpBSO.Base.Filiais.BDFiliaisValida == true)
                    {
                        int n = 0;
                        // The export check is skipped when the document type allows changes after
                        // export.
                        if (m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(ClsDocTransf.Tipodoc, "PermiteAltAposExp")) == false)
                        {
                            // Reads the version stamp of the document's `CabLiq` header. Single
                            // quotes in the text keys are doubled so that they stay literal inside
                            // the SQL string.
                            n = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.DSO.Base.Filiais.DaAtributoTimesTamp("SELECT VersaoUltAct As Versao FROM CabLiq WITH (NOLOCK) WHERE Filial='" + (ClsDocTransf.Filial ?? "").Replace("'", "''") + "' AND Serie='" + (ClsDocTransf.Serie ?? "").Replace("'", "''") + "' AND TipoDoc='" + (ClsDocTransf.Tipodoc ?? "").Replace("'", "''") + "' AND NumDoc=" + m_objErpBSO.DSO.Plat.Utils.FInt(ClsDocTransf.NumDoc)));
                            // A result of -1 skips the comparison.
                            if (n != -1)
                            {
                                // If `CabLiq` was last exported after this document's version, the
                                // document already went out in an export and cannot be removed
                                // here.
                                if (m_objErpBSO.DSO.Plat.Utils.FDbl(m_objErpBSO.DSO.Base.Filiais.TSUltimaExportacao("CabLiq")) > n)
                                {
                                    functionReturnValue = false;
                                    StrErro += m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9070, "GCP"), ClsDocTransf.Tipodoc) + Environment.NewLine;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                functionReturnValue = false;
                // The null-document message is formatted with two empty arguments.
                StrErro += m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9871, "GCP"), "", "") + Environment.NewLine;
            }
            return functionReturnValue;
        }
    }
}
