/*
 * Derives average exchange rates for current-account documents from the sum of their lines.
 * CalculaCambioMedio and the two CalculaCambioMedioLinhasAgregadasHistorico overloads each convert
 * line values through TransfMOrigMEsp and add them into two totals: one uses the lines'
 * alternative-currency rates and the other their base-currency rates. They then pass the document
 * total and both sums to ObtemCambioMedio. ObtemCambioMedio turns these into three ratios
 * according to the context's rate direction and whether the euro is the alternative currency. The
 * ERP engine set through Motor is shared by all of them, so it must be assigned before any
 * calculation runs.
 */
using System;
using CctBE100;
using ErpBS100;
using FuncoesComunsDS;
using PrimaveraSupportNetSupport.PInvoke.SafeNative;
using UpgradeHelpers.Helpers;

namespace CctBS100
{
    internal class clsCambios : CctBSBaseService
    {
        /// <summary>
        /// ERP engine that supplies currency attributes, context settings, parameters and
        /// utilities. It stays null until Motor is assigned, and every method below dereferences
        /// it.
        /// </summary>
        private ErpBusiness m_objErpBSO = null;

        /// <summary>
        /// Write-only property; the engine cannot be read back through it.
        /// </summary>
        public ErpBusiness Motor
        {
            set
            {
                m_objErpBSO = value;
            }
        }

        /// <summary>
        /// Recomputes objDoc's Cambio, CambioMBase and CambioMAlt as averages over its lines and
        /// returns the same object. Type 0 reads liquidation lines. Type 1 reads the documents of a
        /// bank remittance or, for any other object, the documents to transfer. When the rounded
        /// document total is zero, the object is returned with its rates untouched.
        /// </summary>
        public dynamic CalculaCambioMedio(dynamic objDoc, BasBE100.BasBETiposGcp.TE_DocCCorrentes Tipo)
        {
            double TotalMoedaDocumento = 0;
            double TotalMBase = 0;
            var Parar = false;
            double TotalLinha = 0;
            double Cambio = 0;
            double CambioMBase = 0;
            double CambioMAlt = 0;

            // For type 0 the document total is ValorRec adjusted by the pending document to
            // generate. Its ValorTotal is subtracted when ValorRec is positive and added
            // otherwise, e.g. ValorRec 500 with pending 100 gives 400, and ValorRec -500 gives
            // -400.
            if (Tipo == (BasBE100.BasBETiposGcp.TE_DocCCorrentes)0)
            {

                if (objDoc.PendenteGerar != null)
                {
                    if (Convert.ToDouble(objDoc.ValorRec) > 0)
                    {
                        TotalMoedaDocumento = Convert.ToDouble(objDoc.ValorRec) - Convert.ToDouble(objDoc.PendenteGerar.ValorTotal);
                    }
                    else
                    {
                        TotalMoedaDocumento = Convert.ToDouble(objDoc.ValorRec) + Convert.ToDouble(objDoc.PendenteGerar.ValorTotal);
                    }
                }
                else
                {
                    TotalMoedaDocumento = Convert.ToDouble(objDoc.ValorRec);
                }

                // Rounding uses the document currency's DecArredonda attribute, so a residue below
                // that precision counts as zero and skips the recalculation.
                Parar = u2lpri.Arredonda(TotalMoedaDocumento, ReflectionHelper.GetPrimitiveValue<short>(m_objErpBSO.Base.Moedas.DaValorAtributo(Convert.ToString(objDoc.Moeda), "DecArredonda"))) != 0;
            }
            else
            {
                Parar = u2lpri.Arredonda(Convert.ToDouble(objDoc.TotalDoc), ReflectionHelper.GetPrimitiveValue<short>(m_objErpBSO.Base.Moedas.DaValorAtributo(Convert.ToString(objDoc.Moeda), "DecArredonda"))) != 0;
                TotalMoedaDocumento = Convert.ToDouble(objDoc.TotalDoc);
            }

            if (Parar)
            {
                TotalMBase = 0;
                TotalLinha = 0;
                // A Tipo other than 0 or 1 sums nothing, so both totals stay zero and
                // ObtemCambioMedio sets all three rates to 1.
                switch (Tipo)
                {
                    case (BasBE100.BasBETiposGcp.TE_DocCCorrentes)0:
                        {
                            // Collections are 1-based, so the loop runs from 1 to NumItens
                            // inclusive. Each line's ValorRec, converted with its liquidation rate
                            // and its alternative-currency rate, goes to TotalLinha; converted
                            // with its base-currency rate, it goes to TotalMBase.
                            for (int NumLinha = 1; NumLinha <= Convert.ToDouble(objDoc.LinhasLiquidacao.NumItens); NumLinha++)
                            {
                                var _with19 = objDoc.LinhasLiquidacao.GetEdita(NumLinha);
                                TotalLinha += STDPriAPIDivisas.TransfMOrigMEsp(Convert.ToDouble(_with19.ValorRec), Convert.ToDouble(_with19.CambioLiq), Convert.ToDouble(_with19.CambioMAltLiq), 7);
                                TotalMBase += STDPriAPIDivisas.TransfMOrigMEsp(Convert.ToDouble(_with19.ValorRec), Convert.ToDouble(_with19.CambioLiq), Convert.ToDouble(_with19.CambioMBaseLiq), 7);
                            }
                            break;
                        }

                    case (BasBE100.BasBETiposGcp.TE_DocCCorrentes)1:
                        {
                            // Remittances read each document's own rates, while any other type-1
                            // object reads the rates of the original document being transferred.
                            if (objDoc is CctBERemessaBanc)
                            {
                                for (int NumDocCctUni = 1; NumDocCctUni <= Convert.ToDouble(objDoc.Documentos.NumItens); NumDocCctUni++)
                                {
                                    var _with21 = objDoc.Documentos.GetEdita(m_objErpBSO.DSO.Plat.Utils.FInt(NumDocCctUni));
                                    TotalLinha += STDPriAPIDivisas.TransfMOrigMEsp(Convert.ToDouble(_with21.ValorRec), Convert.ToDouble(_with21.Cambio), Convert.ToDouble(_with21.CambioMAlt), 7);
                                    TotalMBase += STDPriAPIDivisas.TransfMOrigMEsp(Convert.ToDouble(_with21.ValorRec), Convert.ToDouble(_with21.Cambio), Convert.ToDouble(_with21.CambioMBase), 7);
                                }
                            }
                            else
                            {
                                for (int NumDocCCTransferencia = 1; NumDocCCTransferencia <= Convert.ToDouble(objDoc.DocumentosTransferir.NumItens); NumDocCCTransferencia++)
                                {
                                    var _with23 = objDoc.DocumentosTransferir.GetEdita(m_objErpBSO.DSO.Plat.Utils.FInt(NumDocCCTransferencia));
                                    TotalLinha += STDPriAPIDivisas.TransfMOrigMEsp(Convert.ToDouble(_with23.ValorRec), Convert.ToDouble(_with23.CambioDocOrig), Convert.ToDouble(_with23.CambioMAltDocOrig), 7);
                                    TotalMBase += STDPriAPIDivisas.TransfMOrigMEsp(Convert.ToDouble(_with23.ValorRec), Convert.ToDouble(_with23.CambioDocOrig), Convert.ToDouble(_with23.CambioMBaseDocOrig), 7);
                                }
                            }

                            break;
                        }
                }

                // TotalLinha is passed in the alternative-currency slot.
                ObtemCambioMedio(TotalMoedaDocumento, TotalMBase, TotalLinha, ref Cambio, ref CambioMBase, ref CambioMAlt);

                objDoc.Cambio = Cambio;
                objDoc.CambioMBase = CambioMBase;
                objDoc.CambioMAlt = CambioMAlt;
            }

            return objDoc;
        }

        /// <summary>
        /// Sums only the liquidation lines that match the given entity, entity type and account
        /// type, and the given ObraId unless AgrupaLiqPrjObra is off, then derives rates against
        /// ValorTotal. When the document carries a pending document with a type, that document's
        /// total is added once, on the first matching line whose entity and entity type equal the
        /// header's, ignoring case. EntidadeCabLiq records this, so a caller that passes the same
        /// flag across calls keeps the pending total from being counted again.
        /// </summary>
        public void CalculaCambioMedioLinhasAgregadasHistorico(CctBEDocumentoLiq DocLiq, double ValorTotal, string TipoEntidade, string Entidade, string TipoConta, string ObraId, ref double Cambio, ref double CambioMBase, ref double CambioMAlt, ref bool EntidadeCabLiq)
        {
            double TotalLinha = 0;
            double TotalMBase = 0;
            int Var = 0;
            int NumLinhas = DocLiq.LinhasLiquidacao.NumItens;
            CctBELinhaLiq LinhaLiq;
            CctBEPendente Pendente = null;

            for (var NumLinha = 1; (NumLinha <= NumLinhas); NumLinha++)
            {
                LinhaLiq = DocLiq.LinhasLiquidacao.GetEdita(NumLinha);
                // With AgrupaLiqPrjObra false, the obra comparison is ignored and lines of every
                // obra are grouped together.
                if ((LinhaLiq.Entidade == Entidade && LinhaLiq.TipoEntidade == TipoEntidade && LinhaLiq.TipoConta == TipoConta && (LinhaLiq.IDObra == ObraId || (m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.Params.AgrupaLiqPrjObra) == false))))
                {
                    TotalLinha += STDPriAPIDivisas.TransfMOrigMEsp(LinhaLiq.ValorRec, LinhaLiq.CambioLiq, LinhaLiq.CambioMAltLiq, 7);
                    TotalMBase += STDPriAPIDivisas.TransfMOrigMEsp(LinhaLiq.ValorRec, LinhaLiq.CambioLiq, LinhaLiq.CambioMBaseLiq, 7);

                    // Documento pendente, aba fatura liquidada
                    if (Microsoft.VisualBasic.Strings.Len(DocLiq.PendenteGerar.Tipodoc) > 0)
                    {
                        if(EntidadeCabLiq == false)
                        {
                            if (LinhaLiq.Entidade.ToUpper() == DocLiq.Entidade.ToUpper() && LinhaLiq.TipoEntidade.ToUpper() == DocLiq.TipoEntidade.ToUpper())
                            {
                                EntidadeCabLiq = true;
                                Pendente = DocLiq.PendenteGerar;
                                // Sign applied to the pending total: 1 for entity type B,
                                // otherwise the negated nature factor of the pending document's
                                // module and type.
                                if (DocLiq.TipoEntidade == "B")
                                {
                                    Var = 1;
                                }
                                else
                                {
                                    Var = FuncoesUtilsDS.DaFactorNaturezaDoc(Pendente.Modulo, Pendente.Tipodoc) * -1;
                                }
                                //se o documento for normal preciso multiplicar pelo valor total da pendente
                                TotalLinha += STDPriAPIDivisas.TransfMOrigMEsp(Var * Pendente.ValorTotal, Pendente.Cambio, Pendente.CambioMAlt, 7);
                                TotalMBase += STDPriAPIDivisas.TransfMOrigMEsp(Var * Pendente.ValorTotal, Pendente.Cambio, Pendente.CambioMBase, 7);
                            }
                        }
                    }
                }
            }

            ObtemCambioMedio(ValorTotal, TotalMBase, TotalLinha, ref Cambio, ref CambioMBase, ref CambioMAlt);

        } //CalculaCambioMedioLinhasAgregadasHistorico

        /// <summary>
        /// Overload for callers with no flag to share. The flag starts as false on each call, so
        /// the pending total can be added within this call only.
        /// </summary>
        public void CalculaCambioMedioLinhasAgregadasHistorico(CctBEDocumentoLiq DocLiq, double ValorTotal, string TipoEntidade, string Entidade, string TipoConta, string ObraId, ref double Cambio, ref double CambioMBase, ref double CambioMAlt)
        {
            var EntidadeCabLiqAux = false;
            CalculaCambioMedioLinhasAgregadasHistorico(DocLiq, ValorTotal, TipoEntidade, Entidade, TipoConta, ObraId, ref Cambio, ref CambioMBase, ref CambioMAlt, ref EntidadeCabLiqAux);
        }

        /// <summary>
        /// Turns the totals into rates rounded with Arredonda to 7, the same figure passed to
        /// TransfMOrigMEsp. Whether MoedaEuro equals MoedaAlternativa decides if the alternative or
        /// the base currency is the reference; the reference gets rate 1 and the others are ratios
        /// to it. With SentidoCambios 0 each total is divided by the reference total; in the other
        /// direction the reference total is divided by each. When the total checked in a branch is
        /// zero, all three rates become 1.
        /// </summary>
        private void ObtemCambioMedio(double TotalMoedaDocumento, double TotalMBase, double TotalMAlt, ref double Cambio, ref double CambioMBase, ref double CambioMAlt)
        {
            if (m_objErpBSO.Contexto.SentidoCambios == (StdBE100.StdBETipos.EnumSentidoCambios)0)
            {
                if (m_objErpBSO.Contexto.MoedaEuro == m_objErpBSO.Contexto.MoedaAlternativa)
                {
                    if ((TotalMAlt == 0))
                    {
                        Cambio = 1;
                        CambioMAlt = 1;
                        CambioMBase = 1;
                    }
                    else
                    {
                        // E.g. document 1000, alternative 500 and base 250 give Cambio 2 and
                        // CambioMBase 0.5.
                        Cambio = u2lpri.Arredonda(TotalMoedaDocumento / TotalMAlt, 7);
                        CambioMAlt = 1;
                        CambioMBase = u2lpri.Arredonda(TotalMBase / TotalMAlt, 7);
                    }

                }
                else
                {
                    if ((TotalMBase == 0))
                    {
                        Cambio = 1;
                        CambioMAlt = 1;
                        CambioMBase = 1;
                    }
                    else
                    {
                        // E.g. document 1100, base 1000 and alternative 500 give Cambio 1.1 and
                        // CambioMAlt 0.5.
                        Cambio = u2lpri.Arredonda(TotalMoedaDocumento / TotalMBase, 7);
                        CambioMAlt = u2lpri.Arredonda(TotalMAlt / TotalMBase, 7);
                        CambioMBase = 1;
                    }
                }
            }
            else
            {
                if (m_objErpBSO.Contexto.MoedaEuro == m_objErpBSO.Contexto.MoedaAlternativa)
                {
                    if ((TotalMBase == 0))
                    {
                        Cambio = 1;
                        CambioMAlt = 1;
                        CambioMBase = 1;
                    }
                    else
                    {
                        // E.g. alternative 500, document 1000 and base 250 give Cambio 0.5 and
                        // CambioMBase 2.
                        Cambio = u2lpri.Arredonda(TotalMAlt / TotalMoedaDocumento, 7);
                        CambioMAlt = 1;
                        CambioMBase = u2lpri.Arredonda(TotalMAlt / TotalMBase, 7);
                    }
                }
                else
                {
                    if ((TotalMAlt == 0))
                    {
                        Cambio = 1;
                        CambioMAlt = 1;
                        CambioMBase = 1;
                    }
                    else
                    {
                        // E.g. base 1000, document 500 and alternative 250 give Cambio 2 and
                        // CambioMAlt 4.
                        Cambio = u2lpri.Arredonda(TotalMBase / TotalMoedaDocumento, 7);
                        CambioMAlt = u2lpri.Arredonda(TotalMBase / TotalMAlt, 7);
                        CambioMBase = 1;
                    }
                }
            }
        }
    }
} // End of namespace
