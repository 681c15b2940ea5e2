/*
 * Saves bank remittance documents and reads or writes their single attributes through the data
 * layer held in m_objErpBSO, which the internal ErpBSO setter assigns. Actualiza runs in a retry
 * loop that computes the average exchange rate, fires AntesDeGravar and opens a transaction. It
 * then locks related documents, fills defaults and works out which communication parameters handle
 * the document electronically. New documents are checked for duplicates; edited ones are deleted
 * with their approval history kept in memory. It then validates, writes header, lines and
 * numerators, restores the history, commits and fires DepoisDeGravar. On failure it rolls back and
 * retries only when VerificaErroLock reports a lock error, otherwise it rethrows.
 */
global using TipoTransferencia = CctBS100.CctBSTransferencias.TipoTransferencia;
#region

using System;
using System.Data;
using System.Linq;
using CctBE100;
using ErpBS100;
using FuncoesComuns100;
using ICctBS100;
using ICblBS100;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;
using Primavera.Platform.Collections;
using Primavera.Platform.Exceptions;
using Primavera.Platform.Helpers;
using StdBE100;
using StdPlatBS100;
using Primavera.Platform;

#endregion

namespace CctBS100
{
    public partial class CctBSRemessasBanc : CctBSBaseService, ICctBSRemessasBanc
    {
        #region Destrutor

        /// <summary>
        /// Drops the reference to the business engine when the object is finalized.
        /// </summary>
        ~CctBSRemessasBanc()
        {
            m_objErpBSO = null;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Write-only; the only member shown that assigns the engine used by every method here.
        /// </summary>
        internal ErpBusiness ErpBSO
        {
            set { m_objErpBSO = value; }
        }

        #endregion

        #region Actualiza

        /// <summary>
        /// Adiciona ou actualiza uma remessa.
        /// </summary>
        public void Actualiza(CctBERemessaBanc objRemessaBanc, ref string StrAviso)
        {
            // Receives validation messages that become the text of the ExpectedException thrown on
            // failure.
            string strEstado = "";
            bool blnTransaccaoActiva = false;
            bool blnB2BTrataTrans = false, blnB2BComunicacao, blnTTETrataTrans;
            StdBELista objLstComunicacoes = null;
            PrimaveraOrderedDictionary dicTransacoes = null;
            DataTable TabHistorico = null, TabHistoricoPendente = null;
            // Captured once because a pass of the loop sets EmModoEdicao to false, and a retry
            // must start from the caller's original mode.
            bool blnEmModoEdicaoInicial = objRemessaBanc.EmModoEdicao;

            // Left only by the break after a successful save or by a rethrow from the catch.
            while (true)
            {
                try
                {
                    // Restores the edit mode on every attempt, including retries after a lock
                    // error.
                    objRemessaBanc.EmModoEdicao = blnEmModoEdicaoInicial;

                    CalculaCambioMedio(objRemessaBanc);

                    using (var eer = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", objRemessaBanc, StrAviso))
                    {
                        if (eer.IsSuccess())
                        {
                            // The event's warnings replace StrAviso; a null Result sets StrAviso
                            // to null.
                            StrAviso = eer.Result?.strAvisos;
                        }
                    }

                    m_objErpBSO.IniciaTransaccao();
                    // Set only after the transaction opens, so the catch rolls back only when
                    // there is something to roll back.
                    blnTransaccaoActiva = true;

                    // Locks the records of the related liquidation/transfer documents inside the
                    // transaction.
                    FuncoesComunsBS.Documentos.BloqueiaRegistosDocumentoLiquidacaoTransferencia(objRemessaBanc);
                    PreencheDadosDefeito(objRemessaBanc);

                    if (!String.IsNullOrWhiteSpace(objRemessaBanc.EntidadeFinanceira))
                    {
                        // blnTTETrataTrans starts true and is re-evaluated only while it stays
                        // true, so once ValidaTransacaoElectronica returns false it stays false
                        // for the remaining communications.
                        objLstComunicacoes = m_objErpBSO.Base.CommunicationParameters.LstComunicacoes(true, "");
                        blnB2BTrataTrans = false;
                        blnTTETrataTrans = true;

                        while (!objLstComunicacoes.NoFim())
                        {
                            if (FuncoesComunsBS.Documentos.DocumentoTrataTransacao(m_objErpBSO, "M", objRemessaBanc, objLstComunicacoes.Valor("CodComunicacao")))
                            {
                                blnB2BTrataTrans = true;
                                blnB2BComunicacao = true;

                                if (blnTTETrataTrans)
                                {
                                    blnTTETrataTrans = FuncoesComunsBS.Documentos.ValidaTransacaoElectronica(objRemessaBanc, "M", ref strEstado, objLstComunicacoes.Valor("CodComunicacao"));
                                }
                            }
                            else
                            {
                                blnB2BComunicacao = false;
                            }

                            // Collects the codes of communications that handle the document while
                            // the electronic validation still holds. Example: A handles and
                            // validates, so A is added; B handles but fails validation, so the
                            // dictionary is replaced by an empty one. TrataIdTTE then receives an
                            // empty dictionary.
                            if (blnTTETrataTrans && blnB2BComunicacao)
                            {
                                if (dicTransacoes == null)
                                {
                                    dicTransacoes = new PrimaveraOrderedDictionary();
                                }

                                dicTransacoes.Add(objLstComunicacoes.Valor("CodComunicacao"));
                            }
                            else
                            {
                                // Reset to empty rather than null, so TrataIdTTE is still called;
                                // if no communication ever qualified the dictionary stays null and
                                // TrataIdTTE is skipped.
                                if (dicTransacoes != null && !blnTTETrataTrans)
                                {
                                    dicTransacoes = new PrimaveraOrderedDictionary();
                                }
                            }

                            objLstComunicacoes.Seguinte();
                        }

                        // True when at least one communication handles the document, whether or
                        // not its validation passed.
                        objRemessaBanc.B2BTrataTrans = blnB2BTrataTrans;

                        if (dicTransacoes != null)
                        {
                            TrataIdTTE(ref objRemessaBanc, dicTransacoes);
                        }

                        objLstComunicacoes = null;
                        dicTransacoes = null;
                    }

                    if (!objRemessaBanc.EmModoEdicao)
                    {
                        // NumDoc is parsed as double and converted to int; a non-numeric value
                        // throws, and the catch rethrows it unless it is a lock error.
                        if (Existe(objRemessaBanc.Filial, objRemessaBanc.Tipodoc, objRemessaBanc.Serie, Convert.ToInt32(double.Parse(objRemessaBanc.NumDoc))))
                        {
                            throw new ExpectedException(3000, "_CctBSRemessasBanc.Actualiza",
                                m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9645, "GCP"),
                                objRemessaBanc.Tipodoc, objRemessaBanc.NumDoc, objRemessaBanc.Serie));
                        }
                    }
                    else
                    {
                        // Edit mode requires the ID to exist, and the approval-submission check
                        // must pass, otherwise strEstado is thrown.
                        if (!ExisteID(objRemessaBanc.ID))
                        {
                            throw new ExpectedException(3000, "_CctBSRemessasBanc.Actualiza",
                                m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2728, "GCP"),
                                objRemessaBanc.Tipodoc, objRemessaBanc.NumDoc, objRemessaBanc.Serie));
                        }
                        else if (ValidaPropostaSubmetidaParaAprovacao(objRemessaBanc, ref strEstado))
                        {
                            StdBELista lstHistorico = m_objErpBSO.PagamentosRecebimentos.HistoricoPropostaPagamento.DaHistorico(objRemessaBanc.ID);
                            // Table 0 holds the history rows and table 1 their pending lines,
                            // linked by IdHistoricoProposta; both stay in memory to be recreated
                            // after the rewrite.
                            TabHistorico = lstHistorico.DataSet.Tables[0];
                            TabHistoricoPendente = lstHistorico.DataSet.Tables[1];

                            foreach (DataRow dr in TabHistorico.Rows)
                            {
                                m_objErpBSO.PagamentosRecebimentos.HistoricoPropostaPagamento.Remove(m_objErpBSO.Plataforma.Utils.FStr(dr["Id"]));
                            }

                            // The existing document is deleted so the rest of the method writes it
                            // again as a new one.
                            Remove(objRemessaBanc.Filial, objRemessaBanc.Tipodoc, objRemessaBanc.Serie, m_objErpBSO.DSO.Plat.Utils.FInt(objRemessaBanc.NumDoc), "");
                        }
                        else
                        {
                            throw new ExpectedException(3000, "_CctBSRemessasBanc.Actualiza", strEstado);
                        }
                    }

                    if (ValidaActualizacaoEX(objRemessaBanc, ref strEstado, ref StrAviso, blnB2BTrataTrans))
                    {
                        // Rounding decimals of the currency and the missing-withholding flag of
                        // the document type are stored in instance fields before the header and
                        // lines are written.
                        this.m_intDecArredonda = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Moedas.DaValorAtributo(objRemessaBanc.Moeda, "DecArredonda"));
                        this.m_blnCalculaRetencoesEmFalta = m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(objRemessaBanc.Tipodoc, "CalculaRetencoesEmFalta"));

                        // Cleared so the document is written as new after the Remove above; from
                        // here on EmModoEdicao is always false.
                        if (objRemessaBanc.EmModoEdicao)
                        {
                            objRemessaBanc.EmModoEdicao = false;
                        }

                        objRemessaBanc.B2BTrataTrans = blnB2BTrataTrans;

                        ActualizaCabecRemessa(objRemessaBanc);

                        int NumItens = objRemessaBanc.Documentos.NumItens;
                        // Items are 1-based; each item writes its origin line first, then its
                        // destination line, which can add warnings.
                        for (int i = 1; i <= NumItens; i++)
                        {
                            ActualizaLinhaRemessaOrig(objRemessaBanc, i);
                            ActualizaLinhaRemessaDest(objRemessaBanc, i, ref StrAviso);
                        }

                        // Numerators are updated after all lines are written, within the same
                        // transaction.
                        ActualizaNumeradorDocumentos(objRemessaBanc.Tipodoc, objRemessaBanc.Serie,
                                                     Convert.ToInt32(double.Parse(objRemessaBanc.NumDoc)), objRemessaBanc.DataDoc);
                        ActualizaNumeradorRemessas(objRemessaBanc.ContaBancaria, objRemessaBanc.NumeroRemessa);

                        if (m_objErpBSO.Projectos.Licenca.Projectos.Base)
                        {
                            // EmModoEdicao is always false here, so the project state transition
                            // runs whenever IDObra is non-empty, for new and edited documents
                            // alike.
                            if (!String.IsNullOrEmpty(objRemessaBanc.IDObra) && !objRemessaBanc.EmModoEdicao)
                            {
                                m_objErpBSO.Projectos.Projectos.TransitaEstadoId(objRemessaBanc.IDObra, "M", objRemessaBanc.Tipodoc, objRemessaBanc.Serie, m_objErpBSO.DSO.Plat.Utils.FStr(objRemessaBanc.NumDoc));
                            }
                        }

                        // Only SEPA direct-debit remittances check mandate value limits; any
                        // warnings are appended to StrAviso.
                        if (objRemessaBanc.FormatoMagnetico == ConstantesPartilhadas.FORMATO_BANCOS_SEPA_SDD)
                        {
                            ValidaValorLimiteMandatos(objRemessaBanc.ID, ref StrAviso);
                        }

                        // Non-null only on the edit path. Each saved history row is recreated with
                        // a new GUID pointing at the remittance ID, and its pending lines are
                        // reattached from the in-memory table.
                        if (TabHistorico != null)
                        {
                            foreach (DataRow dr in TabHistorico.Rows)
                            {
                                CctBEHistoricoPropostaPagamento bE = new CctBEHistoricoPropostaPagamento();
                                bE.NumTranferencia = m_objErpBSO.Plataforma.Utils.FInt(dr["NumTranferencia"]);
                                bE.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                                bE.IdCabLiq = objRemessaBanc.ID;
                                bE.ContaDestino = m_objErpBSO.Plataforma.Utils.FStr(dr["ContaDestino"]);
                                bE.EstadoDestino = m_objErpBSO.Plataforma.Utils.FStr(dr["EstadoDestino"]);
                                bE.Utilizador = m_objErpBSO.Plataforma.Utils.FStr(dr["Utilizador"]);
                                bE.MotivoRejeicao = m_objErpBSO.Plataforma.Utils.FStr(dr["MotivoRejeicao"]);
                                bE.DataGravacao = m_objErpBSO.Plataforma.Utils.FData(dr["DataGravacao"], true);
                                bE.EmAprovacao = m_objErpBSO.Plataforma.Utils.FBool(dr["EmAprovacao"]);

                                // Pending lines are matched by the old history Id taken from the
                                // deleted row.
                                DataRow[] drLinhaPendente = TabHistoricoPendente.Select(String.Format("IdHistoricoProposta = '{0}'", m_objErpBSO.Plataforma.Utils.FStr(dr["Id"])));
                                foreach (DataRow dr2 in drLinhaPendente)
                                {
                                    CctBEHistoricoPropostaPagamentoLinha bE2 = new CctBEHistoricoPropostaPagamentoLinha();
                                    bE2.IdHistoricoProposta = bE.ID;
                                    bE2.IdHistoricoPendente = m_objErpBSO.Plataforma.Utils.FStr(dr2["IdHistoricoPendente"]);
                                    bE2.Observacoes = m_objErpBSO.Plataforma.Utils.FStr(dr2["Observacoes"]);
                                    bE.Observacoes.Insere(bE2);
                                }

                                m_objErpBSO.PagamentosRecebimentos.HistoricoPropostaPagamento.Actualiza(bE);
                            }
                        }
                    }
                    else
                    {
                        // strEstado carries the reason ValidaActualizacaoEX rejected the document.
                        throw new ExpectedException(3000, "_CctBSRemessasBanc.Actualiza", strEstado);
                    }

                    m_objErpBSO.TerminaTransaccao();
                    // Cleared before DepoisDeGravar, so a failure in that event does not try to
                    // roll back work already committed.
                    blnTransaccaoActiva = false;

                    using (var eer2 = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", objRemessaBanc, StrAviso))
                    {
                        if (eer2.IsSuccess())
                        {
                            StrAviso = eer2.Result?.strAvisos;
                        }
                    }

                    break;
                }
                catch
                {
                    // Rolls back only a transaction this attempt opened; the lock check then
                    // decides between retrying and rethrowing the original exception.
                    if (blnTransaccaoActiva)
                    {
                        m_objErpBSO.DesfazTransaccao();
                        blnTransaccaoActiva = false;
                    }
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload that discards any warnings produced during the save.
        /// </summary>
        public void Actualiza(CctBERemessaBanc objRemessaBanc)
        {
            string strAviso = "";

            Actualiza(objRemessaBanc, ref strAviso);
        }

        #endregion

        #region ActualizaValorAtributo

		 /// <summary>
		 /// <para>Actualiza o valor de um atributo, independentemente da obtenção prévia dos dados com LOCK.</para>
		 /// </summary>
		 public void ActualizaValorAtributoID(string Id, string Atributo, object Valor)
        {
            // Delegates straight to the data layer, with no transaction or retry, unlike the
            // plural version.
            m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.ActualizaValorAtributoID(Id, Atributo, Valor);
        }

		 /// <summary>
		 /// <para>Actualiza os atributos/valores, independentemente da obtenção prévia dos dados com LOCK.</para>
		 /// </summary>
		 public void ActualizaValorAtributosID(string Id, StdBECampos Atributos)
        {
            // A null collection is an error, while an empty one returns without opening a
            // transaction.
            if (Atributos == null)
            {
                throw new ExpectedException(3000, "_CctBSRemessasBanc.ActualizaValorAtributosId", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
            }
            else if (Atributos.NumItens == 0)
            {
                return;
            }

            // Same retry pattern as Actualiza: commit and leave on success, roll back on any
            // failure, and retry only on a lock error.
            while (true)
            {
				 try
				 {
	                m_objErpBSO.IniciaTransaccao();

	                m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.ActualizaValorAtributosID(Id, Atributos);

	                m_objErpBSO.TerminaTransaccao();

	                break;
				 }
				 catch 
				 {
				 	 m_objErpBSO.DesfazTransaccao();
				 	 if (!m_objErpBSO.VerificaErroLock())
				 	 {
				 		 throw;
				 	 }
				 }
            }
        }

		 /// <summary>
		 /// <para>Obtém o valor de um atributo.</para>
		 /// </summary>
		 public object DaValorAtributoIDLock(string Id, string Atributo)
        {
            // Reads the attribute through the data layer's lock-taking variant, keyed by ID.
            return m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.DaValorAtributoIDLock(Id, Atributo);
        }

		 /// <summary>
		 /// <para>Obtém o valor de um atributo.</para>
		 /// </summary>
		 public object DaValorAtributoLock(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo)
        {
            // Same read keyed by branch, document type, series and number instead of ID.
            return m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.DaValorAtributoLock(Filial, TipoDoc, Serie, Numdoc, Atributo);
        }

		 /// <summary>
		 /// <para>Obtém os atributos/valores de um objecto. Cria um BE com os valores dos campos.</para>
		 /// </summary>
		 public StdBECampos DaValorAtributosIDLock(string Id, params string[] Atributos)
        {
            // Returns the requested attributes together in one StdBECampos, keyed by ID.
            return m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.DaValorAtributosIDLock(Id, Atributos);
        }

		 /// <summary>
		 /// 	<para>Obtém os atributos/valores de um objecto. Cria um BE com os valores dos campos.</para>
		 /// </summary>
		 public StdBECampos DaValorAtributosLock(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos)
        {
            // Same multi-attribute read keyed by branch, document type, series and number.
            return m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.DaValorAtributosLock(Filial, TipoDoc, Serie, Numdoc, Atributos);
        }
        #endregion
    }
}
