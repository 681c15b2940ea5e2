/*
 * Builds, saves and processes payment plans that spread the pending amounts of a set of documents
 * over instalments. The ErpBSO setter must run first, because every method reads m_objErpBSO and
 * the save paths clear m_objCache. Actualiza validates inside a transaction, gives new plans a
 * number, saves the plan and its history, and can also generate the plan's pending entries;
 * Processar only does the generation. CalculaPagamentosDocumento turns the plan's documents into
 * dated lines, each holding per-document pending slices. The add methods fill the document list
 * and clear any computed lines.
 */
using System;
using System.Collections.Generic;
using StdPlatBS100;
using System.Linq;
using Microsoft.VisualBasic;
using PrimaveraSupportNetSupport.PInvoke;
using SafeNative = PrimaveraSupportNetSupport.PInvoke.SafeNative;
using Primavera.Platform.Collections;
using Primavera.Platform.Exceptions;
using Primavera.Extensibility.Extensions;
using Primavera.Extensibility.BusinessEntities;

namespace CctBS100
{
	public partial class CctBSPlanosPagamentos: CctBS100.CctBSBaseService, ICctBS100.ICctBSPlanosPagamentos
	{

		#region Destructor

		/// <summary>
		/// Only drops the references to the ERP object and the cache; no other cleanup happens
		/// here.
		/// </summary>
		~CctBSPlanosPagamentos()
		{
			m_objErpBSO = null;
			m_objCache = null;
		}

		#endregion

		#region Construtores

		/// <summary>
		/// Must be assigned before any public method is called. The cache is built only on the
		/// first assignment, so a later assignment replaces m_objErpBSO but leaves the cache bound
		/// to the first value. For this class the bag name is "CCTCctBSPlanosPagamentos", but
		/// GetType() gives the runtime type, so a subclass changes both names.
		/// </summary>
		internal ErpBS100.ErpBusiness ErpBSO
		{
			set
			{
				m_objErpBSO = value;
				if(m_objCache == null)
				{
					m_objCache = new clsBasCache();
					m_objCache.ErpBSO = value;
					m_objCache.MotorDS = value.DSO.PagamentosRecebimentos.PlanosPagamentos;
					m_objCache.CacheBag = "CCT" + GetType().Name;
					m_objCache.CacheItem = GetType().Name;
					m_objCache.Cache = CacheType.StaticCache;
				}
			}
		}
		#endregion

		#region Funções Públicas


	/// <summary>
	/// Delegates straight to the data layer with the document key and instalment number.
	/// </summary>
	public int DaPlanoPagamentosDoc(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao)
	{
		return m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.DaPlanoPagamentosDoc(Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao);
	}

	/// <summary>
	/// Same lookup, also passing CarregarPlanoCancelado through to the data layer.
	/// </summary>
	public int DaPlanoPagamentosDoc(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, bool CarregarPlanoCancelado)
	{
		return m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.DaPlanoPagamentosDoc(Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao, CarregarPlanoCancelado);
	}

		/// <summary>
		/// Saves a plan inside one transaction. With Processar true, it also generates the plan's
		/// pending entries in that same transaction.
		/// </summary>
		public void Actualiza(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, Boolean Processar, ref string Avisos)
		{

			string strErro = "";

			// The whole attempt, including the AntesDeGravar event, repeats when the catch sees a
			// lock error. Any other exception goes to TrataErro and is rethrown. Only a full
			// success reaches the break.
			do
			{
				try
				{

					// The event fires before the transaction starts. On success Avisos is
					// replaced, not appended to, and becomes null when Result is null.
					using(var ExecuteExtenderStatement = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", BEPlanoPagamentos, Avisos))
					{
						if (ExecuteExtenderStatement.IsSuccess())
						{
							Avisos = ExecuteExtenderStatement.Result?.strAvisos;
						}
					}

					m_objErpBSO.IniciaTransaccao();

					// Validation runs inside the transaction. On failure it throws
					// ExpectedException 3000 with the validation text, and the catch rolls back.
					if(INTERNAL_ValidaActualizacao(BEPlanoPagamentos, Processar, ref strErro))
					{

						// Tables are locked before numbering, so the check for a free number and
						// the save happen under the same lock.
						BloqueiaTabelas(BEPlanoPagamentos.Id);

						// Numbers are only assigned to plans not in edit mode. A zero NumPlano
						// gets the next number. A number already in use is swapped for the next
						// one, and a formatted warning with the new number is added to Avisos.
						if(BEPlanoPagamentos.EmModoEdicao == false)
						{
							if(BEPlanoPagamentos.NumPlano == 0)
							{
								BEPlanoPagamentos.NumPlano = DaProximoNumPlano();
							}
							else if(Existe(BEPlanoPagamentos.NumPlano))
							{
								BEPlanoPagamentos.NumPlano = DaProximoNumPlano();
								Avisos = Avisos + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(16861, "GCP"), BEPlanoPagamentos.NumPlano);
							}
						}

						m_objErpBSO.DSO.PagamentosRecebimentos.PlanosPagamentos.Actualiza(BEPlanoPagamentos);
						// History is updated after the plan row is saved, with false as the second
						// argument.
						ActualizaHistorico(BEPlanoPagamentos, false);

						if(Processar)
						{
							// Avisos is passed by value, so warnings added inside generation do
							// not reach the caller's Avisos.
							GeraDocumentosPlano(BEPlanoPagamentos, Avisos);
						}

                    }
					else
					{
						throw new ExpectedException(3000, "", strErro);
                    }

					m_objErpBSO.TerminaTransaccao();
					// The cache is cleared only after commit, so the cache is not cleared when the
					// save fails.
					m_objCache.CacheClear();

                    // DepoisDeGravar fires only after a successful commit and may again replace
                    // Avisos.
                    using(var ExecuteExtenderStatement = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", BEPlanoPagamentos, Avisos))
                    {
                        if (ExecuteExtenderStatement.IsSuccess())
                        {
                            Avisos = ExecuteExtenderStatement.Result?.strAvisos;
                        }
                    }

				}
				catch
				{
					m_objErpBSO.DesfazTransaccao();
					if(m_objErpBSO.VerificaErroLock())
					{
						continue;
					}
					else
					{
						m_objCache.TrataErro();
						throw;
					}
				}
				break;
			} while(true);
		}

		/// <summary>
		/// Generates, then removes, then updates the plan's pending entries, and sets the plan's
		/// Estado attribute to 3 after those three steps.
		/// </summary>
		private void GeraDocumentosPlano(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, string Avisos)
		{
			GeraPendentes(BEPlanoPagamentos, Avisos);
			RemovePendentes(BEPlanoPagamentos, Avisos);
			ActualizaPendentes(BEPlanoPagamentos);
			ActualizaValorAtributoID(BEPlanoPagamentos.Id, "Estado", 3);
		}


		/// <summary>
		/// Save without processing that keeps the warnings.
		/// </summary>
		public void Actualiza(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, ref string Avisos)
		{
			Actualiza(BEPlanoPagamentos, false, ref Avisos);
		}

		/// <summary>
		/// Save without processing that throws away the warnings.
		/// </summary>
		public void Actualiza(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos)
		{
			//Criar variável para os Avisos
			string Avisos = "";

			//Chama a função Actualiza com os parâmetros
			Actualiza(BEPlanoPagamentos, false, ref Avisos);
		}

		/// <summary>
		/// Same retry loop as Actualiza. There are no extension events, no numbering and no save of
		/// the plan row; it validates as a processing run and then generates the pending entries.
		/// </summary>
		public void Processar(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, ref string Avisos)
		{

			string strErro = "";

			do
			{
				try
				{
					m_objErpBSO.IniciaTransaccao();

					if(INTERNAL_ValidaActualizacao(BEPlanoPagamentos, true, ref strErro))
					{
						GeraDocumentosPlano(BEPlanoPagamentos, Avisos);
                    }
					else
					{
						throw new ExpectedException(3000, "", strErro);
                    }

					m_objErpBSO.TerminaTransaccao();
					m_objCache.CacheClear();

				}
				catch
				{
					m_objErpBSO.DesfazTransaccao();
					if(m_objErpBSO.VerificaErroLock())
					{
						continue;
					}
					else
					{
						m_objCache.TrataErro();
						throw;
					}
				}
				break;
			} while(true);
		}

        /// <summary>
        /// Rebuilds PlanoPagamentos.Linhas by spreading the documents' pending values over
        /// instalments. The split is either a fixed count or a fixed value per instalment. The
        /// method works on the collection returned by ClonaObjecto and uses up that collection's
        /// ValorPendente as slices are assigned. It returns the same plan object.
        /// </summary>
        public CctBE100.CctBEPlanoPagamentos CalculaPagamentosDocumento(CctBE100.CctBEPlanoPagamentos PlanoPagamentos, System.DateTime DataPrimeiraPrestacao, CctBE100.CctBETipos.EnumTipoAfectacaoPlanoPagamentos TipoAfectacao, CctBE100.CctBETipos.EnumRecorrenciaPlanoPagamentos Recorrencia, int NumeroOcorrencias, double valorFixo = default(double))
        {
            CctBE100.CctBEPlanoPagamentos functionReturnValue = default(CctBE100.CctBEPlanoPagamentos);
            CctBE100.CctBELinhaPlanoPagamentos objLinhasPlano = null;
            CctBE100.CctBEDocPlanoPagamentos objDocumento = null;
            CctBE100.CctBEPendentePlanoPagamentos objPendentespl = null;

            double dblTotalDocumentos = 0;
            double dblValorPorOcorrencia = 0;
            int intNumCasasDecimaisMoeda = 0;
            CctBE100.CctBEDocsPlanoPagamentos objTmpDocumentos = null;
            double dblValorPorOcorrenciaTmp = 0;
            int intSinalPrestaçoes = 0;
            int intSinalPrestacoesInicial = 0;
            bool blnAplicouValor = false;
            double dblValorPorOcorrenciaIteracao = 0;
            System.DateTime dtmDataVencTmp = DateTime.FromOADate(0);
            PrimaveraOrderedDictionary colarrayUltPrestacoesDocs = null;
            int i = 0;

            // A plan with no documents is returned untouched.
            if (PlanoPagamentos.Documentos == null || PlanoPagamentos.Documentos.Count() == 0)
            {
                return PlanoPagamentos;
            }

            dblTotalDocumentos = 0;

            // If neither NumeroOcorrencias nor valorFixo is positive, the existing lines are kept
            // and the plan is returned as it is.
            if ((NumeroOcorrencias > 0 | valorFixo > 0) & PlanoPagamentos != null)
            {
                //Remove a coleção de Linhas
                PlanoPagamentos.Linhas.RemoveTodos();

                objTmpDocumentos = (CctBE100.CctBEDocsPlanoPagamentos)m_objErpBSO.DSO.Plat.FuncoesGlobais.ClonaObjecto(PlanoPagamentos.Documentos);

                foreach (CctBE100.CctBEDocPlanoPagamentos Documento in objTmpDocumentos)
                {
                    dblTotalDocumentos += Documento.ValorPendente;
                }

                intNumCasasDecimaisMoeda = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Moedas.DaValorAtributo(PlanoPagamentos.Moeda, "DecArredonda"));

                // Count mode: each instalment gets the total divided by the count. For example, a
                // total of 300 with 3 instalments gives 100 each.
                if (NumeroOcorrencias > 1)
                {
                    //apanha o número de casas decimais da moeda do documento
                    dblValorPorOcorrencia = SafeNative.u2lpri.Arredonda(dblTotalDocumentos / NumeroOcorrencias, Convert.ToInt16(intNumCasasDecimaisMoeda));
                }
                else
                {
                    // Fixed-value mode, used when NumeroOcorrencias is 0 or 1. A zero valorFixo
                    // makes the whole total a single instalment.
                    if (valorFixo == 0)
                    {
                        valorFixo = dblTotalDocumentos;
                    }

                    // The fixed value takes the total's sign. Example: a total of -250 with a
                    // fixed value of 100 uses -100, and the ceiling of 2.5 gives 3 instalments.
                    // The last one absorbs the remaining -50.
                    valorFixo = dblTotalDocumentos < 0 ? valorFixo * -1 : valorFixo;

                    dblValorPorOcorrencia = SafeNative.u2lpri.Arredonda(valorFixo, Convert.ToInt16(intNumCasasDecimaisMoeda));
                    NumeroOcorrencias = (int)Math.Ceiling(dblTotalDocumentos / valorFixo);
                    NumeroOcorrencias = NumeroOcorrencias < 0 ? NumeroOcorrencias * -1 : NumeroOcorrencias;

                }

                // Gives +1 or -1 for the instalment direction. A zero instalment counts as
                // positive.
                if (dblValorPorOcorrencia != 0)
                {
                    intSinalPrestacoesInicial = Convert.ToInt32(dblValorPorOcorrencia / Math.Abs(dblValorPorOcorrencia));
                }
                else
                {
                    intSinalPrestacoesInicial = 1;
                }

                // Holds the last instalment number given to each document Id across all lines, so
                // successive slices of the same document are numbered consecutively.
                colarrayUltPrestacoesDocs = new PrimaveraOrderedDictionary();

                for (i = 1; i <= NumeroOcorrencias; i++)
                {
                    // The amount still needed to fill the current instalment.
                    dblValorPorOcorrenciaTmp = dblValorPorOcorrencia;
                    //Inicializa Linha do PLano
                    objLinhasPlano = new CctBE100.CctBELinhaPlanoPagamentos();
                    objLinhasPlano.NumPagamento = i;

                    int intPosicaoDoc = 0;

                    //Percorre a coleção de documentos e liga-os à linha do Pagamento
                    foreach (CctBE100.CctBEDocPlanoPagamentos objDocumento_loopVariable in objTmpDocumentos)
                    {
                        objDocumento = objDocumento_loopVariable;
                        intSinalPrestaçoes = 1;
                        blnAplicouValor = false;
                        intPosicaoDoc += 1;

                        // Documents whose pending value is already used up by earlier instalments
                        // are skipped.
                        if (SafeNative.u2lpri.Arredonda(objDocumento.ValorPendente, Convert.ToInt16(intNumCasasDecimaisMoeda)) == 0)
                        {
                            //ignora doc. se valor = 0
                            continue;
                        }

                        blnAplicouValor = true;

                        // A document whose sign is opposite to the plan's is put whole into this
                        // instalment, which reduces it, and the document is zeroed.
                        intSinalPrestaçoes = Convert.ToInt32(objDocumento.ValorPendente /Math.Abs(objDocumento.ValorPendente));
                        if (intSinalPrestaçoes != intSinalPrestacoesInicial)
                        {
                            //acabou os valores
                            dblValorPorOcorrenciaIteracao = objDocumento.ValorPendente;
                            objDocumento.ValorPendente = 0;
                        }
                        else
                        {
                            //faz a "média" dos valores - coloca o data Venc. em que pelomenos um dos documentos tem data
                            if (Strings.Len(objLinhasPlano.ModoPag) == 0)
                            {
                                objLinhasPlano.ModoPag = objDocumento.ModoPag;
                                objLinhasPlano.DataPrevTes = objDocumento.DataPrevTes;
                                objLinhasPlano.DataVenc = objDocumento.DataVenc;
                            }
                            // Example with 100 still needed: a document with 60 gives -40, so all
                            // 60 is taken, the document drops to 0 and 40 is still needed. A next
                            // document with 190 gives 150, so 40 is taken, 150 stays and the
                            // instalment is full.
                            dblValorPorOcorrenciaIteracao = SafeNative.u2lpri.Arredonda(objDocumento.ValorPendente - dblValorPorOcorrenciaTmp, intNumCasasDecimaisMoeda);

                            if (dblValorPorOcorrenciaIteracao * intSinalPrestacoesInicial < 0)
                            {
                                dblValorPorOcorrenciaIteracao = objDocumento.ValorPendente;
                                objDocumento.ValorPendente = 0;
                            }
                            else
                            {
                                dblValorPorOcorrenciaIteracao = dblValorPorOcorrenciaTmp;
                                objDocumento.ValorPendente = SafeNative.u2lpri.Arredonda(objDocumento.ValorPendente - dblValorPorOcorrenciaIteracao, intNumCasasDecimaisMoeda);
                            }
                        }

                        dblValorPorOcorrenciaTmp = SafeNative.u2lpri.Arredonda(dblValorPorOcorrenciaTmp - dblValorPorOcorrenciaIteracao, intNumCasasDecimaisMoeda);
                        //Caso seja o último doc coloca logo o resto da prestação na prestação, e termina.
                        //Isto apanha arredondamentos na coleção
                        if (i == NumeroOcorrencias & intPosicaoDoc < objTmpDocumentos.NumItens)
                        {
                            AdicionaDocPendente(colarrayUltPrestacoesDocs, objDocumento, objLinhasPlano, PlanoPagamentos, objDocumento.ValorPendente + dblValorPorOcorrenciaIteracao);
                            objDocumento.ValorPendente = 0;

                            // Walks the positions after the current document up to NumItens.
                            for (int j = intPosicaoDoc + 1, intUltimoDoc = objTmpDocumentos.NumItens; j <= intUltimoDoc; j++)
                            {
                                objDocumento = objTmpDocumentos.GetEdita(j);
                                if (objDocumento != null)
                                {
                                    AdicionaDocPendente(colarrayUltPrestacoesDocs, objDocumento, objLinhasPlano, PlanoPagamentos, objDocumento.ValorPendente);
                                    objDocumento.ValorPendente = 0;
                                }
                                objDocumento = null;
                            }

                            break;
                        }

                        if (blnAplicouValor)
                        {
                            AdicionaDocPendente(colarrayUltPrestacoesDocs, objDocumento, objLinhasPlano, PlanoPagamentos, dblValorPorOcorrenciaIteracao);
                        }
                        // Stops scanning documents once the current instalment is filled.
                        if (SafeNative.u2lpri.Arredonda(dblValorPorOcorrenciaTmp, Convert.ToInt16(intNumCasasDecimaisMoeda)) == 0)
                        {
                            break;
                        }
                    }

                    //Calcula próxima Data de Vencimento
                    if (PlanoPagamentos.Linhas.NumItens == 0)
                    {
                        dtmDataVencTmp = DataPrimeiraPrestacao;
                    }
                    else
                    {
                        //Caso seja o tipo de afectação Data Vencimento actualiza apenas a data de Data Vencimento e a Próxima Data de Vencimento
                        if (TipoAfectacao == CctBE100.CctBETipos.EnumTipoAfectacaoPlanoPagamentos.DataVencimento)
                        {
                            dtmDataVencTmp = CalculaDataVencTes(DataPrimeiraPrestacao, PlanoPagamentos.Linhas.GetEdita(PlanoPagamentos.Linhas.NumItens).DataVenc, Recorrencia);
                        }
                        else
                        {
                            //Caso seja o tipo de afectação Data Tesouraria actualiza apenas a data de Data Tesouraria
                            dtmDataVencTmp = CalculaDataVencTes(DataPrimeiraPrestacao, PlanoPagamentos.Linhas.GetEdita(PlanoPagamentos.Linhas.NumItens).DataPrevTes, Recorrencia);
                        }
                    }

                    // DataVencimento mode sets both dates. The other mode sets only DataPrevTes
                    // and keeps the DataVenc copied from the document.
                    if (TipoAfectacao == CctBE100.CctBETipos.EnumTipoAfectacaoPlanoPagamentos.DataVencimento)
                    {
                        objLinhasPlano.DataPrevTes = dtmDataVencTmp;
                        objLinhasPlano.DataVenc = dtmDataVencTmp;
                    }
                    else
                    {
                        objLinhasPlano.DataPrevTes = dtmDataVencTmp;
                    }


                    PlanoPagamentos.Linhas.Insere(objLinhasPlano);
                }

                //Introduz dif de valor total do doc no último pendente do plano
                if (objTmpDocumentos.GetEdita(objTmpDocumentos.NumItens).ValorPendente != 0)
                {
                    objLinhasPlano = PlanoPagamentos.Linhas.GetEdita(PlanoPagamentos.Linhas.NumItens);
                    objPendentespl = objLinhasPlano.Pendentes.GetEdita(objLinhasPlano.Pendentes.NumItens);
                    objPendentespl.ValorTotal = objPendentespl.ValorTotal + objTmpDocumentos.GetEdita(objTmpDocumentos.NumItens).ValorPendente;
                    objPendentespl.ValorPendente = objPendentespl.ValorTotal;
                }
            }

            functionReturnValue = PlanoPagamentos;
            return functionReturnValue;

        }

        /// <summary>
        /// Creates one pendente for a document slice with a new Guid. The first slice of a document
        /// is numbered one above that document's highest instalment in Historico; later slices
        /// count up from the dictionary. Example: a historic maximum of 2 gives slices 3, then 4.
        /// </summary>
        private void AdicionaDocPendente(PrimaveraOrderedDictionary colUltimaPrestacao, CctBE100.CctBEDocPlanoPagamentos objDocPlanoPagamentos, CctBE100.CctBELinhaPlanoPagamentos objLinhaPlanoPagamentos, CctBE100.CctBEPlanoPagamentos PlanoPagamentos, double dblValorPrestDoc)
        {

            CctBE100.CctBEPendentePlanoPagamentos objPendentes = null;
            //Cria um Pendente e liga-o à Linha do Pagamento
            objPendentes = new CctBE100.CctBEPendentePlanoPagamentos();
            objPendentes.Id = Guid.NewGuid().ToString();

            if (m_objErpBSO.DSO.Plat.Categorias.VerificaExisteCollection(objDocPlanoPagamentos.IdDocumento, colUltimaPrestacao))
            {
                objPendentes.NumPrestacao = m_objErpBSO.DSO.Plat.Utils.FInt(colUltimaPrestacao[objDocPlanoPagamentos.IdDocumento]) + 1;
                colUltimaPrestacao.Remove(objDocPlanoPagamentos.IdDocumento);
                colUltimaPrestacao.Add(objDocPlanoPagamentos.IdDocumento, objPendentes.NumPrestacao);
            }
            else
            {
                objPendentes.NumPrestacao = DevolveUltimoNumeroPrestacao(objDocPlanoPagamentos.Modulo, objDocPlanoPagamentos.Tipodoc, objDocPlanoPagamentos.NumDoc, objDocPlanoPagamentos.Serie, objDocPlanoPagamentos.Filial) + 1;
                colUltimaPrestacao.Add(objDocPlanoPagamentos.IdDocumento, objPendentes.NumPrestacao);
            }

            objPendentes.IdDocumento = objDocPlanoPagamentos.IdDocumento;
            objPendentes.IdHistorico = "";
            objPendentes.IdPlano = PlanoPagamentos.Id;
            objPendentes.NumPagamento = objLinhaPlanoPagamentos.NumPagamento;
            objPendentes.ValorPendente = objDocPlanoPagamentos.ValorPendente;
            objPendentes.ValorTotal = objDocPlanoPagamentos.ValorTotal;
            // This overrides the ValorTotal copied just above, so both values on the pendente
            // equal the slice amount.
            objPendentes.ValorTotal = dblValorPrestDoc;
            objPendentes.ValorPendente = objPendentes.ValorTotal;
            objPendentes.Filial = objDocPlanoPagamentos.Filial;
            objPendentes.Tipodoc = objDocPlanoPagamentos.Tipodoc;
            objPendentes.NumDoc = objDocPlanoPagamentos.NumDoc;
            objPendentes.Serie = objDocPlanoPagamentos.Serie;
            objPendentes.NumPrestacaoAnt = objDocPlanoPagamentos.NumPrestacao;
            // The previous instalment and transfer numbers are kept, and the new transfer number
            // starts equal to the old one.
            objPendentes.NumTransferenciaAnt = objDocPlanoPagamentos.NumTransferencia;
            objPendentes.NumTransferencia = objPendentes.NumTransferenciaAnt;
            objPendentes.TipoConta = objDocPlanoPagamentos.TipoConta;
            objPendentes.Estado = objDocPlanoPagamentos.Estado;
            objPendentes.Modulo = objDocPlanoPagamentos.Modulo;

            objLinhaPlanoPagamentos.Pendentes.Insere(objPendentes);

            objPendentes = null;

        }

        private int DevolveUltimoNumeroPrestacao(string Modulo, string TipoDoc, int NumDocInt, string Serie, string Filial)
        {
            int Retorno = 0;
            string strSQL = "";
            StdBE100.StdBELista objRs = null;

            strSQL = "SELECT UltimaPrestacao = MAX(NumPrestacao) FROM Historico WITH (NOLOCK) WHERE TipoDoc = '@1@' AND NumDocInt = @2@ AND Serie = '@3@' AND Filial = '@4@' AND Modulo = '@5@'";
            strSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSQL, TipoDoc, NumDocInt, Serie, Filial, Modulo);

            objRs = m_objErpBSO.Consulta(strSQL);
            if(objRs.NoFim() == false)
            {
                Retorno = m_objErpBSO.DSO.Plat.Utils.FInt(objRs.Valor("UltimaPrestacao"));
            }
            objRs = null;
            return Retorno;
        }

        /// <summary>
        /// Weekly adds one week and annual adds one year, with no day correction. Monthly,
        /// quarterly and half-yearly steps are re-anchored to the first instalment's day. Any other
        /// recurrence returns DateTime.FromOADate(0).
        /// </summary>
        private DateTime CalculaDataVencTes(DateTime DataPrimeiraPrestacao, DateTime DataPrestacaoAnterior, CctBE100.CctBETipos.EnumRecorrenciaPlanoPagamentos Recorrencia)
        {
            DateTime result = DateTime.FromOADate(0);
            if (Recorrencia == CctBE100.CctBETipos.EnumRecorrenciaPlanoPagamentos.Semanal)
            {
                result = DateAndTime.DateAdd("ww", 1, DataPrestacaoAnterior);
            }
            else if (Recorrencia == CctBE100.CctBETipos.EnumRecorrenciaPlanoPagamentos.Mensal)
            {
                result = DataPrestacaoAnterior.AddMonths(1);
                result = AjustaDataVencTes(DataPrimeiraPrestacao, result);
            }
            else if (Recorrencia == CctBE100.CctBETipos.EnumRecorrenciaPlanoPagamentos.Trimestral)
            {
                result = DataPrestacaoAnterior.AddMonths(3);
                result = AjustaDataVencTes(DataPrimeiraPrestacao, result);
            }
            else if (Recorrencia == CctBE100.CctBETipos.EnumRecorrenciaPlanoPagamentos.Semestral)
            {
                result = DataPrestacaoAnterior.AddMonths(6);
                result = AjustaDataVencTes(DataPrimeiraPrestacao, result);
            }
            else if (Recorrencia == CctBE100.CctBETipos.EnumRecorrenciaPlanoPagamentos.Anual)
            {
                result = DataPrestacaoAnterior.AddYears(1);
            }
            return result;
        }

        /// <summary>
        /// Restores the first instalment's day when an earlier month forced it lower. Example: a
        /// start on day 31 gives day 28 in a 28-day February, because day 31 does not exist and the
        /// exception keeps 28. One month later gives day 28, which is then moved back to 31.
        /// </summary>
        private DateTime AjustaDataVencTes(DateTime DataPrimeiraPrestacao, DateTime DataCalculada)
        {
            DateTime result = default(DateTime);
            DateTime dataTmp = default(DateTime);
            if (DataCalculada.Day < DataPrimeiraPrestacao.Day)
            {
                try
                {
                    dataTmp = new DateTime(DataCalculada.Year, DataCalculada.Month, DataPrimeiraPrestacao.Day);
                    result = dataTmp;
                }
                catch(Exception)
                {
                    result = DataCalculada;
                }

            }
            else
            {
                result = DataCalculada;
            }

            return result;
        }
        
        /// <summary>
        /// Replaces the plan's documents with one entry per IdHistorico, paired by index with
        /// arrEstado, so arrEstado must be at least as long. An empty array leaves no documents and
        /// a Total of 0.
        /// </summary>
        public CctBE100.CctBEPlanoPagamentos PreecheDocsPlanoPagamentos(CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, string[] arrIdHistorico, string[] arrEstado)
        {
            CctBE100.CctBEPlanoPagamentos result = default(CctBE100.CctBEPlanoPagamentos);
            BEPlanoPagamentos.Documentos.RemoveTodos();

            if (arrIdHistorico.GetUpperBound(0) >= 0)
            {
                for (int indice = 0; indice <= arrIdHistorico.GetUpperBound(0); indice++)
                {
                    string IdHistorico = arrIdHistorico[indice];
                    string Estado = arrEstado[indice];
                    AdicionaDocPlanoPagamentos(ref BEPlanoPagamentos, IdHistorico, Estado);
                }
            }

            BEPlanoPagamentos.Total = BEPlanoPagamentos.Documentos.Sum(l => l.ValorPendente);
            result = BEPlanoPagamentos;
            return result;

        }

        /// <summary>
        /// Resolves the IdHistorico of the pending entry from its document key, then adds it like
        /// the Id-based overload.
        /// </summary>
        public void AdicionaDocPlanoPagamentos(ref CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, string Modulo, string Filial, string TipoDoc, string Serie, int NumDocInt, int NumPrestacao, int NumTransferencia, string TipoConta, string Estado)
        {
            string IdHistorico = m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorAtributo(Modulo, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, Estado, NumTransferencia, "IdHistorico") as string;
            AdicionaDocPlanoPagamentos(ref BEPlanoPagamentos, IdHistorico, Estado);
        }

        /// <summary>
        /// Adds one document, clears any computed lines and recomputes Total as the sum of the
        /// documents' pending values.
        /// </summary>
        public void AdicionaDocPlanoPagamentos(ref CctBE100.CctBEPlanoPagamentos BEPlanoPagamentos, string IdHistorico, string Estado)
        {

            INTERNAL_AdicionaDocPlanoPagamentos(ref BEPlanoPagamentos, IdHistorico, Estado);

            //Já que o Plano não foi Processado não pode ter Linhas.
            BEPlanoPagamentos.Linhas.RemoveTodos();

            BEPlanoPagamentos.Total = BEPlanoPagamentos.Documentos.Sum(l => l.ValorPendente);

        }

		#endregion

	}
}
