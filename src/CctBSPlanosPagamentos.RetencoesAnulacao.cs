/*
 * Restores the retention summaries of pending entries back onto a payment-plan document's own
 * history. A pending entry qualifies when it has a history id and matches the document's id,
 * installment number and transfer number. For each such entry it reads the ResumoRetencao rows,
 * builds SQL that merges each row into the document's history, and adds each value to a normal or
 * a guarantee total according to TipoRetencao. The merge runs first, then the Historico and
 * Pendentes totals grow by the rounded sums, and the source rows are deleted last.
 */
namespace CctBS100
{
    using System;
    using System.Dynamic;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using Microsoft.VisualBasic;
    using PrimaveraSupportNetSupport.PInvoke.SafeNative;
    using Primavera.Extensibility.BusinessEntities;
    using Primavera.Platform.Exceptions;
    using Primavera.MicroServices.Base;
    using BasBE100;
    using CctBE100;
    using ErpDS100;
    using FuncoesComuns100;
    using ICctBS100;
    using ICctDS100;
    using StdBE100;
    using StdCaching;

    public partial class CctBSPlanosPagamentos : CctBSBaseService, ICctBSPlanosPagamentos
    {
        /// <summary>
        /// Builds two SQL batches while walking the plan: one that removes the pending entries'
        /// retention rows and one that merges them into the document's history. Nothing is executed
        /// until every line and pending entry has been visited.
        /// </summary>
        private void ReconstroiRetencoesPendenteAnulacao(CctBE100.CctBEDocPlanoPagamentos objDocPlano, CctBE100.CctBEPlanoPagamentos objPlano)
        {
            // Restaurar retenções que foram apagadas...
            CctBE100.CctBELinhaPlanoPagamentos objLinha = default;
            CctBE100.CctBEPendentePlanoPagamentos objPendente = default;
            StdBE100.StdBELista objLstRteAtivos = default;
            string strSQLInsertPendente = "";
            string strSQLInsertRetencao = "";
            int intDecArredondaMoeda = 0;
            double dValorRetenTotal = 0;
            double dValorRetenTotalGarantia = 0;
            string strSQL = "";
            // The number of decimals used to round the summed retentions comes from the
            // DecArredonda attribute of the plan's currency.
            intDecArredondaMoeda = (int)m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Moedas.DaValorAtributo(objPlano.Moeda, "DecArredonda"));
            // Pegar nas retenções existentes no plano e ver se o documento é responsável por alguma delas
            foreach (CctBE100.CctBELinhaPlanoPagamentos objLinhaPlano in objPlano.Linhas)
            {
                objLinha = objLinhaPlano;
                // Percorrer as linhas pendentes
                foreach (CctBE100.CctBEPendentePlanoPagamentos objPendentePlano in objLinha.Pendentes)
                {
                    // Pending entries with no history id have no retention rows to recover, so
                    // they are skipped.
                    if (!string.IsNullOrEmpty(objPendentePlano.IdHistorico))
                    {
                        // Only entries whose previous installment and transfer numbers equal the
                        // document's current ones are restored onto it.
                        objPendente = objPendentePlano;
                        // Ver se correspondem ao documento do plano
                        if (objPendente.IdDocumento == objDocPlano.IdDocumento && objPendente.NumPrestacaoAnt == objDocPlano.NumPrestacao && objPendente.NumTransferenciaAnt == objDocPlano.NumTransferencia)
                        {
                            // obter retenções eliminadas relacionadas com o pendente
                            strSQL = "SELECT * FROM ResumoRetencao WHERE IdHistorico = '@1@'";
                            strSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSQL, objPendente.IdHistorico);
                            objLstRteAtivos = m_objErpBSO.Consulta(strSQL);
                            // A null result from the query adds nothing to either batch.
                            if (!(objLstRteAtivos is null))
                            {
                                while (!(objLstRteAtivos.NoFim()))
                                {
                                    // A delete for the same history id is appended once per
                                    // retention row, so after the first one runs the repeated
                                    // copies find nothing left to remove.
                                    strSQLInsertPendente = strSQLInsertPendente + "DELETE FROM ResumoRetencao WHERE IdHistorico = '@1@'" + Environment.NewLine;
                                    // FormatSQL runs over the whole accumulated batch.
                                    // Placeholders from earlier rows have already been replaced,
                                    // so only the newly appended text picks up the current values.
                                    strSQLInsertPendente = m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSQLInsertPendente, objPendente.IdHistorico);
                                    // Rows are matched on entity type, entity and income type. If
                                    // the document's history already has a matching row, Valor and
                                    // Incidencia are added to it; otherwise the pending entry's
                                    // row is copied with the document's history id.
                                    strSQLInsertRetencao = strSQLInsertRetencao + "IF EXISTS(SELECT 1 FROM ResumoRetencao WHERE IdHistorico = '@3@' AND TipoEntidadeRetencao = '@5@' AND EntidadeRetencao = '@6@' AND TipoRendimento = '@7@')" + Environment.NewLine;
                                    strSQLInsertRetencao = strSQLInsertRetencao + "    UPDATE ResumoRetencao SET" + Environment.NewLine;
                                    strSQLInsertRetencao = strSQLInsertRetencao + "        Valor = Valor + @1@, Incidencia = Incidencia + @2@" + Environment.NewLine;
                                    strSQLInsertRetencao = strSQLInsertRetencao + "    WHERE IdHistorico = '@3@' AND TipoEntidadeRetencao = '@5@' AND EntidadeRetencao = '@6@' AND TipoRendimento = '@7@'" + Environment.NewLine;
                                    strSQLInsertRetencao = strSQLInsertRetencao + "ELSE" + Environment.NewLine;
                                    strSQLInsertRetencao = strSQLInsertRetencao + "    INSERT  INTO ResumoRetencao (IdHistorico,EntidadeRetencao,TipoEntidadeRetencao,TipoRendimento,Valor,Percentagem,Incidencia,TipoRetencao,TipoCalculo,ObraId,TipoAuto)" + Environment.NewLine;
                                    strSQLInsertRetencao = strSQLInsertRetencao + "    SELECT  '@3@',EntidadeRetencao,TipoEntidadeRetencao,TipoRendimento,@1@,Percentagem,@2@,TipoRetencao,TipoCalculo,ObraId,TipoAuto" + Environment.NewLine;
                                    strSQLInsertRetencao = strSQLInsertRetencao + "    FROM    ResumoRetencao" + Environment.NewLine;
                                    strSQLInsertRetencao = strSQLInsertRetencao + "    WHERE   IdHistorico = '@4@' AND TipoEntidadeRetencao = '@5@' AND EntidadeRetencao = '@6@' AND TipoRendimento = '@7@'" + Environment.NewLine;
                                    // In order, the placeholders take the row's Valor and
                                    // Incidencia, the document's history id as the target, the
                                    // pending entry's history id as the copy source, and the three
                                    // matching keys.
                                    strSQLInsertRetencao = m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSQLInsertRetencao, m_objErpBSO.DSO.Plat.Utils.FDbl(objLstRteAtivos.Valor("Valor")), m_objErpBSO.DSO.Plat.Utils.FDbl(objLstRteAtivos.Valor("Incidencia")), objDocPlano.IdHistorico, objPendente.IdHistorico, m_objErpBSO.DSO.Plat.Utils.FStr(objLstRteAtivos.Valor("TipoEntidadeRetencao")), m_objErpBSO.DSO.Plat.Utils.FStr(objLstRteAtivos.Valor("EntidadeRetencao")), m_objErpBSO.DSO.Plat.Utils.FStr(objLstRteAtivos.Valor("TipoRendimento")));
                                    // Listar retenções a reverter
                                    if (m_objErpBSO.DSO.Plat.Utils.FInt(objLstRteAtivos.Valor("TipoRetencao")) == 0)
                                        dValorRetenTotal = dValorRetenTotal + m_objErpBSO.DSO.Plat.Utils.FDbl(objLstRteAtivos.Valor("Valor"));
                                    else
                                        dValorRetenTotalGarantia = dValorRetenTotalGarantia + m_objErpBSO.DSO.Plat.Utils.FDbl(objLstRteAtivos.Valor("Valor"));
                                    objLstRteAtivos.Seguinte();
                                }
                                objLstRteAtivos = null;
                            }
                        }
                        objPendente = null;
                    }
                }
                objLinha = null;
            }
            if (Strings.Len(strSQLInsertRetencao) > 0)
            {
                // This must run before the delete batch, because the INSERT branch reads its
                // source rows from the pending entry's history, and those rows would already be
                // gone.
                m_objErpBSO.DSO.ExecuteSQL(strSQLInsertRetencao);
                // Recalcular valores no histórico e no pendente
                strSQL = "";
                // The Historico row and its Pendentes rows each grow by the same rounded totals.
                // Pendentes also increases the still-pending counterparts, so with totals of 10
                // and 5, ValorRetencao and ValorRetencaoPendente each rise by 10, and both
                // guarantee columns rise by 5.
                strSQL = strSQL + "UPDATE Historico SET " + Environment.NewLine;
                strSQL = strSQL + "    ValorRetencao = ValorRetencao + @1@, ValorRetencaoGarantia = ValorRetencaoGarantia + @2@" + Environment.NewLine;
                strSQL = strSQL + "WHERE Id = '@3@'" + Environment.NewLine;
                strSQL = strSQL + "UPDATE Pendentes SET " + Environment.NewLine;
                strSQL += "    ValorRetencao = ValorRetencao + @1@, ValorRetencaoPendente = ValorRetencaoPendente + @1@";
                strSQL = strSQL + ",   ValorRetencaoGarantia = ValorRetencaoGarantia + @2@, ValorRetencaoGarantiaPendente = ValorRetencaoGarantiaPendente + @2@" + Environment.NewLine;
                strSQL = strSQL + "WHERE IdHistorico = '@3@'" + Environment.NewLine;
                // The totals are rounded to the currency's decimals before they are written, so
                // two-decimal currencies add two-decimal amounts.
                strSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSQL, u2lpri.Arredonda(dValorRetenTotal, (short)intDecArredondaMoeda), u2lpri.Arredonda(dValorRetenTotalGarantia, (short)intDecArredondaMoeda), objDocPlano.IdHistorico);
                m_objErpBSO.DSO.ExecuteSQL(strSQL);
            }

            // The delete batch runs last and only when at least one retention row was found.
            if (Strings.Len(strSQLInsertPendente) > 0)
            {
                m_objErpBSO.DSO.ExecuteSQL(strSQLInsertPendente);
            }

            objLinha = null;
            objLinha = null;
            objPendente = null;
        }
    }
}
