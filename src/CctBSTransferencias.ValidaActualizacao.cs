/*
 * Validates a current-account transfer document before it is saved, appending localized messages
 * to StrErro and returning false when any check fails. It first resolves the document type; only
 * transfer types go on to the account-type, destination, blocked-period, module and line checks,
 * with line checks handed to ValidaActualizacaoLinhas. Then, for document types that control debt
 * payments, it compares the destination entity's social-security and tax validity dates with the
 * document date. The elapsed time is reported to the performance tracker before the normal return.
 */
using System;
using CmpBE100;
using StdBE100;
using CctBE100;
using StdPlatBS100;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
using UpgradeHelpers.Helpers;

namespace CctBS100
{
	public partial class CctBSTransferencias : CctBSBaseService, ICctBS100.ICctBSTransferencias
	{
		/// <summary>
		/// StrErro is appended to and never cleared, so text the caller already put in it is kept.
		/// Most failures set RetValor to false and carry on, so one call can report several
		/// problems.
		/// </summary>
		public bool ValidaActualizacao(CctBE100.CctBEDocumentoTransf DocTransf, ref string StrErro)
		{
			bool RetValor;
			CctBETipos.CctTipoDocumento TipoDoc;
			StdBE100.StdBECampos objCampos = default(StdBE100.StdBECampos);
			System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

			stopwatch.Start();

			RetValor = true;
			// Reads the "TipoDocumento" attribute of the document's type code and converts it to
			// the enum, which decides whether the transfer checks run at all.
			TipoDoc = ReflectionHelper.GetPrimitiveValue<CctBETipos.CctTipoDocumento>(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(DocTransf.Tipodoc, "TipoDocumento"));
			if (TipoDoc == CctBETipos.CctTipoDocumento.ccTipoTransf)
			{
				// Only account types "T" and "C" are accepted; a failure here does not stop the
				// later checks.
				if (DocTransf.TipoConta != "T" && DocTransf.TipoConta != "C")
				{
					RetValor = false;
					StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9873, "GCP");
				}


				/// Verifica se existe conta de destino ou se vai manter o tipo de conta origem.
				if (!string.IsNullOrEmpty(DocTransf.TipoContaDestino) || !DocTransf.ManterTipoContaOrigem)
				{
					// This branch is reached either with a destination account type or with
					// ManterTipoContaOrigem false; in the second case an empty destination type is
					// an error.
					if (string.IsNullOrEmpty(DocTransf.TipoContaDestino))
					{
						RetValor = false;
						StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9875, "GCP") + Environment.NewLine;
					}
					else
					{
						// Because of the short-circuit, ValidaContaDestino is not called once
						// RetValor is already false, so its messages are added only when no
						// earlier check has failed.
						RetValor = RetValor && ValidaContaDestino(DocTransf.TipoEntidadeDestino, DocTransf.TipoContaDestino, ref StrErro);
					} /// Verifica se tem estado de destino
					if (string.IsNullOrEmpty(DocTransf.EstadoDestino))
					{
						RetValor = false;
						StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9876, "GCP") + Environment.NewLine;
					}
					else
					{
						// Same short-circuit as above: the destination state is only validated
						// while every earlier check has passed.
						RetValor = RetValor && ValidaEstadoDestino(DocTransf.TipoContaDestino, DocTransf.EstadoDestino, ref StrErro);
					}
				}
				/// ' Elimina as horas do documento
				DocTransf.DataDoc = new DateTime(DocTransf.DataDoc.Year, DocTransf.DataDoc.Month, DocTransf.DataDoc.Day);

				// The time was stripped from DataDoc just before, so the blocked-period test works
				// on whole days. A DataDoc not after DateTime.FromOADate(0), such as
				// default(DateTime), skips this test.
				if (Strings.Len(DocTransf.Tipodoc) > 0 && DocTransf.DataDoc > DateTime.FromOADate(0))
				{
					if (m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.PeriodoBloqueado(DocTransf.Tipodoc, DocTransf.DataDoc))
					{
						RetValor = false;
						StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9065, "GCP") + Environment.NewLine + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2826, "GCP");
						// A blocked period ends the method at once, so the module, line and debt
						// checks are skipped and no performance event is tracked.
						return RetValor;
					}
				}
				// An empty module also returns at once, with the same effect as the blocked-period
				// return.
				if (Strings.Len(DocTransf.Modulo) == 0)
				{
					RetValor = false;
					StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(13380, "GCP");
					return RetValor;
				}
				// Lines are validated only when every header check passed, which keeps line
				// messages from piling onto header errors.
				if (RetValor)
				{
					RetValor = RetValor && ValidaActualizacaoLinhas(DocTransf, (int)TipoDoc, ref StrErro);
				}
			}
			else
			{
				RetValor = false;
				// The message carries the document type code and its numeric type value, e.g. "TR;
				// 5", to show which type was rejected.
				StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9884, "GCP") + DocTransf.Tipodoc + "; " + ((int)TipoDoc).ToString() + Environment.NewLine;
			}
			/// 'Este codigo era para ser imediatamente a seguir a ValidaActualizaLinhas
			/// 'no entanto, sendo esta funcao recursiva o codigo seguinte ia sendo
			/// 'executado em cada recursao e so havia uma validacao da entidade
			/// 'e do estado de divida, independentemente do numero de linhas.
			if (m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(DocTransf.Tipodoc, "ControlaPagDivida"))
				&& Strings.Len(DocTransf.EntidadeDestino) > 0)
			{
				// This check runs whatever the outcome above, including for non-transfer types.
				// Supplier ("F") and public entity ("E") codes use their own tables; the listed
				// third-party codes use OutrosTerceiros; any other code gets no debt check.
				switch (DocTransf.TipoEntidadeDestino)
				{
					case "F":
						/// 1 - Fornecedor
						if (m_objErpBSO.PagamentosRecebimentos.Params.ControlaPagDividaFor == 2)
						{
							// Only done when the debt-control parameter equals 2; the three
							// attributes are read in one call.
							objCampos = m_objErpBSO.Base.Fornecedores.DaValorAtributos(DocTransf.EntidadeDestino, new string[]{"ControlaPagamentosDivida", 
							"DataValidadeSegSocial", "DataValidadeFinancas"});
							if (System.Convert.ToBoolean(m_objErpBSO.DSO.Plat.Utils.FBool(objCampos["ControlaPagamentosDivida"])))
							{
								// A validity date equal to the document date counts as expired.
								// Both expired gives messages 17757/17758; only tax expired gives
								// 17756/17755; only social security expired gives 17754/17755.
								// Example: document on day 10, social security valid to day 10,
								// tax to day 20 gives 17754.
								if (m_objErpBSO.DSO.Plat.Utils.FData((objCampos["DataValidadeSegSocial"].Valor), true) <= DocTransf.DataDoc
									&& m_objErpBSO.DSO.Plat.Utils.FData((objCampos["DataValidadeFinancas"].Valor), true) <= DocTransf.DataDoc)
								{
									RetValor = false;
									StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17757, ModuloGCP) + DocTransf.EntidadeDestino + 
                          m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17758, ModuloGCP) + Environment.NewLine;
								}
								else
								{
									if (m_objErpBSO.DSO.Plat.Utils.FData((objCampos["DataValidadeFinancas"].Valor), true) <= DocTransf.DataDoc)
									{
										RetValor = false;
										StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17756, ModuloGCP) + DocTransf.EntidadeDestino + 
                                m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17755, ModuloGCP) + Environment.NewLine;
									}
									else
									{
										if (m_objErpBSO.DSO.Plat.Utils.FData((objCampos["DataValidadeSegSocial"].Valor), true) <= DocTransf.DataDoc)
										{
											RetValor = false;
											StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17754, ModuloGCP) + DocTransf.EntidadeDestino + 
                                 m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17755, ModuloGCP) + Environment.NewLine;
										}
									}
								}
							}
						}
						break;
					case "E":
						/// 2 - Entidade Pública
						if (m_objErpBSO.PagamentosRecebimentos.Params.ControlaPagDividaFor == 2)
						{
							// Same three-way date test as the supplier case, read from the public
							// entities table.
							objCampos = m_objErpBSO.Base.EntidadesPublicas.DaValorAtributos(DocTransf.EntidadeDestino, new string[]{"ControlaPagamentosDivida", 
							"DataValidadeSegSocial", "DataValidadeFinancas"});
							if (System.Convert.ToBoolean(m_objErpBSO.DSO.Plat.Utils.FBool(objCampos["ControlaPagamentosDivida"])))
							{
								if (m_objErpBSO.DSO.Plat.Utils.FData((objCampos["DataValidadeSegSocial"].Valor), true) <= DocTransf.DataDoc
									&& m_objErpBSO.DSO.Plat.Utils.FData((objCampos["DataValidadeFinancas"].Valor), true) <= DocTransf.DataDoc)
								{
									RetValor = false;
									StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17757, ModuloGCP) + DocTransf.EntidadeDestino + 
                          m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17758, ModuloGCP) + Environment.NewLine;
								}
								else
								{
									if (m_objErpBSO.DSO.Plat.Utils.FData((objCampos["DataValidadeFinancas"].Valor), true) <= DocTransf.DataDoc)
									{
										RetValor = false;
										StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17756, ModuloGCP) + DocTransf.EntidadeDestino + 
                                m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17755, ModuloGCP) + Environment.NewLine;
									}
									else
									{
										if (m_objErpBSO.DSO.Plat.Utils.FData((objCampos["DataValidadeSegSocial"].Valor), true) <= DocTransf.DataDoc)
										{
											RetValor = false;
											StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17754, ModuloGCP) + DocTransf.EntidadeDestino + 
                                 m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17755, ModuloGCP) + Environment.NewLine;
										}
									}
								}
							}
						}
						break;
					case "L":
					case "T":
					case "I":
					/// 4 - Imobilizados
					case "G":
					/// 9 - Entidade Custo Generica
					case "R":
						
						/// 11 - Recursos
					case "A":
						/// 12 - Activos
						/// Outros Terceiros
						if (m_objErpBSO.PagamentosRecebimentos.Params.ControlaPagDividaFor == 2)
						{
							// The entity type is passed along with the code, so the lookup is made
							// for that type of third party.
							objCampos = m_objErpBSO.Base.OutrosTerceiros.DaValorAtributos(DocTransf.EntidadeDestino, DocTransf.TipoEntidadeDestino, new string[]{"ControlaPagamentosDivida", 
							"DataValidadeSegSocial", "DataValidadeFinancas"});
							if (System.Convert.ToBoolean(m_objErpBSO.DSO.Plat.Utils.FBool(objCampos["ControlaPagamentosDivida"])))
							{
								if (m_objErpBSO.DSO.Plat.Utils.FData((objCampos["DataValidadeSegSocial"].Valor), true) <= DocTransf.DataDoc
									&& m_objErpBSO.DSO.Plat.Utils.FData((objCampos["DataValidadeFinancas"].Valor), true) <= DocTransf.DataDoc)
								{
									RetValor = false;
									StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17757, ModuloGCP) + DocTransf.EntidadeDestino + 
                          m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17758, ModuloGCP) + Environment.NewLine;
								}
								else
								{
									if (m_objErpBSO.DSO.Plat.Utils.FData((objCampos["DataValidadeFinancas"].Valor), true) <= DocTransf.DataDoc)
									{
										RetValor = false;
										StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17756, ModuloGCP) + DocTransf.EntidadeDestino + 
                                m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17755, ModuloGCP) + Environment.NewLine;
									}
									else
									{
										if (m_objErpBSO.DSO.Plat.Utils.FData((objCampos["DataValidadeSegSocial"].Valor), true) <= DocTransf.DataDoc)
										{
											RetValor = false;
											StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17754, ModuloGCP) + DocTransf.EntidadeDestino + 
                                 m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17755, ModuloGCP) + Environment.NewLine;
										}
									}
								}
							}
						}
						break;
				}
				// Drops the reference to the attribute collection once the switch is done.
				objCampos = null;
			}

			stopwatch.Stop();
			// Reports the elapsed milliseconds under a fixed label, together with the document,
			// only on this path.
			m_objErpBSO.Base.FuncoesGlobais.TrackEventPerformance("CCT", "5.1 - BSTransferencias.ValidaActualizacao", stopwatch.ElapsedMilliseconds, DocTransf);

			// True only if every check that ran passed.
			return RetValor;
		}
	}
}
