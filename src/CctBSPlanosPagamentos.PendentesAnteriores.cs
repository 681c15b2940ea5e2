/*
 * Keeps the pending records (pendentes) of a payment plan in step with the history (Historico) and
 * plan tables. GeraPendentesAnteriores rebuilds or relinks the history and pending rows for each
 * document in the plan, based on the pendente whose previous instalment and transfer numbers match
 * the document. RemovePendentesGerados works the other way when a plan is undone. It either
 * removes a generated history entry or recalculates it, stores the remaining value back on the
 * plan, and finally clears IdPlano on history rows the plan only partly covered. ValidaRemocao,
 * ExistemLiquidacoesPlano and ExisteLiquidacao answer whether a plan may be removed or has been
 * settled. The DaValor…/ActualizaValor… members pass straight through to the data service.
 */
using StdBE100;
using StdPlatBS100;
using ErpBS100;
using CctBE100;
using ICctBS100;
using ICctDS100;
using Microsoft.VisualBasic;
using PrimaveraSupportNetSupport.PInvoke.SafeNative;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CctBS100
{
    public partial class CctBSPlanosPagamentos : CctBSBaseService, ICctBS100.ICctBSPlanosPagamentos
    {
        private void ActualizaPendentes(CctBEPlanoPagamentos BEPlanoPagamentos)
        {
            CctBELinhaPlanoPagamentos oLinha = null;
            CctBEPendentePlanoPagamentos oPendente = null;
            string sSQL = "";

            foreach (CctBELinhaPlanoPagamentos oLinha_loopVariable in BEPlanoPagamentos.Linhas) {
                oLinha = oLinha_loopVariable;
                // The SQL text is reset once per plan line; inside the inner loop each pendente
                // appends to it.
                sSQL = "";
                foreach (CctBEPendentePlanoPagamentos oPendente_loopVariable in oLinha.Pendentes) {
                    oPendente = oPendente_loopVariable;
                    sSQL = sSQL + "UPDATE PendentesPlanosPagamentos SET" + Environment.NewLine;
                    sSQL = sSQL + "    IdHistorico     = '@1@'" + Environment.NewLine;
                    sSQL = sSQL + ",   ValorPendente   = @2@" + Environment.NewLine;
                    sSQL = sSQL + "WHERE IdPlano = '@3@' AND NumPagamento = @4@ AND IDDocumento = '@5@' AND NumPrestacao = @6@ AND NumTransferencia = @7@" + Environment.NewLine;
                    sSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(sSQL, oPendente.IdHistorico, oPendente.ValorPendente, oPendente.IdPlano, oPendente.NumPagamento, oPendente.IdDocumento, oPendente.NumPrestacao, oPendente.NumTransferencia);
                    m_objErpBSO.DSO.ExecuteSQL(sSQL);
                    oPendente = null;
                }
                oLinha = null;
            }
            oLinha = null;
            oPendente = null;
        }

        /// <summary>
        /// Runs both checks even when the first fails, so Erros can collect two messages, each
        /// ending with a newline. The result is true only when the plan is not executed and no
        /// later plan exists for its Id.
        /// </summary>
        private bool ValidaRemocao(CctBEPlanoPagamentos BEPlanoPagamentos, ref string Erros)
        {
            bool ValidaRemocao = false;

            ValidaRemocao = true;

            // Both sides are cast to int, so the comparison is on the enum's numeric value.
            if ((int)BEPlanoPagamentos.Estado == (int)CctBEPlanoPagamentos.EstadoPlanoPagamento.EPlanoPagamentoExecutado)
            {
                ValidaRemocao = false;
                Erros = string.Format("{0}{1}{2}", Erros, CctBS100.Properties.Resources.RES_NaoEPossivelRemoverPlanosPag, Environment.NewLine);
            }

            if (m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.ExistePlanoPosterior(BEPlanoPagamentos.Id))
            {
                ValidaRemocao = false;
                Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(16892, "GCP") + Environment.NewLine;
            }

            return ValidaRemocao;
        }

        /// <summary>
        /// Loads the plan by number and returns true at the first pendente whose source document
        /// has a live settlement. It returns false when no line or pendente has one, including a
        /// plan with no lines.
        /// </summary>
        public bool ExistemLiquidacoesPlano(int NumPlano)
        {
            bool bResult = false;
            CctBEPlanoPagamentos oPlano = Edita(NumPlano);
            foreach (CctBELinhaPlanoPagamentos oLinha in oPlano.Linhas) {
                foreach (CctBEPendentePlanoPagamentos oPendente in oLinha.Pendentes) {
                    if (ExisteLiquidacao(oPendente.Filial, oPendente.Modulo, oPendente.Tipodoc, oPendente.Serie, oPendente.NumDoc, oPendente.NumTransferencia, oPendente.NumPrestacao))
                    {
                        bResult = true;
                        return bResult;
                    }
                }
            }
            return bResult;

        }

        /// <summary>
        /// Returns true when at least one settlement line matches the origin document key (module,
        /// type, number, branch, series, instalment, transfer). The settlement header must not be
        /// voided (Anulado = 0), and the line must not be one that generated a pendente
        /// (PendenteGerado = 0). Settlements that appear in RastreabilidadeEstornos, as either
        /// origin or destination, are excluded by the two left joins requiring no match.
        /// </summary>
        private bool ExisteLiquidacao(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, int NumTransferencia, int NumPrestacao)
        {
            string sSQL = "";
            
            sSQL = "  SELECT TOP 1 TipoDocOrig \r\n                    FROM       LinhasLiq       LQ \r\n                    INNER JOIN CabLiq          CL ON CL.Id = LQ.IdCabLiq AND CL.Anulado = 0 \r\n                    INNER JOIN DocumentosCCT   DC ON DC.Documento = LQ.TipoDoc \r\n                    LEFT  JOIN RastreabilidadeEstornos REDest ON REDest.IdDocDestino = LQ.IdCabLiq \r\n                    LEFT  JOIN RastreabilidadeEstornos REOrig ON REOrig.IdDocOrigem = LQ.IdCabLiq \r\n                    WHERE      ModuloOrig   = @1@ AND TipoDocOrig      = @2@ AND NumDocOrigInt  = @3@ AND FilialOrig = @4@ AND SerieOrig = @5@  \r\n                    AND        NumPrestacao = @6@ AND NumTransferencia = @7@ AND PendenteGerado = 0 \r\n                    AND        REDest.Id IS NULL  AND REOrig.Id IS NULL ";
            // The values are passed in placeholder order, not parameter order: Modulo fills @1@,
            // TipoDoc @2@, Numdoc @3@, Filial @4@, Serie @5@, NumPrestacao @6@ and
            // NumTransferencia @7@.
            sSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt(sSQL, Modulo, TipoDoc, Numdoc, Filial, Serie, NumPrestacao, NumTransferencia);
            return !m_objErpBSO.Consulta(sSQL).Vazia();
        }

        /// <summary>
        /// For every document of the plan, finds the matching pendente and either updates the
        /// document's existing history record or clones the pendente's history record under a new
        /// GUID. It then refreshes the pending row's DataPrevTes, ValorPendente and Estado, and
        /// relinks LinhasPendentes and the previous plan to the new history ID. Documents without a
        /// matching pendente are skipped.
        /// </summary>
        private void GeraPendentesAnteriores(CctBEPlanoPagamentos BEPlanoPagamentos)
        {
            CctBEPendentePlanoPagamentos oPendenteGerado = null;
            CctBEDocPlanoPagamentos oDocPlano = null;
            CctBEHistorico oHist = null;
            StdBECamposChave ocolCampos = null;

            string sIDHistorico = "";
            string sEstado = "";

            // Flattens the pendentes of all lines into one list of document ID, previous transfer,
            // previous instalment and pending value.
            var docList = (from l in BEPlanoPagamentos.Linhas
                                   select (from n in l.Pendentes
                                           select new
                                           {
                                               DocumentoID = n.IdDocumento,
                                               TransAnterior = n.NumTransferenciaAnt,
                                               PrestAnterior = n.NumPrestacaoAnt,
                                               ValorPendente = n.ValorPendente
                                           }).ToList()).SelectMany(x => x).ToList();

            foreach (CctBEDocPlanoPagamentos oDocPlano_loopVariable in BEPlanoPagamentos.Documentos) {
                oDocPlano = oDocPlano_loopVariable;
                // Cleared per document: it is only set when a history record is cloned, and the
                // later steps test it to tell the two branches apart.
                sIDHistorico = "";

                
                    // Matches on the pendente's previous instalment and transfer numbers against
                    // the document's current ones.
                    oPendenteGerado = DaPendenteGerado(BEPlanoPagamentos, oDocPlano.IdDocumento, oDocPlano.NumPrestacao, oDocPlano.NumTransferencia);
                    if (oPendenteGerado != null)
                    {

                        oHist = m_objErpBSO.PagamentosRecebimentos.Historico.Edita(oDocPlano.Filial, oDocPlano.Modulo, oDocPlano.Tipodoc, oDocPlano.Serie, oDocPlano.NumDoc, oDocPlano.NumPrestacao, oDocPlano.NumTransferencia);
                        if (oHist != null)
                        {
                            // The document's pending value is taken from what the previous plan
                            // still had outstanding for this document.
                            var valPendAnteriorDoc = DaValorPendenteDocPlanoAnterior(oHist.IDDoc, BEPlanoPagamentos.Id, oPendenteGerado.NumTransferenciaAnt, oPendenteGerado.NumPrestacaoAnt);
                            oDocPlano.ValorPendente = valPendAnteriorDoc;
                            // Recalculates with the history's old ValorTotal, then replaces
                            // ValorTotal with the document's total before saving.
                            CalculaValores(oHist, oHist.ValorTotal, valPendAnteriorDoc);
                            oHist.ValorTotal = oDocPlano.ValorTotal;
                            ActualizaHistorico(oHist, "");
                            ActualizaValoresPendentesHistorico(oHist);
                            // A pending row is inserted only if none exists for this history ID
                            // and state. Module "L" goes through InserePendenteCCT with the
                            // forecast treasury date; every other module goes through
                            // GCP_CCT_InserePendente.
                            if (!m_objErpBSO.PagamentosRecebimentos.Pendentes.ExistePendenteEstadoID(oHist.ID, oDocPlano.Estado))
                            {
                                if (oHist.Modulo != "L")
                                {
                                    GCP_CCT_InserePendente(oHist.ID, oDocPlano.Modulo, oDocPlano.Estado);
                                }
                                else
                                {
                                    InserePendenteCCT(oHist.ID, oDocPlano.DataPrevTes);
                                }
                            }
                            sEstado = oDocPlano.Estado;
                            oDocPlano.IdHistorico = oHist.ID;
                        }
                        else
                        {
                            // No history record exists for the document's own key, so the one
                            // referenced by the matched pendente is loaded and reused as a new
                            // record.
                            sEstado = DevolveEstadoConfigDoc(oDocPlano);
                            oHist = m_objErpBSO.PagamentosRecebimentos.Historico.EditaID(oPendenteGerado.IdHistorico);
                            if (oHist != null)
                            {
                                var valPendAnteriorDoc = DaValorPendenteDocPlanoAnterior(oHist.IDDoc, BEPlanoPagamentos.Id, oPendenteGerado.NumTransferenciaAnt, oPendenteGerado.NumPrestacaoAnt);
                                oDocPlano.ValorPendente = valPendAnteriorDoc;
                                // The loaded object gets a fresh GUID and has edit mode switched
                                // off. Its instalment, transfer, due date, payment mode, plan
                                // link, account type and state are then taken from the document
                                // and pendente.
                                sIDHistorico = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                                oHist.EmModoEdicao = false;
                                oHist.ID = sIDHistorico;
                                oHist.NumPrestacao = oDocPlano.NumPrestacao;
                                oHist.NumTransferencia = oDocPlano.NumTransferencia;
                                oHist.DataVenc = oDocPlano.DataVenc;
                                oHist.ModoPag = oDocPlano.ModoPag;
                                CalculaValores(oHist, oHist.ValorTotal, valPendAnteriorDoc);
                                oHist.IdPlano = oDocPlano.IdPlanoAnt;
                                // A previous payment number of zero or less, or none at all, is
                                // stored as null.
                                oHist.NumPagamento = (oDocPlano.NumPagamentoAnt.HasValue && oDocPlano.NumPagamentoAnt.Value > 0) ? oDocPlano.NumPagamentoAnt : default(int?);
                                oHist.TipoConta = oPendenteGerado.TipoConta;
                                oHist.EstadoActual = oPendenteGerado.Estado;
                                oHist.ValorRetencao = 0;
                                oHist.ValorRetencaoGarantia = 0;
                                oDocPlano.IdHistorico = sIDHistorico;
                                ActualizaHistorico(oHist, "");
                            }
                        }
                        
                        if (oHist != null)
                        {
                            // Only a cloned record (non-empty sIDHistorico) in module "M" or "L"
                            // gets a new CCT pending row here. The state used for the attribute
                            // update below then becomes the clone's EstadoActual.
                            if ((oHist.Modulo == "M" | oHist.Modulo == "L") && Strings.Len(sIDHistorico) > 0)
                            {
                                InserePendenteCCT(sIDHistorico, oDocPlano.DataPrevTes);
                                sEstado = oHist.EstadoActual;
                            }
                            ocolCampos = new StdBECamposChave();
                            ocolCampos.AddCampoChave("DataPrevTes", oDocPlano.DataPrevTes);
                            ocolCampos.AddCampoChave("ValorPendente", oDocPlano.ValorPendente);
                            ocolCampos.AddCampoChave("Estado", oDocPlano.Estado);
                            // Updates the pending row identified by history ID and sEstado with
                            // the date, value and state taken from the plan document.
                            m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaValorAtributosID(oHist.ID, sEstado, ocolCampos.CamposChave);
                            if (oHist.Modulo == "M")
                            {
                                // For module "M", points LinhasPendentes rows that still carry the
                                // document ID as IdHistorico to the new history ID. Only documents
                                // belonging to this plan are affected.
                                m_objErpBSO.DSO.ExecuteSQL(m_objErpBSO.DSO.Plat.Sql.FormatSQL("UPDATE LP SET LP.IDHistorico = '@1@' " + "FROM LinhasPendentes LP INNER JOIN DocsPlanosPagamentos DP ON DP.IdDocumento = Lp.IdHistorico " + "WHERE DP.IdPlano = '@2@' AND LP.IdHistorico = '@3@'", sIDHistorico, oDocPlano.IdPlano, oDocPlano.IdDocumento));
                            }
                            oHist = null;
                            ocolCampos = null;
                            // Writes sIDHistorico into the previous plan's pendente. sIDHistorico
                            // stays empty when the document's own history record was found.
                            if (!string.IsNullOrEmpty(oDocPlano.IdPlanoAnt) && oDocPlano.NumPagamentoAnt.HasValue)
                            {
                                m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.ActualizaValorAtributoIDPendente(oDocPlano.IdPlanoAnt, oDocPlano.NumPagamentoAnt.Value, oDocPlano.IdDocumento, oDocPlano.NumPrestacao, oDocPlano.NumTransferencia, "IdHistorico", sIDHistorico);
                            }
                        }
                    }
                    oPendenteGerado = null;
                
            }
        }

        /// <summary>
        /// Delegates to the data service.
        /// </summary>
        public double DaValorPendentePlanoPagamento(string IdPlanoPagamento)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.DaValorPendentePlanoPagamento(IdPlanoPagamento);
        }

        public double DaValorLiquidadoPlanoPagamento(string IdPlanoPagamento)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.DaValorLiquidadoPlanoPagamento(IdPlanoPagamento);
        }

        /// <summary>
        /// Pending value of a document in the plan that preceded IdPlanoPagamento, keyed by the
        /// previous transfer and instalment numbers.
        /// </summary>
        public double DaValorPendenteDocPlanoAnterior(string IdDocumento, string IdPlanoPagamento, int NumTransferenciaAnterior, int NumPrestacaoAnterior)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.DaValorPendenteDocPlanoAnterior(IdDocumento, IdPlanoPagamento, NumTransferenciaAnterior, NumPrestacaoAnterior);
        }

        public double DaValorPendenteDocPlano(string IdDocumento, string IdPlanoPagamento, int NumTransferencia, int NumPrestacao)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.DaValorPendenteDocPlano(IdDocumento, IdPlanoPagamento, NumTransferencia, NumPrestacao);
        }

        public void ActualizaValorPendenteDocPlano(string IdDocumento, string IdPlanoPagamento, int NumTransferencia, int NumPrestacao, double ValorPendente)
        {
            m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.ActualizaValorPendenteDocPlano(IdDocumento, IdPlanoPagamento, NumTransferencia, NumPrestacao, ValorPendente);
        }

        /// <summary>
        /// Linear search over every line's pendentes. It returns the first one whose IdDocumento
        /// and previous instalment/transfer numbers match, or null.
        /// </summary>
        private CctBEPendentePlanoPagamentos DaPendenteGerado(CctBEPlanoPagamentos BEPlanoPagamentos, string IDDocumento, int NumPrestacao, int NumTransferencia)
        {
            foreach (CctBELinhaPlanoPagamentos n in BEPlanoPagamentos.Linhas)
            {
                foreach (CctBEPendentePlanoPagamentos nn in n.Pendentes)
                {
                    if (nn.IdDocumento == IDDocumento && nn.NumPrestacaoAnt == NumPrestacao && nn.NumTransferenciaAnt == NumTransferencia)
                    {
                        return nn;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reverses what the plan generated. Each pendente is compared with the value still pending
        /// for its document in this plan, and that value is stored back on the plan's pendente.
        /// </summary>
        private void RemovePendentesGerados(CctBEPlanoPagamentos BEPlanoPagamentos)
        {
            // Decimal places come from the plan currency's DecArredonda attribute, so the
            // comparison below ignores differences beyond the currency's rounding.
            int NumDecimais = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Moedas.DaValorAtributo(BEPlanoPagamentos.Moeda, "DecArredonda"));
            IEnumerable<CctBEPendentePlanoPagamentos> plpag = BEPlanoPagamentos.Linhas.SelectMany(l => l.Pendentes);
            foreach (CctBEPendentePlanoPagamentos plp in plpag  )
            {
                double valPend = DaValorPendenteDocPlano(plp.IdDocumento, BEPlanoPagamentos.Id, plp.NumTransferencia, plp.NumPrestacao);
                // A pending value of zero skips history handling; the zero is still written to the
                // plan's pendente below.
                if (valPend != 0)
                {
                    // Nothing has been paid against this pendente when the remaining value equals
                    // its total, so its history entry is removed outright. With total 100.00 and
                    // remaining 100.00, RemoveHistorico runs.
                    if (u2lpri.Arredonda(valPend, NumDecimais) == u2lpri.Arredonda(plp.ValorTotal, NumDecimais))
                    {
                        RemoveHistorico(plp.Filial, plp.Modulo, plp.Tipodoc, plp.Serie, plp.NumDoc, plp.NumPrestacao, plp.NumTransferencia, plp.IdHistorico, "");
                    }
                    else
                    {
                        CctBEHistorico objHistorico = m_objErpBSO.PagamentosRecebimentos.Historico.Edita(plp.Filial, plp.Modulo, plp.Tipodoc, plp.Serie, plp.NumDoc, plp.NumPrestacao, plp.NumTransferencia);
                        if (objHistorico != null)
                        {
                            // Partly paid: the third argument is total minus remaining. With total
                            // 100 and remaining 40, CalculaValores receives 100 and 60.
                            CalculaValores(objHistorico, objHistorico.ValorTotal, objHistorico.ValorTotal - valPend);
                            m_objErpBSO.PagamentosRecebimentos.Historico.Actualiza(objHistorico, "");

                            // The pending row is deleted for transfers above zero or for modules
                            // "M" and "L", and only when the history record has an ID.
                            if ((plp.NumTransferencia > 0 || plp.Modulo == "M") || plp.Modulo == "L")
                            {
                                if (Strings.Len(objHistorico.ID) > 0)
                                {
                                    GCP_CCT_DeletePendente(objHistorico.ID, "");
                                }
                            }
                        }
                    }
                }
                // Runs for every pendente, storing the value read from the plan regardless of
                // which branch ran.
                m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.ActualizaValorAtributoIDPendente(BEPlanoPagamentos.Id, plp.NumPagamento, plp.IdDocumento, plp.NumPrestacao, plp.NumTransferencia, "ValorPendente", valPend);
            }
            RemoveIdPlanoHistorico(BEPlanoPagamentos.Id);
        }
        /// <summary>
        /// Remove IdPlano nos Historicos em que Plano foi executado parcialmente
        /// </summary>
        private void RemoveIdPlanoHistorico(string IdPlano)
        {

            // Any exception is caught and discarded, so a failed update leaves IdPlano set without
            // the caller being told.
            try
            {
                // Clears IdPlano on history rows linked to this plan that still have a non-zero
                // pending value. The plan must hold a pendente for the same document and
                // instalment but a different transfer number. The tables are read with NOLOCK
                // hints.
                string sSQL = @"
                    UPDATE     H
                    SET        H.IdPlano = NULL
                    FROM       CabecPlanosPagamentos     C  WITH (NOLOCK) 
                    INNER JOIN Historico                 H  WITH (NOLOCK) ON  H.IdPlano           =  C.Id
                    INNER JOIN Pendentes                 P  WITH (NOLOCK) ON  H.ID                =  P.IDHistorico 
                    INNER JOIN PendentesPlanosPagamentos PP WITH (NOLOCK) ON  PP.IdPlano          =  C.Id
                                                                          AND PP.IdDocumento      =  H.IdDoc
                                                                          AND PP.NumPrestacao     =  H.NumPrestacao
                                                                          AND PP.NumTransferencia <> H.NumTransferencia
                    WHERE      C.Id               = '@1@' 
                    AND        P.ValorPendente    <>  0 ";
                sSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(sSQL, IdPlano);
                m_objErpBSO.DSO.ExecuteSQL(sSQL);
            }
            catch 
            {
            }
        }

    }
}
