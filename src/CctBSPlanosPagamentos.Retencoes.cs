/*
 * Redistributes the withholding summary rows of one plan document across the pending entries that
 * a payment plan created from it. For each ResumoRetencao row of the document's history id, each
 * matching pending entry in the plan lines gets a copied row whose Valor and Incidencia are scaled
 * by that entry's share of the document's pending value. The Historico and Pendentes retention
 * columns for that entry are written to match. The source row is deleted only after every entry
 * has been handled for it. A set local to the call decides whether each retention column is
 * overwritten or added to.
 */
#region REFERÊNCIAS
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using static CctBS100.STDPriAPIDivisas;
using VndBE100;
using ITesBS100;
using TesBE100;
using ICctBS100;
using CctBE100;
using StdBE100;
using StdPlatBS100;
using TTEBE100;
using Microsoft.Win32;
using UpgradeHelpers.DB.ADO;
using PrimaveraSupportNetSupport.PInvoke.SafeNative;


#endregion

namespace CctBS100
{
    public partial class CctBSPlanosPagamentos : CctBSBaseService, ICctBSPlanosPagamentos
    {
        private void ReconstroiRetencoesPendente(CctBEDocPlanoPagamentos objDocPlano, CctBEPlanoPagamentos objPlano)
        {
            CctBELinhaPlanoPagamentos objLinha = null;
            CctBEPendentePlanoPagamentos objPendente = null;
            StdBELista rstResumoRetencao;
            // Keys are the target history id plus "|0" for ordinary retention or "|1" for
            // guarantee retention. The first Add for a key in this call returns true, so that
            // write replaces whatever the table held, and later writes for the same key add to it.
            HashSet<string> objRetencoesAtribuidas = new HashSet<string>();
            string sql;
            string sqlInsert;
            string sqlPendentes;
            string sqlRetencoes;
            double vlIncidencia;
            double vlRetencao;
            double percentagem;
            STDPriAPIDivisas.MOEDASTipoArred objTipoArredondamento = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
            // The rounding mode comes from the "DecArredonda" attribute of the plan's currency and
            // is applied to both scaled amounts below.
            objTipoArredondamento =
                (STDPriAPIDivisas.MOEDASTipoArred)m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Moedas.DaValorAtributo(objPlano.Moeda, "DecArredonda"));
            sql = "SELECT * FROM ResumoRetencao WHERE IdHistorico = '@1@'";
            sql = m_objErpBSO.DSO.Plat.Sql.FormatSQL(sql, objDocPlano.IdHistorico);
            // The delete and insert below identify a summary row by IdHistorico plus
            // TipoEntidadeRetencao, EntidadeRetencao and TipoRendimento, read from each row
            // returned here.
            rstResumoRetencao = m_objErpBSO.Consulta(sql);
            while (!(rstResumoRetencao.NoFim()))
            {
                sql = "";
                // This delete covers only the current summary row of the original history id. It
                // runs after the inserts for the current row, while the rows still to be read come
                // from the result set already loaded.
                sql += "DELETE FROM ResumoRetencao WHERE IdHistorico = '@1@' AND TipoEntidadeRetencao = '@2@' AND EntidadeRetencao = '@3@' AND TipoRendimento = '@4@'" + Environment.NewLine;
                sql = m_objErpBSO.DSO.Plat.Sql.FormatSQL(sql, "" + rstResumoRetencao.Valor("IdHistorico"), m_objErpBSO.DSO.Plat.Utils.FStr(rstResumoRetencao.Valor("TipoEntidadeRetencao")), m_objErpBSO.DSO.Plat.Utils.FStr(rstResumoRetencao.Valor("EntidadeRetencao")), m_objErpBSO.DSO.Plat.Utils.FStr(rstResumoRetencao.Valor("TipoRendimento")));
                foreach (CctBELinhaPlanoPagamentos currentObjLinha in objPlano.Linhas)
                {
                    objLinha = currentObjLinha;
                    foreach (CctBEPendentePlanoPagamentos currentObjPendente in objLinha.Pendentes)
                    {
                        objPendente = currentObjPendente;
                        sqlInsert = "";
                        sqlPendentes = "";
                        sqlRetencoes = "";
                        // Only entries whose IdDocumento, NumPrestacaoAnt and NumTransferenciaAnt
                        // equal the document's IdDocumento, NumPrestacao and NumTransferencia
                        // receive a share. For other entries all three SQL strings stay empty and
                        // nothing runs.
                        if (objPendente.IdDocumento == objDocPlano.IdDocumento && objPendente.NumPrestacaoAnt == objDocPlano.NumPrestacao && objPendente.NumTransferenciaAnt == objDocPlano.NumTransferencia)
                        {
                            sqlInsert = sqlInsert + "INSERT  INTO ResumoRetencao (IdHistorico,EntidadeRetencao,TipoEntidadeRetencao,TipoRendimento,Valor,Percentagem,Incidencia,TipoRetencao,TipoCalculo,ObraId,TipoAuto)" + Environment.NewLine;
                            // The SELECT copies Percentagem, TipoRetencao, TipoCalculo, ObraId and
                            // TipoAuto unchanged from the source row, and replaces only
                            // IdHistorico, Valor and Incidencia.
                            sqlInsert = sqlInsert + "SELECT  '@1@',EntidadeRetencao,TipoEntidadeRetencao,TipoRendimento,@2@,Percentagem,@3@,TipoRetencao,TipoCalculo,ObraId,TipoAuto" + Environment.NewLine;
                            sqlInsert = sqlInsert + "FROM    ResumoRetencao" + Environment.NewLine;
                            sqlInsert = sqlInsert + "WHERE   IdHistorico = '@4@' AND TipoEntidadeRetencao = '@5@' AND EntidadeRetencao = '@6@' AND TipoRendimento = '@7@'" + Environment.NewLine;
                            // This is the entry's share of the document's pending value, taken as
                            // absolute so a negative pending amount still gives a positive factor.
                            // For example, 300 of 1000 gives 0.3.
                            percentagem = Math.Abs(objPendente.ValorPendente / objDocPlano.ValorPendente);
                            vlIncidencia = (double)PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(m_objErpBSO.DSO.Plat.Utils.FDbl(rstResumoRetencao.Valor("Incidencia")) * percentagem, (short)objTipoArredondamento);
                            // With a 0.3 factor, a source row with Incidencia 1000 and Valor 100
                            // yields 300 and 30. Each value is rounded separately per entry, so
                            // the shares are not forced to add back to the source values.
                            vlRetencao = (double)PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(m_objErpBSO.DSO.Plat.Utils.FDbl(rstResumoRetencao.Valor("Valor")) * percentagem, (short)objTipoArredondamento);
                            // @1@ is the entry's history id, @2@ and @3@ are the scaled values,
                            // and @4@ to @7@ are the key of the source row being copied.
                            sqlInsert = m_objErpBSO.DSO.Plat.Sql.FormatSQL(sqlInsert, objPendente.IdHistorico, vlRetencao, vlIncidencia, m_objErpBSO.DSO.Plat.Utils.FStr(rstResumoRetencao.Valor("IdHistorico")), m_objErpBSO.DSO.Plat.Utils.FStr(rstResumoRetencao.Valor("TipoEntidadeRetencao")), m_objErpBSO.DSO.Plat.Utils.FStr(rstResumoRetencao.Valor("EntidadeRetencao")), m_objErpBSO.DSO.Plat.Utils.FStr(rstResumoRetencao.Valor("TipoRendimento")));
                            // TipoRetencao 0 writes the ValorRetencao columns. Any other value
                            // writes the ValorRetencaoGarantia columns, and each kind is tracked
                            // under its own key in the set.
                            if (m_objErpBSO.DSO.Plat.Utils.FInt(rstResumoRetencao.Valor("TipoRetencao")) == 0)
                            {
                                bool blnSoma = !objRetencoesAtribuidas.Add(objPendente.IdHistorico + "|0");
                                // For example, two summary rows of type 0 giving 30 and 10 to the
                                // same entry produce "= 30" then "= ValorRetencao + 10", leaving
                                // 40.
                                sqlRetencoes = sqlRetencoes + "UPDATE Historico SET ValorRetencao = " + (blnSoma ? "ValorRetencao + " : "") + "@1@ WHERE Id = '@2@'" + Environment.NewLine;
                                sqlPendentes = sqlPendentes + "UPDATE Pendentes SET ValorRetencao = " + (blnSoma ? "ValorRetencao + " : "") + "@1@, ValorRetencaoPendente = " + (blnSoma ? "ValorRetencaoPendente + " : "") + "@1@ WHERE IdHistorico = '@2@'" + Environment.NewLine;
                            }
                            else
                            {
                                bool blnSoma = !objRetencoesAtribuidas.Add(objPendente.IdHistorico + "|1");
                                sqlRetencoes = sqlRetencoes + "UPDATE Historico SET ValorRetencaoGarantia = " + (blnSoma ? "ValorRetencaoGarantia + " : "") + "@1@ WHERE Id = '@2@'" + Environment.NewLine;
                                sqlPendentes = sqlPendentes + "UPDATE Pendentes SET ValorRetencaoGarantia = " + (blnSoma ? "ValorRetencaoGarantia + " : "") + "@1@, ValorRetencaoGarantiaPendente = " + (blnSoma ? "ValorRetencaoGarantiaPendente + " : "") + "@1@ WHERE IdHistorico = '@2@'" + Environment.NewLine;
                            }
                            sqlRetencoes = m_objErpBSO.DSO.Plat.Sql.FormatSQL(sqlRetencoes, vlRetencao, objPendente.IdHistorico);
                            // Historico is matched by Id and Pendentes by IdHistorico. Both use
                            // the entry's history id and receive the same scaled retention value.
                            sqlPendentes = m_objErpBSO.DSO.Plat.Sql.FormatSQL(sqlPendentes, vlRetencao, objPendente.IdHistorico);
                        }
                        if (Microsoft.VisualBasic.Strings.Len(sqlInsert) > 0)
                        {
                            m_objErpBSO.DSO.ExecuteSQL(sqlInsert);
                        }
                        // sqlPendentes is built in the same branch as sqlRetencoes, so checking
                        // one string is enough to run both.
                        if (Microsoft.VisualBasic.Strings.Len(sqlRetencoes) > 0)
                        {
                            m_objErpBSO.DSO.ExecuteSQL(sqlRetencoes);
                            m_objErpBSO.DSO.ExecuteSQL(sqlPendentes);
                        }
                        objPendente = null;
                    }
                    objLinha = null;
                }
                // sql was set at the start of this iteration, so the source row is deleted once
                // per summary row, after its shares have been inserted under the entries' history
                // ids.
                if (Microsoft.VisualBasic.Strings.Len(sql) > 0)
                {
                    m_objErpBSO.DSO.ExecuteSQL(sql);
                }
                rstResumoRetencao.Seguinte();
            }
            objLinha = null;
            objPendente = null;
            rstResumoRetencao = null;
        }

    }
}
