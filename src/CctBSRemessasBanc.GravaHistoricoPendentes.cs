/*
 * Records the counterpart side of a bank remittance in current accounts. GravaCabecHistorico
 * writes one history header row per aggregated line, with the totals sign-inverted. GravaPendente
 * handles one remittance line at a time and chooses between ActualizaValorPendenteDest, which adds
 * to an existing destination pending, and CriaPendenteDest, which builds a new one. Each of these
 * three line-level methods fetches the line by NumLinha from objRemessaBanc.Documentos, so
 * NumLinha must be a valid position in that collection. The line's transfer number can be replaced
 * in GravaPendente before the others run. The sum ValorRec + ValorDesconto is the amount moved
 * into pending values, history totals and entity debit totals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CctBE100;
using StdBE100;
using Primavera.Extensibility.BusinessEntities;
using CmpBE100;
using FuncoesComunsBS;
using VndBE100;
using ErpBS100;
using TesBE100;

using STrace = Primavera.MicroServices.Base.Diagnostic.STrace;

namespace CctBS100
{
	/// <summary>
	/// Business Engine da entidade Remessa Banc
	/// </summary>
    public partial class CctBSRemessasBanc : CctBSBaseService, ICctBS100.ICctBSRemessasBanc
    {
        /// <summary>
        /// Função que grava o histórico da contrapartida em CC.
        /// </summary>
        private void GravaCabecHistorico(CctBERemessaBanc objRemessaBanc, TLinhaAgregada LinhaAgregada)
        {
            CctBEHistorico objHistorico = null;
            StdBECampos rsMoeda = null;
            //Cria o Objecto Historico
            objHistorico = new CctBEHistorico();
            // The history row is tagged with the fixed module "M", while CriaPendenteDest takes
            // its module from the origin history it receives.
            objHistorico.Modulo = "M";
            objHistorico.IDDoc = objRemessaBanc.ID;
            objHistorico.TipoEntidade = LinhaAgregada.TipoEntidadeOrigem;
            objHistorico.Entidade = LinhaAgregada.EntidadeOrigem;
            objHistorico.DataExtracto = objRemessaBanc.DataDoc;
            objHistorico.Tipodoc = objRemessaBanc.Tipodoc;
            objHistorico.NumDoc = objRemessaBanc.NumDoc;
            // The integer form of NumDoc comes from the platform's FInt conversion and is kept
            // alongside the string number.
            objHistorico.NumDocInt = m_objErpBSO.Plataforma.Utils.FInt(objRemessaBanc.NumDoc);
            objHistorico.DataDoc = objRemessaBanc.DataDoc;
            // Both totals are stored with the sign inverted so this counterpart row offsets the
            // received amounts: TotalRecebido 150 and TotalDesconto 5 become ValorTotal -150 and
            // ValorDesconto -5.
            objHistorico.ValorTotal = (LinhaAgregada.TotalRecebido * -1);
            objHistorico.ValorDesconto = (LinhaAgregada.TotalDesconto * -1);
            objHistorico.Moeda = objRemessaBanc.Moeda;
            // Only the "PertenceUEM" attribute is read back. If the currency lookup returns null,
            // MoedaDaUEM and the three exchange rates are not copied and stay as the new
            // CctBEHistorico left them.
            rsMoeda = m_objErpBSO.Base.Moedas.DaValorAtributos(objHistorico.Moeda, "Venda", "PertenceUEM");
            if ((rsMoeda != null))
            {
                objHistorico.MoedaDaUEM = m_objErpBSO.DSO.Plat.Utils.FBool(rsMoeda["PertenceUEM"].Valor);
                objHistorico.Cambio = objRemessaBanc.Cambio;
                objHistorico.CambioMAlt = objRemessaBanc.CambioMAlt;
                objHistorico.CambioMBase = objRemessaBanc.CambioMBase;
                objHistorico.CorreccaoMonetaria = 0;
                rsMoeda = null;
            }
            objHistorico.TipoConta = LinhaAgregada.TipoContaOrigem;
            // The counterpart history is always written as instalment 1, whatever the instalments
            // of the documents behind the aggregated line.
            objHistorico.NumPrestacao = 1;
            objHistorico.Observacoes = objRemessaBanc.Observacoes;
            objHistorico.DifCambio = objRemessaBanc.DifCambio;
            objHistorico.Filial = objRemessaBanc.Filial;
            objHistorico.Serie = objRemessaBanc.Serie;
            objHistorico.DifArredondamento = objRemessaBanc.DifArredondamento;
            objHistorico.IDCabecMovCbl = objRemessaBanc.IDCabecMovCbl;
            objHistorico.CBLDiario = objRemessaBanc.CBLDiario;
            objHistorico.CBLNumDiario = objRemessaBanc.CBLNumDiario;
            objHistorico.CBLEstado = objRemessaBanc.CBLEstado;
            objHistorico.CBLAno = objRemessaBanc.CBLAno;
            objHistorico.ContaBancaria = objRemessaBanc.ContaBancaria;
            // When the document type has the PropostaPagamento attribute set, the remittance
            // number is recorded as "0" instead of the remittance's own number; CriaPendenteDest
            // does not apply this rule to pendings.
            if (m_objErpBSO.Plataforma.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(objRemessaBanc.Tipodoc, "PropostaPagamento")))
            {
                objHistorico.NumRemessa = 0.ToString();
            }
            else
            {
                objHistorico.NumRemessa = objRemessaBanc.NumeroRemessa.ToString();
            }
            objHistorico.DataUltimaActualizacao = objRemessaBanc.DataUltimaActualizacao;
            objHistorico.PercentagemRetencao = 0;
            objHistorico.ValorRetencao = objRemessaBanc.ValorRetencao;
            objHistorico.ValorRetencaoGarantia = objRemessaBanc.ValorRetencaoGarantia;
            objHistorico.TransferenciaEstado = objRemessaBanc.TransferenciaEstado;
            // The destination entity is the same as the origin entity but upper-cased, whereas
            // Entidade keeps the casing of the aggregated line.
            objHistorico.TipoEntidadeDestino = LinhaAgregada.TipoEntidadeOrigem;
            objHistorico.EntidadeDestino = LinhaAgregada.EntidadeOrigem.ToUpper();
            // The ManterTipoContaOrigem attribute of the document type decides whether the
            // destination account type stays the origin one or becomes the remittance's
            // TipoContaDestino; CriaPendenteDest applies the same rule to the pending's TipoConta.
            if (m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(objRemessaBanc.Tipodoc, "ManterTipoContaOrigem")))
            {
                objHistorico.TipoContaDestino = LinhaAgregada.TipoContaOrigem;
            }
            else
            {
                objHistorico.TipoContaDestino = objRemessaBanc.TipoContaDestino;
            }
            objHistorico.NumTransferencia = ((int)(LinhaAgregada.NumTransferencia));
            objHistorico.TipoLancamento = objRemessaBanc.TipoLancamento;
            // Persists the fully built history row; it is written once per call and not reused
            // afterwards.
            this.m_objErpBSO.PagamentosRecebimentos.Historico.Actualiza(objHistorico, "");
            objHistorico = null;
        }

        /// <summary>
        /// Adiciona um pendente ou incrementa o valor do pendente da Contrapartida
        /// </summary>
        /// <param name="objRemessaBanc"></param>
        /// <param name="NumLinha"></param>
        /// <param name="strAviso"></param>
        private void GravaPendente(CctBERemessaBanc objRemessaBanc, int NumLinha, ref string strAviso)
        {
            CctBELinhaRemessaBanc objLinhaContaCorrente = null;
            CctBEHistorico objHistorico = null;
            bool blnPendenteExiste = false;
            int intNumTransferenciaDestino = 0; /// Guarda o número de transferência da Cc de destino caso ela exista ou existir
            /// uma devolução da transferência numa CC de destino intermédia
            TipoTransferencia TipoTransf = 0;
            ///Acerta ligação da linha do extrato 
            objLinhaContaCorrente = objRemessaBanc.Documentos.GetEdita(NumLinha);
            ///Identifica o tipo de transferência       
            TipoTransf = DaTipoTransferencia(objLinhaContaCorrente, objRemessaBanc.TipoContaDestino);
            // The origin history is loaded with the line's current NumTransferencia. This happens
            // before a non-state transfer replaces that number, so the edit always targets the
            // origin row.
            objHistorico = m_objErpBSO.PagamentosRecebimentos.Historico.Edita(objLinhaContaCorrente.Filial, objLinhaContaCorrente.Modulo, objLinhaContaCorrente.Tipodoc, objLinhaContaCorrente.Serie, objLinhaContaCorrente.NumDocInt, objLinhaContaCorrente.NumPrestacao, objLinhaContaCorrente.NumTransferencia);
            ///In situ se a transferência é de Estado ou de CC
            if (TipoTransf == TipoTransferencia.TpTransfEstado)
            {
                // Only for state transfers is an existing pending looked up, by origin history ID
                // in the remittance's destination state.
                blnPendenteExiste = m_objErpBSO.PagamentosRecebimentos.Pendentes.ExistePendenteEstadoID(objHistorico.ID, objRemessaBanc.EstadoDestino);
            }
            else
            {
                // For non-state transfers, the transfer number is recalculated from the
                // liquidations of the same document and instalment and written onto the line.
                // CriaPendenteDest then fetches that line again by NumLinha and copies its
                // NumTransferencia into the pending.
                intNumTransferenciaDestino = m_objErpBSO.PagamentosRecebimentos.Liquidacoes.DaNumeroTransferencia(objLinhaContaCorrente.Filial, objLinhaContaCorrente.Modulo, objLinhaContaCorrente.Tipodoc, objLinhaContaCorrente.Serie, objLinhaContaCorrente.NumDocInt, objLinhaContaCorrente.NumPrestacao, objLinhaContaCorrente.TipoEntidade);
                objLinhaContaCorrente.NumTransferencia = intNumTransferenciaDestino;
            }
            // For non-state transfers the flag is never set, so that path always ends in
            // CriaPendenteDest; only a state transfer can reach the increment path.
            if (blnPendenteExiste)
            {
                ActualizaValorPendenteDest(objRemessaBanc, NumLinha);
            }
            else
            {
                CriaPendenteDest(objRemessaBanc, NumLinha, objHistorico, ref strAviso);
            }
            objHistorico = null;
            objLinhaContaCorrente = null;
        }

        /// <summary>
        /// Procede à actualização de um pendente de contas correntes.
        /// </summary>
        /// <param name="objRemessaBanc"></param>
        /// <param name="NumLinha"></param>
        private void ActualizaValorPendenteDest(CctBERemessaBanc objRemessaBanc, int NumLinha)
        {
            CctBELinhaRemessaBanc objLinhaContaCorrente = null;
            TipoTransferencia TipoTransf = 0;
            objLinhaContaCorrente = objRemessaBanc.Documentos.GetEdita(NumLinha);
            // The transfer type is used only further down, to decide whether the history row is
            // incremented as well as the pending.
            TipoTransf = DaTipoTransferencia(objLinhaContaCorrente, objRemessaBanc.TipoContaDestino);
            objLinhaContaCorrente = objRemessaBanc.Documentos.GetEdita(NumLinha);
            // Adds ValorRec + ValorDesconto to the pending in the destination state, keyed by the
            // line's document, instalment and transfer number; for example, 90 received and 10
            // discount adds 100.
            m_objErpBSO.PagamentosRecebimentos.Pendentes.IncrementarValorPendente(objLinhaContaCorrente.Filial, objLinhaContaCorrente.Modulo, objLinhaContaCorrente.Tipodoc, objLinhaContaCorrente.Serie,
                                                                    objLinhaContaCorrente.NumDocInt, objLinhaContaCorrente.ValorRec + objLinhaContaCorrente.ValorDesconto, objRemessaBanc.EstadoDestino, objLinhaContaCorrente.NumPrestacao,
                                                                    objLinhaContaCorrente.NumTransferencia);

            // Overwrites the pending's "contadomiciliacao" attribute with the line's domiciliation
            // account, so the latest remittance line wins.
            m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaValorAtributo(objLinhaContaCorrente.Modulo, objLinhaContaCorrente.Tipodoc, objLinhaContaCorrente.NumDocInt,
                                                                  objLinhaContaCorrente.NumPrestacao, objLinhaContaCorrente.Serie, objLinhaContaCorrente.Filial,
                                                                  objRemessaBanc.EstadoDestino, objLinhaContaCorrente.NumTransferencia, "contadomiciliacao", objLinhaContaCorrente.ContaDomiciliacao);
            // Brings the pending's retention values in line with the line, with the flag set to
            // true and the destination state identifying which pending to touch.
            ActualizaValoresRetencaoPendente(objLinhaContaCorrente, true, objRemessaBanc.EstadoDestino);
            // A state transfer changes only the pending. Any other transfer also increments the
            // destination history total by the same amount and syncs its domiciliation account.
            if (TipoTransf != TipoTransferencia.TpTransfEstado)
            {

                // NumDoc is parsed as a double with the current culture and then converted, so
                // "125" gives 125. A non-numeric NumDoc throws FormatException, and a fractional
                // one is rounded by Convert.ToInt32.
                m_objErpBSO.PagamentosRecebimentos.Historico.IncrementaValorTotal(objLinhaContaCorrente.Filial, objLinhaContaCorrente.Modulo, objLinhaContaCorrente.Tipodoc, objLinhaContaCorrente.Serie,
                                                                               Convert.ToInt32(Double.Parse(objLinhaContaCorrente.NumDoc)), objLinhaContaCorrente.NumPrestacao,
                                                                               objLinhaContaCorrente.NumTransferencia, objLinhaContaCorrente.ValorRec + objLinhaContaCorrente.ValorDesconto);

                m_objErpBSO.PagamentosRecebimentos.Historico.ActualizaValorAtributo(objLinhaContaCorrente.Tipodoc, objLinhaContaCorrente.Modulo,
                                                                   objLinhaContaCorrente.Serie, objLinhaContaCorrente.Filial, objLinhaContaCorrente.NumDocInt,
                                                                   objLinhaContaCorrente.NumTransferencia, objLinhaContaCorrente.NumPrestacao, "contadomiciliacao", objLinhaContaCorrente.ContaDomiciliacao);
            }
            // Entity debit totals are touched only when the document type, module, destination
            // account type and state are configured to manage credit limits.
            if (FuncoesComunsBS.Documentos.daGereLimiteCredito(objLinhaContaCorrente.Modulo, objLinhaContaCorrente.Tipodoc, objRemessaBanc.TipoContaDestino, objRemessaBanc.EstadoDestino))
            {
                // Entities whose nature is "C" get the amount negated: 90 received plus 10
                // discount is sent as -100, and as +100 for any other nature.
                if (FuncoesComunsBS.Entidades.DaNaturezaEntidade(objLinhaContaCorrente.TipoEntidade, objLinhaContaCorrente.Entidade) == "C")
                {
                    double ValorTotalDebito = (objLinhaContaCorrente.ValorRec + objLinhaContaCorrente.ValorDesconto) * -1;
                    FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(objLinhaContaCorrente.TipoEntidade, objLinhaContaCorrente.Entidade, ref ValorTotalDebito, objLinhaContaCorrente.Cambio, objLinhaContaCorrente.CambioMBase, objLinhaContaCorrente.CambioMAlt,
                                                                                       false, false);
                }
                else
                {
                    double ValorTotalDebito = (objLinhaContaCorrente.ValorRec + objLinhaContaCorrente.ValorDesconto);
                    FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(objLinhaContaCorrente.TipoEntidade, objLinhaContaCorrente.Entidade, ref ValorTotalDebito, objLinhaContaCorrente.Cambio, objLinhaContaCorrente.CambioMBase, objLinhaContaCorrente.CambioMAlt,
                                                                                  false, false);
                }
            }
            objLinhaContaCorrente = null;
        }

        /// <summary>
        /// Cria o Pendente Destino (Da CC Contrapartida)
        /// </summary>
        /// <param name="objRemessaBanc"></param>
        /// <param name="NumLinha"></param>
        /// <param name="objHistorico"></param>
        /// <param name="strAviso"></param>
        private void CriaPendenteDest(CctBERemessaBanc objRemessaBanc, int NumLinha, CctBEHistorico objHistorico, ref string strAviso)
        {
            CctBEPendente objPendente = null;
            CctBELinhaRemessaBanc objLinhaContaCorrente = null;
            /// <summary> Guarda o tipo de CC Origem para poder ser utilizado no actualização do NumTransferencia do Pendente de actualização </summary>
            TipoTransferencia TipoTransf = 0;
            ///<Comentário> Contém o NumTransferencia na CC de origem e o ID para poder ser
            ///criado um histórico com valores a zeros, caso a transferência seja de Estado</comentário>
            StdBECampos rsHistorico = null;
            StdBECampo rsCampoHistorico = null;
            int[] Indices = null;
            ///Acerta ligação da linha do extrato 
            objLinhaContaCorrente = objRemessaBanc.Documentos.GetEdita(NumLinha);
            ///Identifica o tipo de transferência       
            TipoTransf = DaTipoTransferencia(objLinhaContaCorrente, objRemessaBanc.TipoContaDestino);
            ///Preenche o pendente
            objPendente = new CctBEPendente();
            // Marks the pending as new, so the transfer services below treat it as an insert
            // rather than an edit.
            objPendente.EmModoEdicao = false;
            objPendente.Filial = objLinhaContaCorrente.Filial;
            // The module comes from the origin history, while the document key fields come from
            // the remittance line.
            objPendente.Modulo = objHistorico.Modulo;
            objPendente.Tipodoc = objLinhaContaCorrente.Tipodoc;
            objPendente.Serie = objLinhaContaCorrente.Serie;
            objPendente.NumDoc = objLinhaContaCorrente.NumDoc;
            objPendente.NumDocInt = objLinhaContaCorrente.NumDocInt;
            objPendente.NumPrestacao = objLinhaContaCorrente.NumPrestacao;
            objPendente.TipoEntidade = objLinhaContaCorrente.TipoEntidade;
            objPendente.Entidade = objLinhaContaCorrente.Entidade;
            objPendente.DataDoc = objHistorico.DataDoc;
            objPendente.DataVenc = objHistorico.DataVenc;
            objPendente.DataIntroducao = objHistorico.DataIntroducao;
            // The forecast treasury date is set to the due date of the origin history.
            objPendente.DataPrevTes = objHistorico.DataVenc;
            // ValorTotal keeps the origin document total, while ValorPendente is only this line's
            // received plus discount. Any difference between them drives the proportional
            // retention scaling further down.
            objPendente.ValorTotal = objHistorico.ValorTotal;
            objPendente.ValorPendente = objLinhaContaCorrente.ValorRec + objLinhaContaCorrente.ValorDesconto;
            objPendente.ValorRetencao = objLinhaContaCorrente.ValorRetencao;
            // Both total and pending retention values start from the line's retention, so nothing
            // of it is treated as settled yet.
            objPendente.ValorRetencaoPendente = objLinhaContaCorrente.ValorRetencao;
            objPendente.ValorRetencaoGarantia = objLinhaContaCorrente.ValorRetencaoGarantia;
            objPendente.ValorRetencaoGarantiaPendente = objLinhaContaCorrente.ValorRetencaoGarantia;
            // The retention breakdown is seeded from the origin history's pending retention
            // summary.
            objPendente.Retencoes = m_objErpBSO.DSO.PagamentosRecebimentos.ResumoRetencoes.ListaResumoRentencoesPendente(objHistorico.ID);

            // When the class-level m_blnCalculaRetencoesEmFalta flag is set, retentions missing
            // from the summary are calculated for the pending value and merged in.
            if (m_blnCalculaRetencoesEmFalta)
            {
                bool blnRetencoesNaoExistiam = false;
                // The document nature factor is passed to the calculation along with the rounding
                // precision; the tables and dictionaries are passed as null.
                int Naturezadoc = FuncoesComunsBS.Documentos.DaFactorNaturezaDoc(objLinhaContaCorrente.Modulo, objLinhaContaCorrente.Tipodoc, "");
                CctBE100.CctBEResumoRetencoes objRetencoes = FuncoesComunsBS.Documentos.CalculaRetencoesEmFalta(objHistorico.ID, objHistorico.IDLinhaDoc,
                                                                                                                 DateTime.FromOADate(0), objPendente.ValorPendente, 0, 0,
                                                                                                                 m_intDecArredonda, Naturezadoc, (DataTable)null, (Dictionary<string, CmpBEDocumentoCompra>)null, (Dictionary<string, VndBEDocumentoVenda>)null, m_blnCalculaRetencoesEmFalta);
                if (objRetencoes != null)
                {
                    // Both retention collections are 1-based, so the loops run from 1 to NumItens
                    // inclusive.
                    for (int ss = 1; ss <= objRetencoes.NumItens; ss++)
                    {
                        bool ExisteRetencao = false;
                        if (objPendente.Retencoes != null)
                        {
                            for (int s = 1; s <= objPendente.Retencoes.NumItens; s++)
                            {
                                // A calculated retention counts as already present when entity,
                                // entity type, income type and retention type all match, so the
                                // merge never adds a duplicate of that key.
                                if ((objRetencoes.GetEdita(ss).EntidadeRetencao == objPendente.Retencoes.GetEdita(s).EntidadeRetencao) && (objRetencoes.GetEdita(ss).TipoEntidadeRetencao == objPendente.Retencoes.GetEdita(s).TipoEntidadeRetencao) && (objRetencoes.GetEdita(ss).TipoRendimento == objPendente.Retencoes.GetEdita(s).TipoRendimento) && (objRetencoes.GetEdita(ss).TipoRetencao == objPendente.Retencoes.GetEdita(s).TipoRetencao))
                                {
                                    ExisteRetencao = true;
                                    break;
                                }
                            }
                        }
                        if (!ExisteRetencao)
                        {
                            objPendente.Retencoes.Add(objRetencoes.GetEdita(ss));
                            blnRetencoesNaoExistiam = true;
                        }
                    }
                }
                if (blnRetencoesNaoExistiam)
                {
                    // The warning text is appended only if it is not already there, so one message
                    // results however many lines trigger the recalculation.
                    if (!strAviso.Contains(CctBS100.Properties.Resources.RES_RecalculadasRetencoesEmFalta))
                    {
                        strAviso += CctBS100.Properties.Resources.RES_RecalculadasRetencoesEmFalta;
                    }
                }
            }
            // Retentions are rescaled when the pending covers only part of the document. For
            // example, total 1000, pending 250 and retention value 40 gives 40*250/1000 = 10,
            // rounded to m_intDecArredonda decimals. The comparison is exact on doubles.
            if ((objPendente.Retencoes != null) && (!objPendente.ValorTotal.Equals(objPendente.ValorPendente)))
            {
                for (int sss = 1; sss <= objPendente.Retencoes.NumItens; sss++)
                {

                    // Incidence and value are scaled by the same ratio so they stay consistent
                    // with each other.
                    objPendente.Retencoes.GetEdita(sss).Incidencia = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(objPendente.Retencoes.GetEdita(sss).Incidencia*objPendente.ValorPendente/objPendente.ValorTotal, m_intDecArredonda);
                    objPendente.Retencoes.GetEdita(sss).Valor = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(objPendente.Retencoes.GetEdita(sss).Valor*objPendente.ValorPendente/objPendente.ValorTotal, m_intDecArredonda);
                }
            }
            objPendente.CondPag = objHistorico.CondPag;
            objPendente.ModoPag = objHistorico.ModoPag;
            objPendente.Vendedor = objHistorico.Vendedor;
            objPendente.Moeda = objLinhaContaCorrente.Moeda;
            objPendente.Cambio = objLinhaContaCorrente.Cambio;
            objPendente.CambioMAlt = objLinhaContaCorrente.CambioMAlt;
            objPendente.CambioMBase = objLinhaContaCorrente.CambioMBase;
            objPendente.MoedaDaUEM = objLinhaContaCorrente.MoedaDaUEM;
            objPendente.NumAvisosVenc = objHistorico.NumAvisosVenc;


            objPendente.ContaBancaria = objRemessaBanc.ContaBancaria;
            // The pending always receives the real remittance number, unlike the header history,
            // which records "0" for PropostaPagamento document types.
            objPendente.NumRemessa = objRemessaBanc.NumeroRemessa.ToString();

            objPendente.CodIva = objHistorico.CodIva;
            objPendente.TotalIva = objHistorico.TotalIva;
            if (m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(objRemessaBanc.Tipodoc, "ManterTipoContaOrigem")))
            {
                objPendente.TipoConta = objHistorico.TipoConta;
            }
            else
            {
                objPendente.TipoConta = objRemessaBanc.TipoContaDestino;
            }
            objPendente.Estado = objRemessaBanc.EstadoDestino;
            //Actualiza o tipo da entidade
            if (String.IsNullOrEmpty(objRemessaBanc.TipoTerceiroDestino))
            {
                objPendente.TipoTerceiro = objHistorico.TipoTerceiro;
            }
            else
            {
                objPendente.TipoTerceiro = objRemessaBanc.TipoTerceiroDestino;
            }
            objPendente.ContaDomiciliacao = objLinhaContaCorrente.ContaDomiciliacao;
            objPendente.IDObra = objLinhaContaCorrente.IDObra;
            objPendente.WBSItem = objLinhaContaCorrente.WBSItem;
            // The pending is linked to the origin history only when the account type is unchanged
            // or no destination account type was set.
            if ((objLinhaContaCorrente.TipoConta == objRemessaBanc.TipoContaDestino) || string.IsNullOrEmpty(objRemessaBanc.TipoContaDestino))
            {
                objPendente.IDHistorico = objHistorico.ID;
            }
            // For non-state transfers this is the number recalculated in GravaPendente; for state
            // transfers it is the line's original number.
            objPendente.NumTransferencia = objLinhaContaCorrente.NumTransferencia;
            objPendente.Utilizador = m_objErpBSO.Contexto.UtilizadorActual;
            objPendente.Observacoes = objHistorico.Observacoes;
            objPendente.RespCobranca = objHistorico.RespCobranca;
            objPendente.TipoLancamento = objHistorico.TipoLancamento;
            objPendente.DataUltimaActualizacao = objRemessaBanc.DataUltimaActualizacao;
            objPendente.TipoOperacao = objHistorico.TipoOperacao;
            // Syncs the domiciliation account on the history row that carries the pending's key
            // before the pending itself is written.
            m_objErpBSO.PagamentosRecebimentos.Historico.ActualizaValorAtributo(objPendente.Tipodoc, objPendente.Modulo,
                                                                                   objPendente.Serie, objPendente.Filial, objPendente.NumDocInt,
                                                                                   objPendente.NumTransferencia, objPendente.NumPrestacao, "contadomiciliacao", objPendente.ContaDomiciliacao);
            ///Caso a transferência não seja de Estado preenche o rsHistorico que foi criado mais acima
            if (TipoTransf != TipoTransferencia.TpTransfEstado)
            {
                // For non-state transfers, IdDoc, IdLinhaDoc and Descricao are read from the
                // line's history. They are written back below together with DataExtracto.
                rsHistorico = m_objErpBSO.PagamentosRecebimentos.Historico.DaValorAtributosID(objLinhaContaCorrente.IDHistorico, new string[] { "IdDoc", "IdLinhaDoc", "Descricao" });
            }
            // Sets the domiciliation account on the pending identified by this key in the
            // destination state and transfer number.
            m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaValorAtributo(objPendente.Modulo, objPendente.Tipodoc, objPendente.NumDocInt,
                                                                      objPendente.NumPrestacao, objPendente.Serie, objPendente.Filial,
                                                                      objPendente.Estado, objPendente.NumTransferencia, "contadomiciliacao", objPendente.ContaDomiciliacao);
            // State transfers are saved through ActualizaPendenteTransferencia with the retentions
            // built above. Other transfers go through ActualizaTransferencia after the retention
            // adjustment.
            if (TipoTransf == TipoTransferencia.TpTransfEstado)
            {
                m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaPendenteTransferencia(objPendente, "");
            }
            else
            {
                // For entity transfers, or when no retentions were gathered, the breakdown is
                // replaced by the origin retentions read by history ID and filtered by the
                // destination state. Partial-value scaling applied earlier is discarded in that
                // case.
                if ((TipoTransf == TipoTransferencia.TpTransfEntidade) || (objPendente.Retencoes == null) || (objPendente.Retencoes.NumItens == 0))
                {
                    ///Actualiza o pendente destino com os valores de retenção, do pendente origem pois 
                    ///a conta destino pode ser uma conta de estado que serve apenas para iformar o [des]-cativação de retenções
                    ///É usado o ID do histórico pois o serviço usado obtém o pendente origem.
                    Indices = new int[] {
                            0,
                            1,
                            2};
                    objPendente.Retencoes = m_objErpBSO.DSO.PagamentosRecebimentos.ResumoRetencoes.RentencoesEntidadeRetencaoPendente(objHistorico.ID, objPendente.Estado, Indices);
                }
                m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaTransferencia(objPendente, "");
                // A null result from the history read still leaves a collection here, so
                // DataExtracto is always written for non-state transfers.
                if (rsHistorico == null)
                {
                    rsHistorico = new StdBECampos();
                }
                rsCampoHistorico = new StdBECampo();
                // The extract date of the line's history is set to the remittance document date
                // and written by history ID together with any fields read earlier.
                rsCampoHistorico.Nome = "DataExtracto";
                rsCampoHistorico.Tipo = StdBETipos.EnumTipoCampo.ftDateTime;
                rsCampoHistorico.Valor = objRemessaBanc.DataDoc;
                rsHistorico.Insere(rsCampoHistorico);
                rsCampoHistorico = null;
                m_objErpBSO.PagamentosRecebimentos.Historico.ActualizaValorAtributosID(objLinhaContaCorrente.IDHistorico, rsHistorico);
            }
            objPendente = null;
            objLinhaContaCorrente = null;
            rsHistorico = null;
        }

    }
}
