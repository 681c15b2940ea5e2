using System;
using System.Collections.Generic;
using ErpBS100;
using StdBE100;
using CctBE100;
using System.Linq;
using ICctBS100;
using ICctDS100;
using Primavera.Platform.Collections;
using PrimaveraSupportNetSupport.PInvoke.SafeNative;
using Microsoft.VisualBasic;

namespace CctBS100
{
    /// <summary>
    /// Classe de negócio de Planos de Pagamento / Recebimento
    /// </summary>
    public partial class CctBSPlanosPagamentos : CctBSBaseService, ICctBSPlanosPagamentos
    {
        /// <summary>
        /// Actualiza um atributo de um plano de Pagamento / Recebimento
        /// </summary>
        /// <param name="IdPlano">Identificador do plano</param>
        /// <param name="NumPagamento">Número de pagamento</param>
        /// <param name="IDDocumento">Identificador do documento</param>
        /// <param name="NumPrestacao">Número de prestação</param>
        /// <param name="NumTransferencia">Número de transferência</param>
        /// <param name="Atributo">Atributo a alterar</param>
        /// <param name="Valor">Valor do Atributo</param>
        public void ActualizaValorAtributoIDPendente(string IdPlano, int NumPagamento, string IDDocumento, int NumPrestacao, int NumTransferencia, string Atributo, object Valor)
        {
            m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.ActualizaValorAtributoIDPendente(IdPlano, NumPagamento, IDDocumento, NumPrestacao, NumTransferencia, Atributo, Valor);
            // The cache is cleared after this write, which goes straight to the data layer, so
            // that later reads do not return stale values.
            m_objCache.CacheClear();
        }

        /// <summary>
        /// Actualiza atributos do plano na BD
        /// </summary>
        /// <param name="NumPlano">Número do plano</param>
        /// <param name="Atributos">Atributos a actualizar</param>
        public void ActualizaValorAtributos(int NumPlano, StdBE100.StdBECampos Atributos)
        {
            // AddKey must come before the Interface call, because the call acts on the key most
            // recently added.
            m_objCache.AddKey(NumPlano);
            m_objCache.Interface_ActualizaValorAtributos(Atributos);
        }

        /// <summary>
        /// Actualiza atributos do plano na BD, versão sem utilização da interface IDE.
        /// Não são gravados na cache valores para posteriormente serem utilizados.
        /// </summary>
        /// <param name="IdPlano">Identificador do plano</param>
        /// <param name="Atributos">Atributos a actualizar</param>
        public void ActualizaValorAtributosID(string IdPlano, StdBE100.StdBECampos Atributos)
        {
            m_objCache.AddKey(IdPlano);
            m_objCache.Interface_ActualizaValorAtributos(Atributos);
        }

        /// <summary>
        /// Actualiza um ou vários atributos de uma linha do Plano
        /// </summary>
        /// <param name="IdPlano">Identificador do plano</param>
        /// <param name="NumPagamento">Número de pagamento</param>
        /// <param name="Atributos">Lista de atributos a alterar</param>
        public void ActualizaValorAtributosIDLinha(string IdPlano, int NumPagamento, StdBE100.StdBECampos Atributos)
        {
            m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.ActualizaValorAtributosIDLinha(IdPlano, NumPagamento, Atributos);
            // The cache is cleared because the line was changed directly in the data layer.
            m_objCache.CacheClear();
        }

        /// <summary>
        /// Obtêm o valor do atributo pedido do plano
        /// </summary>
        /// <param name="NumPlano">Número do plano</param>
        /// <param name="Atributo">Atributo pretendido</param>
        /// <returns>Valor do atributo</returns>
        public object DaValorAtributo(int NumPlano, string Atributo)
        {
            // The key must be added before reading the attribute.
            m_objCache.AddKey(NumPlano);
            return m_objCache.Interface_DaValorAtributo(Atributo);
        }

        /// <summary>
        /// Obtêm o valor do atributo pedido do Plano, versão sem utilização da interface IDE.
        /// Não são gravados na cache valores para posteriormente serem utilizados.
        /// </summary>
        /// <param name="IdPlano">Identificador do plano</param>
        /// <param name="Atributo">Atributo pretendido</param>
        /// <returns>Valor do atributo</returns>
        public object DaValorAtributoID(string IdPlano, string Atributo)
        {
            m_objCache.AddKey(IdPlano);
            return m_objCache.Interface_DaValorAtributoId(Atributo);
        }

        /// <summary>
        /// Obtêm os valores dos atributos solicitados do plano
        /// </summary>
        /// <param name="NumPlano">Número do plano</param>
        /// <param name="Atributos">Lista de atributos pretendidos</param>
        /// <returns>Lista de atributos e respectivos valores</returns>
        public StdBE100.StdBECampos DaValorAtributos(int NumPlano, params string[] Atributos)
        {
            m_objCache.AddKey(NumPlano);
            return m_objCache.Interface_DaValorAtributos(Atributos);
        }

        /// <summary>
        /// Obtêm os valores dos atributos solicitados do plano, versão sem utilização da interface IDE.
        /// Não são gravados na cache valores para posteriormente serem utilizados.
        /// </summary>
        /// <param name="IdPlano">Identificador do plano</param>
        /// <param name="Atributos">Lista de atributos pretendidos</param>
        /// <returns>Lista de atributos e respectivos valores</returns>
        public StdBE100.StdBECampos DaValorAtributosID(string IdPlano, params string[] Atributos)
        {
            m_objCache.AddKey(IdPlano);
            return m_objCache.Interface_DaValorAtributosId(Atributos);
        }

        /// <summary>
        /// Obtêm o valor do atributo pedido do plano, e bloqueia a linha na tabela
        /// </summary>
        /// <param name="NumPlano">Número do plano</param>
        /// <param name="Atributo">Atributo pretendido</param>
        /// <returns>Valor do atributo</returns>
        public object DaValorAtributoLock(int NumPlano, string Atributo)
        {
            // The same attribute read as DaValorAtributo, but it also locks the row.
            m_objCache.AddKey(NumPlano);
            return m_objCache.Interface_DaValorAtributoLock(Atributo);
        }

        /// <summary>
        /// Obtêm o valor do atributo pedido do plano, e bloqueia a linha na tabela
        /// </summary>
        /// <param name="IdPlano">Identificador plano</param>
        /// <param name="Atributo">Atributo pretendido</param>
        /// <returns>Valor do atributo</returns>
        public object DaValorAtributoIDLock(string IdPlano, string Atributo)
        {
            m_objCache.AddKey(IdPlano);
            return m_objCache.Interface_DaValorAtributoIdLock(Atributo);
        }

        /// <summary>
        /// Obtêm os valores dos atributos solicitados do plano, e bloqueia a linha na tabela
        /// </summary>
        /// <param name="NumPlano">Número do plano</param>
        /// <param name="Atributos">Lista de atributos pretendidos</param>
        /// <returns>Lista de atributos e respectivos valores</returns>
        public StdBE100.StdBECampos DaValorAtributosLock(int NumPlano, params string[] Atributos)
        {
            m_objCache.AddKey(NumPlano);
            return m_objCache.Interface_DaValorAtributosLock(Atributos);
        }

        /// <summary>
        /// Obtêm os valores dos atributos solicitados do plano, e bloqueia a linha na tabela
        /// </summary>
        /// <param name="IdPlano">Identificador plano</param>
        /// <param name="Atributos">Lista de atributos pretendidos</param>
        /// <returns>Lista de atributos e respectivos valores</returns>
        public StdBE100.StdBECampos DaValorAtributosIDLock(string IdPlano, params string[] Atributos)
        {
            m_objCache.AddKey(IdPlano);
            return m_objCache.Interface_DaValorAtributosIdLock(Atributos);
        }

        /// <summary>
        /// Devolve campos definidos pelo user do plano
        /// </summary>
        /// <returns>StdBEDefCamposUtil</returns>
        public StdBE100.StdBEDefCamposUtil DaDefCamposUtil()
        {

            // Without database extensibility, an empty definition is returned and the data layer
            // is not queried.
            if (this.PossuiExtensibilidadeBD())
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.DaDefCamposUtil();
            }
            else
            {
                return new StdBE100.StdBEDefCamposUtil();
            }

        }

        /// <summary>
        /// Devolve campos definidos pelo user das linhas do Plano
        /// </summary>
        /// <returns>StdBEDefCamposUtil</returns>
        public StdBE100.StdBEDefCamposUtil DaDefCamposUtilLinhas()
        {

            if (this.PossuiExtensibilidadeBD())
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.DaDefCamposUtilLinhas();
            }
            else
            {
                return new StdBE100.StdBEDefCamposUtil();
            }

        }

        /// <summary>
        /// Devolve campos definidos pelo user dos documentos pendentes do Plano
        /// </summary>
        /// <returns>StdBEDefCamposUtil</returns>
        public StdBE100.StdBEDefCamposUtil DaDefCamposUtilPendentes()
        {

            if (this.PossuiExtensibilidadeBD())
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.DaDefCamposUtilPendentes();
            }
            else
            {
                return new StdBE100.StdBEDefCamposUtil();
            }

        }

        /// <summary>
        /// Devolve o próximo número livre para ser utilizado como número de plano
        /// </summary>
        /// <returns>Próximo número livre</returns>
        public int DaProximoNumPlano()
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.DaProximoNumPlano();
        }

        /// <summary>
        /// Verifica a existência de planos de um documento
        /// </summary>
        public bool ExistePlanoPagamentosDoc(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.ExistePlanoPagamentosDoc(Filial, Modulo, TipoDoc, Serie, Numdoc);
        }


        /// <summary>
        /// Verifica a existência de planos de um documento
        /// </summary>
        public bool ExistePlanoPagamentosDocId(string IDDocumento)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.ExistePlanoPagamentosDocId(IDDocumento);
        }


        public void RemoveChequesDocTesouraria(string IdCabecTesouraria)
        {
            m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.RemoveChequesDocTesouraria(IdCabecTesouraria);
            // The cache is cleared after the removal, so that cached plan values are read again.
            m_objCache.CacheClear();
        }
        /// <summary>
        /// Devolve o número do plano processado para o documento
        /// </summary>
        public int DaNumPlanoPagamentosProcessadoDoc(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.DaNumPlanoPagamentosProcessadoDoc(Filial, Modulo, TipoDoc, Serie, NumDoc);
        }


        /// <summary>
        /// Coloca as linhas do plano em modo de edição
        /// </summary>
        private void BloqueiaTabelas(string IdPlano)
        {
            //Bloqueia a CabecPlanosPagamentos (IdPlano)
            m_objErpBSO.BloqueiaRegistos("CabecPlanosPagamentos", new object[] { "Id", IdPlano });
            //Bloqueia o LinhasPlanosPagamentos (IdPlano) 
            m_objErpBSO.BloqueiaRegistos("LinhasPlanosPagamentos", new object[] { "IdPlano", IdPlano });
            //Bloqueia o DocsPlanosPagamentos (IdPlano)
            m_objErpBSO.BloqueiaRegistos("DocsPlanosPagamentos", new object[] { "IdPlano", IdPlano });
            //Bloqueia o PendentesPlanosPagamentos (IdPlano)
            m_objErpBSO.BloqueiaRegistos("PendentesPlanosPagamentos", new object[] { "IdPlano", IdPlano });
        }

        /// <summary>
        /// Valida se os documentos a alterar possuiem as mesmas características. 
        /// Tipo de Entidade, Entidade, Moeda, Tipo de Conta Corrente e Estado do documento
        /// </summary>
        /// <param name="BEPlanoPagamentos">Cursor a alterar os documentos</param>
        /// <returns>Retorna true caso não ocorram erros</returns>
        private bool ValidaActualizacaoDocumentos(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, ref string Erros)
        {
            bool tmpValidaActualizacaoDocumentos = false;
            string tmpDocumento = "";
            string TipoContaLinhas = "";
            string EstadoLinhas = "";
            string tmpIdDocs = "";

            //Inicializações
            tmpValidaActualizacaoDocumentos = true;
            double vtotal = 0;

            //Tem de ter documentos associados ao plano.
            if (BEPlanoPagamentos.Documentos.NumItens == 0)
            {
                tmpValidaActualizacaoDocumentos = false;
                Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_SemDocs, "GCP") + Environment.NewLine;
            }
            else
            {
                //O documento de referencia é o primeiro
                TipoContaLinhas = BEPlanoPagamentos.Documentos.GetEdita(1).TipoConta;
                // The first document, at index 1, sets the TipoConta and Estado that every
                // document must share. With no documents these stay empty, an error has already
                // been recorded, and the loop below does not run.
                EstadoLinhas = BEPlanoPagamentos.Documentos.GetEdita(1).Estado;
            }

            foreach (CctBE100.CctBEDocPlanoPagamentos BEDocPlanoPagamentos in BEPlanoPagamentos.Documentos)
            {
                //------------------------------------------------------------------
                // Verifica se documento pode estar num plano
                //------------------------------------------------------------------
                StdBE100.StdBELista objListaCab = m_objErpBSO.Consulta(string.Format("SELECT TOP 1 1 FROM CabecDocPagamentos WHERE DocID = '{0}'", (BEDocPlanoPagamentos.IdDocumento ?? string.Empty).Replace("'", "''")));
                // A document that already has rows in CabecDocPagamentos is rejected. Single
                // quotes in the id are doubled because the id is inlined into the SQL text.
                if (!objListaCab.NoFim() && objListaCab.NumLinhas() > 0)
                {
                    tmpValidaActualizacaoDocumentos = false;
                    tmpIdDocs = string.Format("{0} {1}/{2}", BEDocPlanoPagamentos.Tipodoc, BEDocPlanoPagamentos.Serie, BEDocPlanoPagamentos.NumDoc.ToString());
                    Erros += string.Format(Properties.Resources.RES_DocComPagamentos, tmpIdDocs) + Environment.NewLine;
                }

                tmpDocumento = FormataTextoDocumento(BEDocPlanoPagamentos.Tipodoc, BEDocPlanoPagamentos.Serie, BEDocPlanoPagamentos.NumDoc);

                //Acumula valor total dos documentos
                vtotal = vtotal + BEDocPlanoPagamentos.ValorPendente;
                // Actualiza o IDPlano com o ID do cabecalho
                BEDocPlanoPagamentos.IdPlano = BEPlanoPagamentos.Id;

                // O documento só pode estar associado a um único PRC.
                if (!BEDocPlanoPagamentos.EmModoEdicao)
                {
                    // Documents in edit mode are skipped, so that a document already in this plan
                    // is not reported as belonging to another. Only a non-negative result counts
                    // as an existing plan.
                    int NumPlanoPendente = this.DaPlanoPagamentosDoc(BEDocPlanoPagamentos.Filial, BEDocPlanoPagamentos.Modulo, BEDocPlanoPagamentos.Tipodoc, BEDocPlanoPagamentos.Serie, BEDocPlanoPagamentos.NumDoc, BEDocPlanoPagamentos.NumPrestacao);

                    if (NumPlanoPendente >= 0)
                    {
                        tmpValidaActualizacaoDocumentos = false;
                        Erros += string.Format(Properties.Resources.RES_DocExistePlano, NumPlanoPendente) + Environment.NewLine;
                    }
                }

                // Valida Entidade
                if (BEDocPlanoPagamentos.TipoEntidade != BEPlanoPagamentos.TipoEntidade || BEDocPlanoPagamentos.Entidade != BEPlanoPagamentos.Entidade)
                {
                    tmpValidaActualizacaoDocumentos = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_PagRec_Entidade_Nao_Corresponde, "GCP"), new object[] { tmpDocumento }) + Environment.NewLine;
                }

                // Valida Moeda
                if (BEDocPlanoPagamentos.Moeda != BEPlanoPagamentos.Moeda)
                {
                    tmpValidaActualizacaoDocumentos = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_PagRec_Moeda_Nao_Corresponde, "GCP"), new object[] { tmpDocumento }) + Environment.NewLine;
                }

                //Valida o TipoConta e Estado

                if (BEDocPlanoPagamentos.TipoConta != TipoContaLinhas || BEDocPlanoPagamentos.Estado != EstadoLinhas)
                {
                    tmpValidaActualizacaoDocumentos = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_Estado_TipoConta_Nao_Corresponde, "GCP"), new object[] { tmpDocumento }) + Environment.NewLine;
                }
            }

            // The plan Total is always overwritten with the sum of the documents' ValorPendente,
            // whether or not validation passed.
            BEPlanoPagamentos.Total = vtotal;

            //------------------------------------------------------------------
            // Bloqueia registos com pendente de origem de documentos administrativos existente na tabela 'ContasCorrentesRHP'
            //------------------------------------------------------------------
            List<string> IdHistoricos = BEPlanoPagamentos.Documentos.Where(l => !string.IsNullOrEmpty(l.IdHistorico))
                                                                    .Select(l => l.IdHistorico)
                                                                    .ToList();

            if (IdHistoricos.Any())
            {
                // Only documents with an IdHistorico are checked. Each id has its quotes doubled
                // before being joined into the IN list. A single matching row is enough to fail
                // the whole plan.
                StdBE100.StdBELista objListaRecebimentos = m_objErpBSO.Consulta(string.Format(@"SELECT TOP 1 1
                                                                                            FROM ContasCorrentesRHP (NOLOCK)
                                                                                            WHERE Pendente IN ('{0}')", string.Join("','", IdHistoricos.Select(h => h.Replace("'", "''")))));

                if(!objListaRecebimentos.Vazia())
                {
                    tmpValidaActualizacaoDocumentos = false;
                    Erros = string.Format("{0}{1}{2}", Erros, Properties.Resources.RES_PendenteOrigemEmRecursosHumanos, Environment.NewLine);
                }
            }

            // Every check runs and appends its message before this return, so Erros can list
            // several problems at once.
            return tmpValidaActualizacaoDocumentos;
        }


        /// <summary>
        /// Valida guardar linhas do plano
        /// Valida se os documentos a alterar possuiem as mesmas características. 
        /// Tipo de Entidade, Entidade, Moeda, Tipo de Conta Corrente e Estado do documento
        /// </summary>
        /// <param name="BEPlanoPagamentos">Cursor a alterar os documentos</param>
        /// <returns>Retorna true caso não ocorram erros</returns>
        private bool ValidaActualizacaoLinhas(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, bool ValidaProcessar, ref string Erros)
        {
            bool tmpValidaActualizacaoLinhas = false;
            CctBE100.CctBELinhaPlanoPagamentos objLinha = null;
            PrimaveraOrderedDictionary tmpColChavesNumPagamentos = null; //Controlo de linhas duplicadas, pela chave NumPagamento
            int i = 0;
            PrimaveraOrderedDictionary tmpColTotalPendentes = null; //Valida valores de pendentes face aos documentos
            CctBE100.CctBEPendentePlanoPagamentos tmpObjPendenteListaTotais = null;

            int CasasDecimaisMoeda = 2;

            string tmpDocumento = "";
            string Chave = "";
            PrimaveraOrderedDictionary tmpColNumerosTesChq = null; //Controlo de linhas duplicadas, para os números de cheques das tesourarias
            CctBE100.CctBEDocPlanoPagamentos tmpObjDocumento = null;

            //Inicializações
            tmpValidaActualizacaoLinhas = true;
            tmpColTotalPendentes = new PrimaveraOrderedDictionary(); //Com esta ordenação posso ir mais tarde buscar os valores aos documentos
            tmpColNumerosTesChq = new PrimaveraOrderedDictionary();
            tmpColChavesNumPagamentos = new PrimaveraOrderedDictionary();
            i = 1;

            // ValidaProcessar only controls the check for a plan with no lines. Every other line
            // check always runs.
            if (ValidaProcessar)
            {
                //Tem de ter linhas associadas ao plano.
                if (BEPlanoPagamentos.Linhas.NumItens == 0)
                {
                    tmpValidaActualizacaoLinhas = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_SemLinhas, "GCP") + Environment.NewLine;
                }
            }

            foreach (CctBE100.CctBELinhaPlanoPagamentos objLinha_iterator in BEPlanoPagamentos.Linhas)
            {
                objLinha = objLinha_iterator;
                //------------------------------------------------------------------
                // Valida Linha
                //------------------------------------------------------------------
                objLinha.IdPlano = BEPlanoPagamentos.Id;

                // Valida a Data de Vencimento não nula
                if (m_objErpBSO.DSO.Plat.Utils.FData(objLinha.DataVenc, true) == m_objErpBSO.DSO.Plat.Utils.FData("", true))
                {
                    tmpValidaActualizacaoLinhas = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_Linha_SemDataVencimento, "GCP"), new object[] { i }) + Environment.NewLine;
                }

                // Data de Plan. Trans. não pode ter data nula
                if (m_objErpBSO.DSO.Plat.Utils.FData(objLinha.DataPrevTes, true) == m_objErpBSO.DSO.Plat.Utils.FData("", true))
                {
                    tmpValidaActualizacaoLinhas = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_Linha_SemDataPrevTrans, "GCP"), new object[] { i }) + Environment.NewLine;
                }

                // Modo pag não pode ser nulo
                if (Strings.Len(objLinha.ModoPag) <= 0)
                {
                    tmpValidaActualizacaoLinhas = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_Linha_SemModoPagamento, "GCP"), new object[] { i }) + Environment.NewLine;
                }

                //------------------------------------------------------------------
                // Valida os NumPAgamentos, verifica se estão a ser repetidos
                //------------------------------------------------------------------
                if (!m_objErpBSO.DSO.Plat.Categorias.VerificaExisteCollection(this.DaChaveNumeroPagamento(objLinha.NumPagamento), tmpColChavesNumPagamentos))
                {
                    // The stored value is the line number as text. A later duplicate uses it to
                    // name the line where the NumPagamento first appeared.
                    tmpColChavesNumPagamentos.Add(this.DaChaveNumeroPagamento(objLinha.NumPagamento), m_objErpBSO.DSO.Plat.Utils.FStr(i));
                }
                else
                {
                    tmpValidaActualizacaoLinhas = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_NumPagamento_Repetido_LinhaPlano, "GCP"), new object[] { i, (string)tmpColChavesNumPagamentos[this.DaChaveNumeroPagamento(objLinha.NumPagamento)] }) + Environment.NewLine;
                }

                //------------------------------------------------------------------
                // Valida se os números de pagamentos dos cheques da tesouraria estão a ser repetidos
                //------------------------------------------------------------------
                if (Strings.Len(objLinha.IdLinhaTesChq) > 0)
                {
                    // Lines with an empty IdLinhaTesChq are not tracked, so any number of lines
                    // may have no cheque. A repeated non-empty id fails. The message shows the
                    // line's NumeroChq.
                    if (!m_objErpBSO.DSO.Plat.Categorias.VerificaExisteCollection(objLinha.IdLinhaTesChq, tmpColNumerosTesChq))
                    {
                        tmpColNumerosTesChq.Add(objLinha.IdLinhaTesChq, objLinha.IdLinhaTesChq);
                    }
                    else
                    {
                        //Se já foi gravado em outra entrada de cheques da tesouraria adiciona um erro, se não deixa o mesmo número de cheque ser escolhido para linhas diferentes 
                        tmpValidaActualizacaoLinhas = false;
                        Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_NumCheque_Repetido_LinhaPlano, "GCP"), new object[] { i, objLinha.NumeroChq }) + Environment.NewLine;
                    }
                }

                //------------------------------------------------------------------
                // Valida pendentes da linha.
                //------------------------------------------------------------------
                tmpValidaActualizacaoLinhas = tmpValidaActualizacaoLinhas & this.ValidaActualizacaoPendentes(BEPlanoPagamentos, objLinha, tmpColTotalPendentes, i, ref Erros);


                i = i + 1;
                objLinha = null;
            }

            //------------------------------------------------------------------
            // Verifica se valor total das linhas é igual ao valor na documento
            //------------------------------------------------------------------

            CasasDecimaisMoeda = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Moedas.DaValorAtributo(BEPlanoPagamentos.Moeda, "DecArredonda"));

            foreach (CctBE100.CctBEDocPlanoPagamentos tmpObjDocumento_iterator in BEPlanoPagamentos.Documentos)
            {
                tmpObjDocumento = tmpObjDocumento_iterator;

                // This key joins the document id with the document's own NumPrestacao and
                // NumTransferencia, with no separator. ValidaActualizacaoPendentes built its keys
                // from the pending items' NumPrestacaoAnt and NumTransferenciaAnt. A document
                // finds its totals only when these strings match exactly. For example, id "D1"
                // with prestação 2 and transferência 0 gives "D120".
                Chave = tmpObjDocumento.IdDocumento + tmpObjDocumento.NumPrestacao.ToString() + tmpObjDocumento.NumTransferencia.ToString();
                if (m_objErpBSO.DSO.Plat.Categorias.VerificaExisteCollection(Chave, tmpColTotalPendentes))
                {
                    tmpObjPendenteListaTotais = ((CctBE100.CctBEPendentePlanoPagamentos)(tmpColTotalPendentes[Chave]));
                }
                else
                {
                    tmpObjPendenteListaTotais = null;
                }

                //Confrontação de valores, só chega aqui se passou pela validação de se os documentos existem todos dentro de BEPlanoPagamentos.Documentos
                if ((tmpObjPendenteListaTotais == null))
                {
                    tmpDocumento = this.FormataTextoDocumento(tmpObjDocumento.Tipodoc, tmpObjDocumento.Serie, tmpObjDocumento.NumDoc);

                    tmpValidaActualizacaoLinhas = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_PagRec_Documento_Nao_TemPendentes, "GCP"), new object[] { tmpDocumento }) + Environment.NewLine;
                }
                else
                {
                    //Comparar o valor total do documento com o seleccionado no plano.
                    if (u2lpri.Arredonda(tmpObjPendenteListaTotais.ValorTotal, (short)CasasDecimaisMoeda) != u2lpri.Arredonda(BEPlanoPagamentos.Documentos.GetEditaDocumento(tmpObjPendenteListaTotais.IdPlano, tmpObjPendenteListaTotais.IdDocumento, tmpObjPendenteListaTotais.NumPrestacaoAnt, tmpObjPendenteListaTotais.NumTransferenciaAnt).ValorPendente, (short)CasasDecimaisMoeda))
                    {
                        tmpDocumento = this.FormataTextoDocumento(tmpObjPendenteListaTotais.Tipodoc, tmpObjPendenteListaTotais.Serie, tmpObjPendenteListaTotais.NumDoc);

                        tmpValidaActualizacaoLinhas = false;
                        Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_PagRec_Valor_Total_Nao_Corresponde, "GCP"), new object[] { tmpDocumento }) + Environment.NewLine;
                    }
                }
                tmpObjDocumento = null;
            }

            objLinha = null;
            tmpColChavesNumPagamentos = null;
            tmpColTotalPendentes = null;
            tmpObjPendenteListaTotais = null;
            tmpColNumerosTesChq = null;
            tmpObjDocumento = null;

            return tmpValidaActualizacaoLinhas;
        }

        /// <summary>
        /// Valida guardar os pendentes da linha
        /// </summary>
        /// <param name="BEPlanoPagamentos">Cursor a alterar os documentos</param>
        /// <returns>Retorna true caso não ocorram erros</returns>
        private bool ValidaActualizacaoPendentes(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, CctBE100.CctBELinhaPlanoPagamentos BELinhaPlanoPagamentos, PrimaveraOrderedDictionary colTotalLinhas, int NumLinha, ref string Erros)
        {
            bool tmpValidaActualizacaoPendentes = false;
            CctBE100.CctBEPendentePlanoPagamentos objPendente = null;
            string tmpDocumento = "";
            double TotalLinhaValor = 0;

            //Inicializações
            tmpValidaActualizacaoPendentes = true;
            TotalLinhaValor = 0;

            // A line with no pending items is reported as an error. Its Valor then becomes 0,
            // because the loop below adds nothing.
            if (BELinhaPlanoPagamentos.Pendentes.NumItens == 0)
            {
                tmpValidaActualizacaoPendentes = false;
                Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_Linha_SemPendentes, "GCP") + Environment.NewLine;
            }

            foreach (CctBE100.CctBEPendentePlanoPagamentos objPendente_iterator in BELinhaPlanoPagamentos.Pendentes)
            {
                // ---------Identificador do documento--------
                objPendente = objPendente_iterator;

                tmpDocumento = FormataTextoDocumento(objPendente.Tipodoc, objPendente.Serie, objPendente.NumDoc);

                // -------- Campo provindo dos docs --------------------------
                objPendente.IdPlano = BEPlanoPagamentos.Id;
                // -------Campo provindo da linha do plano.---------
                objPendente.NumPagamento = BELinhaPlanoPagamentos.NumPagamento;

                // ------Valida se o documento consta no plano
                if (objPendente.NumPrestacao <= 0)
                {
                    tmpValidaActualizacaoPendentes = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_Linha_PendenteSemPrestacao, "GCP"), new object[] { NumLinha, tmpDocumento }) + Environment.NewLine;
                }

                // ------Valida se o Pendente, no plano, possui um Tipo de Conta e Estado
                if (Strings.Len(objPendente.TipoConta) == 0 || Strings.Len(objPendente.Estado) == 0)
                {
                    tmpValidaActualizacaoPendentes = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_Linha_PendenteSemTipoContaOuEstado, "GCP"), new object[] { NumLinha, tmpDocumento }) + Environment.NewLine;
                }

                //------Valida se o pendente existe na documento, previne que documento não em memória.
                if (!BEPlanoPagamentos.Documentos.GetExisteDocumento(objPendente.IdPlano, objPendente.IdDocumento, objPendente.NumPrestacaoAnt, objPendente.NumTransferenciaAnt))
                {
                    tmpValidaActualizacaoPendentes = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_ERR_Plano_Linha_PendenteDocNaoExisteNaDepartamento, "GCP"), new object[] { NumLinha, tmpDocumento }) + Environment.NewLine;
                }

                //Acumula valor para ser confrontado no final.
                if (!m_objErpBSO.DSO.Plat.Categorias.VerificaExisteCollection(objPendente.IdDocumento + objPendente.NumPrestacaoAnt.ToString() + objPendente.NumTransferenciaAnt.ToString(), colTotalLinhas))
                {
                    // The first pending item for a key is cloned before it is stored. Later
                    // additions to ValorTotal then change only the accumulator, not the pending
                    // item held by the line.
                    CctBE100.CctBEPendentePlanoPagamentos tmpObjPendente = (CctBE100.CctBEPendentePlanoPagamentos)m_objErpBSO.DSO.Plat.FuncoesGlobais.ClonaObjecto(objPendente, false);
                    colTotalLinhas.Add(objPendente.IdDocumento + objPendente.NumPrestacaoAnt.ToString() + objPendente.NumTransferenciaAnt.ToString(), tmpObjPendente);
                }
                else
                {
                    CctBE100.CctBEPendentePlanoPagamentos tmpObjPendente = (CctBE100.CctBEPendentePlanoPagamentos)colTotalLinhas[objPendente.IdDocumento + objPendente.NumPrestacaoAnt.ToString() + objPendente.NumTransferenciaAnt.ToString()];
                    // Each further pending item for the same document, prestação and transferência
                    // adds its ValorTotal to that key's running total. For example, 40 + 60 gives
                    // 100, which is later checked against the document's ValorPendente.
                    tmpObjPendente.ValorTotal = tmpObjPendente.ValorTotal + objPendente.ValorTotal;
                }

                TotalLinhaValor = TotalLinhaValor + objPendente.ValorTotal;
            }

            // The line Valor is always replaced by the sum of its pending items' ValorTotal, even
            // when an error was found.
            BELinhaPlanoPagamentos.Valor = TotalLinhaValor;

            return tmpValidaActualizacaoPendentes;
        }


        /// <summary>
        /// The arguments are passed in the order TipoDoc, Numdoc, Serie to match the placeholders
        /// of the resource string.
        /// </summary>
        private string FormataTextoDocumento(string TipoDoc, string Serie, int Numdoc)
        {
            return m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl((int)ErpBS100.clsEnum.CctBS.enumWarningsOperadoresTesouraria.s_IDSEL_DocumentoDelimitado, "GCP"), new object[] { TipoDoc, Numdoc, Serie });
        }


        private string DaChaveNumeroPagamento(int NumPagamento)
        {
            // Number 3 gives a key like "PR_3". The prefix keeps the numeric keys apart as strings
            // in the collection.
            return "PR_" + m_objErpBSO.DSO.Plat.Utils.FStr(NumPagamento);
        }

        /// <summary>
        /// Gera os pendentes de documentos de CCT de Vendas / Compras.
        /// </summary>
        private void GeraPendentes(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, string Avisos)
        {
            // Each pending item of each line is matched to its document by plan id, document id,
            // NumPrestacaoAnt and NumTransferenciaAnt.
            CctBE100.CctBEDocPlanoPagamentos tmpDocPlanoEditado = null;

            foreach (CctBE100.CctBELinhaPlanoPagamentos BElinhaPlano in BEPlanoPagamentos.Linhas)
            {
                foreach (CctBE100.CctBEPendentePlanoPagamentos BEPendentePlano in BElinhaPlano.Pendentes)
                {
                    // Pending items whose document cannot be found in the plan are skipped without
                    // a warning.
                    tmpDocPlanoEditado = BEPlanoPagamentos.Documentos.GetEditaDocumento(BEPlanoPagamentos.Id, BEPendentePlano.IdDocumento, BEPendentePlano.NumPrestacaoAnt, BEPendentePlano.NumTransferenciaAnt);
                    //Caso o documento existe
                    if (tmpDocPlanoEditado != null)
                    {
                        this.GeraPendentesCCTVendasCompras(BEPlanoPagamentos, BElinhaPlano, BEPendentePlano, tmpDocPlanoEditado, Avisos);
                        tmpDocPlanoEditado = null;
                    }
                }
            }
        }

        /// <summary>
        /// Actualiza no histórico do ContasCorrentesRHP o Plano p/ cada documento
        /// </summary>
        private void ActualizaHistorico(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, bool delete = false)
        {
            foreach (var documento in BEPlanoPagamentos.Documentos)
            {
                // When delete is true, the history's IdPlano is set to an empty string instead of
                // the plan id.
                string IdPlano = delete ? string.Empty : BEPlanoPagamentos.Id;

                StdBE100.StdBECampos atributos = new StdBE100.StdBECampos();
                atributos.Insere(new StdBE100.StdBECampo { Nome = "IdPlano", Valor = IdPlano, Tipo = StdBE100.StdBETipos.EnumTipoCampo.e_String });
                // NumPagamento is always written as 1, whatever the line numbers are.
                atributos.Insere(new StdBE100.StdBECampo { Nome = "NumPagamento", Valor = 1, Tipo = StdBE100.StdBETipos.EnumTipoCampo.e_Numerico });

                m_objErpBSO.PagamentosRecebimentos.Historico.ActualizaValorAtributosID(documento.IdHistorico, atributos);
            }
        }
    }
}
