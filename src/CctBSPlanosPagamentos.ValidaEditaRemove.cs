using System;
using System.Linq;
using Microsoft.VisualBasic;
using StdPlatBS100;
using Primavera.Extensibility.BusinessEntities;
using Primavera.MicroServices.Platform;
using ErpBS100;
using CctBE100;

namespace CctBS100
{
    /// <summary>
    /// Classe que contém as regras de negócio relacionadas com os Planos de Pagamentos.PT.PSPP
    /// 
    /// </summary>
    public partial class CctBSPlanosPagamentos : CctBSBaseService, ICctBS100.ICctBSPlanosPagamentos
    {
        public bool RemoveDocPlanoPagamento(ref CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, string IdHistorico)
        {
            bool RemoveDocPlanoPagamentoRET = false;
            CctBE100.CctBEDocPlanoPagamentos BELinhaDoc = default(CctBE100.CctBEDocPlanoPagamentos);
            // Only the first document with this IdHistorico is removed. The method returns false
            // and changes nothing when there is none.
            BELinhaDoc = BEPlanoPagamentos.Documentos.Where(l => l.IdHistorico == IdHistorico).FirstOrDefault();
            if (!(BELinhaDoc == null))
            {
                BEPlanoPagamentos.Documentos.RemoveDocumento(BELinhaDoc.IdPlano, BELinhaDoc.IdDocumento, BELinhaDoc.NumPrestacao, BELinhaDoc.NumTransferencia);
                // Recalcula o Total do Documento
                BEPlanoPagamentos.Total = BEPlanoPagamentos.Documentos
                    .Sum((CctBE100.CctBEDocPlanoPagamentos l) => l.ValorPendente);
                
                // Payment lines are built for the plan as a whole, not per document, so they must
                // be regenerated after any document change.
                BEPlanoPagamentos.Linhas.RemoveTodos(); //Limpa a Grelha das Linhas -> linhas não são por documento
                RemoveDocPlanoPagamentoRET = true;
            }
            return RemoveDocPlanoPagamentoRET;
        }
        /// <summary>
        /// PT.PSPP Adiciona um Documento Pendente a um plano de pagamentos 
        /// Insere no Plano uma nova linha de documento
        /// </summary>
        /// <param name="BEPlanoPagamentos"></param>
        /// <param name="IdHistorico"></param>
        /// <remarks>19-11-2007 </remarks>
        private void INTERNAL_AdicionaDocPlanoPagamentos(ref CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, string IdHistorico, string Estado)
        {
            // Verificações da informação que vem como parâmetro
            var PlanoPagDoc = m_objErpBSO.PagamentosRecebimentos.Pendentes;
            CctBE100.CctBEPendente BEDoc = null;
            CctBE100.CctBEDocPlanoPagamentos BEDocPlanoPag = null;
            if (!string.IsNullOrEmpty(IdHistorico))
            {
                // Nothing is added when IdHistorico is empty or no pendente is found in the given
                // state. The plan is then left unchanged.
                BEDoc = (PlanoPagDoc.EditaPendenteEstadoID(IdHistorico, Estado));
                if (!(BEDoc == null))
                {
                    BEDocPlanoPag = new CctBE100.CctBEDocPlanoPagamentos();
                    BEDocPlanoPag.Id = System.Guid.NewGuid().ToString();
                    // Criar uma nova linha de documento e inserir no objecto de documentos
                    // Mover a informação do documento pendente para a linha de documento
                    if (string.IsNullOrEmpty(BEPlanoPagamentos.Entidade))
                    {
                        BEPlanoPagamentos.TipoEntidade = BEDoc.TipoEntidade;
                        BEPlanoPagamentos.Entidade = BEDoc.Entidade;
                        BEPlanoPagamentos.Moeda = BEDoc.Moeda;
                    }
                    // The nature factor sets the sign of the values, so ValorTotal and
                    // ValorPendente are stored already signed. For example, a factor of -1 with a
                    // pending value of 100 stores -100.
                    int lFactorNatureza = FuncoesComunsDS.FuncoesUtilsDS.DaFactorNaturezaDoc(BEDoc.Modulo, BEDoc.Tipodoc);
                    BEDocPlanoPag.IdPlano = BEPlanoPagamentos.Id;
                    BEDocPlanoPag.IdDocumento = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.Historico.DaValorAtributoID(IdHistorico, "IdDoc"));
                    BEDocPlanoPag.NumPrestacao = BEDoc.NumPrestacao;
                    BEDocPlanoPag.NumTransferencia = BEDoc.NumTransferencia;
                    BEDocPlanoPag.TipoConta = BEDoc.TipoConta;
                    BEDocPlanoPag.Estado = BEDoc.Estado;
                    BEDocPlanoPag.Filial = BEDoc.Filial;
                    BEDocPlanoPag.Modulo = BEDoc.Modulo;
                    BEDocPlanoPag.Tipodoc = BEDoc.Tipodoc;
                    BEDocPlanoPag.Serie = BEDoc.Serie;
                    BEDocPlanoPag.NumDoc = BEDoc.NumDocInt;
                    BEDocPlanoPag.DataVenc = BEDoc.DataVenc;
                    BEDocPlanoPag.DataPrevTes = BEDoc.DataPrevTes;
                    BEDocPlanoPag.ModoPag = BEDoc.ModoPag;
                    BEDocPlanoPag.ValorTotal = BEDoc.ValorTotal * lFactorNatureza;
                    BEDocPlanoPag.ValorPendente = BEDoc.ValorPendente * lFactorNatureza;
                    BEDocPlanoPag.IdHistorico = BEDoc.IDHistorico;
                    // The previous plan and payment number are kept on the line, so the pendente's
                    // earlier state can be traced.
                    BEDocPlanoPag.IdPlanoAnt = BEDoc.IdPlano;
                    BEDocPlanoPag.NumPagamentoAnt = BEDoc.NumPagamento;
                    BEDocPlanoPag.IdHistorico = BEDoc.IDHistorico;
                    BEDocPlanoPag.TipoEntidade = BEDoc.TipoEntidade;
                    BEDocPlanoPag.Entidade = BEDoc.Entidade;
                    BEDocPlanoPag.Moeda = BEDoc.Moeda;
                    // A pendente may belong to only one plan. The check runs before Insere, so the
                    // plan is not changed when it throws.
                    int NumPlanoExistente = DaPlanoPagamentosDoc(BEDocPlanoPag.Filial, BEDocPlanoPag.Modulo, BEDocPlanoPag.Tipodoc, BEDocPlanoPag.Serie, BEDocPlanoPag.NumDoc, BEDocPlanoPag.NumPrestacao);
                    if (NumPlanoExistente.CompareTo(0) >= 0)
                    {
                        // então este pendente já está associado a um plano pelo que não deve ser adicionado a este plano.
                        throw new System.Exception(string.Format(CctBS100.Properties.Resources.RES_DocExistePlano, NumPlanoExistente));
                    }
                    BEPlanoPagamentos.Documentos.Insere(BEDocPlanoPag);
                }
            }
            BEDocPlanoPag = null;
            BEDoc = null;
        }
        /// <summary>
        /// INTERNAL_ValidaActualizacao: Internal function that validates an object before update/creation of a new object in cache.
        /// 
        ///Fills error string with the errors
        /// </summary>
        /// <param name="BEPlanoPagamentos">Object to validate</param>
        /// <param name="processar"></param>
        /// <param name="Erros">Fills error string with the errors</param>
        /// <returns>True</returns>
        /// <returns>False</returns>
        /// <remarks></remarks>
        private bool INTERNAL_ValidaActualizacao(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, bool processar, ref string Erros)
        {
            // verificar se a lista de documentos e linhas não apresenta problemas se estiver vazia
            if (processar)
            {
                // When the plan is being processed, a plan with no documents or no lines is
                // rejected before anything else is checked.
                if ((BEPlanoPagamentos.Documentos.Count().CompareTo(0) == 0) || (BEPlanoPagamentos.Linhas.Count().CompareTo(0) == 0))
                {
                    // Não é possivel completar o Plano de pagamento com documentos sem linhas!!
                    Erros = Erros + CctBS100.Properties.Resources.RES_PlanoPagamenttoSemLinhas + Environment.NewLine;
                    // This early return keeps any text the caller already had in Erros. After this
                    // point Erros is reset.
                    return false;
                }
            }
            else if ((BEPlanoPagamentos.Documentos.Count().CompareTo(0) == 0) || (BEPlanoPagamentos.Linhas.Count().CompareTo(0) == 0))
            {
                // Não é possivel gravar um plano de pagamento com documentos sem linhas
                Erros = Erros + CctBS100.Properties.Resources.RES_GravarPlanoPagamenttoSemLinhas + Environment.NewLine;
                return false;
            }
            bool ValidaActualizacaoRET = false;
            ValidaActualizacaoRET = true;
            Erros = "";
            // A plan that is associated or closed is rejected before the update date and user are
            // stamped, so a rejected plan is left unchanged.
            if (BEPlanoPagamentos.Estado == CctBE100.CctBEPlanoPagamentos.EstadoPlanoPagamento.ePPAssociado || BEPlanoPagamentos.Estado == CctBE100.CctBEPlanoPagamentos.EstadoPlanoPagamento.ePPencerrado)
            {
                //Se o plano de pagamnetos já foi processado não é possivel modificar-lo
                ValidaActualizacaoRET = false;
                Erros = Erros + CctBS100.Properties.Resources.RES_PlanoProcessadoNaoPodeAlterar + Environment.NewLine;
                return ValidaActualizacaoRET;
            }
            BEPlanoPagamentos.DataUltimaActualizacao = System.DateTime.Now;
            BEPlanoPagamentos.Utilizador = this.m_objErpBSO.Contexto.UtilizadorActual;
            // A plan without Id is new and gets a fresh Guid. A plan with an Id that is not in
            // edit mode must not already exist.
            if (Strings.Len(BEPlanoPagamentos.Id).Equals(0))
            {
                // Criar um novo Guid para o plano de pagamentos.
                BEPlanoPagamentos.Id = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
            }
            else if (BEPlanoPagamentos.EmModoEdicao == false
                && this.ExisteID(BEPlanoPagamentos.Id))
            {
                ValidaActualizacaoRET = false;
                Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(16863, "GCP") + Environment.NewLine;
            }
            if ((Strings.Len(BEPlanoPagamentos.TipoEntidade).Equals(0)) || (Strings.Len(BEPlanoPagamentos.Entidade).Equals(0)))
            {
                ValidaActualizacaoRET = false;
                Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(16864, "GCP") + Environment.NewLine;
            }
            // Header errors stop validation here, so documents and lines are checked only for a
            // plan with a valid Id and entity.
            if (Strings.Len(Erros) > 0)
            {
                return ValidaActualizacaoRET;
            }
            // Short-circuit: the lines are not validated when the documents fail.
            ValidaActualizacaoRET = ValidaActualizacaoRET && ValidaActualizacaoDocumentos(BEPlanoPagamentos, ref Erros);
            return ValidaActualizacaoRET && ValidaActualizacaoLinhas(BEPlanoPagamentos, processar, ref Erros);
        }
        /// <summary>
        /// ValidaActualizacao: Validates an object before update/creation of a new object in cache.
        /// 
        ///Fills error string with the errors
        /// </summary>
        /// <param name="BEPlanoPagamentos">Object to validate</param>
        /// <param name="Erros">Fills error string with the errors</param>
        /// <returns>True</returns>
        /// <returns>False</returns>
        /// <remarks></remarks>
        public bool ValidaActualizacao(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, ref string Erros)
        {
            return INTERNAL_ValidaActualizacao(BEPlanoPagamentos, false, ref Erros);
        }
        /// <summary>
        /// Edita: Edits an object based on it's ID, where the ID is the unique id in the database.
        /// 
        /// Used as best practice for searching the 'main' ID in the database, and faster than a list.
        /// </summary>
        /// <param name="NumPlano">An ID associated with the object being searched.    
        /// 
        /// </param>
        /// <remarks></remarks>
        public CctBE100.CctBEPlanoPagamentos Edita(int NumPlano)
        {
            m_objErpBSO.Extensibility.TriggerEvent(this, base.ModuloActual, "AntesDeEditar", NumPlano);
            // The key is set on the shared cache right before the call that reads it. The two
            // calls must stay together.
            this.m_objCache.AddKey(NumPlano);
            CctBEPlanoPagamentos oRetorno = (CctBE100.CctBEPlanoPagamentos)this.m_objCache.Interface_Edita(false);
            m_objErpBSO.Extensibility.TriggerEvent(this, base.ModuloActual, "DepoisDeEditar", NumPlano);
            return oRetorno;
        }
        /// <summary>
        /// Remove: Removes an record from the database and associated objects if needed e.g. clsTabVarLinhasDoc
        /// </summary>
        /// <param name="NumPlano">Identificador do Plano de Pagamentos.</param>
        /// <remarks></remarks>
        public void Remove(int NumPlano)
        {
            m_objErpBSO.Extensibility.TriggerEvent(this, base.ModuloActual, "AntesDeAnular", NumPlano);
            // The plan number is resolved to its Id and removal goes through RemoveID. The Anular
            // events therefore wrap the AnularID events.
            string txtIDPlano = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.DaValorAtributo(NumPlano, "Id"));
            RemoveID(txtIDPlano);
            m_objErpBSO.Extensibility.TriggerEvent(this, base.ModuloActual, "DepoisDeAnular", NumPlano);
        }
        /// <summary>
        /// EditaID: Edits an object based on it's ID, where the ID is the unique id in the database.
        /// 
        /// Used as best practice for searching the 'main' ID in the database, and faster than a list.
        /// </summary>
        /// <param name="IdPlano">An ID associated with the object being searched.   
        /// 
        /// </param>
        /// <remarks></remarks>
        public CctBE100.CctBEPlanoPagamentos EditaID(string IdPlano)
        {
            m_objErpBSO.Extensibility.TriggerEvent(this, base.ModuloActual, "AntesDeEditarID", IdPlano);
            this.m_objCache.AddKey(IdPlano);
            CctBEPlanoPagamentos oRetorno = (CctBE100.CctBEPlanoPagamentos)m_objCache.Interface_EditaID(false);
            m_objErpBSO.Extensibility.TriggerEvent(this, base.ModuloActual, "DepoisDeEditarID", IdPlano);
            return oRetorno;
        }
        /// <summary>
        /// Existe: Verifies if the ID of an object exists.
        /// 
        /// If object exists returns TRUE else returns FALSE.
        /// </summary>
        /// <param name="NumPlano">An ID associated with the object being searched.
        /// </param>
        /// <remarks></remarks>
        public bool Existe(int NumPlano)
        {
            this.m_objCache.AddKey(NumPlano);
            return this.m_objCache.Interface_Existe();
        }
        /// <summary>
        /// ExisteID: Verifies if the (main) ID of an object exists.
        /// 
        /// If object exists returns True else returns False;
        /// </summary>
        /// <param name="IdPlano">An ID associated with the object being searched.</param>
        /// <remarks></remarks>
        public bool ExisteID(string IdPlano)
        {
            this.m_objCache.AddKey(IdPlano);
            return this.m_objCache.Interface_ExisteID();
        }
        /// <summary>
        /// RemoveID: Removes an record from the database and associated objects if needed e.g. clsTabVarLinhasDoc
        /// </summary>
        /// <param name="IdPlano">An ID associated with the object being deleted.</param>
        /// <remarks></remarks>
        public void RemoveID(string IdPlano)
        {
            // A plain removal does not cancel the plan.
            RemoveID(IdPlano,false);
        }
        /// <summary>
        /// RemoveID: Removes an record from the database and associated objects if needed e.g. clsTabVarLinhasDoc
        /// </summary>
        /// <param name="IdPlano">An ID associated with the object being deleted.</param>
        /// <remarks></remarks>
        public void RemoveID(string IdPlano, bool CancelarPlano)
        {
            // Reset on every pass of the loop and in the catch, so each retry works on a freshly
            // loaded plan and never on one read before a rolled-back transaction.
            CctBEPlanoPagamentos BEPlanoPagamentos = null;
            string Erros = "";
            // Retry loop: the whole removal runs again inside a new transaction as long as the
            // failure is a lock error. Any other error is handed to the cache error handler and
            // rethrown. The extension events also fire again on each retry.
            while (true)
            {
                try
                {
                    m_objErpBSO.Extensibility.TriggerEvent(this, base.ModuloActual, "AntesDeAnularID", IdPlano);
                    m_objErpBSO.IniciaTransaccao();

                    // The plan is read inside the transaction, so the state checked below matches
                    // what is being removed.
                    BEPlanoPagamentos = EditaID(IdPlano);

                    ActualizaHistorico(BEPlanoPagamentos, true);

                    // Validation failure is raised as an exception, so the catch rolls back the
                    // transaction and rethrows, because it is not a lock error.
                    if (ValidaRemocao(BEPlanoPagamentos, ref Erros))
                    {
                        //remover tb plano se no estado associado!
                        if ((int)BEPlanoPagamentos.Estado != (int)CctBEPlanoPagamentos.EstadoPlanoPagamento.ePPNaoAssociado)
                        {
                            //Está associado consequentemente removem-se tambem os pendentes do plano:
                            //Primeiro que tudo voltam a ser criados os pendentes gerados pelo plano anteriores.
                            GeraPendentesAnteriores(BEPlanoPagamentos);
                            //Retira-se as transferencias dos pendentes
                            //Retira-se as retencoes dos pendentes

                            foreach (CctBEDocPlanoPagamentos l_DocPlanoPag in BEPlanoPagamentos.Documentos)
                            {
                                ReconstroiTransferenciasPendenteAnulacao(l_DocPlanoPag, BEPlanoPagamentos);
                                ReconstroiRetencoesPendenteAnulacao(l_DocPlanoPag, BEPlanoPagamentos);
                            }
                            RemovePendentesGerados(BEPlanoPagamentos);
                        }
                        // The tables are locked just before the delete. A lock conflict here ends
                        // up in the catch and triggers a retry.
                        BloqueiaTabelas(IdPlano);
                        m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.RemoveID(IdPlano, CancelarPlano);
                    }
                    else
                    {
                        // Error code 3000 carries the validation messages gathered in Erros.
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "", Erros);
                    }
                    // The cache is cleared only after commit, so a failed attempt leaves the
                    // cached plan as it was.
                    m_objErpBSO.TerminaTransaccao();
                    m_objCache.CacheClear();
                    m_objErpBSO.Extensibility.TriggerEvent(this, base.ModuloActual, "DepoisDeAnularID", IdPlano);
                    BEPlanoPagamentos = null;
                    break;
                }
                catch
                {
                    BEPlanoPagamentos = null;
                    // Se houve alguma alteração na BD (outro elemento) então fazer DesfazTransaccao
                    m_objErpBSO.DesfazTransaccao();
                    // Only lock errors loop. Everything else leaves the method through the rethrow
                    // below.
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        m_objCache.TrataErro(null);
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// ValidaRemocao: Validates an object before removal from archive, returning a bool and a string with the errors if needed.
        /// </summary>
        /// <param name="NumPlano">Object to validate</param>
        /// <param name="Erros">Fills error string with the errors</param>
        /// <returns>True</returns>
        /// <returns>False</returns>
        /// <remarks></remarks>
        bool ICctBS100.ICctBSPlanosPagamentos.ValidaRemocao(int NumPlano, ref string Erros)
        {
            // Validation by number resolves the Id and loads the plan, then applies the same rules
            // as by Id.
            var values = m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.DaValorAtributo(NumPlano, "Id");
            string IdPlano = m_objErpBSO.DSO.Plat.Utils.FStr(values);
            return ValidaRemocaoID(IdPlano, ref Erros);
        }
        /// <summary>
        /// ValidaRemocaoID: Validates an object before removal from archive, returning a bool and a string with the errors if needed.
        /// </summary>
        /// <param name="IdPlano">Object to validate</param>
        /// <param name="Erros">Fills error string with the errors</param>
        /// <returns>True</returns>
        /// <returns>False</returns>
        /// <remarks></remarks>
        public bool ValidaRemocaoID(string IdPlano, ref string Erros)
        {
            CctBEPlanoPagamentos BEPlanoPagamentos = default(CctBEPlanoPagamentos);
            // The plan is loaded through EditaID, so the editing extension events also fire during
            // validation.
            BEPlanoPagamentos = EditaID(IdPlano);
            bool ValidaRemocaoIDRET = ValidaRemocao(BEPlanoPagamentos, ref Erros);
            BEPlanoPagamentos = null;
            return ValidaRemocaoIDRET;
        }
        /// <summary>
        /// ActualizaValorAtributo: Updates only the attribute in question, ignoring all other business logic.
        /// 
        /// Can only be used with editable fields.
        /// </summary>
        /// <param name="NumPlano">main identifier of the object to be updated.</param>
        /// <param name="Atributo">Attribute to update.</param>
        /// <param name="Valor">Value to update the attribute with.</param>
        /// <remarks></remarks>
        public void ActualizaValorAtributo(int NumPlano, string Atributo, object Valor)
        {
            // Attribute updates go through the cache and skip the plan's business validation.
            this.m_objCache.AddKey(NumPlano);
            this.m_objCache.Interface_ActualizaValorAtributo(Atributo, Valor);
        }
        /// <summary>
        /// ActualizaValorAtributoID: Updates only the attribute in question, ignoring all other business logic.
        /// 
        /// Can only be used with editable fields.
        /// </summary>
        /// <param name="IdPlano">main identifier of the object to be updated.</param>
        /// <param name="Atributo">Attribute to update.</param>
        /// <param name="Valor">Value to update the attribute with.</param>
        /// <remarks></remarks>
        public void ActualizaValorAtributoID(string IdPlano, string Atributo, object Valor)
        {
            this.m_objCache.AddKey(IdPlano);
            this.m_objCache.Interface_ActualizaValorAtributoId(Atributo, Valor);
        }
        /// <summary>
        /// ActualizaValorAtributoIDDoc: Updates only the attribute in question, ignoring all other business logic.
        /// 
        /// Can only be used with editable fields.
        /// </summary>
        /// <param name="IdPlano">Identificador do Plano de pagamentos</param>
        /// <param name="Atributo">Attribute to update.</param>
        /// <param name="Valor">Value to update the attribute with.</param>
        /// <remarks></remarks>
        public void ActualizaValorAtributoIDDoc(string IdPlano, string IDDocumento, int NumPrestacao, int NumTransferencia, string Atributo, object Valor)
        {
            // This write goes straight to the data layer, so the cache is cleared afterwards and
            // later edits do not return stale documents.
            m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.ActualizaValorAtributoIDDoc(IdPlano, IDDocumento, NumPrestacao, NumTransferencia, Atributo, Valor);
            this.m_objCache.CacheClear();
        }
        /// <summary>
        /// ActualizaValorAtributoIDLinha: Updates only the attribute in question, ignoring all other business logic.
        /// 
        /// Can only be used with editable fields.
        /// </summary>
        /// <param name="IdPlano">Identificador do Plano de pagamentos</param>
        /// <param name="Atributo">Attribute to update.</param>
        /// <param name="Valor">Value to update the attribute with.</param>
        /// <remarks></remarks>
        public void ActualizaValorAtributoIDLinha(string IdPlano, int NumPagamento, string Atributo, object Valor)
        {
            // Direct write to the line. The cache is cleared for the same reason as for documents.
            m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.ActualizaValorAtributoIDLinha(IdPlano, NumPagamento, Atributo, Valor);
            m_objCache.CacheClear();
        }
    }
}
