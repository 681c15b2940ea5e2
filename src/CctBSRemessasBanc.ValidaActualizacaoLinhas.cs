/*
 * Validates the lines of a bank remittance before it is updated, and reports every problem found
 * rather than stopping at the first. Each line is checked against its pending record, its entity,
 * the remittance currency and date, and, for SEPA direct-debit files, its mandate. While
 * iterating, the method keeps a signed grand total, a per-entity-and-account subtotal in an
 * ordered dictionary, and counts of transfer types. After the loop, negative totals are rejected
 * unless the remittance document type allows negative documents, and mixing the two transfer types
 * is rejected. Blocking problems go to Erros and clear the result; mandate expiry only adds to
 * Avisos.
 */
using CctBE100;
using ErpBS100;
using ICctBS100;
using StdBE100;
using StdPlatBS100;
using System;


namespace CctBS100
{
    public partial class CctBSRemessasBanc : CctBSBaseService, ICctBSRemessasBanc
    {
        /// <summary>
        /// Returns true only when no blocking check failed. Messages are appended to Erros and
        /// Avisos and never cleared, so text the caller already put there is kept. Because both are
        /// ref, text appended before an exception still reaches the caller.
        /// </summary>
        private bool ValidaActualizacaoLinhas(CctBERemessaBanc objRemessaBanc, string strNaturezaDoc, ref string Erros,
                                               ref string Avisos)
        {
            // Starts true and is only ever set to false, so one failing line makes the whole
            // remittance invalid.
            bool TudoOK = true;
            StdBECampos Campos = null;
            // Holds one entry per Entidade+ContaDomiciliacao key, each a string[3] of entity,
            // account and running subtotal.
            dynamic Documentos = null;
            //Structure
            var myTable = new string[] { "", "", "" };
            string Key = "";

            //Referente ao TipoTransferencia da linha da tabela
            TipoTransferencia TipoDoc = default(TipoTransferencia);
            // These two counters detect whether State and Other transfers are mixed in one
            // remittance.
            int nTransfsOutra = 0;
            int nTransfsEstado = 0;
            // This is the signed sum of every line's ValorRec times its FactorLinha value, checked
            // against PermiteNeg after the loop.
            double ValorDoc = 0;
            double PosicaoValor = 0;
            //Permite negativar documentos
            bool PermiteNeg = false;

            try
            {
                // A remittance with no lines skips all line checks and fails at the else branch.
                if (objRemessaBanc.Documentos.NumItens >= 1)
                {
                    //Respeita a natureza da remessa
                    bool RespeitaNatureza = m_objErpBSO.DSO.Plat.Utils.FBool(
                        m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(objRemessaBanc.Tipodoc,
                                                                                         "RespeitaNaturezaRemessa"));

                    //para assegurar a nao duplicacao de registos na componente PagamentosRecebimentos
                    Documentos = new Primavera.Platform.Collections.PrimaveraOrderedDictionary();

                    //Iterar as linhas
                    foreach (CctBELinhaRemessaBanc objLinhaRemessaBanc in objRemessaBanc.Documentos)
                    {
                        //Soma os valores dos prestacoes 
                        double ValorBase = objLinhaRemessaBanc.ValorRec *
                                           FactorLinha(objLinhaRemessaBanc.TipoEntidade, objLinhaRemessaBanc.Entidade,
                                                      strNaturezaDoc, RespeitaNatureza);
                        // An example: lines worth 100 and -150 after the factor give ValorDoc =
                        // -50.
                        ValorDoc += ValorBase;

                        // Lines for the same entity and domiciliation account share a key and so
                        // are accumulated into one subtotal.
                        Key = objLinhaRemessaBanc.Entidade + objLinhaRemessaBanc.ContaDomiciliacao;
                        // On a repeated key, the stored subtotal is parsed back with FDbl, added
                        // to this line's value, and the old entry is removed so that Add below
                        // does not hit a duplicate key.
                        if (m_objErpBSO.DSO.Plat.Categorias.VerificaExisteCollection(Key, Documentos))
                        {
                            //Converte para numerico
                            ValorBase = (double)(m_objErpBSO.DSO.Plat.Utils.FDbl(Documentos[Key][2])) + ValorBase;

                            //Remove
                            Documentos.Remove(Key);

                            //Actualiza							
                        }

                        // A new array is needed for each entry, because reusing one array would
                        // make every dictionary entry share the same values.
                        myTable = new string[3];
                        myTable[0] = objLinhaRemessaBanc.Entidade;
                        myTable[1] = objLinhaRemessaBanc.ContaDomiciliacao;
                        // The subtotal is stored as text and converted back with FDbl wherever it
                        // is read.
                        myTable[2] = ValorBase.ToString();

                        //Coloca
                        Documentos.Add(Key, myTable);

                        // The type depends on the line and on the remittance's destination account
                        // type, and drives both the Other check and the counters below.
                        TipoDoc = DaTipoTransferencia(objLinhaRemessaBanc, objRemessaBanc.TipoContaDestino);

                        //--------------------------------
                        //Obtem o registo da movimentacao
                        Campos = m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorAtributos(
                                                                                objLinhaRemessaBanc.Modulo, objLinhaRemessaBanc.Tipodoc, objLinhaRemessaBanc.NumDocInt,
                                                                                objLinhaRemessaBanc.NumPrestacao, objLinhaRemessaBanc.Serie, objLinhaRemessaBanc.Filial,
                                                                                objLinhaRemessaBanc.Estado, objLinhaRemessaBanc.NumTransferencia, new[] { "TipoConta", "Estado" });
                        // A null Campos means no pending record matched the line's keys, which is
                        // reported at the else branch.
                        if (Campos != null)
                        {
                            // The pending record's account type and state must be accepted by the
                            // remittance document type.
                            if (
                                !m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.ExisteDocContaEstado(objRemessaBanc.Tipodoc,
                                                                                           m_objErpBSO.DSO.Plat.Utils.FStr(Campos["TipoConta"]),
                                                                                           m_objErpBSO.DSO.Plat.Utils.FStr(Campos["Estado"])))
                            {
                                TudoOK = false;
                                Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9966, "GCP"),
                                                                             objLinhaRemessaBanc.Tipodoc, objLinhaRemessaBanc.NumDocInt,
                                                                             objLinhaRemessaBanc.Tipodoc) + Environment.NewLine;
                            }
                            // Campos is cleared so the mandate lookup further down starts from
                            // null.
                            Campos = null;
                        }
                        else 
                        {
                            TudoOK = false;
                            Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17820, "GCP"),
                                                                      objLinhaRemessaBanc.Tipodoc, objLinhaRemessaBanc.Serie,
                                                                      objLinhaRemessaBanc.NumDocInt) + Environment.NewLine;
                        }

                        //--------------------------------

                        //Trata os valores do TipoTransferencia
                        //Verifica Linha
                        if (TipoDoc == TipoTransferencia.tpTransfOutra)
                        {
                            // A line of type tpTransfOutra is an error on its own, and it is still
                            // counted in nTransfsOutra below.
                            TudoOK = false;
                            Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9971, "GCP"), objRemessaBanc.Tipodoc,
                                             objRemessaBanc.NumDoc) +
                                    m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9972, "GCP") + Environment.NewLine;
                        }

                        //Verifica se a Entidade existe
                        TudoOK = TudoOK && FuncoesComunsBS.Entidades.ExisteEntidade(objLinhaRemessaBanc.TipoEntidade,
                                                                           objLinhaRemessaBanc.Entidade, ref Erros);

                        //Verifica se o documento existe em pendentes
                        if (!m_objErpBSO.PagamentosRecebimentos.Pendentes.ExistePendenteEstado(objLinhaRemessaBanc.Filial,
                          objLinhaRemessaBanc.Modulo,
                          objLinhaRemessaBanc.Tipodoc,
                          objLinhaRemessaBanc.Serie,
                          objLinhaRemessaBanc.NumDocInt, objLinhaRemessaBanc.Estado,
                          objLinhaRemessaBanc.NumPrestacao, objLinhaRemessaBanc.NumTransferencia))
                        {
                            // This check repeats the lookup by filial, module, type, series,
                            // number, state, instalment and transfer number, and fails if no
                            // pending matches.
                            TudoOK = false;

                            Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9983, "GCP"), objLinhaRemessaBanc.Filial,
                                             objLinhaRemessaBanc.Serie, objLinhaRemessaBanc.Tipodoc, objLinhaRemessaBanc.NumDoc) + Environment.NewLine;
                        }

                        //Verifica Moedas do Doc
                        if (objLinhaRemessaBanc.Moeda.Trim() != objRemessaBanc.Moeda.Trim())
                        {
                            // Currencies are compared after Trim, so padding differences are
                            // ignored.
                            TudoOK = false;
                            Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9986, "GCP"), objLinhaRemessaBanc.Tipodoc,
                                             objLinhaRemessaBanc.NumDoc) + Environment.NewLine;
                        }

                        //Verifica se valor do meio de liquidacao nao esta a zero
                        if (objLinhaRemessaBanc.ValorRec == 0)
                        {
                            // A zero line value is rejected, even though it would not change the
                            // totals.
                            TudoOK = false;
                            Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(11206, "GCP"),
                                objLinhaRemessaBanc.Tipodoc, objLinhaRemessaBanc.NumDoc, objLinhaRemessaBanc.Serie) + Environment.NewLine;
                        }

                        if (string.IsNullOrEmpty(objLinhaRemessaBanc.TipoConta))
                        {
                            // A null or empty TipoConta is rejected.
                            TudoOK = false;
                            Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(11252, "GCP"),
                                objLinhaRemessaBanc.Tipodoc, objLinhaRemessaBanc.NumDoc, objLinhaRemessaBanc.Serie) + Environment.NewLine;
                        }

                        //Verifica se a data da remessa bancaria nao é anterior
                        //a do documento
                        if (objRemessaBanc.DataDoc < objLinhaRemessaBanc.DataDoc && !m_objErpBSO.PagamentosRecebimentos.Params.PermitirLiqDataAnterior)
                        {
                            // A remittance dated before the line's document fails unless
                            // PermitirLiqDataAnterior is set.
                            TudoOK = false;
                            Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9670, "GCP") + Environment.NewLine;
                        }

                        // Mandate checks apply only to SEPA SDD files, and only to lines that name
                        // a mandate.
                        if (objRemessaBanc.FormatoMagnetico == ConstantesPartilhadas.FORMATO_BANCOS_SEPA_SDD)
                        {
                            //verificar se exite mandato associado à linha actual
                            if (!String.IsNullOrEmpty(objLinhaRemessaBanc.Mandato))
                            {
                                Campos = m_objErpBSO.PagamentosRecebimentos.Mandatos.DaValorAtributos(objLinhaRemessaBanc.Mandato, new[] { "DataValidade" });
                                if (Campos != null)
                                {
                                    // The due-date comparison runs only when the validity date
                                    // converts differently from what FData gives for an empty
                                    // input.
                                    if (m_objErpBSO.DSO.Plat.Utils.FData("", true) != m_objErpBSO.DSO.Plat.Utils.FData(Campos["DataValidade"], true))
                                    {
                                        //verificar se Vencimento do Movimento pendente é maior que a data de validade do Mandato
                                        if (objLinhaRemessaBanc.DataVenc > m_objErpBSO.DSO.Plat.Utils.FData(Campos["DataValidade"], true))
                                        {
                                            // A due date after mandate validity is a warning only,
                                            // and TudoOK is left unchanged.
                                            Avisos = Avisos + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17962, "GCP"), objLinhaRemessaBanc.Tipodoc, objLinhaRemessaBanc.Serie,
                                                                              objLinhaRemessaBanc.NumDocInt, objLinhaRemessaBanc.Mandato) + Environment.NewLine;
                                        }
                                    }
                                }
                                else//if not exist mandato no pendentes
                                {
                                    // A named mandate that cannot be found is a blocking error.
                                    TudoOK = false;
                                    Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17963, "GCP"), objLinhaRemessaBanc.Mandato,
                                         objLinhaRemessaBanc.Tipodoc, objLinhaRemessaBanc.Serie, objLinhaRemessaBanc.NumDocInt) + Environment.NewLine;

                                }
                            }
                        }

                        //Tratamento do Tipotransferencia
                        if (TipoDoc == TipoTransferencia.TpTransfEstado)
                        {
                            // Every type other than TpTransfEstado is counted as Other.
                            nTransfsEstado += 1;
                        }
                        else
                        {
                            nTransfsOutra += 1;
                        }
                    } //fim do iterador

                    //Permite criar documentos negativos
                    PermiteNeg = m_objErpBSO.DSO.Plat.Utils.FBool(
                        m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(objRemessaBanc.Tipodoc,
                                                                                         "PermiteDocNegativo"));

                    // The grand total is checked first, and each subtotal is checked separately
                    // below. For example, a grand total of 0 can still contain a negative
                    // subtotal.
                    if (ValorDoc < 0 && (!PermiteNeg))
                    {
                        TudoOK = false;
                        Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9573, "GCP") + Environment.NewLine;
                    }

                    // The ordered dictionary is read by position, from index 0 to Count-1.
                    // Removing and re-adding a key earlier only changes its position, which does
                    // not matter here.
                    for (int iPrest = 1; iPrest <= Documentos.Count; iPrest++)
                    {
                        // Element 2 is the accumulated subtotal for this entity and account.
                        // Elements 0 and 1 go into the message.
                        PosicaoValor = m_objErpBSO.DSO.Plat.Utils.FDbl(Documentos[iPrest - 1][2]);

                        if ((PosicaoValor < 0) && (!PermiteNeg))
                        {
                            TudoOK = false;
                            Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17964, "GCP"),
                                                                         m_objErpBSO.DSO.Plat.Utils.FStr(Documentos[iPrest - 1][0]),
                                                                         m_objErpBSO.DSO.Plat.Utils.FStr(Documentos[iPrest - 1][1])) +
                                    Environment.NewLine;
                        }
                    }
                    //fim do ciclo
                    Documentos = null;
                }
                else
                {
                    // No lines means the counters stay at zero, so the code below falls to its
                    // last branch.
                    TudoOK = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9987, "GCP") + Environment.NewLine;
                }

                //Valida se existem transferencias do tipo Estado e do tipo Outra em simultaneo
                if (nTransfsEstado > 0 && nTransfsOutra > 0)
                {
                    // Mixing the two types is rejected. This message is appended without a
                    // trailing newline.
                    Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9988, "GCP");
                    TudoOK = false;
                }
                else if (nTransfsEstado > 0 && nTransfsOutra == 0)
                {
                    // Reaching here means all counted lines were State transfers.
                    TipoDoc = TipoTransferencia.TpTransfEstado;
                }
                else
                {
                    // This branch covers an all-Other remittance and also a remittance with no
                    // lines.
                    TipoDoc = TipoTransferencia.tpTransfOutra;
                }
            }
            catch
            {
                // Any exception from a lookup propagates to the caller after this assignment, so
                // the method does not return a value in that case.
                TudoOK = false;
                throw;
            }
            return TudoOK;
        }

    }
}
