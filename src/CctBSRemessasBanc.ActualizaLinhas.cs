/*
 * Private helpers used while saving a bank remittance. One fills in defaults before the record is
 * written: branch, last-update date, entry type, internal document number and remittance number.
 * The others push the header and each line into the liquidation history, history and pending-item
 * data. For an original line, the history gets the remittance number, due date and domiciliation
 * account, and the pending item is reduced by the amount received plus discount, or removed once
 * nothing is left. Destination lines are saved as new pending items, retention amounts and the
 * entity's debit total are adjusted, and the bank account's remittance counter is only moved
 * forward.
 */
using CctBE100;
using ErpBS100;
using FuncoesComuns100;
using ICctBS100;
using ICmpBS100;
using StdBE100;
using StdPlatBS100;
using PrimaveraSupportNetSupport.PInvoke;
using SafeNative = PrimaveraSupportNetSupport.PInvoke.SafeNative;
using PrimaveraSupportNetSupport;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using UpgradeHelpers.Helpers;

namespace CctBS100
{
    public partial class CctBSRemessasBanc : CctBSBaseService, ICctBSRemessasBanc
    {
        #region Remessas de balcão e/ou Emissão/Processamento

        /// <summary>
        /// Preenche os campos a null para poder gravar.
        /// </summary>
        private void PreencheDadosDefeito(CctBERemessaBanc objRemessaBanc)
        {
            //No caso de ser uma remessa nova
            if (Strings.Len(objRemessaBanc.Filial) == 0)
                objRemessaBanc.Filial = m_objErpBSO.Base.Filiais.CodigoFilial;

            //Sempre vamos carregar a data de última actualização, pois pode ser vital 
            //noutros locais e esqueciamo-nos de alterar
            if (objRemessaBanc.DataUltimaActualizacao == DateTime.FromOADate(0))
                objRemessaBanc.DataUltimaActualizacao = DateTime.Now;

            // The transfer state is recomputed on every call, for new and edited remittances
            // alike, so it always reflects the remittance as it stands now.
            objRemessaBanc.TransferenciaEstado = this.TransferenciaEstado(objRemessaBanc);

            //Tipo lancamento
            if (Strings.Len(objRemessaBanc.TipoLancamento) == 0)
                objRemessaBanc.TipoLancamento = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Series.DaValorAtributo("M", objRemessaBanc.Tipodoc, objRemessaBanc.Serie, "TipoLancamento"));

            // Exchange and rounding differences are reset to zero every time defaults are filled,
            // whatever values the caller set.
            objRemessaBanc.DifCambio = 0;
            objRemessaBanc.DifArredondamento = 0;

            // ID, internal number and remittance number are assigned only outside edit mode, so an
            // edited remittance keeps the identifiers it already has.
            if (!(objRemessaBanc.EmModoEdicao))
            {

                //no caso de ser uma remessa nova
                if (Strings.Len(objRemessaBanc.ID) == 0)
                    objRemessaBanc.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);

                // r is true when the document type is marked as a payment proposal in the
                // current-account document table.
                bool r;

                //Se a filial for diferente da filial actual, então os numeros de documentos internos
                //devem ser gerados na filial da remessa
                if ((objRemessaBanc.Filial == m_objErpBSO.Base.Filiais.CodigoFilial))
                {
                    //Gera um numero de Doc INTERNO(Ou assume caso esse esteja informado)
                    if ((m_objErpBSO.Plataforma.Utils.FInt(objRemessaBanc.NumDoc) == 0) || m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.Base.Series.DaValorAtributo("M", objRemessaBanc.Tipodoc, objRemessaBanc.Serie, "NumeracaoAutomatica")))
                        objRemessaBanc.NumDoc = Strings.Trim(Conversion.Str((m_objErpBSO.Base.Series.ProximoNumero("M", objRemessaBanc.Tipodoc, objRemessaBanc.Serie, true))));
                }

                r = m_objErpBSO.Plataforma.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(objRemessaBanc.Tipodoc, "PropostaPagamento"));

                // A remittance number is assigned when none is set (0) or when the given number
                // already exists for the bank account. For example, with the account's counter at
                // 41, a new bank remittance gets 42. The counter itself is not written here;
                // ActualizaNumeradorRemessas advances it.
                if ((objRemessaBanc.NumeroRemessa == 0) || (ExisteNumRemessa(objRemessaBanc.ContaBancaria, objRemessaBanc.NumeroRemessa)))
                {
                    // A payment proposal is set to 0 even when its number clashed with an existing
                    // one.
                    if (r)    //nas Propostas de pagamentos o numero da remessa é 0
                        objRemessaBanc.NumeroRemessa = 0;
                    else
                        objRemessaBanc.NumeroRemessa = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Tesouraria.ContasBancarias.DaValorAtributo(objRemessaBanc.ContaBancaria, "NumeradorRemessas")) + 1;
                }
            }
        }

        /// <summary>
        /// Actualiza o cabeçalho com o numero da remessa
        /// </summary>
        private void ActualizaCabecRemessa(CctBERemessaBanc objRemessaBanc)
        {
            // Filled by AgrupaLinhasTipoContaEntidade with one entry per distinct account type and
            // entity pair; the loop below reads it from index 1, so index 0 is not used.
            TLinhaAgregada[] LinhatipoContaEnt = null;
            bool blnPropostaPagamento = false;
            bool blnRemessaBancaria = false;
            // Both flags are read in one call; if no field list comes back, both stay false and
            // the entity is left unchanged.
            StdBECampos objCampos = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributos(objRemessaBanc.Tipodoc, new string[] { "RemessaBancaria", "PropostaPagamento" });

            if (objCampos != null)
            {
                blnRemessaBancaria = m_objErpBSO.DSO.Plat.Utils.FBool(objCampos["RemessaBancaria"].Valor);
                blnPropostaPagamento = m_objErpBSO.DSO.Plat.Utils.FBool(objCampos["PropostaPagamento"].Valor);
            }

            // For a bank remittance the entity becomes the bank account itself, with entity type
            // "B".
            if (blnRemessaBancaria)
            {
                objRemessaBanc.TipoEntidade = "B";
                objRemessaBanc.Entidade = objRemessaBanc.ContaBancaria;
            }

            // For a payment proposal the entity type is copied from the first document line (index
            // 1), so at least one line must exist. If both flags are set, this overwrites "B" but
            // leaves the bank account as the entity.
            if (blnPropostaPagamento)
            {
                objRemessaBanc.TipoEntidade = objRemessaBanc.Documentos.GetEdita(1).TipoEntidade;
            }

            //Inicializa a geração do Histórico RemessasBancarias e Actualiza os hitóricos Pendentes e ContasCorrentes
            m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.ActualizaCabLiq(objRemessaBanc);

            //Agrega as linhas por tipo de conta e entidade
            //Cria uma linha de histórico para cada variação do Tipo de conta e entidade
            AgrupaLinhasTipoContaEntidade(objRemessaBanc, ref LinhatipoContaEnt);
            // Writes one history header per grouped account type and entity.
            for (int i = 1; i <= LinhatipoContaEnt.GetUpperBound(0); i++)
            {
                GravaCabecHistorico(objRemessaBanc, LinhatipoContaEnt[i]);
            }

            if (!(LinhatipoContaEnt == null))
            {
                Array.Clear(LinhatipoContaEnt, 0, LinhatipoContaEnt.Length);
            }
        }

        /// <summary>
        /// Actualiza a linha no historico e nos pendentes
        /// </summary>
        private void ActualizaLinhaRemessaOrig(CctBERemessaBanc objRemessaBanc, int NumLinha)
        {
            CctBELinhaRemessaBanc objLinhaRemessaBanc = null;
            CctBEPendente objPendente = null;
            TipoTransferencia lTipoTransf = 0;
            double vlValorPendenteOrig = 0;
            StdBECampos objListaCampos = null;
            StdBECampo objCampo = null;
            StdBECampos objListaCamposTransf = null;

            objLinhaRemessaBanc = objRemessaBanc.Documentos.GetEdita(NumLinha);
            // Each write gives the line a fresh GUID, so a line ID set by the caller is replaced.
            objLinhaRemessaBanc.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
            lTipoTransf = this.DaTipoTransferencia(objLinhaRemessaBanc, objRemessaBanc.TipoContaDestino);
            // The pending item is read before anything is written, so its account type, currency
            // and exchange rates can be copied onto the line. ActualizaLinhaLiq then sees these
            // values through objRemessaBanc.
            objPendente = m_objErpBSO.PagamentosRecebimentos.Pendentes.EditaPendenteEstado(objLinhaRemessaBanc.Filial, objLinhaRemessaBanc.Modulo, objLinhaRemessaBanc.Tipodoc, objLinhaRemessaBanc.Serie, objLinhaRemessaBanc.NumDocInt, objLinhaRemessaBanc.Estado, objLinhaRemessaBanc.NumTransferencia, objLinhaRemessaBanc.NumPrestacao);
            objLinhaRemessaBanc.TipoConta = objPendente.TipoConta;
            objLinhaRemessaBanc.Moeda = objPendente.Moeda;
            objLinhaRemessaBanc.Cambio = objPendente.Cambio;
            objLinhaRemessaBanc.CambioMAlt = objPendente.CambioMAlt;
            objLinhaRemessaBanc.CambioMBase = objPendente.CambioMBase;
            // Forcing 0 here means ActualizaValoresRetencaoPendente, which is called later for
            // this same line, adjusts the pending item with ValorRetencao and
            // ValorRetencaoGarantia rather than the original-currency transfer amounts.
            objLinhaRemessaBanc.CorreccaoMonetaria = 0;
            objLinhaRemessaBanc.MoedaDaUEM = objPendente.MoedaDaUEM;
            //Guarda o estado do valor de pendente original aqui para nao acontecerem complicaçoes aquando do update no Historico
            vlValorPendenteOrig = objPendente.ValorPendente;
            objPendente = null;

            // The true flag marks this as the original line; ActualizaLinhaRemessaDest passes
            // false for the destination line.
            m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.ActualizaLinhaLiq(objRemessaBanc, NumLinha, true);


            //Actualiza a Data liquidacao
            m_objErpBSO.PagamentosRecebimentos.Historico.ActualizaDataLiquidacao(objLinhaRemessaBanc.Filial, objLinhaRemessaBanc.Modulo, objLinhaRemessaBanc.Tipodoc, objLinhaRemessaBanc.Serie, objLinhaRemessaBanc.NumDocInt, objLinhaRemessaBanc.NumPrestacao, objLinhaRemessaBanc.NumTransferencia, objRemessaBanc.DataDoc);

            //Vamos enviar a lista de campos a actualizar
            objListaCampos = new StdBECampos();

            // History fields to update: remittance number, due date and domiciliation account.
            objCampo = new StdBECampo();
            objCampo.Nome = "NumRemessa";
            objCampo.Tipo = StdBETipos.EnumTipoCampo.ClngPrimavera_Tipo_Integer;
            objCampo.Valor = objRemessaBanc.NumeroRemessa;
            objListaCampos.Insere(objCampo);
            objCampo = null;

            objCampo = new StdBECampo();
            objCampo.Nome = "DataVenc";
            objCampo.Tipo = StdBETipos.EnumTipoCampo.ClngPrimavera_Tipo_Data;
            objCampo.Valor = objLinhaRemessaBanc.DataVenc;
            objListaCampos.Insere(objCampo);
            objCampo = null;

            objCampo = new StdBECampo();
            objCampo.Nome = "ContaDomiciliacao";
            objCampo.Tipo = StdBETipos.EnumTipoCampo.ClngPrimavera_Tipo_Texto;
            objCampo.Valor = objLinhaRemessaBanc.ContaDomiciliacao;
            objListaCampos.Insere(objCampo);
            objCampo = null;

            m_objErpBSO.PagamentosRecebimentos.Historico.ActualizaValorAtributos(objLinhaRemessaBanc.Tipodoc, objLinhaRemessaBanc.Modulo, objLinhaRemessaBanc.Serie, objLinhaRemessaBanc.Filial, objLinhaRemessaBanc.NumDocInt, objLinhaRemessaBanc.NumTransferencia, objLinhaRemessaBanc.NumPrestacao, objListaCampos);

            // The pending item gets the domiciliation account and due date but not the remittance
            // number.
            objListaCamposTransf = new StdBECampos();

            objCampo = new StdBECampo();
            objCampo.Nome = "ContaDomiciliacao";
            objCampo.Tipo = StdBETipos.EnumTipoCampo.ClngPrimavera_Tipo_Texto;
            objCampo.Valor = objLinhaRemessaBanc.ContaDomiciliacao;
            objListaCamposTransf.Insere(objCampo);
            objCampo = null;

            objCampo = new StdBECampo();
            objCampo.Nome = "DataVenc";
            objCampo.Tipo = StdBETipos.EnumTipoCampo.ClngPrimavera_Tipo_Data;
            objCampo.Valor = objLinhaRemessaBanc.DataVenc;
            objListaCamposTransf.Insere(objCampo);
            objCampo = null;

            m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaValorAtributos(objLinhaRemessaBanc.Modulo, objLinhaRemessaBanc.Tipodoc, objLinhaRemessaBanc.NumDocInt, objLinhaRemessaBanc.NumPrestacao, objLinhaRemessaBanc.Serie, objLinhaRemessaBanc.Filial, objLinhaRemessaBanc.Estado, objLinhaRemessaBanc.NumTransferencia, objListaCamposTransf);

            //Actualiza o valor da linha retirando o valor transferido
            this.ActualizaValorPendenteOrig(objRemessaBanc, NumLinha, vlValorPendenteOrig);

            objListaCampos = null;
        }

        /// <summary>
        /// Actualiza a nova linha criada no pendente
        /// </summary>
        private void ActualizaLinhaRemessaDest(CctBERemessaBanc objRemessaBanc, int NumLinha, ref string strAviso)
        {

            // The destination pending item is saved first, and any warning is added to strAviso.
            // Only then does the line get a new GUID and go to the liquidation history with the
            // destination flag (false).
            this.GravaPendente(objRemessaBanc, NumLinha, ref strAviso);

            objRemessaBanc.Documentos.GetEdita(NumLinha).ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
            m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.ActualizaLinhaLiq(objRemessaBanc, NumLinha, false);
        }

        /// <summary>
        /// Actualiza o valor pendente da linha original
        /// </summary>
        private void ActualizaValorPendenteOrig(CctBERemessaBanc objRemessaBanc, int NumLinha, double ValorPendenteOrig)
        {
            STDPriAPIDivisas.MOEDASTipoArred vlDecArredonda = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
            double vlValorPendenteNovo = 0;
            int vlFactorNatureza = 0;
            CctBELinhaRemessaBanc objLinhaRemes;

            objLinhaRemes = objRemessaBanc.Documentos.GetEdita(NumLinha);
            // The rounding mode comes from the remittance currency, not the line's currency, and
            // is used for both sides of the comparison below.
            vlDecArredonda = (STDPriAPIDivisas.MOEDASTipoArred)UpgradeHelpers.Helpers.ReflectionHelper.GetPrimitiveValue<STDPriAPIDivisas.MOEDASTipoArred>(m_objErpBSO.Base.Moedas.DaValorAtributo(objRemessaBanc.Moeda, "DecArredonda"));
            // The document's nature factor is applied to the new balance before it is written.
            vlFactorNatureza = FuncoesComunsBS.Documentos.DaFactorNaturezaDoc(objLinhaRemes.Modulo, objLinhaRemes.Tipodoc, objLinhaRemes.IdMovCBLOrig);
            //Actualiza o pendente ORIGINAL
            //Se estiver tudo reconciliado, elimina o pendente
            if (SafeNative.u2lpri.Arredonda(Math.Abs(ValorPendenteOrig), (short)vlDecArredonda) == SafeNative.u2lpri.Arredonda(Math.Abs(objLinhaRemes.ValorRec + objLinhaRemes.ValorDesconto), (short)vlDecArredonda))
            {
                // The pending item is removed when its original absolute balance and the absolute
                // received-plus-discount amount round to the same value. Its retentions are not
                // adjusted in this case.
                m_objErpBSO.PagamentosRecebimentos.Pendentes.RemovePendente(objLinhaRemes.Filial, objLinhaRemes.Modulo, objLinhaRemes.Tipodoc, objLinhaRemes.Serie, objLinhaRemes.NumDocInt, objLinhaRemes.Estado, objLinhaRemes.NumTransferencia, objLinhaRemes.NumPrestacao);
            }
            else
            {
                // Example: original -150, received 90 and discount 10 gives 150 - 100 = 50. The
                // sign is then restored to -50, and with a factor of -1 the value written is 50.
                vlValorPendenteNovo = System.Math.Abs(ValorPendenteOrig) - System.Math.Abs(objLinhaRemes.ValorRec + objLinhaRemes.ValorDesconto);

                if (ValorPendenteOrig < 0)
                {
                    vlValorPendenteNovo = (-1 * vlValorPendenteNovo);
                }

                vlValorPendenteNovo = vlFactorNatureza * vlValorPendenteNovo;

                m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaValorPendente(objLinhaRemes.Filial, objLinhaRemes.Modulo, objLinhaRemes.Tipodoc, objLinhaRemes.Serie, objLinhaRemes.NumDocInt, objLinhaRemes.Estado, objLinhaRemes.NumTransferencia, objLinhaRemes.NumPrestacao, vlValorPendenteNovo);
                // The domiciliation account is written again here, only for a pending item that
                // remains.
                m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaValorAtributo(objLinhaRemes.Modulo, objLinhaRemes.Tipodoc, objLinhaRemes.NumDocInt, objLinhaRemes.NumPrestacao, objLinhaRemes.Serie, objLinhaRemes.Filial, objLinhaRemes.Estado, objLinhaRemes.NumTransferencia, "contadomiciliacao", objLinhaRemes.ContaDomiciliacao);

                //Remove os valores de retenção do pendente
                this.ActualizaValoresRetencaoPendente(objRemessaBanc.Documentos.GetEdita(NumLinha), false, objLinhaRemes.Estado);
            }


            //Actualizar o limite de credito
            if (FuncoesComunsBS.Documentos.daGereLimiteCredito(objLinhaRemes.Modulo, objLinhaRemes.Tipodoc, objLinhaRemes.TipoConta, objLinhaRemes.Estado))
            {
                // For an entity of nature "C" the received-plus-discount amount is passed as is;
                // for any other nature it is negated before updating the entity's debit total.
                if (FuncoesComunsBS.Entidades.DaNaturezaEntidade(objLinhaRemes.TipoEntidade, objLinhaRemes.Entidade) == "C")
                {
                    double vlValorDebito = (objLinhaRemes.ValorRec + objLinhaRemes.ValorDesconto);
                    FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(objLinhaRemes.TipoEntidade, objLinhaRemes.Entidade, ref vlValorDebito, objLinhaRemes.Cambio, objLinhaRemes.CambioMBase, objLinhaRemes.CambioMAlt, false, false);
                }
                else
                {
                    double vlValorDebito = -1 * (objLinhaRemes.ValorRec + objLinhaRemes.ValorDesconto);
                    FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(objLinhaRemes.TipoEntidade, objLinhaRemes.Entidade, ref vlValorDebito, objLinhaRemes.Cambio, objLinhaRemes.CambioMBase, objLinhaRemes.CambioMAlt, false, false);
                }
            }
        }

        /// <summary>
        /// Actualiza os valores de retenção do pendente de origem
        /// </summary>
        private void ActualizaValoresRetencaoPendente(CctBELinhaRemessaBanc LinhaRemessa, bool SomaValores, string EstadoPendente)
        {
            string vlStrSQL = "";
            string vlSinal = "";

            // The sign decides whether the retention columns are increased (true) or decreased
            // (false); ActualizaValorPendenteOrig passes false.
            if (SomaValores)
            {
                vlSinal = "+";
            }
            else
            {
                vlSinal = "-";
            }

            // The update runs only when an original-currency transfer retention is non-zero. When
            // both are zero, nothing is changed, even if ValorRetencao is non-zero.
            if (LinhaRemessa.ValorRetTransfMoedaOrig != 0 || LinhaRemessa.ValorRetGarTransfMoedaOrig != 0)
            {
                // @1@ is the sign and @2@ to @5@ are the amounts. For example, a sign of "-" and a
                // retention of 12.5 gives ValorRetencao = ValorRetencao-(12.5), and likewise for
                // the pending and guarantee columns.
                vlStrSQL = "UPDATE Pendentes SET ValorRetencao = ValorRetencao@1@(@2@) , ValorRetencaoPendente = ValorRetencaoPendente@1@(@3@), ValorRetencaoGarantia = ValorRetencaoGarantia@1@(@4@), ValorRetencaoGarantiaPendente = ValorRetencaoGarantiaPendente@1@(@5@) ";
                //Faz a soma do valor correspondente à Moeda
                if (LinhaRemessa.CorreccaoMonetaria == 1)
                    vlStrSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(vlStrSQL, vlSinal, LinhaRemessa.ValorRetTransfMoedaOrig, LinhaRemessa.ValorRetTransfMoedaOrig, LinhaRemessa.ValorRetGarTransfMoedaOrig, LinhaRemessa.ValorRetGarTransfMoedaOrig);
                else
                    vlStrSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(vlStrSQL, vlSinal, LinhaRemessa.ValorRetencao, LinhaRemessa.ValorRetencao, LinhaRemessa.ValorRetencaoGarantia, LinhaRemessa.ValorRetencaoGarantia);
                // The pending row is located by its full key plus the state passed in, not the
                // line's own state field.
                vlStrSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt(vlStrSQL + "WHERE Filial=@1@ AND Serie=@2@ AND TipoDoc=@3@ AND NumDocint=@4@ AND Modulo=@5@  AND NumPrestacao=@6@ AND NumTransferencia=@7@ AND Estado=@8@", LinhaRemessa.Filial, LinhaRemessa.Serie, LinhaRemessa.Tipodoc, LinhaRemessa.NumDocInt, LinhaRemessa.Modulo, LinhaRemessa.NumPrestacao, LinhaRemessa.NumTransferencia, EstadoPendente);
                m_objErpBSO.DSO.ExecuteSQL(vlStrSQL);
            }
        }

        /// <summary>
        /// Raises the bank account's remittance counter to NumRemessa only when NumRemessa is
        /// higher. The current value is read through the DSO layer and written through Tesouraria.
        /// For example, a counter of 42 is left unchanged by remittance 40 and becomes 45 for
        /// remittance 45.
        /// </summary>
        private void ActualizaNumeradorRemessas(string ContaBanc, int NumRemessa)
        {
            int Num;

            Num = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.DSO.Tesouraria.ContasBancarias.DaValorAtributo(ContaBanc, "NumeradorRemessas"));

            //Actualiza só se o numero do ultimo documento da remessa for maior que o que está na conta bancária
            if ((NumRemessa > Num))
            {
                m_objErpBSO.Tesouraria.ContasBancarias.ActualizaValorAtributo(ContaBanc, "NumeradorRemessas", NumRemessa);
            }
        }

        #endregion		//Remessas de balcão e/ou Emissão/Processamento
    }
}
