/*
 * Checks mandate totals against their limits, reads and writes bank remittance attributes through
 * the data layer, builds remittance lines from pending documents and groups those lines into
 * transfers. Attribute writes wrap the data-layer call in a transaction and retry while the
 * failure is a lock error. Reads and user-field definitions pass straight through to the data
 * layer, and the definitions do so only when database extensibility is present. AdicionaLinha
 * loads a pending document, turns it into a line through SugereLinhaRemessa and appends it to the
 * remittance's Documentos. AgrupaLinhasTipoContaEntidade folds those lines into numbered
 * aggregates, and DaTipoTransferencia picks the transfer kind for each aggregate.
 */
using System;
using Microsoft.VisualBasic;
using Primavera.Platform.Exceptions;
using UpgradeHelpers.Helpers;

namespace CctBS100
{
	public partial class CctBSRemessasBanc : CctBSBaseService, ICctBS100.ICctBSRemessasBanc
	{
		
		/// <summary>
		/// Adds one warning to Avisos for each mandate of the remittance whose summed net value
		/// exceeds its limit. Text already in Avisos is kept and new text goes after it. A limit of
		/// zero or less disables the check for that mandate. Example: limit 1000 and total 1250
		/// give a warning that carries the limit 1000 and the excess 250.
		/// </summary>
		private void  ValidaValorLimiteMandatos(string IdRemessa, ref string Avisos)
		{
			StdBE100.StdBELista lstListaMandatos = null;
			string strSql = "";
            double valorLimit = 0;
			double ValorTotal = 0;
			
			//obter o valor a processar dos mandatos
			strSql = "";
			strSql = strSql + "SELECT      DISTINCT t.Mandato, t.ValorTotal, m.ValorLimite, cl.Moeda" + Environment.NewLine;
			strSql = strSql + "FROM        LinhasLiq   ll WITH(NOLOCK)" + Environment.NewLine;
			strSql = strSql + "INNER JOIN  CabLiq      cl WITH(NOLOCK) ON ll.IdCabLiq = cl.Id" + Environment.NewLine;
			strSql = strSql + "INNER JOIN" + Environment.NewLine;
			strSql = strSql + "(" + Environment.NewLine;
			// The net value is ValorTotal less discount, retention and guarantee retention, summed
			// per mandate over the view. This subquery has no remittance filter, so the sum covers
			// every view row of that mandate.
			strSql = strSql + "    SELECT      Mandato, ValorTotal = SUM(ValorTotal - ValorDesconto - ValorRetencao - ValorRetencaoGarantia)" + Environment.NewLine;
			strSql = strSql + "    FROM        V_SEPATotalPorEntidade" + Environment.NewLine;
			strSql = strSql + "    GROUP BY    Mandato" + Environment.NewLine;
			strSql = strSql + ") t ON ll.Mandato = t.Mandato" + Environment.NewLine;
			strSql = strSql + "INNER JOIN  Mandatos m WITH(NOLOCK) ON ll.Mandato = m.mandato" + Environment.NewLine;
			// Only lines with PendenteGerado = 1 count. DISTINCT collapses several lines of one
			// mandate into a single row, so each mandate is warned about at most once per
			// currency.
			strSql = strSql + "WHERE       ll.IdCabLiq = '@1@' AND ll.PendenteGerado = 1" + Environment.NewLine;
			// FormatSQL puts IdRemessa in place of the @1@ marker.
			strSql = m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSql, IdRemessa);
			
			lstListaMandatos = m_objErpBSO.Consulta(strSql);
			// A null result adds no warnings.
			if (!(lstListaMandatos == null))
			{
				while (!lstListaMandatos.NoFim())
				{
					valorLimit = m_objErpBSO.DSO.Plat.Utils.FDbl(lstListaMandatos.Valor("ValorLimite"));
					if (valorLimit > 0)
					{
						ValorTotal = m_objErpBSO.DSO.Plat.Utils.FDbl(lstListaMandatos.Valor("ValorTotal"));
						if (ValorTotal > valorLimit)
						{
							// Resource 17966 is formatted with the limit, currency, mandate and
							// excess. The excess is positive here because the total is above the
							// limit.
							Avisos = Avisos + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17966, "GCP"), valorLimit, m_objErpBSO.DSO.Plat.Utils.FStr(lstListaMandatos.Valor("Moeda")), m_objErpBSO.DSO.Plat.Utils.FStr(lstListaMandatos.Valor("Mandato")), System.Math.Abs(ValorTotal - valorLimit)) + Environment.NewLine;
						}
					}
					
					lstListaMandatos.Seguinte();
				}
				
				lstListaMandatos = null;
			}
		}

        //Esta função indica se já existe uma remessa com os parametros passados por argumento
        public bool Existe(string Filial, string TipoDoc, string Serie, int Numdoc)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.Existe(Filial, TipoDoc, Serie, Numdoc);
        }
        //Actualiza o valor de um determinado campo da remessa atraves dos parametros passados, sendo eles: "Atributo" que é como se fosse um identificar do campo e o "Valor" que será o valor que esta em questão decidier alterar
        public void ActualizaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo, object Valor)
        {
            // Each attempt opens its own transaction. Any exception rolls it back. If
            // VerificaErroLock reports a lock error the loop tries again, with no cap on attempts;
            // any other error is rethrown. The break is reached only after a successful commit.
            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.ActualizaValorAtributo(Filial, TipoDoc, Serie, Numdoc, Atributo, Valor);
                    m_objErpBSO.TerminaTransaccao();
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                    continue;
                }
                break;
            }
        }
        //Grava os atributos

        public void ActualizaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, StdBE100.StdBECampos Atributos)
        {
            // A null collection raises ExpectedException 3000. An empty one returns before any
            // transaction is opened.
            if (Atributos == null)
            {
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_CctBSRemessasBanc.ActualizaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
            }

            if (Atributos.NumItens == 0)
            {
                return;
            }

            // Same lock-retry loop as ActualizaValorAtributo, applied to a whole collection of
            // fields written in one call.
            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.ActualizaValorAtributos(Filial, TipoDoc, Serie, Numdoc, Atributos);
                    m_objErpBSO.TerminaTransaccao();
                }
                catch 
                {
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                    continue;
                }
                break;
            }
        }

        //Retorna a definição de campos utilizador que estão em uso
        public StdBE100.StdBEDefCamposUtil DaDefCamposUtil()
        {
            // Without database extensibility an empty definition is returned instead of null, so
            // callers get an object either way.
            if (PossuiExtensibilidadeBD())
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.DaDefCamposUtil();
            }
            else
            {
                return new StdBE100.StdBEDefCamposUtil();
            }
        }
        //Retorna a definição de campos utilizador para linhas que estão em uso
        public StdBE100.StdBEDefCamposUtil DaDefCamposUtilLinhas()
        {
            // Same rule as DaDefCamposUtil, for the user fields of the lines.
            if (PossuiExtensibilidadeBD())
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.DaDefCamposUtilLinhas();
            }
            else
            {
                return new StdBE100.StdBEDefCamposUtil();
            }
        }

        //Retorna o valor do atributo pedido
        public object DaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.DaValorAtributo(Filial, TipoDoc, Serie, Numdoc, Atributo);
        }
        /// <summary>
        /// Same as DaValorAtributo, but finds the remittance by its Id instead of by filial, type,
        /// series and number.
        /// </summary>
        public object DaValorAtributoID(string Id, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.DaValorAtributoID(Id, Atributo);
        }
        
        /// <summary>
        /// The params array lets callers list field names inline. They are handed to the data layer
        /// unchanged.
        /// </summary>
        public StdBE100.StdBECampos DaValorAtributosID(string Id, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.DaValorAtributosID(Id, Atributos);
        }
        //Retorna os atributos pedidos na forma de objecto CAMPOS
        public StdBE100.StdBECampos DaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.DaValorAtributos(Filial, TipoDoc, Serie, Numdoc, Atributos);
        }
        //Acrescenta uma linha numa remessa
        public CctBE100.CctBERemessaBanc AdicionaLinha(CctBE100.CctBERemessaBanc objRemessaBanc, string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, int NumPrestacao, string Estado, int NumTransferencia, double ValorRecMLiq = 0)
        {
            // The remittance passed in is changed in place and also returned. If no pending
            // document matches, ExpectedException 3000 is raised with message 9690.
            CctBE100.CctBERemessaBanc objDoc = null;
            CctBE100.CctBELinhaRemessaBanc objLinha = null;
            CctBE100.CctBEPendente objPendente = null;
            double ValorRec = 0;

            // The pending document is looked up by filial, module, type, series, number, state,
            // transfer number and installment.
            objPendente = m_objErpBSO.PagamentosRecebimentos.Pendentes.EditaPendenteEstado(Filial, Modulo, TipoDoc, Serie, Numdoc, Estado, NumTransferencia, NumPrestacao);
            if (!(objPendente == null))
            {
                // The pending document's own rate is passed as CambioMoedaOrigAct. ValorRecMLiq
                // becomes the line's ValorRec and defaults to 0.
                objLinha = SugereLinhaRemessa(objPendente, objRemessaBanc.Tipodoc, objPendente.TipoEntidade, objPendente.Entidade, Modulo, objPendente.Cambio, objRemessaBanc.Cambio, objRemessaBanc.MoedaDaUEM, objRemessaBanc.Moeda, NumTransferencia, NumPrestacao, ValorRecMLiq);
                objRemessaBanc.Documentos.Insere(objLinha);
            }
            else
            {
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSRemessasBanc.AdicionaLinha", m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9690, "GCP"), TipoDoc, Numdoc, Serie));
            }

            // objDoc is the same instance as objRemessaBanc, not a copy.
            objDoc = objRemessaBanc;
            objPendente = null;
            objLinha = null;
            return objDoc;
        }

        

        /// <summary>
        /// Copies the identification, rates, state, account type and retentions from the pending
        /// document into a new line. Entity, module, installment, transfer number and received
        /// value come from the arguments instead. Monetary correction starts at zero.
        /// </summary>
        private CctBE100.CctBELinhaRemessaBanc SugereLinhaRemessa(CctBE100.CctBEPendente objPendente, string TipoDoc, string TipoEntidade, string Entidade, string Modulo, double CambioMoedaOrigAct, double CambioMoeda, bool MoedaDaUEM, string Moeda, int NumTransferencia = 0, int NumPrestacao = 1, double ValorRec = 0)
        {
            CctBE100.CctBELinhaRemessaBanc objLinha = null;
            CctBE100.CctBELinhaRemessaBanc objSL = null;

            objSL = new CctBE100.CctBELinhaRemessaBanc();
            objSL.Filial = objPendente.Filial;
            objSL.Tipodoc = objPendente.Tipodoc;
            objSL.Serie = objPendente.Serie;
            objSL.NumDocInt = objPendente.NumDocInt;
            objSL.NumPrestacao = NumPrestacao;
            objSL.NumDoc = objPendente.NumDoc;
            // Set again below from CambioMoedaOrigAct, which AdicionaLinha passes as this same
            // pending document's rate.
            objSL.Cambio = objPendente.Cambio;
            objSL.CambioMAlt = objPendente.CambioMAlt;
            objSL.CambioMBase = objPendente.CambioMBase;
            objSL.CorreccaoMonetaria = 0;
            objSL.NumTransferencia = NumTransferencia;
            objSL.TipoConta = objPendente.TipoConta;
            objSL.Estado = objPendente.Estado;
            objSL.TipoEntidade = TipoEntidade;
            objSL.Entidade = Entidade;
            objSL.Modulo = Modulo;
            objSL.Moeda = objPendente.Moeda;
            objSL.MoedaDaUEM = objPendente.MoedaDaUEM;
            objSL.Cambio = CambioMoedaOrigAct;
            // Each call creates a fresh GUID, so two calls for the same pending document produce
            // two distinct lines.
            objSL.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
            objSL.ValorRetencao = objPendente.ValorRetencao;
            objSL.ValorRetencaoGarantia = objPendente.ValorRetencaoGarantia;
            objSL.ValorRec = ValorRec;
            objSL.IDHistorico = objPendente.IDHistorico;

            objLinha = objSL;
            objSL = null;
            return objLinha;
        }

        /// <summary>
        /// Builds a one-based array of aggregates: index 0 is the placeholder from
        /// InitializeArray(1) and is never used. Lines match case-insensitively on state, account
        /// type, entity type and entity. A matching line adds its ValorRec and ValorDesconto to the
        /// existing aggregate. Example: entities A, B, A give [1]=A with two lines summed and
        /// [2]=B.
        /// </summary>
        private void AgrupaLinhasTipoContaEntidade(CctBE100.CctBERemessaBanc objRemessaBanc, ref TLinhaAgregada[] LinhasAgregadas)
        {
            int i = 0;
            bool Encontrou = false;
            TLinhaAgregada LinhaAgregada = TLinhaAgregada.CreateInstance();

            LinhasAgregadas = ArraysHelper.InitializeArray<TLinhaAgregada>(1);
            // Lines are read in Documentos order, so aggregate numbers follow the first time each
            // key appears.
            foreach (CctBE100.CctBELinhaRemessaBanc objLinhaRemessa in objRemessaBanc.Documentos)
            {
                Encontrou = false;
                
                // The search starts at 1 so the placeholder at index 0 is skipped. On a match,
                // break keeps i at the matched index.
                for(i = 1; i <= LinhasAgregadas.GetUpperBound(0); i++)
                {
                    LinhaAgregada = LinhasAgregadas[i];
                    if (LinhaAgregada.EstadoOrigem.ToUpper() == objLinhaRemessa.Estado.ToUpper() && LinhaAgregada.TipoContaOrigem.ToUpper() == objLinhaRemessa.TipoConta.ToUpper() && LinhaAgregada.TipoEntidadeOrigem.ToUpper() == objLinhaRemessa.TipoEntidade.ToUpper() && LinhaAgregada.EntidadeOrigem.ToUpper() == objLinhaRemessa.Entidade.ToUpper())
                    {
                        Encontrou = true;
                        break;
                    }
                }

                if (Encontrou)
                {
                    LinhaAgregada.TotalRecebido = LinhaAgregada.TotalRecebido + objLinhaRemessa.ValorRec;
                    LinhaAgregada.TotalDesconto = LinhaAgregada.TotalDesconto + objLinhaRemessa.ValorDesconto;
                }
                else
                {
                    // On no match, i is reset from the upper bound, because after the loop it is
                    // one past the end.
                    i = LinhasAgregadas.GetUpperBound(0);
                    // The new length is i + 2, which makes the upper bound i + 1. Example: with
                    // only the placeholder, the upper bound is 0 and the length becomes 2, so the
                    // new aggregate goes at index 1.
                    LinhasAgregadas = ArraysHelper.RedimPreserve<TLinhaAgregada[]>(LinhasAgregadas, new int[] { i + 2 });
                    i = i + 1;
                    LinhaAgregada.EstadoOrigem = objLinhaRemessa.Estado.ToUpper();
                    LinhaAgregada.EntidadeOrigem = objLinhaRemessa.Entidade.ToUpper();
                    LinhaAgregada.TipoContaOrigem = objLinhaRemessa.TipoConta.ToUpper();
                    LinhaAgregada.TipoEntidadeOrigem = objLinhaRemessa.TipoEntidade.ToUpper();
                    // The transfer number is the aggregate's index in the array, narrowed to
                    // short.
                    LinhaAgregada.NumTransferencia = (short)i;
                    LinhaAgregada.TipoTransferencia = DaTipoTransferencia(objLinhaRemessa, objRemessaBanc.TipoContaDestino);
                    LinhaAgregada.TotalRecebido = objLinhaRemessa.ValorRec;
                    LinhaAgregada.TotalDesconto = objLinhaRemessa.ValorDesconto;
                }

                // Writes the aggregate back at i, which is either the matched index or the new
                // last index.
                LinhasAgregadas[i] = LinhaAgregada;
            }
        }

        /// <summary>
        /// Returns an account transfer when the line's account type differs from a non-empty
        /// destination type. Otherwise it returns a state transfer, which includes a null or empty
        /// destination. This comparison is case-sensitive, unlike the grouping.
        /// </summary>
        private TipoTransferencia DaTipoTransferencia(CctBE100.CctBELinhaRemessaBanc objLinhaRemessa, string TipoContaDestino)
        {
            if (objLinhaRemessa.TipoConta != TipoContaDestino && !string.IsNullOrEmpty(TipoContaDestino))
            {
                return TipoTransferencia.tpTransfConta;
            }
            else
            {
                return TipoTransferencia.TpTransfEstado;
            }
        }
    }
}
