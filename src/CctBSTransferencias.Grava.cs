/*
 * Moves the open items listed in a transfer document to a destination state, account type, entity
 * or third-party type, writing the resulting records through the PagamentosRecebimentos services
 * reached via m_objErpBSO. DaTipoTransferencia is the shared classifier. AgregaLinhasTransf uses
 * it for each new group, TransferenciaEstado uses it to test the whole document, and GravaPendente
 * uses it to pick between reusing and creating a pending item. GravaDocHistorico writes one
 * history record per aggregated group, and GravaLinhaLiq and GravaLinhaLiqNPendente stamp a line
 * before delegating its liquidation write. Lines are addressed by 1-based index through
 * DocumentosTransferir.GetEdita.
 */
using System;
using Microsoft.VisualBasic;
using System.Data.Common;
using UpgradeHelpers.Helpers;
using UpgradeHelpers.DB;

using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;

namespace CctBS100
{
    public partial class CctBSTransferencias : CctBSBaseService, ICctBS100.ICctBSTransferencias
    {
        #region Funcoes Privadas

        /// <summary>
        /// Groups the document's lines into LinhasAgregadas, one entry per distinct origin state,
        /// account type, entity type and entity, plus IdObra when the AgrupaLiqPrjObra parameter is
        /// on, and sums ValorRec per group. The array is rebuilt on each call and slot 0 is never
        /// filled, so real entries start at index 1. Two lines with different entities give upper
        /// bound 2 and NumTransferencia 1 and 2. Matching ignores case because stored keys are
        /// upper-cased and both sides are upper-cased again when compared.
        /// </summary>
        private void AgregaLinhasTransf(CctBE100.CctBEDocumentoTransf DocTransf, ref TLinhaAgregada[] LinhasAgregadas)
        {
            int intLinha = 0;
            bool Existe = false;
            // Working entry: after a match it holds that group's contents, and for a new group its
            // key, type and total fields are overwritten before it is stored.
            TLinhaAgregada LinhaAgregada = TLinhaAgregada.CreateInstance();


            // Length 1 means upper bound 0, so the search loop does nothing for the first line and
            // every group lands at index 1 or higher.
            LinhasAgregadas = ArraysHelper.InitializeArray<TLinhaAgregada>(1);
            foreach (CctBE100.CctBELinhaTransf LinhaTransf in DocTransf.DocumentosTransferir)
            {
                // Reset for each line; the search starts at 1 to skip the unused slot 0 and stops
                // at the first matching group, leaving intLinha on that group's index.
                Existe = false;

                //Agrupa Documentos𳤫s
                for (intLinha = 1; intLinha <= LinhasAgregadas.GetUpperBound(0); intLinha++)
                {
                    LinhaAgregada = LinhasAgregadas[intLinha];
                    // The grouping parameter is read on every comparison; when it is true IdObra
                    // must match too, so lines of different works with the same state, account and
                    // entity form separate groups.
                    if (m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.Params.AgrupaLiqPrjObra))
                    {
                        if ((LinhaAgregada.IdObra == LinhaTransf.IDObra) && (LinhaAgregada.EstadoOrigem.ToUpper() == LinhaTransf.Estado.ToUpper()) && (LinhaAgregada.TipoContaOrigem.ToUpper() == LinhaTransf.TipoConta.ToUpper()) && (LinhaAgregada.TipoEntidadeOrigem.ToUpper() == LinhaTransf.TipoEntidadeOrigem.ToUpper()) && (LinhaAgregada.EntidadeOrigem.ToUpper() == LinhaTransf.EntidadeOrigem.ToUpper()))
                        {
                            Existe = true;
                            break;
                        }
                    }
                    else
                    {
                        // Without project grouping IdObra is ignored, and the group keeps the
                        // IdObra of the line that created it.
                        if ((LinhaAgregada.EstadoOrigem.ToUpper() == LinhaTransf.Estado.ToUpper()) && (LinhaAgregada.TipoContaOrigem.ToUpper() == LinhaTransf.TipoConta.ToUpper()) && (LinhaAgregada.TipoEntidadeOrigem.ToUpper() == LinhaTransf.TipoEntidadeOrigem.ToUpper()) && (LinhaAgregada.EntidadeOrigem.ToUpper() == LinhaTransf.EntidadeOrigem.ToUpper()))
                        {
                            Existe = true;
                            break;
                        }
                    }
                }

                //Se j𠥠existe aumenta o valor a Receber
                if (Existe)
                {
                    // Only the total changes for a matched group; state, entity, account, transfer
                    // type, IdObra and NumTransferencia stay as the group's first line set them.
                    LinhaAgregada.TotalRecebido += LinhaTransf.ValorRec;
                }
                else
                {
                    //Cria nova Linha Agragada
                    intLinha = LinhasAgregadas.GetUpperBound(0);
                    //UPGRADE_WARNING: (1068) Redim was upgraded to ReDim Preserve.
                    LinhasAgregadas = ArraysHelper.RedimPreserve<TLinhaAgregada[]>(LinhasAgregadas, new int[] { intLinha + 2 });
                    // Worked example: with upper bound 1 the array is resized to length 3 (upper
                    // bound 2), intLinha goes from 1 to 2, and the new group gets NumTransferencia
                    // 2.
                    intLinha++;
                    LinhaAgregada.EstadoOrigem = LinhaTransf.Estado.ToUpper();
                    LinhaAgregada.EntidadeOrigem = LinhaTransf.EntidadeOrigem.ToUpper();
                    LinhaAgregada.TipoContaOrigem = LinhaTransf.TipoConta.ToUpper();
                    LinhaAgregada.TipoEntidadeOrigem = LinhaTransf.TipoEntidadeOrigem.ToUpper();
                    // The group's 1-based position in the array becomes its transfer number.
                    LinhaAgregada.NumTransferencia = (short)intLinha;
                    //Define o tipo de Transferencia a Realizar
                    LinhaAgregada.TipoTransferencia = DaTipoTransferencia(LinhaTransf, DocTransf.EstadoDestino, DocTransf.TipoEntidadeDestino, DocTransf.EntidadeDestino, DocTransf.TipoContaDestino, DocTransf.MantemEntidadePendentes, DocTransf.TipoTerceiroDestino);
                    // The transfer type above was computed from this first line alone, so later
                    // lines joining the group do not change it.
                    LinhaAgregada.TotalRecebido = LinhaTransf.ValorRec;
                    LinhaAgregada.IdObra = LinhaTransf.IDObra;

                }
                // Writes the working entry into slot intLinha, which is either the matched group
                // or the newly added last slot, so the updated total or new group is held in the
                // array.
                LinhasAgregadas[intLinha] = LinhaAgregada;
            }
        }

        /// <summary>
        /// Classifies one line's move against the destination fields. The checks run in order: a
        /// state change with the account kept gives TpTransfEstado, then an account change gives
        /// tpTransfConta, then an entity change gives TpTransfEntidade, and the rest give
        /// tpTransfOutra. Comparisons here are case-sensitive, unlike the grouping. Example: a line
        /// in state "A", destination state "B", the same account type and bMantemEntidadesLinhas
        /// true gives TpTransfEstado, or tpTransfTipoTerceiro when TipoTerceiroDestino is set.
        /// </summary>
        private TipoTransferencia DaTipoTransferencia(CctBE100.CctBELinhaTransf LinhaTransf, string EstadoDestino, string TipoEntidadeDestino, string EntidadeDestino, string TipoContaDestino, bool bMantemEntidadesLinhas, string TipoTerceiroDestino)
        {
            // No branch below assigns a value when bMantemEntidadesLinhas is false,
            // EntidadeDestino is given, and the line's state, account and entity all equal the
            // destination; in that case RetVal keeps the enum's zero value into the final check.
            TipoTransferencia RetVal = default(TipoTransferencia);

            //Primeiro Verifica se Ser𠤠Transferencia ao Estado;
            //Transferencia ao Estado, Quando a Linha est𠥠num estado, e as entidades das linhas mantẽs-se
            //Ou quando as entidades de destino n𠥠est𠩠definidas e a Conta de Destino Igual 𠤠Conta de Origem da Linha
            if (((LinhaTransf.Estado != EstadoDestino)) && ((( bMantemEntidadesLinhas) || (LinhaTransf.TipoEntidadeOrigem == TipoEntidadeDestino) && (LinhaTransf.EntidadeOrigem == EntidadeDestino))) && (LinhaTransf.TipoConta == TipoContaDestino))
            {
                RetVal = TipoTransferencia.TpTransfEstado;
            }
            else if ((LinhaTransf.Estado != EstadoDestino) && (Strings.Len(TipoEntidadeDestino) == 0) && (Strings.Len(EntidadeDestino) == 0) && (LinhaTransf.TipoConta == TipoContaDestino))
            {
                // Second route to TpTransfEstado: destination entity type and entity are both
                // empty (Strings.Len counts null as 0), the state changes and the account type is
                // kept, whatever the line's entity and the keep-entities flag.
                RetVal = TipoTransferencia.TpTransfEstado;
            }
            //Transferencia 𠤠Conta Quando a Conta j𠥠destinada e a Conta de Destino 𠤠Conta de Entdiade Comecial
            else if ((LinhaTransf.TipoConta != TipoContaDestino) && ((bMantemEntidadesLinhas) || (LinhaTransf.TipoEntidadeOrigem == TipoEntidadeDestino) && (LinhaTransf.EntidadeOrigem == EntidadeDestino)))
            {
                // Reached only when neither state rule matched; the account type differs and the
                // entity is kept, either by the flag or because the line's entity type and entity
                // already equal the destination, and the state may also differ.
                RetVal = TipoTransferencia.tpTransfConta;
            }
            // 'Se n𠥠mantẽm nenhum destino
            else if (!bMantemEntidadesLinhas)
            {
                //Se j𠥠existe entidade de Destino
                if (Strings.Len(EntidadeDestino) != 0)
                {
                    //Se as entidades s𣯠diferentes
                    if ((LinhaTransf.TipoEntidadeOrigem != TipoEntidadeDestino) || (LinhaTransf.EntidadeOrigem != EntidadeDestino))
                    {
                        // A given destination entity that differs from the line's entity wins over
                        // any state or account difference, because every earlier rule required the
                        // entity to be kept or the destination entity to be empty.
                        RetVal = TipoTransferencia.TpTransfEntidade;
                    }
                }
                //Se n𠥠existe entidade de Destino
                else
                {
                    //Se a Contas s𣯠iguais 
                    if (LinhaTransf.TipoConta == TipoContaDestino)
                    {
                        // Here the destination entity is empty and the account is unchanged; a
                        // state change has usually matched the second rule already, and the Estado
                        // result below covers the case where only TipoEntidadeDestino is filled
                        // in.
                        if (LinhaTransf.Estado == EstadoDestino)
                        {
                            RetVal = TipoTransferencia.tpTransfOutra;
                        }
                        else
                        {
                            //Se os estados s𣯠diferentes
                            RetVal = TipoTransferencia.TpTransfEstado;
                        }
                    }
                    else
                    {
                        //Se as contas s𣯠diferentes
                        RetVal = TipoTransferencia.tpTransfConta;
                    }
                }
            }
            else
            {
                // With bMantemEntidadesLinhas true only lines whose state and account both equal
                // the destination reach here, since any state change with the account kept, or any
                // account change, matched earlier.
                RetVal = TipoTransferencia.tpTransfOutra;
            }

            // The third-party override runs after classification, so entity and account moves keep
            // their type even when TipoTerceiroDestino is set.
            if (((RetVal == TipoTransferencia.TpTransfEstado) || (RetVal == TipoTransferencia.tpTransfOutra)) && Strings.Len(TipoTerceiroDestino) != 0)
            {
                RetVal = TipoTransferencia.tpTransfTipoTerceiro;
            }





            return RetVal;
        }
        #endregion

        #region Metodos Publicos


        /// <summary>
        /// Returns true only when every line, read by 1-based index, classifies as TpTransfEstado
        /// against the document's destination fields. A document with no lines returns true,
        /// because the count 0 equals NumItens 0. Unlike GravaPendente, it passes the document's
        /// TipoContaDestino and destination entity unchanged rather than substituting the line's
        /// own.
        /// </summary>
        public bool TransferenciaEstado(CctBE100.CctBEDocumentoTransf objDocTransf)
        {
            TipoTransferencia lngTipoTransf = (TipoTransferencia)Enum.ToObject(typeof(TipoTransferencia), 0);
            int cont = 0;
            var documentos = objDocTransf.DocumentosTransferir;
            int numItens = documentos.NumItens;
            for (int IdxLinha = 1; IdxLinha <= numItens; IdxLinha++)
            {
                lngTipoTransf = DaTipoTransferencia(objDocTransf.DocumentosTransferir.GetEdita(IdxLinha), objDocTransf.EstadoDestino, objDocTransf.TipoEntidadeDestino, objDocTransf.EntidadeDestino, objDocTransf.TipoContaDestino, objDocTransf.MantemEntidadePendentes, objDocTransf.TipoTerceiroDestino);
                if (lngTipoTransf == TipoTransferencia.TpTransfEstado)
                {
                    cont += 1;
                }
            }
            // Counting matches rather than returning early means every line is classified even
            // after the first mismatch.
            return cont == objDocTransf.DocumentosTransferir.NumItens;
        }
        #endregion
        #region Metodos Privados

        /// <summary>
        /// Prepares line Indice for the liquidation write. It links the line to the transfer
        /// document through IDDocTransf, gives it a new GUID, and then hands the document and index
        /// to Transferencias.GravaLinhaLiq with true as the last argument. The document's ID must
        /// already be set, since it is copied onto the line here.
        /// </summary>
        private void GravaLinhaLiq(CctBE100.CctBEDocumentoTransf ClsDocTransf, int Indice)
        {
            CctBE100.CctBELinhaTransf objLinhaTransf = null;

            objLinhaTransf = ClsDocTransf.DocumentosTransferir.GetEdita(Indice);

            // Both assignments come before the delegated call, which receives only the document
            // and the index and finds the line through them.
            ClsDocTransf.DocumentosTransferir.GetEdita(Indice).IDDocTransf = ClsDocTransf.ID;
            ClsDocTransf.DocumentosTransferir.GetEdita(Indice).ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);

            //Liquida atrav𳠤o Metodo do Pagamentos Recebimentos, para Atribuir a Numera𣯠 tanto no Caso do Sql como do Orcale
            m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.GravaLinhaLiq(ClsDocTransf, Indice, true);
        }

        /// <summary>
        /// Same steps as GravaLinhaLiq; the only difference is the false passed as the last
        /// argument to Transferencias.GravaLinhaLiq.
        /// </summary>
        private void GravaLinhaLiqNPendente(CctBE100.CctBEDocumentoTransf ClsDocTransf, int Indice)
        {
            CctBE100.CctBELinhaTransf objLinhaTransf = null;

            objLinhaTransf = ClsDocTransf.DocumentosTransferir.GetEdita(Indice);

            ClsDocTransf.DocumentosTransferir.GetEdita(Indice).IDDocTransf = ClsDocTransf.ID;
            ClsDocTransf.DocumentosTransferir.GetEdita(Indice).ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);

            //Liquida atrav𳠤o Metodo do Pagamentos Recebimentos, para Atribuir a Numera𣯠 tanto no Caso do Sql como do Orcale
            m_objErpBSO.DSO.PagamentosRecebimentos.Transferencias.GravaLinhaLiq(ClsDocTransf, Indice, false);
        }

        /// <summary>
        /// Builds and saves one history record for an aggregated group of the kind
        /// AgregaLinhasTransf produces. EOrigem chooses whether the entity and IdObra come from the
        /// group's origin or from the document's destination. Dates, numbering, currency,
        /// accounting links and transfer fields come from the document, and the total comes from
        /// the group's TotalRecebido. TipoTerc defaults to an empty string.
        /// </summary>
        private void GravaDocHistorico(CctBE100.CctBEDocumentoTransf ClsDocTransf, bool EOrigem, TLinhaAgregada LinhaAgregada, string TipoTerc = "")
        {
            CctBE100.CctBEHistorico objDocHistorico = null;


            objDocHistorico = new CctBE100.CctBEHistorico();
            objDocHistorico.Modulo = ClsDocTransf.Modulo;
            // Every record written for one document shares the document's ID as IDDoc.
            objDocHistorico.IDDoc = ClsDocTransf.ID;

            if (EOrigem)
            {
               
                objDocHistorico.TipoEntidade = LinhaAgregada.TipoEntidadeOrigem;
                objDocHistorico.Entidade = LinhaAgregada.EntidadeOrigem;
                objDocHistorico.IDObra = LinhaAgregada.IdObra;
            }
            else
            {
                objDocHistorico.TipoEntidade = ClsDocTransf.TipoEntidadeDestino;
                objDocHistorico.Entidade = ClsDocTransf.EntidadeDestino;
                objDocHistorico.IDObra = ClsDocTransf.IDObra;
            }

            // Extract date, document date and entry date are all taken from the document's
            // DataDoc.
            objDocHistorico.DataExtracto = ClsDocTransf.DataDoc; 
            objDocHistorico.Tipodoc = ClsDocTransf.Tipodoc;
            objDocHistorico.NumDoc = ClsDocTransf.NumDoc;
            // NumDoc is text, parsed as a double with the current culture and then converted to
            // int, so "12" gives 12. A non-numeric or empty NumDoc throws FormatException before
            // anything is saved.
            objDocHistorico.NumDocInt = Convert.ToInt32(double.Parse(ClsDocTransf.NumDoc));
            objDocHistorico.DataDoc = ClsDocTransf.DataDoc;
            objDocHistorico.DataIntroducao = ClsDocTransf.DataDoc;

            // The group's summed ValorRec, for example 40 + 60 = 100 for two lines sharing origin
            // keys, not a document total.
            objDocHistorico.ValorTotal = LinhaAgregada.TotalRecebido;
            objDocHistorico.Moeda = ClsDocTransf.Moeda;
            objDocHistorico.Cambio = ClsDocTransf.Cambio;
            objDocHistorico.CambioMAlt = ClsDocTransf.CambioMAlt;
            objDocHistorico.CambioMBase = ClsDocTransf.CambioMBase;
            objDocHistorico.CorreccaoMonetaria = ClsDocTransf.CorreccaoMonetaria;
            objDocHistorico.MoedaDaUEM = ClsDocTransf.MoedaDaUEM;
            objDocHistorico.TipoConta = LinhaAgregada.TipoContaOrigem;
            // Each history record is written as instalment 1.
            objDocHistorico.NumPrestacao = 1;
            objDocHistorico.Observacoes = ClsDocTransf.Observacoes;
            objDocHistorico.DifCambio = ClsDocTransf.DifCambio;
            objDocHistorico.Filial = ClsDocTransf.Filial;
            objDocHistorico.Serie = ClsDocTransf.Serie;
            objDocHistorico.DifArredondamento = ClsDocTransf.DifArredondamento;

            objDocHistorico.IDCabecMovCbl = ClsDocTransf.IDCabecMovCbl;
            objDocHistorico.CBLDiario = ClsDocTransf.CBLDiario;
            objDocHistorico.CBLNumDiario = ClsDocTransf.CBLNumDiario;
            objDocHistorico.CBLEstado = ClsDocTransf.CBLEstado;
            objDocHistorico.CBLAno = ClsDocTransf.CBLAno;

            objDocHistorico.DataUltimaActualizacao = ClsDocTransf.DataUltimaActualizacao;
            // The percentage is forced to 0 while the retention amounts themselves are copied from
            // the document.
            objDocHistorico.PercentagemRetencao = 0;
            objDocHistorico.ValorRetencao = ClsDocTransf.ValorRetencao;
            objDocHistorico.ValorRetencaoGarantia = ClsDocTransf.ValorRetencaoGarantia;

            objDocHistorico.Utilizador = ClsDocTransf.Utilizador;

            //Campos relacionados com as transferencias
            objDocHistorico.TransferenciaEstado = ClsDocTransf.TransferenciaEstado;
            objDocHistorico.TipoContaDestino = ClsDocTransf.TipoContaDestino;
            // Ties the record to the group's 1-based position from AgregaLinhasTransf.
            objDocHistorico.NumTransferencia = LinhaAgregada.NumTransferencia;

            // When entities are kept, the recorded destination is the group's own origin entity,
            // already upper-cased during grouping; otherwise it is the document's destination,
            // upper-cased here.
            if (ClsDocTransf.MantemEntidadePendentes)
            {
                objDocHistorico.TipoEntidadeDestino = LinhaAgregada.TipoEntidadeOrigem;
                objDocHistorico.EntidadeDestino = LinhaAgregada.EntidadeOrigem;
            }
            else
            {
                objDocHistorico.TipoEntidadeDestino = ClsDocTransf.TipoEntidadeDestino;
                objDocHistorico.EntidadeDestino = ClsDocTransf.EntidadeDestino.ToUpper();
            }

            objDocHistorico.TipoLancamento = ClsDocTransf.TipoLancamento;
            objDocHistorico.WBSItem = ClsDocTransf.WBSItem;
            // Computed from the entity chosen above by EOrigem, so origin and destination records
            // of one group can get different values.
            objDocHistorico.CambioADataDoc = FuncoesComunsBS.Utils.Trata_CambioADataDoc(objDocHistorico.TipoEntidade, objDocHistorico.Entidade);
            objDocHistorico.TipoTerceiro = TipoTerc;
            objDocHistorico.IDLinhaDoc = ClsDocTransf.IDLinhaDoc;
            // Saved through Historico.Actualiza with an empty second argument; the object is not
            // used after this call.
            m_objErpBSO.PagamentosRecebimentos.Historico.Actualiza(objDocHistorico, "");

            objDocHistorico = null;
        }

        /// <summary>
        /// Writes the destination-side pending item for line Indice. It chooses the entity,
        /// classifies the move, and loads the origin history record. It then either creates a new
        /// pending item, copying most fields from the history record and amounts from the line, or
        /// adds the line's amounts to an existing row in the destination state. intDecArredonda is
        /// passed to TransfMOrigMEsp as its rounding argument.
        /// </summary>
        private void GravaPendente(CctBE100.CctBEDocumentoTransf ClsDocTransf, int Indice, int intDecArredonda)
        {
            CctBE100.CctBEPendente objDocPendentes = null;
            CctBE100.CctBELinhaTransf objLinhaTransf = null;
            CctBE100.CctBEHistorico objDocHistorico = null;
            TipoTransferencia TipoTransf = (TipoTransferencia)Enum.ToObject(typeof(TipoTransferencia), 0);

            bool DocExiste = false;
            int NumTransf = 0;
            string strEntidade = "";
            string strTipoEntidade = "";
            string strComando = "";
            int[] listaRetAtualizadas = null;
            StdBE100.StdBECampos objCamposUtil = null;
            StdBE100.StdBECampo objCampoUtil = null;

            objLinhaTransf = ClsDocTransf.DocumentosTransferir.GetEdita(Indice);

            // The destination entity is used only when entities are not kept, the document's own
            // entity or type differs from the destination, and a destination entity is given;
            // every other path uses the line's origin entity. Example: document entity "E1",
            // destination "E2", flag off gives "E2", while an empty destination gives the line's
            // origin entity.
            if ((!ClsDocTransf.MantemEntidadePendentes))
            {
                if (((ClsDocTransf.Entidade != ClsDocTransf.EntidadeDestino) || (ClsDocTransf.TipoEntidade != ClsDocTransf.TipoEntidadeDestino)))
                {
                    if (Strings.Len(ClsDocTransf.EntidadeDestino) > 0)
                    {
                        strTipoEntidade = ClsDocTransf.TipoEntidadeDestino;
                        strEntidade = ClsDocTransf.EntidadeDestino;
                    }
                    else
                    {
                        strTipoEntidade = objLinhaTransf.TipoEntidadeOrigem;
                        strEntidade = objLinhaTransf.EntidadeOrigem;
                    }
                }
                else
                {
                    strTipoEntidade = objLinhaTransf.TipoEntidadeOrigem;
                    strEntidade = objLinhaTransf.EntidadeOrigem;
                }
            }
            else
            {
                strTipoEntidade = objLinhaTransf.TipoEntidadeOrigem;
                strEntidade = objLinhaTransf.EntidadeOrigem;
            }
            // With ManterTipoContaOrigem the line's own account type is passed as the destination,
            // so both account rules in DaTipoTransferencia fail and tpTransfConta cannot result.
            // The chosen strEntidade is passed as the destination entity, so picking the line's
            // origin entity makes the entity look unchanged.
            if (ClsDocTransf.ManterTipoContaOrigem)
            {
                TipoTransf = DaTipoTransferencia(objLinhaTransf, ClsDocTransf.EstadoDestino, strTipoEntidade, strEntidade, objLinhaTransf.TipoConta, ClsDocTransf.MantemEntidadePendentes, ClsDocTransf.TipoTerceiroDestino);
            }
            else
            {
                TipoTransf = DaTipoTransferencia(objLinhaTransf, ClsDocTransf.EstadoDestino, strTipoEntidade, strEntidade, ClsDocTransf.TipoContaDestino, ClsDocTransf.MantemEntidadePendentes, ClsDocTransf.TipoTerceiroDestino);
            }

            //Obtem os Dados Gerais do Documento
            objDocHistorico = m_objErpBSO.PagamentosRecebimentos.Historico.Edita(objLinhaTransf.FilialOrig, objLinhaTransf.ModuloOrig, objLinhaTransf.TipoDocOrig, objLinhaTransf.SerieOrig, objLinhaTransf.NumDocOrigInt, objLinhaTransf.NumPrestacaoOrig, objLinhaTransf.NumTransferencia);

            //Obtem o NumTransferencia

            if (TipoTransf == TipoTransferencia.TpTransfEstado)
            {
                // A pure state move looks for an existing pending row for the same history ID in
                // the destination state, and takes no new transfer number.
                DocExiste = m_objErpBSO.PagamentosRecebimentos.Pendentes.ExistePendenteEstadoID(objDocHistorico.ID, ClsDocTransf.EstadoDestino);
            }
            else
            {
                // Every other move takes a transfer number, keyed by the origin document and the
                // chosen entity type, and stores it on the line at Indice. DocExiste stays false
                // on this path, so a new pending item is always created.
                NumTransf = m_objErpBSO.PagamentosRecebimentos.Liquidacoes.DaNumeroTransferencia(objLinhaTransf.FilialOrig, objLinhaTransf.ModuloOrig, objLinhaTransf.TipoDocOrig, objLinhaTransf.SerieOrig, objLinhaTransf.NumDocOrigInt, objLinhaTransf.NumPrestacaoOrig, strTipoEntidade);
                ClsDocTransf.DocumentosTransferir.GetEdita(Indice).NumTransferencia = NumTransf;
            }

            if (DocExiste == false)
            {
                objDocPendentes = new CctBE100.CctBEPendente();
                objDocPendentes.Tipodoc = objLinhaTransf.TipoDocOrig;
                objDocPendentes.Modulo = objDocHistorico.Modulo;
                objDocPendentes.Serie = objLinhaTransf.SerieOrig;
                // Provisional value, replaced below by the history record's ID only when the
                // account and entity are unchanged.
                objDocPendentes.IDHistorico = objLinhaTransf.IDHistorico;
                objDocPendentes.Filial = objLinhaTransf.FilialOrig;
                objDocPendentes.NumDoc = objLinhaTransf.NumDocOrig;
                objDocPendentes.NumDocInt = objLinhaTransf.NumDocOrigInt;
                objDocPendentes.NumPrestacao = objLinhaTransf.NumPrestacaoOrig;

                objDocPendentes.TipoEntidade = strTipoEntidade;
                objDocPendentes.Entidade = strEntidade;

                objDocPendentes.DataDoc = objDocHistorico.DataDoc;
                objDocPendentes.DataIntroducao = objDocHistorico.DataIntroducao;

                objDocPendentes.DataUltimaActualizacao = ClsDocTransf.DataUltimaActualizacao;

                // For a history record with a transfer number above 0, the total is read through
                // DaValorAtributo with 0 in the argument after NumDocInt. If ValorTotal is 0
                // afterwards, the history record's own ValorTotal is used instead.
                if (objDocHistorico.NumTransferencia > 0)
                {
                    objDocPendentes.ValorTotal = Convert.ToDouble(m_objErpBSO.PagamentosRecebimentos.Historico.DaValorAtributo(objDocPendentes.Tipodoc, objDocPendentes.Modulo, objDocPendentes.Serie, objDocPendentes.Filial, objDocPendentes.NumDocInt, 0, objDocPendentes.NumPrestacao, "ValorTotal"));
                }
                if (objDocPendentes.ValorTotal == 0)
                {
                    objDocPendentes.ValorTotal = objDocHistorico.ValorTotal;
                }

                //Obtem o Modo de Pagamento

                if (Strings.Len(objDocHistorico.IdCessao) > 0)
                {
                    // With an IdCessao on the history record, the payment mode and due date come
                    // from the transfer line and the IdCessao is carried over; otherwise they come
                    // from the history record. In both branches DataPrevTes equals DataVenc.
                    objDocPendentes.IdCessao = objDocHistorico.IdCessao;
                    objDocPendentes.ModoPag = objLinhaTransf.ModoPag;
                    objDocPendentes.DataVenc = objLinhaTransf.DataVencimento;
                    objDocPendentes.DataPrevTes = objLinhaTransf.DataVencimento;
                }
                else
                {
                    objDocPendentes.ModoPag = objDocHistorico.ModoPag;
                    objDocPendentes.DataVenc = objDocHistorico.DataVenc;
                    objDocPendentes.DataPrevTes = objDocHistorico.DataVenc;
                }

                // Under monetary correction the pending value is ValorRec converted with the
                // document's and the origin's exchange rates, and retentions come from the
                // origin-currency fields; otherwise the line's raw values are used. Each retention
                // and its pending counterpart start out equal.
                if (objLinhaTransf.CorreccaoMonetaria == 1)
                {
                    objDocPendentes.ValorPendente = STDPriAPIDivisas.TransfMOrigMEsp(objLinhaTransf.ValorRec, ClsDocTransf.Cambio, objLinhaTransf.CambioDocOrig, intDecArredonda);
                    objDocPendentes.ValorRetencao = objLinhaTransf.ValorRetTransfMoedaOrig;
                    objDocPendentes.ValorRetencaoPendente = objLinhaTransf.ValorRetTransfMoedaOrig;
                    objDocPendentes.ValorRetencaoGarantia = objLinhaTransf.ValorRetGarTransfMoedaOrig;
                    objDocPendentes.ValorRetencaoGarantiaPendente = objLinhaTransf.ValorRetGarTransfMoedaOrig;
                }
                else
                {
                    objDocPendentes.ValorPendente = objLinhaTransf.ValorRec;
                    objDocPendentes.ValorRetencao = objLinhaTransf.ValorRetencao;
                    objDocPendentes.ValorRetencaoPendente = objLinhaTransf.ValorRetencao;
                    objDocPendentes.ValorRetencaoGarantia = objLinhaTransf.ValorRetencaoGarantia;
                    objDocPendentes.ValorRetencaoGarantiaPendente = objLinhaTransf.ValorRetencaoGarantia;
                }
                objDocPendentes.EntidadeComercial = objDocHistorico.EntidadeComercial;
                objDocPendentes.TipoEntidadeComercial = objDocHistorico.TipoEntidadeComercial;
                objDocPendentes.CondPag = objDocHistorico.CondPag;
                objDocPendentes.Vendedor = objDocHistorico.Vendedor;

                // Currency and exchange fields come from the line's origin-document values, not
                // from the transfer document.
                objDocPendentes.Moeda = objLinhaTransf.MoedaDocOrig;
                objDocPendentes.Cambio = objLinhaTransf.CambioDocOrig;
                objDocPendentes.CambioMAlt = objLinhaTransf.CambioMAltDocOrig;
                objDocPendentes.CambioMBase = objLinhaTransf.CambioMBaseDocOrig;
                objDocPendentes.MoedaDaUEM = objLinhaTransf.MoedaDaUEMDocOrig;

                objDocPendentes.NumAvisosVenc = objDocHistorico.NumAvisosVenc;
                // The document's bank account is used only when the history record has none and
                // the document has one; otherwise the history record's account, possibly empty, is
                // copied.
                if (Strings.Len(objDocPendentes.ContaBancaria) == 0 && Strings.Len(objDocHistorico.ContaBancaria) == 0 && Strings.Len(ClsDocTransf.ContaBancaria) > 0)
                {
                    objDocPendentes.ContaBancaria = ClsDocTransf.ContaBancaria;
                }
                else
                {
                    objDocPendentes.ContaBancaria = objDocHistorico.ContaBancaria;
                }
                objDocPendentes.CodIva = objDocHistorico.CodIva;
                objDocPendentes.TotalIva = objDocHistorico.TotalIva;

                // Follows the same ManterTipoContaOrigem choice that was used for the
                // classification above.
                if (ClsDocTransf.ManterTipoContaOrigem)
                {
                    objDocPendentes.TipoConta = objDocHistorico.TipoConta;
                }
                else
                {
                    objDocPendentes.TipoConta = ClsDocTransf.TipoContaDestino;
                }
                // The new item is always placed in the document's destination state.
                objDocPendentes.Estado = ClsDocTransf.EstadoDestino;
                objDocPendentes.IDObra = objLinhaTransf.IDObra;
                objDocPendentes.WBSItem = objLinhaTransf.WBSItem;

                // Se a entidade do historico 𠩠alterada, n𠥠h 𧤣ssidade de prenche o IdHistorico
                if (objLinhaTransf.TipoConta == ClsDocTransf.TipoContaDestino && (ClsDocTransf.MantemEntidadePendentes || (ClsDocTransf.TipoEntidade == ClsDocTransf.TipoEntidadeDestino && ClsDocTransf.Entidade == ClsDocTransf.EntidadeDestino)))
                {
                    objDocPendentes.IDHistorico = objDocHistorico.ID;
                }
                objDocPendentes.NumTransferencia = objLinhaTransf.NumTransferencia;
                // The current context user is recorded here, not the document's Utilizador.
                objDocPendentes.Utilizador = m_objErpBSO.Contexto.UtilizadorActual;
                objDocPendentes.Observacoes = objDocHistorico.Observacoes;

                objDocPendentes.RespCobranca = objDocHistorico.RespCobranca;
                objDocPendentes.CambioADataDoc = objDocHistorico.CambioADataDoc;
                objDocPendentes.ContaDomiciliacao = objDocHistorico.ContaDomiciliacao;
                objDocPendentes.NumRemessa = ClsDocTransf.NumRemessa.ToString();
                objDocPendentes.EmModoEdicao = false;

                objDocPendentes.IDCabecMovCbl = objDocHistorico.IDCabecMovCbl;
                objDocPendentes.CBLAno = objDocHistorico.CBLAno;
                objDocPendentes.CBLDiario = objDocHistorico.CBLDiario;
                objDocPendentes.CBLEstado = objDocHistorico.CBLEstado;
                objDocPendentes.CBLNumDiario = objDocHistorico.CBLNumDiario;

                // Lines are loaded by the line's IDHistorico, the origin record, whatever
                // IDHistorico ends up as on the new item.
                objDocPendentes.Linhas = m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.EditaLinhasPendentes(objLinhaTransf.IDHistorico);
                objDocPendentes.IdMovCBL = objLinhaTransf.IdMovCBLOrig;

                objDocPendentes.TipoLancamento = ClsDocTransf.TipoLancamento;
                objDocPendentes.IDLinhaDoc = objDocHistorico.IDLinhaDoc;
                // A given TipoTerceiroDestino replaces the history record's third-party type;
                // otherwise that type is carried over.
                if (Strings.Len(ClsDocTransf.TipoTerceiroDestino) > 0)
                {
                    objDocPendentes.TipoTerceiro = ClsDocTransf.TipoTerceiroDestino;
                }
                else
                {
                    objDocPendentes.TipoTerceiro = objDocHistorico.TipoTerceiro;
                }
                // Plan and payment number are copied only when IdPlano is non-empty after FStr.
                if (Strings.Len(m_objErpBSO.DSO.Plat.Utils.FStr(objDocHistorico.IdPlano)) > 0)
                {
                    objDocPendentes.IdPlano = objDocHistorico.IdPlano;
                    objDocPendentes.NumPagamento = objDocHistorico.NumPagamento;
                }
                
                //Campos Utilizador
                objDocPendentes.CamposUtil = objDocHistorico.CamposUtil;
                 
                // State moves save through ActualizaPendenteTransferencia. Other moves first
                // attach retentions, save through ActualizaTransferencia, and then update history
                // attributes.
                if (TipoTransf == TipoTransferencia.TpTransfEstado)
                {
                    m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaPendenteTransferencia(objDocPendentes, "");
                }
                else
                {
                    // The codes 0, 1 and 2 are passed as the list, together with the origin
                    // history ID and the destination state.
                    listaRetAtualizadas = new int[3];
                    listaRetAtualizadas[0] = 0;
                    listaRetAtualizadas[1] = 1;
                    listaRetAtualizadas[2] = 2;
                    objDocPendentes.Retencoes = m_objErpBSO.DSO.PagamentosRecebimentos.ResumoRetencoes.RentencoesEntidadeRetencaoPendente(objDocHistorico.ID , objDocPendentes.Estado , listaRetAtualizadas);
                    m_objErpBSO.PagamentosRecebimentos.Pendentes.ActualizaTransferencia(objDocPendentes, "");
                    // Reads IdLinhaDoc and Descricao of the origin history record; a null result
                    // becomes an empty collection so the two fields below can still be added.
                    objCamposUtil = m_objErpBSO.PagamentosRecebimentos.Historico.DaValorAtributosID(objDocHistorico.ID, new string[] { "IdLinhaDoc", "Descricao" });

                    if (objCamposUtil == null)
                    {
                        objCamposUtil = new StdBE100.StdBECampos();
                    }
                    objCampoUtil = new StdBE100.StdBECampo();
                    objCampoUtil.Nome = "DataExtracto";
                    objCampoUtil.Tipo = StdBE100.StdBETipos.EnumTipoCampo.DataHora;
                    objCampoUtil.Valor = ClsDocTransf.DataDoc;
                    // Adds the transfer document's date as DataExtracto.
                    objCamposUtil.Insere(objCampoUtil);
                    objCampoUtil = null;
                    objCampoUtil = new StdBE100.StdBECampo();
                    objCampoUtil.Nome = "IdDoc";
                    objCampoUtil.Tipo = StdBE100.StdBETipos.EnumTipoCampo.ClngPrimavera_Tipo_Texto;
                    objCampoUtil.Valor = objDocHistorico.IDDoc;
                    // Adds the origin history record's IDDoc as IdDoc.
                    objCamposUtil.Insere(objCampoUtil);
                    objCampoUtil = null;
                    // The target is objDocPendentes.IDHistorico, which is the origin history ID
                    // only when the account and entity are unchanged and the line's IDHistorico
                    // otherwise.
                    m_objErpBSO.PagamentosRecebimentos.Historico.ActualizaValorAtributosID(objDocPendentes.IDHistorico, objCamposUtil);
                }
                objDocPendentes = null;

            }
            else
            {
                // Only state moves reach this path; it adds ValorRec to the existing row,
                // converted under monetary correction as for a new item. The row is keyed by the
                // origin document, instalment, the line's transfer number and the destination
                // state.
                if (objLinhaTransf.CorreccaoMonetaria == 1)
                {
                    m_objErpBSO.PagamentosRecebimentos.Pendentes.IncrementarValorPendente(objLinhaTransf.FilialOrig, objLinhaTransf.ModuloOrig, objLinhaTransf.TipoDocOrig, objLinhaTransf.SerieOrig, objLinhaTransf.NumDocOrigInt, STDPriAPIDivisas.TransfMOrigMEsp(objLinhaTransf.ValorRec, ClsDocTransf.Cambio, objLinhaTransf.CambioDocOrig, intDecArredonda), ClsDocTransf.EstadoDestino, objLinhaTransf.NumPrestacaoOrig, objLinhaTransf.NumTransferencia);
                }
                else
                {
                    //Caunta o Valor Pendente
                    m_objErpBSO.PagamentosRecebimentos.Pendentes.IncrementarValorPendente(objLinhaTransf.FilialOrig, objLinhaTransf.ModuloOrig, objLinhaTransf.TipoDocOrig, objLinhaTransf.SerieOrig, objLinhaTransf.NumDocOrigInt, objLinhaTransf.ValorRec, ClsDocTransf.EstadoDestino, objLinhaTransf.NumPrestacaoOrig, objLinhaTransf.NumTransferencia);
                }

                //Atualiza os Valores e Retençoes de IVA Retido
                if ((objLinhaTransf.ValorRetTransfMoedaOrig != 0) || (objLinhaTransf.ValorRetGarTransfMoedaOrig != 0))
                {
                    // Under monetary correction the origin-currency retention values are added,
                    // otherwise the line's ValorRetencao and ValorRetencaoGarantia. The same value
                    // fills @1@ and @2@, and likewise @3@ and @4@. Rows are matched by origin key,
                    // the line's transfer number and the destination state.
                    if (objLinhaTransf.CorreccaoMonetaria == 1)
                    {
                        strComando = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt("UPDATE Pendentes SET ValorRetencao = ValorRetencao+@1@ , ValorRetencaoPendente = CASE WHEN ABS(ValorRetencaoPendente) > (ABS(ValorRetencaoPendente) - ABS(@2@)) THEN ValorRetencaoPendente+@1@ ELSE ValorRetencaoPendente-(@2@) END , ValorRetencaoGarantia = ValorRetencaoGarantia+@3@, ValorRetencaoGarantiaPendente = CASE WHEN ABS(ValorRetencaoGarantiaPendente) > (ABS(ValorRetencaoGarantiaPendente) - ABS(@4@)) THEN ValorRetencaoGarantiaPendente+@3@ ELSE ValorRetencaoGarantiaPendente-(@4@) END WHERE Filial=@5@ AND Serie=@6@ AND TipoDoc=@7@ AND NumDocint=@8@ AND Modulo=@9@  AND NumPrestacao=@10@ AND NumTransferencia=@11@ AND Estado=@12@", objLinhaTransf.ValorRetTransfMoedaOrig, objLinhaTransf.ValorRetTransfMoedaOrig, objLinhaTransf.ValorRetGarTransfMoedaOrig, objLinhaTransf.ValorRetGarTransfMoedaOrig, objLinhaTransf.FilialOrig, objLinhaTransf.SerieOrig, objLinhaTransf.TipoDocOrig, objLinhaTransf.NumDocOrigInt, objLinhaTransf.ModuloOrig, objLinhaTransf.NumPrestacaoOrig, objLinhaTransf.NumTransferencia, ClsDocTransf.EstadoDestino);
                    }
                    else
                    {
                        strComando = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt("UPDATE Pendentes SET ValorRetencao = ValorRetencao+@1@ , ValorRetencaoPendente = CASE WHEN ABS(ValorRetencaoPendente) > (ABS(ValorRetencaoPendente) - ABS(@2@)) THEN ValorRetencaoPendente+@1@ ELSE ValorRetencaoPendente-(@2@) END , ValorRetencaoGarantia = ValorRetencaoGarantia+@3@, ValorRetencaoGarantiaPendente = CASE WHEN ABS(ValorRetencaoGarantiaPendente) > (ABS(ValorRetencaoGarantiaPendente) - ABS(@4@)) THEN ValorRetencaoGarantiaPendente+@3@ ELSE ValorRetencaoGarantiaPendente-(@4@) END WHERE Filial=@5@ AND Serie=@6@ AND TipoDoc=@7@ AND NumDocint=@8@ AND Modulo=@9@  AND NumPrestacao=@10@ AND NumTransferencia=@11@ AND Estado=@12@", objLinhaTransf.ValorRetencao, objLinhaTransf.ValorRetencao, objLinhaTransf.ValorRetencaoGarantia, objLinhaTransf.ValorRetencaoGarantia, objLinhaTransf.FilialOrig, objLinhaTransf.SerieOrig, objLinhaTransf.TipoDocOrig, objLinhaTransf.NumDocOrigInt, objLinhaTransf.ModuloOrig, objLinhaTransf.NumPrestacaoOrig, objLinhaTransf.NumTransferencia, ClsDocTransf.EstadoDestino);
                    }
                    // The command is created on BDAPL, and ResetCommandTimeOut and
                    // SetCommandTransaction prepare it before ExecutaComando runs it.
                    DbCommand objComando = null;
                    objComando = m_objErpBSO.DSO.BDAPL.CreateCommand();
                    DbConnectionHelper.ResetCommandTimeOut(objComando);
                    objComando.CommandText = strComando;
                    TransactionManager.SetCommandTransaction(objComando);

                    m_objErpBSO.DSO.Plat.Registos.ExecutaComando(objComando);
                }
                // Atualizar a Retenção no Historico O CorreccaoMonetaria 𠥠Convertido
                if (TipoTransf != TipoTransferencia.TpTransfEstado)
                {
                    //Actualiza o Total do Documento
                    m_objErpBSO.PagamentosRecebimentos.Historico.IncrementaValorTotal(objLinhaTransf.FilialOrig, objLinhaTransf.ModuloOrig, objLinhaTransf.TipoDocOrig, objLinhaTransf.SerieOrig, Convert.ToInt32(double.Parse(objLinhaTransf.NumDocOrig)), objLinhaTransf.NumPrestacaoOrig, objLinhaTransf.NumTransferencia, objLinhaTransf.ValorRec);
                    if ((objLinhaTransf.ValorRetTransfMoedaOrig != 0) || (objLinhaTransf.ValorRetGarTransfMoedaOrig != 0))
                    {
                        strComando = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt("UPDATE Historico SET ValorRetencao = ValorRetencao+@1@, ValorRetencaoGarantia = ValorRetencaoGarantia+@2@ WHERE Filial=@3@ AND Serie=@4@ AND TipoDoc=@5@ AND NumDocint=@6@ AND Modulo=@7@  AND NumPrestacao=@8@ AND NumTransferencia=@9@", objLinhaTransf.ValorRetTransfMoedaOrig, objLinhaTransf.ValorRetGarTransfMoedaOrig, objLinhaTransf.FilialOrig, objLinhaTransf.SerieOrig, objLinhaTransf.TipoDocOrig, objLinhaTransf.NumDocOrigInt, objLinhaTransf.ModuloOrig, objLinhaTransf.NumPrestacaoOrig, objLinhaTransf.NumTransferencia);
                        DbCommand objComando = null;
                        objComando = m_objErpBSO.DSO.BDAPL.CreateCommand();
                        DbConnectionHelper.ResetCommandTimeOut(objComando);
                        objComando.CommandText = strComando;
                        TransactionManager.SetCommandTransaction(objComando);
                        m_objErpBSO.DSO.Plat.Registos.ExecutaComando(objComando);
                    }
                }
                //Atualiza o Limite de credito da Origem e a Conta Destino
                if (FuncoesComunsBS.Documentos.daGereLimiteCredito(objLinhaTransf.ModuloOrig, objLinhaTransf.TipoDocOrig, ClsDocTransf.TipoContaDestino, ClsDocTransf.EstadoDestino))
                {
                    //Obtem a Natureza da Entidade - C,F,FC
                    if (FuncoesComunsBS.Entidades.DaNaturezaEntidade(strTipoEntidade, strEntidade) == "C")
                    {
                        // An entity of nature "C" gets ValorRec negated and others get it
                        // unchanged, so a ValorRec of 100 is passed as -100 for "C" and 100
                        // otherwise. The local copy exists because ActualizaTotalDebitoEntidade
                        // takes the amount by ref.
                        double valorDebito = -1 * objLinhaTransf.ValorRec;
                        double tempRefParam = valorDebito;
                        FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(strTipoEntidade, strEntidade, ref tempRefParam, objLinhaTransf.CambioDocOrig, objLinhaTransf.CambioMBaseDocOrig, objLinhaTransf.CambioMAltDocOrig, false, false);
                    }
                    else
                    {
                        double valorCredito = objLinhaTransf.ValorRec;
                        double tempRefParam1 = valorCredito;
                        FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(strTipoEntidade, strEntidade, ref tempRefParam1, objLinhaTransf.CambioDocOrig, objLinhaTransf.CambioMBaseDocOrig, objLinhaTransf.CambioMAltDocOrig, false, false);
                    }
                }
            }

            objDocPendentes = null;
            objLinhaTransf = null;
            objDocHistorico = null;
            objCampoUtil = null;
            objCamposUtil = null;
        }

        #endregion

    }
}
