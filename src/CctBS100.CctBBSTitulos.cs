/*
 * Saves, validates, fills and removes current-account bills, writing a history record with each
 * bill, keeping entity credit totals and series counters in step, and deleting linked treasury and
 * accounting documents on removal. Reads and single-attribute writes are forwarded to the data
 * layer under m_objErpBSO.DSO.PagamentosRecebimentos.Titulos. Each write runs in a transaction
 * inside a loop that rolls back, then retries when VerificaErroLock reports a lock error and
 * rethrows otherwise. Validation gathers every message into one string, which the save and removal
 * paths throw as ExpectedException 3000. ValidaActualizacao loads the shared ClsTabCCT that
 * Actualiza then reads for credit-limit warnings.
 */
using System;
using System.Collections.Generic;

using UpgradeHelpers.Helpers;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

using FuncoesComuns100;
using CctBE100;
using ErpBS100;
using StdPlatBS100;
using StdBE100;
using ICctBS100;
using TesBE100;
using CmpBE100;
using TTEBE100;
using BasBE100;
using Primavera.Platform.Exceptions;
using ICctDS100;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;
using UpgradeHelpers.DB;

namespace CctBS100
{
	/// <summary>
	/// Instances are created only inside this assembly, through the internal constructor, and every
	/// member dereferences m_objErpBSO, so the ErpBSO setter has to be assigned before any call.
	/// </summary>
	public class CctBSTitulos : CctBSBaseService, ICctBSTitulos
	{
		
		/// <summary>
		/// The finalizer only drops the two references this instance holds; it releases nothing
		/// else.
		/// </summary>
		~CctBSTitulos()
		{
			m_objErpBSO = null;
			ClsTabCCT = null;
		}

		public string ExtensibilityController = "CctBSTitulos";

		/// <summary>
		/// Document-type record for the bill being saved. ValidaActualizacao loads it from the
		/// bill's Tipodoc, and Actualiza later passes it to DevolveAvisos, so the warning step
		/// depends on validation having run first in the same save. When the document type is not
		/// found it is null, and validation fails before any warning is built.
		/// </summary>
		private CctBE100.CctBETabCCorrentes ClsTabCCT = null;

		private ErpBS100.ErpBusiness m_objErpBSO = null;
		/// <summary>
		/// Write-only hook for the shared ERP object; every transaction, lookup, extensibility
		/// event and data-layer call in this class goes through the value set here.
		/// </summary>
		internal ErpBS100.ErpBusiness ErpBSO
		{
			set
			{
				m_objErpBSO = value;
			}
		}

		#region DaValorAtributoLock
		/// <summary>
		/// Devolve o valor de atributo na tabela Titulos na versão na DSO, com lock.
		/// </summary>
		public object DaValorAtributoLock(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, string Atributo)
		{
			// Forwards all eight keys and the attribute name unchanged to the data layer, which
			// performs the locked read; this class adds no transaction or retry around it.
			return m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.DaValorAtributoLock(Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, NumTransferencia, Atributo);
		}
		#endregion DaValorAtributoLock

		#region DaValorAtributosLock
		/// <summary>
		/// Devolve o valor dos atributos requeridos na tabela Titulos na versão na DSO, com lock.
		/// </summary>
		public StdBE100.StdBECampos DaValorAtributosLock(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, params string[] Atributos)
		{
			// Same forwarding as DaValorAtributoLock but for several attribute names given as
			// params; the array is passed through unchanged and the values come back together in
			// one StdBECampos.
			return m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.DaValorAtributosLock(Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, NumTransferencia, Atributos);
		}
		#endregion DaValorAtributosLock

        public bool Existe(string Filial, string TipoDoc, string strSerie, int NumDocInt, string TipoEntidade)
        {
            // Existence is answered entirely by the data layer from branch, type, series, internal
            // number and entity type; unlike NumInterno, no entity code takes part.
            return m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.Existe(Filial, TipoDoc, strSerie, NumDocInt, TipoEntidade);
        }

        public CctBE100.CctBETitulo Edita(string Filial, string TipoDoc, string strSerie, int NumDocInt, string TipoEntidade)
		{
            // AntesDeEditar and DepoisDeEditar both receive the same five keys around the load.
            // Remove and RemoveTituloGerado reload the bill through this method, so both events
            // also fire during a removal, and those callers treat a null result as a missing bill.
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeEditar", new object[] { Filial, TipoDoc, strSerie, NumDocInt, TipoEntidade});
            CctBE100.CctBETitulo edita = m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.Edita(Filial, TipoDoc, strSerie, NumDocInt, TipoEntidade);
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeEditar", new object[] { Filial, TipoDoc, strSerie, NumDocInt, TipoEntidade});
			return edita;
		}

        /// <summary>
        /// Saves a new or edited bill in one transaction, in this order: extension hook,
        /// transaction, locks, default launch type, numbering or deletion of the stored bill,
        /// validation, sign adjustment, warnings, history record, bill row, credit totals, series
        /// counter, project state, commit and a second hook. On return strAvisos holds extension
        /// text plus credit-limit warnings.
        /// </summary>
        public void Actualiza(CctBE100.CctBETitulo ClsTitulo, ref string strAvisos)
        {
            string StrErro = "";
            bool DeclarouTrans = false;
            CctBE100.CctBEHistorico clsHist = null;
            int Sinal = 0;
            // EmModoEdicao is the mode the bill is written in, while MantemEmModoEdicao keeps the
            // caller's value so it can be put back on ClsTitulo after commit or in the catch
            // block.
            bool EmModoEdicao = false;
            bool bGereLimiteCredito = false;
            bool MantemEmModoEdicao = false;
            // Each pass runs the whole save; a lock error in the catch block sends control back
            // here for a fresh attempt, and the break after the try ends the loop on success.
            while (true)
            {
                try
                {
                    using (ExtensibilityService.ExtensibilityResult extResult = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", new object[] { ClsTitulo, strAvisos }))
                    {
                        if (extResult.IsSuccess())
                        {
                            // On success the hook's result replaces strAvisos outright rather than
                            // adding to it; with a null result the ?. operator leaves strAvisos
                            // null.
                            strAvisos = ((dynamic)extResult.Result)?.strAvisos;
                        }
                    }

                    m_objErpBSO.IniciaTransaccao();

                    // Raised right after the transaction starts, so the catch block rolls back
                    // only a transaction this call actually opened.
                    DeclarouTrans = true;

                    // Data-layer logging is off while an edited bill is saved and on for a new
                    // one; it is set back to on after commit.
                    m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.LogActivo = !ClsTitulo.EmModoEdicao;

                    // The entity and, for a new bill, the SeriesCCT row are locked inside the
                    // transaction before any number is drawn below, so the series counter is read
                    // while its row is held.
                    BloqueiaRegistosDocumentoTit(ClsTitulo);

                    MantemEmModoEdicao = ClsTitulo.EmModoEdicao;
                    EmModoEdicao = ClsTitulo.EmModoEdicao;

                    if (Strings.Len(ClsTitulo.TipoLancamento) == 0)
                    {
                        // An empty launch type is taken from the series attribute TipoLancamento,
                        // looked up with the bill's own Modulo rather than the fixed "M" used for
                        // numbering.
                        ClsTitulo.TipoLancamento = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Series.DaValorAtributo(ClsTitulo.Modulo, ClsTitulo.Tipodoc, ClsTitulo.Serie, "TipoLancamento"));
                    }

                    if (!ClsTitulo.EmModoEdicao)
                    {
                        // Only new bills are numbered here, and only when the "M" series has
                        // NumeracaoAutomatica set; otherwise the caller's NumDocInt is kept. If
                        // ProximoNumero returns 42, NumDocInt becomes 42, and an empty NumDoc
                        // later becomes "42".
                        if (m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.Base.Series.DaValorAtributo("M", ClsTitulo.Tipodoc, ClsTitulo.Serie, "NumeracaoAutomatica")))
                        {
                            ClsTitulo.NumDocInt = m_objErpBSO.Base.Series.ProximoNumero("M", ClsTitulo.Tipodoc, ClsTitulo.Serie, true);
                        }
                    }
                    else
                    {
                        // An edit is saved by deleting the stored bill through this class's own
                        // Remove, which runs ValidaRemocao, the removal events, the credit-total
                        // adjustment and deletion of linked treasury and accounting documents,
                        // then writing it again. Only the local flag drops to false here;
                        // ClsTitulo keeps the caller's value during validation.
                        m_objErpBSO.PagamentosRecebimentos.Titulos.Remove(ClsTitulo.Filial, ClsTitulo.Tipodoc, ClsTitulo.Serie, ClsTitulo.NumDocInt, ClsTitulo.TipoEntidade, ClsTitulo.Entidade);
                        EmModoEdicao = false;
                    }

                    // Validation sees ClsTitulo.EmModoEdicao as the caller set it, so an edited
                    // bill skips the duplicate-history check, and its NumInterno check runs after
                    // the stored row has already been deleted.
                    if (ValidaActualizacao(ClsTitulo, ref StrErro))
                    {

                        // From here on the bill is written with the flag false in both cases,
                        // since any stored version was deleted above.
                        ClsTitulo.EmModoEdicao = EmModoEdicao;

                        if (Strings.Len(ClsTitulo.Filial) == 0)
                        {
                            // An empty branch defaults to the current branch; an empty NumDoc then
                            // takes the text of NumDocInt.
                            ClsTitulo.Filial = m_objErpBSO.Base.Filiais.CodigoFilial;
                        }

                        if (Strings.Len(ClsTitulo.NumDoc) == 0)
                        {
                            ClsTitulo.NumDoc = ClsTitulo.NumDocInt.ToString();
                        }

                        // Debit-nature document types with no settlement type are stored with
                        // negated amounts. For example, ValorTotal 100 on a "D" type becomes -100,
                        // and ValorPendente and TotalIva flip the same way. Other types keep their
                        // sign, and so does a loaded bill, which already holds its stored amounts.
                        Sinal = 1;
                        if (!MantemEmModoEdicao && (Strings.Len(ClsTitulo.TipoDocLiq)) == 0 && m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.DaNaturezaDoc(ClsTitulo.Tipodoc) == "D")
                        {
                            Sinal = -1;
                        }
                        ClsTitulo.ValorTotal = Sinal * ClsTitulo.ValorTotal;
                        ClsTitulo.ValorPendente = Sinal * ClsTitulo.ValorPendente;
                        ClsTitulo.TotalIva = Sinal * ClsTitulo.TotalIva;

                        if (Strings.Len(strAvisos) > 0)
                        {
                            // Credit-limit warnings from DevolveAvisos go on a new line after any
                            // text already in strAvisos, or become its whole value when it is
                            // empty. DevolveAvisos reads ClsTabCCT as loaded by the validation
                            // call.
                            strAvisos = strAvisos + Environment.NewLine + DevolveAvisos(ClsTitulo, ClsTabCCT);
                        }
                        else
                        {
                            strAvisos = DevolveAvisos(ClsTitulo, ClsTabCCT);
                        }

                        clsHist = new CctBE100.CctBEHistorico();
                        // The history record is written first and the bill takes the ID that
                        // record holds afterwards, so the bill row and its history row share one
                        // ID. PreencheHistorico copies the amounts after the sign adjustment, so
                        // both rows hold the same signed values.
                        PreencheHistorico(clsHist, ClsTitulo);
                        m_objErpBSO.PagamentosRecebimentos.Historico.Actualiza(clsHist, "");
                        ClsTitulo.ID = clsHist.ID;
                        clsHist = null;

                        m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.Actualiza(ClsTitulo);



                        // When document type, account type and state manage a credit limit, the
                        // entity's debit total moves by the signed ValorTotal: added for "C" and
                        // "D", subtracted for "F", "R" and "O", untouched for other types. A new
                        // debit-nature bill of 100 for a customer is stored as -100, lowering the
                        // customer's total by 100.
                        bGereLimiteCredito = FuncoesComunsBS.Documentos.daGereLimiteCredito("M", ClsTitulo.Tipodoc, ClsTitulo.TipoConta, ClsTitulo.Estado);

                        if (bGereLimiteCredito)
                        {
                            switch (ClsTitulo.TipoEntidade)
                            {
                                case "C":
                                    m_objErpBSO.Base.Clientes.ActualizaTotalDebito(ClsTitulo.ValorTotal, ClsTitulo.Entidade, ClsTitulo.Cambio, ClsTitulo.CambioMBase, ClsTitulo.CambioMAlt, false, false, "", 0, 0, 0, 0);
                                    break;
                                case "F":
                                    m_objErpBSO.Base.Fornecedores.ActualizaTotalDebito(-1 * ClsTitulo.ValorTotal, ClsTitulo.Entidade, ClsTitulo.Cambio, ClsTitulo.CambioMBase, ClsTitulo.CambioMAlt, false, false, "", 0, 0, 0, 0);
                                    break;
                                case "D":
                                    m_objErpBSO.Base.OutrosTerceiros.ActualizaTotalDebito(ClsTitulo.ValorTotal, ClsTitulo.Entidade, ClsTitulo.Cambio, ClsTitulo.CambioMBase, ClsTitulo.CambioMAlt, false, false, "", 0, 0, 0, 0);
                                    break;
                                case "R":
                                case "O":
                                    m_objErpBSO.Base.OutrosTerceiros.ActualizaTotalDebito(-1 * ClsTitulo.ValorTotal, ClsTitulo.Entidade, ClsTitulo.Cambio, ClsTitulo.CambioMBase, ClsTitulo.CambioMAlt, false, false, "", 0, 0, 0, 0);
                                    break;
                            }
                        }

                        // The series counter advances only for new bills of the current branch;
                        // edits and bills of other branches leave it as it is.
                        if (!MantemEmModoEdicao && ClsTitulo.Filial == m_objErpBSO.Base.Filiais.CodigoFilial)
                        {
                            m_objErpBSO.Base.Series.ActualizaNumerador("M", ClsTitulo.Tipodoc, ClsTitulo.Serie, ClsTitulo.NumDocInt, ClsTitulo.DataDoc);
                        }

                        // By now ClsTitulo.EmModoEdicao is false for both new and edited bills, so
                        // with the projects licence on, TransitaEstadoId is called for any bill
                        // carrying an IDObra.
                        if (m_objErpBSO.Projectos.Licenca.Projectos.Base == true)
                        {
                            if (Strings.Len(ClsTitulo.IDObra) > 0 && !ClsTitulo.EmModoEdicao)
                            {
                                m_objErpBSO.Projectos.Projectos.TransitaEstadoId(ClsTitulo.IDObra, "M", ClsTitulo.Tipodoc, ClsTitulo.Serie, m_objErpBSO.DSO.Plat.Utils.FStr(ClsTitulo.NumDoc));
                            }
                        }
                    }
                    else
                    {
                        // Validation failure raises ExpectedException 3000 carrying every
                        // collected message; the catch block rolls back and rethrows it unless
                        // VerificaErroLock reports a lock error.
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSTitulos.Actualiza", StrErro);
                    }
                    m_objErpBSO.TerminaTransaccao();
                    DeclarouTrans = false;

                    // After commit the caller's edit flag and the log switch are restored before
                    // DepoisDeGravar runs; that hook can again replace strAvisos through its
                    // result, as the first one does.
                    ClsTitulo.EmModoEdicao = MantemEmModoEdicao;
                    m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.LogActivo = true;
                    using (ExtensibilityService.ExtensibilityResult extResult = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", new object[] { ClsTitulo, strAvisos }))
                    {
                        if (extResult.IsSuccess())
                        {
                            strAvisos = ((dynamic)extResult.Result)?.strAvisos;
                        }
                    }

                }
                catch
                {
                    // On failure the caller's edit flag is put back and a transaction opened by
                    // this call is rolled back. A lock error repeats the whole save, including
                    // AntesDeGravar; anything else propagates unchanged.
                    clsHist = null;
                    ClsTitulo.EmModoEdicao = MantemEmModoEdicao;
                    if (DeclarouTrans)
                    {
                        m_objErpBSO.DesfazTransaccao();
                    }
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                    else
                    {
                        continue;
                    }
                }
                break;
            }
        }
        /// <summary>
        /// Overload for callers that do not need the warnings: it starts from an empty string and
        /// discards whatever text the save returns.
        /// </summary>
        public void Actualiza(CctBE100.CctBETitulo ClsTitulo)
        {
            string strAvisos = "";
            Actualiza(ClsTitulo, ref strAvisos);
        }

        /// <summary>
        /// Builds warnings only for module "M" bills whose type, account type and state manage a
        /// credit limit, calling ValidaLimiteCredito in warn mode; every other bill yields an empty
        /// string. The boolean result of that call is not used, only its text.
        /// </summary>
        private string DevolveAvisos(CctBE100.CctBETitulo objTitulo, CctBE100.CctBETabCCorrentes objTabCCT)
        {
            string strAvisos = "";
            if (objTitulo.Modulo == "M")
            {
                if (FuncoesComunsBS.Documentos.daGereLimiteCredito("M", objTitulo.Tipodoc, objTitulo.TipoConta, objTitulo.Estado))
                {
                    FuncoesComunsBS.Documentos.ValidaLimiteCredito("M", objTabCCT, objTitulo, ConstantesPrimavera100.LimitesCredito.Operacao_Avisar, ref strAvisos);
                }
            }

            return strAvisos;
        }
        /// <summary>
        /// Blocking counterpart of DevolveAvisos: module "M" bills under credit-limit management
        /// must pass ValidaLimiteCredito in block mode, which may add to StrErro; every other bill
        /// passes with true.
        /// </summary>
        private bool ValidaLimiteCreditoCC(CctBE100.CctBETitulo objTitulo, CctBE100.CctBETabCCorrentes ObjTabDoc, ref string StrErro)
        {
            if (objTitulo.Modulo == "M")
            {
                if (FuncoesComunsBS.Documentos.daGereLimiteCredito("M", objTitulo.Tipodoc, objTitulo.TipoConta, objTitulo.Estado))
                {
                    return FuncoesComunsBS.Documentos.ValidaLimiteCredito(objTitulo.Modulo, ObjTabDoc, objTitulo, ConstantesPrimavera100.LimitesCredito.Operacao_Bloquear, ref StrErro);
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Runs the checks and appends one localized line per problem to StrErro instead of
        /// stopping at the first, returning false if any failed. A missing document type and a
        /// blocked period return at once. Besides validating, the call sets the shared projects
        /// helper to module "M", loads ClsTabCCT and may clear WBSItem on the bill.
        /// </summary>
        public bool ValidaActualizacao(CctBE100.CctBETitulo ClsTitulo, ref string StrErro)
        {
            bool validaActualizacao = false;
            string StrNomeEnt = "";
            string strErrosDatas = "";
            FuncoesComuns100.clsBSProjectos objFCProjectos = null;

            objFCProjectos = FuncoesComunsBS.Instancia_Projectos;
            objFCProjectos.Modulo = "M";

            validaActualizacao = true;

            // Only new bills are checked for an existing history record with the same branch,
            // module, type, series, number and instalment.
            if (!ClsTitulo.EmModoEdicao)
            {
                if (m_objErpBSO.PagamentosRecebimentos.Historico.Existe(ClsTitulo.Filial, ClsTitulo.Modulo, ClsTitulo.Tipodoc, ClsTitulo.Serie, ClsTitulo.NumDocInt, ClsTitulo.NumPrestacao, 0))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9688, "GCP"), new object[] { ClsTitulo.Tipodoc, ClsTitulo.NumDocInt, ClsTitulo.Serie }) + Environment.NewLine;
                }
            }

            // Without this record none of the entity permission checks below could run, so the
            // method returns here with only this message added to what came before.
            ClsTabCCT = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.Edita(ClsTitulo.Tipodoc);
            if (ClsTabCCT == null)
            {
                validaActualizacao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9689, "GCP"), new string[] { ClsTitulo.Tipodoc }) + Environment.NewLine;
                return validaActualizacao;
            }

            // An account type is required. When a state is also set and that account type and
            // state carry Responsabilidade, a bank account becomes required as well.
            if (Strings.Len(ClsTitulo.TipoConta) == 0)
            {
                validaActualizacao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9691, "GCP") + Environment.NewLine;
            }
            else if (Strings.Len(ClsTitulo.Estado) > 0)
            {
                if (m_objErpBSO.PagamentosRecebimentos.TiposConta.EditaTipoContaEstado(ClsTitulo.TipoConta, ClsTitulo.Estado).Responsabilidade == true)
                {
                    if (Strings.Len(ClsTitulo.ContaBancaria) == 0)
                    {
                        validaActualizacao = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9692, "GCP"), new string[] { ClsTitulo.TipoConta, ClsTitulo.Estado }) + Environment.NewLine;
                    }
                }
            }

            // The series must exist for module "M", whatever the bill's own Modulo is.
            if (!m_objErpBSO.Base.Series.Existe("M", ClsTitulo.Tipodoc, ClsTitulo.Serie))
            {
                validaActualizacao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9693, "GCP") + Environment.NewLine;
            }

            if (Strings.Len(ClsTitulo.Modulo) == 0)
            {
                validaActualizacao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9694, "GCP") + Environment.NewLine;
            }
            else
            {
                // Modulo must be exactly "M", "C", "V" or "S"; the comparison is case-sensitive,
                // so "m" fails.
                if (!ClsTitulo.Modulo.Equals("M") && !ClsTitulo.Modulo.Equals("C") && !ClsTitulo.Modulo.Equals("V") && !ClsTitulo.Modulo.Equals("S"))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9695, "GCP") + Environment.NewLine;
                }
            }

            // Any result other than -1 means a bill with the same branch, type, series, number,
            // entity type and entity is already stored, and counts as a duplicate.
            if (NumInterno(ClsTitulo.Filial, ClsTitulo.Tipodoc, ClsTitulo.Serie, ClsTitulo.NumDocInt, ClsTitulo.TipoEntidade, ClsTitulo.Entidade) != -1)
            {
                validaActualizacao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9696, "GCP"), new string[] { ClsTitulo.Tipodoc, ClsTitulo.NumDoc, ClsTitulo.Serie, ClsTitulo.Entidade }) + Environment.NewLine;
            }

            if (ClsTitulo.Modulo == "M")
            {
                // The single & evaluates both sides, so for module "M" the date rules always run
                // and their messages from strErrosDatas are appended even when earlier checks
                // failed.
                validaActualizacao = FuncoesComunsBS.Documentos.ValidaDatasDocumentos(ClsTitulo.Modulo, ClsTitulo.Filial, ClsTitulo.Tipodoc, ClsTitulo.Serie, ClsTitulo.NumDocInt, ClsTitulo.DataDoc, ClsTitulo.EmModoEdicao, ref strErrosDatas) & validaActualizacao;
                StrErro = StrErro + strErrosDatas;
            }

            // The && means the blocking credit-limit check, and any message it adds, only happens
            // when every earlier check passed.
            validaActualizacao = validaActualizacao && ValidaLimiteCreditoCC(ClsTitulo, ClsTabCCT, ref StrErro);

            // FromOADate(0) is the OLE Automation zero date, 30 December 1899, used here as an
            // unset date. Both dates must be set, and the due date may equal but not precede the
            // document date: DataDoc 10 March with DataVenc 9 March fails.
            if (ClsTitulo.DataDoc == DateTime.FromOADate(0) || ClsTitulo.DataVenc == DateTime.FromOADate(0))
            {
                validaActualizacao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9697, "GCP") + Environment.NewLine;
            }
            else
            {
                if (ClsTitulo.DataVenc < ClsTitulo.DataDoc)
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9698, "GCP") + Environment.NewLine;
                }
            }

            // A document date inside a blocked period for the document type stops validation at
            // once with two joined messages; all checks after this one are skipped.
            if ((Strings.Len(ClsTitulo.Tipodoc) > 0) && (ClsTitulo.DataDoc > DateTime.FromOADate(0)))
            {
                if (m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.PeriodoBloqueado(ClsTitulo.Tipodoc, ClsTitulo.DataDoc))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9065, "GCP") + Environment.NewLine + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2826, "GCP");
                    return validaActualizacao;
                }
            }

            // Only zero is rejected; the sign is not checked here, and Actualiza negates the
            // amounts after validation for debit-nature types.
            if (ClsTitulo.ValorTotal == 0)
            {
                validaActualizacao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9705, "GCP") + Environment.NewLine;
            }

            // Each entity type has its own rules: "C" and "F" must exist as customer or supplier,
            // "R", "D" and "I" as third parties, and each needs its permission flag on the
            // document-type record. Type "B" checks the bill's ContaBancaria rather than its
            // Entidade. Any other type must pass ValidaTipoEntidade and have a non-empty code.
            StrNomeEnt = FuncoesComunsBS.Entidades.DaNomeTipoEntidade(ClsTitulo.TipoEntidade);
            string andValue = ClsTitulo.TipoEntidade;
            if (andValue == "C")
            {
                if (Strings.Len(ClsTitulo.Entidade) == 0)
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9707, "GCP") + Environment.NewLine;
                }
                else if (!m_objErpBSO.Base.Clientes.Existe(ClsTitulo.Entidade))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(4750, "GCP"), new string[] { ClsTitulo.Entidade }) + Environment.NewLine;
                }
                if (!ClsTabCCT.Clientes)
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9713, "GCP") + Environment.NewLine;
                }
            }
            else if (andValue == "F")
            {
                if (Strings.Len(ClsTitulo.Entidade) == 0)
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9715, "GCP") + Environment.NewLine;
                }
                else if (!m_objErpBSO.Base.Fornecedores.Existe(ClsTitulo.Entidade))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(4701, "GCP"), new string[] { ClsTitulo.Entidade }) + Environment.NewLine;
                }
                if (!ClsTabCCT.Fornecedores)
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9721, "GCP") + Environment.NewLine;
                }
            }
            else if (andValue == "R" || andValue == "D")
            {
                if (Strings.Len(ClsTitulo.Entidade) == 0)
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9723, "GCP") + Environment.NewLine;
                }
                else if (!m_objErpBSO.Base.OutrosTerceiros.Existe(ClsTitulo.Entidade, ""))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9726, "GCP"), new string[] { ClsTitulo.Entidade }) + Environment.NewLine;
                }
                // Both types share the third-party lookup, but "D" needs OutrosDevedores and "R"
                // needs OutrosCredores on the document type.
                if (ClsTitulo.TipoEntidade == "D")
                {
                    if (!ClsTabCCT.OutrosDevedores)
                    {
                        validaActualizacao = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9728, "GCP") + Environment.NewLine;
                    }
                }
                else if (ClsTitulo.TipoEntidade == "R")
                {
                    if (!ClsTabCCT.OutrosCredores)
                    {
                        validaActualizacao = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9729, "GCP") + Environment.NewLine;
                    }
                }
            }
            else if (andValue == "B")
            {
                if (Strings.Len(ClsTitulo.Entidade) == 0)
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9730, "GCP") + Environment.NewLine;
                }
                else if (!m_objErpBSO.Tesouraria.ContasBancarias.Existe(ClsTitulo.ContaBancaria))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9732, "GCP"), new string[] { ClsTitulo.ContaBancaria }) + Environment.NewLine;
                }
                if (!ClsTabCCT.Bancos)
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9733, "GCP") + Environment.NewLine;
                }
            }
            else if (andValue == "I")
            {
                if (Strings.Len(ClsTitulo.Entidade) == 0)
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9737, "GCP"), new string[] { StrNomeEnt }) + Environment.NewLine;
                }
                else if (!m_objErpBSO.Base.OutrosTerceiros.Existe(ClsTitulo.Entidade, ""))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9749, "GCP"), new string[] { StrNomeEnt + ClsTitulo.Entidade }) + Environment.NewLine;
                }
                if (!ClsTabCCT.FornecedoresImobilizado)
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9806, "GCP"), new string[] { StrNomeEnt }) + Environment.NewLine;
                }
            }
            else
            {
                if (!FuncoesComunsBS.Entidades.ValidaTipoEntidade(ClsTitulo.TipoEntidade, true))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9807, "GCP") + Environment.NewLine;
                }
                if (Strings.Len(ClsTitulo.Entidade) == 0)
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9051, "GCP") + Environment.NewLine;
                }
            }

            // A currency is required and must exist, and then its exchange rate must be above
            // zero, so a rate of 0 or -1 fails.
            if (Strings.Len(ClsTitulo.Moeda) != 0)
            {
                if (!m_objErpBSO.Base.Moedas.Existe(ClsTitulo.Moeda))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(3615, "GCP"), new string[] { ClsTitulo.Moeda }) + Environment.NewLine;
                }
                else
                {
                    if (ClsTitulo.Cambio <= 0)
                    {
                        validaActualizacao = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9811, "GCP"), new object[] { ClsTitulo.Cambio }) + Environment.NewLine;
                    }
                }
            }
            else
            {
                validaActualizacao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9057, "GCP") + Environment.NewLine;
            }

            // Payment mode, payment terms, salesperson and VAT code are optional, but each one
            // given must exist in its own table.
            if (Strings.Len(ClsTitulo.ModoPag) != 0)
            {
                if (!m_objErpBSO.Tesouraria.TabBancos.Existe(ClsTitulo.ModoPag))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9812, "GCP"), new string[] { ClsTitulo.ModoPag }) + Environment.NewLine;
                }
            }

            if (Strings.Len(ClsTitulo.CondPag) != 0)
            {
                if (!m_objErpBSO.Base.CondsPagamento.Existe(ClsTitulo.CondPag))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(6938, "GCP"), new string[] { ClsTitulo.CondPag }) + Environment.NewLine;
                }
            }

            if (Strings.Len(ClsTitulo.Vendedor) != 0)
            {
                if (!m_objErpBSO.Vendas.Vendedores.Existe(ClsTitulo.Vendedor))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(6940, "GCP"), new string[] { ClsTitulo.Vendedor }) + Environment.NewLine;
                }
            }

            if (Strings.Len(ClsTitulo.CodIva) != 0)
            {
                if (!m_objErpBSO.Base.Iva.Existe(ClsTitulo.CodIva))
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9814, "GCP"), new string[] { ClsTitulo.CodIva }) + Environment.NewLine;
                }
            }
            // Account types whose TipoConta attribute is "T" require a bank account regardless of
            // the Responsabilidade check earlier.
            if (m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(ClsTitulo.TipoConta, "TipoConta")) == "T")
            {
                if (Strings.Len(ClsTitulo.ContaBancaria) == 0)
                {
                    validaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(13104, "GCP") + Environment.NewLine;
                }
            }

            // COPValidaObraID runs only when all earlier checks passed; the helper's ErroValidacao
            // text is appended after the call.
            validaActualizacao = validaActualizacao && objFCProjectos.COPValidaObraID(ClsTitulo.IDObra, ClsTitulo.DataDoc, false);
            StrErro = StrErro + objFCProjectos.ErroValidacao;

            // With a project, the WBS item is checked against it at the current time when nothing
            // has failed so far; without one, WBSItem is cleared on the bill itself, a change that
            // stays even when validation fails.
            if (Strings.Len(ClsTitulo.IDObra) != 0)
            {
                validaActualizacao = validaActualizacao && objFCProjectos.Valida_WBS(ClsTitulo.IDObra, ClsTitulo.WBSItem, DateTime.Now, ref strErrosDatas, false, false, true);
                StrErro = StrErro + strErrosDatas;
            }
            else
            {
                ClsTitulo.WBSItem = "";
            }

            objFCProjectos = null;

            return validaActualizacao;
        }

        /// <summary>
        /// Deletes a bill and what hangs off it in one transaction: locks the entity and series,
        /// validates, reloads the bill, removes the linked treasury document and accounting entry,
        /// deletes the bill and its history row, adjusts the credit total and registers the
        /// removal. AntesDeAnular fires before the transaction and DepoisDeAnular after commit.
        /// </summary>
        public void Remove(string Filial, string TipoDoc, string strSerie, int NumDocInt, string TipoEntidade, string Entidade)
        {
            string StrErro = "";
            bool Trans = false;
            CctBE100.CctBETitulo clsdoc = null;
            string strsql = "";
            while (true)
            {
                try
                {
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnular", new object[] { Filial, TipoDoc, strSerie, NumDocInt, TipoEntidade, Entidade});

                    m_objErpBSO.IniciaTransaccao();
                    Trans = true;

                    // BloqueiaEntidadeSQL yields the entity locking statement, or empty text when
                    // there is none; a non-empty statement runs as its own command enlisted in the
                    // current transaction.
                    strsql = FuncoesComunsBS.Entidades.BloqueiaEntidadeSQL(TipoEntidade, Entidade);
                    if (Strings.Len(strsql) != 0)
                    {

                        System.Data.Common.DbCommand cm = null;

                        cm = m_objErpBSO.DSO.BDAPL.CreateCommand();
                        UpgradeHelpers.DB.DbConnectionHelper.ResetCommandTimeOut(cm);
                        cm.CommandText = strsql;
                        UpgradeHelpers.DB.TransactionManager.SetCommandTransaction(cm);
                        m_objErpBSO.DSO.Plat.Registos.ExecutaComando(cm);
                    }

                    // The SeriesCCT row for this type and series is locked after the entity and
                    // before validation reads anything.
                    m_objErpBSO.BloqueiaRegistos("SeriesCCT", new object[] { "TipoDoc", TipoDoc, "Serie", strSerie });

                    if (ValidaRemocao(Filial, TipoDoc, strSerie, NumDocInt, TipoEntidade, ref StrErro))
                    {
                        clsdoc = Edita(Filial, TipoDoc, strSerie, NumDocInt, TipoEntidade);

                        if (clsdoc != null)
                        {
                            // The treasury document created from this bill is found by the bill's
                            // ID with origin "M" and removed before the bill itself.
                            TesBE100.TesBEDocumentoTesouraria clsDocTes = m_objErpBSO.Tesouraria.Documentos.EditaIDOriginal(clsdoc.ID, "M");
                            if (clsDocTes != null)
                            {
                                m_objErpBSO.Tesouraria.Documentos.Remove(clsDocTes.Filial, clsDocTes.Tipodoc, clsDocTes.Serie, clsDocTes.NumDoc);
                            }
                            if (!string.IsNullOrEmpty(clsdoc.IDCabecMovCbl))
                            {
                                m_objErpBSO.Contabilidade.Documentos.RemoveID(clsdoc.IDCabecMovCbl);
                            }

                            m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.Remove(Filial, TipoDoc, strSerie, NumDocInt, TipoEntidade);
                            m_objErpBSO.DSO.PagamentosRecebimentos.Historico.Remove(Filial, clsdoc.Modulo, TipoDoc, strSerie, NumDocInt, clsdoc.NumPrestacao, 0);

                            // The credit total is adjusted from the reloaded values: entities
                            // whose nature is "C" get ValorTotal passed as stored, all others its
                            // negation, so a stored -100 is passed as -100 or +100 respectively.
                            bool bGereLimiteCredito = FuncoesComunsBS.Documentos.daGereLimiteCredito("M", TipoDoc, clsdoc.TipoConta, clsdoc.Estado);

                            if (bGereLimiteCredito)
                            {
                                if (FuncoesComunsBS.Entidades.DaNaturezaEntidade(clsdoc.TipoEntidade, clsdoc.Entidade) == "C")
                                {
                                    double argdValorLiquido3 = clsdoc.ValorTotal;
                                    FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(clsdoc.TipoEntidade, clsdoc.Entidade, ref argdValorLiquido3, clsdoc.Cambio, clsdoc.CambioMBase, clsdoc.CambioMAlt, false, false);
                                }
                                else
                                {
                                    double argdValorLiquido4 = -1 * clsdoc.ValorTotal;
                                    FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(clsdoc.TipoEntidade, clsdoc.Entidade, ref argdValorLiquido4, clsdoc.Cambio, clsdoc.CambioMBase, clsdoc.CambioMAlt, false, false);
                                }
                            }
                        }
                        else
                        {
                            // A bill that passes validation but cannot be reloaded fails with
                            // ExpectedException 3000 naming its type, number and series.
                            throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSTitulos.Remove", m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9815, "GCP"), new object[] { TipoDoc, NumDocInt, strSerie }));
                        }
                        // RegistaRemocao receives the bill's ID and state under "Pendentes"; it is
                        // reached only after every deletion above has succeeded.
                        m_objErpBSO.Base.Filiais.RegistaRemocao("Pendentes", new object[] { clsdoc.ID, clsdoc.Estado });
                    }
                    else
                    {
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSTitulos.Remove", StrErro);
                    }
                    m_objErpBSO.TerminaTransaccao();
                    Trans = false;

                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnular", new object[] { Filial, TipoDoc, strSerie, NumDocInt, TipoEntidade, Entidade});
                }
                catch
                {
                    // Rollback happens only when this call opened the transaction. A non-lock
                    // error propagates, while a lock error starts again from AntesDeAnular, so
                    // that event can fire more than once for one removal.
                    if (Trans)
                    {
                        m_objErpBSO.DesfazTransaccao();
                    }
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        clsdoc = null;
                        throw;
                    }
                    else
                    {
                        continue;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Removal path for bills produced by another operation, identified also by
        /// NumTransferencia. Unlike Remove it fires no AntesDeAnular or DepoisDeAnular events,
        /// leaves treasury documents alone and validates with ValidaRemocaoTitGerado for instalment
        /// 1. Credit totals move opposite to Actualiza: subtracted for "C" and "D", added for "F",
        /// "O" and "R".
        /// </summary>
        public void RemoveTituloGerado(string Filial, string TipoDoc, string strSerie, int NumDocInt, string TipoEntidade, string Entidade, int NumTransferencia)
        {
            string StrErro = "";
            bool Trans = false;
            CctBE100.CctBETitulo clsdoc = null;
            string strsql = "";
            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    Trans = true;

                    strsql = FuncoesComunsBS.Entidades.BloqueiaEntidadeSQL(TipoEntidade, Entidade);
                    if (Strings.Len(strsql) != 0)
                    {

                        System.Data.Common.DbCommand cm = null;

                        cm = m_objErpBSO.DSO.BDAPL.CreateCommand();
                        UpgradeHelpers.DB.DbConnectionHelper.ResetCommandTimeOut(cm);
                        cm.CommandText = strsql;
                        UpgradeHelpers.DB.TransactionManager.SetCommandTransaction(cm);
                        m_objErpBSO.DSO.Plat.Registos.ExecutaComando(cm);
                    }

                    m_objErpBSO.BloqueiaRegistos("SeriesCCT", new object[] { "TipoDoc", TipoDoc, "Serie", strSerie });

                    if (ValidaRemocaoTitGerado(Filial, "M", TipoDoc, strSerie, NumDocInt, TipoEntidade, ref StrErro, 1, NumTransferencia))
                    {
                        clsdoc = Edita(Filial, TipoDoc, strSerie, NumDocInt, TipoEntidade);
                        // A bill that is no longer stored is not an error here: the transaction is
                        // committed and the loop left at once.
                        if (clsdoc == null)
                        {
                            m_objErpBSO.TerminaTransaccao();
                            break;
                        }

                        m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.Remove(Filial, TipoDoc, strSerie, NumDocInt, TipoEntidade);
                        m_objErpBSO.DSO.PagamentosRecebimentos.Historico.Remove(Filial, clsdoc.Modulo, TipoDoc, strSerie, NumDocInt, clsdoc.NumPrestacao, 0);

                        if (Strings.Len(clsdoc.IDCabecMovCbl) > 0)
                        {
                            m_objErpBSO.Contabilidade.Documentos.RemoveID(clsdoc.IDCabecMovCbl);
                        }
                        // Credit-limit management is tested with the bill's own Modulo here,
                        // whereas Remove tests it with the fixed "M".
                        if (FuncoesComunsBS.Documentos.daGereLimiteCredito(clsdoc.Modulo, clsdoc.Tipodoc, clsdoc.TipoConta, clsdoc.Estado))
                        {
                            switch (clsdoc.TipoEntidade)
                            {
                                case "C":
                                    m_objErpBSO.Base.Clientes.ActualizaTotalDebito(-1 * clsdoc.ValorTotal, clsdoc.Entidade, clsdoc.Cambio, clsdoc.CambioMBase, clsdoc.CambioMAlt, false, false, "", 0, 0, 0, 0);
                                    break;
                                case "F":
                                    m_objErpBSO.Base.Fornecedores.ActualizaTotalDebito(clsdoc.ValorTotal, clsdoc.Entidade, clsdoc.Cambio, clsdoc.CambioMBase, clsdoc.CambioMAlt, false, false, "", 0, 0, 0, 0);
                                    break;
                                case "D":
                                    m_objErpBSO.Base.OutrosTerceiros.ActualizaTotalDebito(-1 * clsdoc.ValorTotal, clsdoc.Entidade, clsdoc.Cambio, clsdoc.CambioMBase, clsdoc.CambioMAlt, false, false, "", 0, 0, 0, 0);
                                    break;
                                case "O":
                                case "R":
                                    m_objErpBSO.Base.OutrosTerceiros.ActualizaTotalDebito(clsdoc.ValorTotal, clsdoc.Entidade, clsdoc.Cambio, clsdoc.CambioMBase, clsdoc.CambioMAlt, false, false, "", 0, 0, 0, 0);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSTitulos.RemoveTituloGerado", StrErro);
                    }
                    m_objErpBSO.TerminaTransaccao();
                    Trans = false;
                    clsdoc = null;
                }
                catch
                {
                    if (Trans)
                    {
                        m_objErpBSO.DesfazTransaccao();
                    }
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                    else
                    {
                        continue;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Refuses removal when settlements exist for the generated bill or when charges were
        /// debited against it. The first failure replaces StrErro instead of appending to it, and
        /// the second check can change StrErro through its ref argument.
        /// </summary>
        public bool ValidaRemocaoTitGerado(string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, string TipoEntidade, ref string StrErro, int NumPrestacao, int NumTransferencia)
        {
            bool validaRemocao = true;

            if (m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.Liquidacoes.PendenteGeradoComLiquidacao(Filial, Modulo, TipoDoc, strSerie, Numdoc, NumPrestacao, NumTransferencia, TipoEntidade)))
            {
                validaRemocao = false;
                StrErro = m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9817, "GCP") + Environment.NewLine;
            }

            if (m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.PagamentosRecebimentos.Titulos.PendenteGeradoComDebitoEncargos(Filial, Modulo, TipoDoc, strSerie, Numdoc, NumPrestacao, NumTransferencia, ref StrErro)))
            {
                validaRemocao = false;
            }
            return validaRemocao;
        }
        /// <summary>
        /// Checks that a bill may be deleted, appending one localized line per problem: key fields
        /// must be non-empty, no settlement may exist, no generated pending document may point back
        /// at it, and accounting must not be posted. A blocked period or a branch restriction ends
        /// the method at once, keeping the messages gathered so far.
        /// </summary>
        public bool ValidaRemocao(string Filial, string TipoDoc, string strSerie, int NumDocInt, string TipoEntidade, ref string StrErro)
        {
            bool validaRemocao = false;
            DateTime dDataDoc = DateTime.FromOADate(0);
            StdBE100.StdBECampos objCampos = null;
            byte bMovContab = 0;
            string strSql = "";
            StdBE100.StdBELista objRs = null;

            validaRemocao = true;

            if (Strings.Len(Filial) == 0)
            {
                validaRemocao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9818, "GCP") + Environment.NewLine;
            }

            if (Strings.Len(TipoDoc) == 0)
            {
                validaRemocao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9820, "GCP") + Environment.NewLine;
            }

            if (Strings.Len(strSerie) == 0)
            {
                validaRemocao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(3734, "GCP") + Environment.NewLine;
            }

            // Any settlement for this bill at instalment 1 with transfer 0 blocks removal.
            if (m_objErpBSO.PagamentosRecebimentos.Liquidacoes.ExisteLiquidacao(Filial, "M", TipoDoc, strSerie, NumDocInt, 0, 1))
            {
                validaRemocao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9825, "GCP"), new object[] { TipoDoc, NumDocInt }) + Environment.NewLine;
            }

            // Finds settlement lines whose origin is this bill, at instalment 1 and transfer 0,
            // that generated a pending document, limited to document types whose TipoDocumento
            // equals the sixth parameter. FormatSQLExt fills @1@ to @6@ in the order of the array,
            // and only the first row returned is quoted in the message.
            strSql = "SELECT l.TipoDoc, l.NumDoc, l.Serie FROM LinhasLiq l INNER JOIN DocumentosCCT d ON d.Documento = l.Tipodoc WHERE l.ModuloOrig=@1@ AND l.TipoDocOrig =@2@ AND l.NumDocOrigInt =@3@ AND l.FilialOrig =@4@ AND l.SerieOrig =@5@ AND l.NumPrestacao=1 AND l.NumTransferencia=0 AND l.PendenteGerado = 1 AND d.TipoDocumento = @6@";
            strSql = m_objErpBSO.DSO.Plat.Sql.FormatSQLExt(strSql, new object[] { "M", TipoDoc, NumDocInt, Filial, strSerie, 6 });
            objRs = m_objErpBSO.Consulta(strSql);
            if (objRs != null)
            {
                if (!objRs.Vazia())
                {
                    validaRemocao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(16418, "GCP"), new object[] { objRs.Valor("TipoDoc"), objRs.Valor("NumDoc"), objRs.Valor("Serie") }) + Environment.NewLine;
                }
            }
            objRs = null;

            // Reads the accounting link fields and the date of the history record for instalment 1
            // and transfer 0; the accounting check below runs only when a result came back.
            objCampos = m_objErpBSO.PagamentosRecebimentos.Historico.DaValorAtributos(TipoDoc, "M", strSerie, Filial, NumDocInt, 0, 1, new string[] { "IdCabecMovCBL", "DataDoc", "Diario", "NumDiario", "MovContab" });
            // The posted-accounting check only applies to a bill with a history record when the online
            // accounting link is off for the fiscal year of the document date. A state of 1 blocks removal.
            if (objCampos != null && !m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.Contabilidade.ConfiguracaoDocCBL.DaValorAtributo(m_objErpBSO.DSO.Plat.FuncoesGlobais.DaExercicioEconomico(m_objErpBSO.DSO.Plat.Utils.FData(objCampos["DataDoc"].Valor, true)), FuncoesComunsBS.PlanoOficialEAP, "M", TipoDoc, "LigacaoCBLOnLine")))
            {
                // Null texts are replaced with empty strings before DevolveEstadoLigCBL combines
                // header ID, journal, journal number and the MovContab flag into one state.
                bMovContab = FuncoesComunsDS.FuncoesUtilsDS.DevolveEstadoLigCBL(m_objErpBSO.DSO.Plat.Utils.FStr(objCampos["IdCabecMovCBL"].Valor) ?? "", m_objErpBSO.DSO.Plat.Utils.FStr(objCampos["Diario"].Valor) ?? "", m_objErpBSO.DSO.Plat.Utils.FStr(objCampos["NumDiario"].Valor) ?? "", UpgradeHelpers.Helpers.ReflectionHelper.GetPrimitiveValue<byte>(objCampos["MovContab"].Valor));
                if (bMovContab == 1)
                {
                    validaRemocao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9681, "GCP"), new object[] { TipoDoc, NumDocInt }) + Environment.NewLine;
                    return validaRemocao;
                }
            }

            objCampos = null;

            // The document date is read again on its own for the period check; a date at or before
            // the OLE zero date skips that check.
            dDataDoc = m_objErpBSO.DSO.Plat.Utils.FData(m_objErpBSO.PagamentosRecebimentos.Historico.DaValorAtributo(TipoDoc, "M", strSerie, Filial, NumDocInt, 0, 1, "DataDoc"));
            if (!Convert.IsDBNull(dDataDoc))
            {
                if ((Strings.Len((TipoDoc)) > 0) && dDataDoc > DateTime.FromOADate(0))
                {
                    if (m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.PeriodoBloqueado(TipoDoc, dDataDoc))
                    {
                        validaRemocao = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9065, "GCP") + Environment.NewLine + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2826, "GCP");
                        return validaRemocao;
                    }
                }
            }

            // A bill of another branch can be removed only when the branch database is available
            // and ETerminal accepts that branch; otherwise validation stops, and an unavailable
            // branch database adds the server name to the message.
            if (Filial != m_objErpBSO.Base.Filiais.CodigoFilial)
            {
                if (m_objErpBSO.Base.Filiais.BDFiliaisDisponivel)
                {
                    if (!m_objErpBSO.Base.Filiais.ETerminal(Filial))
                    {
                        validaRemocao = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9065, "GCP") + Environment.NewLine + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9828, "GCP"), new object[] { TipoDoc });
                        return validaRemocao;
                    }
                }
                else
                {
                    validaRemocao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9065, "GCP") + Environment.NewLine + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9828, "GCP"), new object[] { TipoDoc }) + Environment.NewLine + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9643, "GCP"), new object[] { m_objErpBSO.DSO.Plat.DefinicaoBD.NomeServidor() });
                    return validaRemocao;
                }
            }
            return validaRemocao;
        }

        #region PreencheDadosRelacionados
        /// <summary>
        /// Preenche os dados relacionados sem saber o numero a dar ao titulo
        /// </summary>
        public CctBE100.CctBETitulo PreencheDadosRelacionados(CctBE100.CctBETitulo ClsTitulo, ref int Preenche)
        {

            // -1 is replaced with 5 before the switch, and the caller sees the new value through
            // ref. Any value outside the four named cases runs all fillers in order: document type
            // first, which sets DataDoc, then entity, which supplies CondPag and Moeda, then due
            // date and exchange rates, which read those.
            if (Preenche == -1)
            {
                Preenche = 5;
            }

            switch ((BasBE100.BasBETiposGcp.PreencheRelacaoTitulos)Preenche)
            {
                case BasBE100.BasBETiposGcp.PreencheRelacaoTitulos.iPreencheTiposDoc:
                    PreencheDadosTipoDoc(ClsTitulo);
                    break;
                case BasBE100.BasBETiposGcp.PreencheRelacaoTitulos.iPreencheMoedas:
                    PreencheDadosMoeda(ClsTitulo);
                    break;
                case BasBE100.BasBETiposGcp.PreencheRelacaoTitulos.iPreencheEntidade:
                    PreencheDadosEntidade(ClsTitulo);
                    PreencheDadosCondPag(ClsTitulo);
                    PreencheDadosMoeda(ClsTitulo);
                    break;
                case BasBE100.BasBETiposGcp.PreencheRelacaoTitulos.iPreencheCondPag:
                    PreencheDadosCondPag(ClsTitulo);
                    break;
                default:
                    PreencheDadosTipoDoc(ClsTitulo);
                    PreencheDadosEntidade(ClsTitulo);
                    PreencheDadosCondPag(ClsTitulo);
                    PreencheDadosMoeda(ClsTitulo);
                    break;
            }

            return ClsTitulo;
        }
        #endregion PreencheDadosRelacionados

        #region PreencheDadosRelacionados
        /// <summary>
        /// Preenche os dados relacionados com base no código do documento e código de entidade.
        /// </summary>
        public CctBE100.CctBETitulo PreencheDadosRelacionados(CctBE100.CctBETitulo ClsTitulo)
        {
            int noOpt = -1;
            // Passes -1 by reference so the other overload substitutes its default before choosing
            // the fill steps.
            return PreencheDadosRelacionados(ClsTitulo, ref noOpt);
        }
        #endregion PreencheDadosRelacionados

        #region "Private"
        /// <summary>
        /// Sets up a bill for its document type: Modulo defaults to "M", the branch becomes the
        /// current one, an empty series takes the default, instalment 0 becomes 1, DataDoc becomes
        /// today, and account type and state come from the document type. Throws ExpectedException
        /// 3000 when Tipodoc is empty.
        /// </summary>
        private CctBE100.CctBETitulo PreencheDadosTipoDoc(CctBE100.CctBETitulo ClsTitulo)
        {
            if (Strings.Len(ClsTitulo.Tipodoc) == 0)
            {
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSTitulos.PreencheDadosTipoDoc", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9058, "GCP"));
            }

            if (Strings.Len(ClsTitulo.Modulo) == 0)
            {
                ClsTitulo.Modulo = "M";
            }

            ClsTitulo.Filial = m_objErpBSO.Base.Filiais.CodigoFilial;

            if (Strings.Len(ClsTitulo.Serie) == 0)
            {
                ClsTitulo.Serie = m_objErpBSO.Base.Series.DaSerieDefeito(ClsTitulo.Modulo, ClsTitulo.Tipodoc, null);
            }

            if (ClsTitulo.NumPrestacao == 0)
            {
                ClsTitulo.NumPrestacao = 1;
            }

            // NumDoc and NumDocInt each take a ProximoNumero result; with automatic numbering
            // NumDoc is then overwritten with the text of NumDocInt, so NumDocInt 57 gives NumDoc
            // "57".
            ClsTitulo.NumDoc = Convert.ToString(m_objErpBSO.Base.Series.ProximoNumero(ClsTitulo.Modulo, ClsTitulo.Tipodoc, ClsTitulo.Serie, true));
            if (ClsTitulo.Filial == m_objErpBSO.Base.Filiais.CodigoFilial)
            {
                ClsTitulo.NumDocInt = m_objErpBSO.Base.Series.ProximoNumero(ClsTitulo.Modulo, ClsTitulo.Tipodoc, ClsTitulo.Serie, true);
            }

            ClsTitulo.DataDoc = DateTime.Today;

            if (m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.Base.Series.DaValorAtributo(ClsTitulo.Modulo, ClsTitulo.Tipodoc, ClsTitulo.Serie, "NumeracaoAutomatica")))
            {
                ClsTitulo.NumDoc = Convert.ToString(ClsTitulo.NumDocInt);
            }
            // Estado is looked up from the TipoConta chosen on the line before, so these two lines
            // must stay in this order.
            ClsTitulo.TipoConta = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaConta(ClsTitulo.Tipodoc, ClsTitulo.TipoEntidade);
            ClsTitulo.Estado = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaEstadoConta(ClsTitulo.Tipodoc, ClsTitulo.TipoConta);

            return ClsTitulo;
        }

        /// <summary>
        /// Copies the payment mode, payment terms and currency from the entity record. Entity types
        /// "D", "R", "O" and the other third-party types (such as "I") all read from OutrosTerceiros.
        /// </summary>
        private CctBE100.CctBETitulo PreencheDadosEntidade(CctBE100.CctBETitulo ClsTitulo)
        {
            CctBE100.CctBETitulo objTitulo = null;
            // dynamic lets customer, supplier, third-party and bank records be read through the
            // same ModoPag, CondPag and Moeda names, resolved at run time, so each record type has
            // to expose all three.
            dynamic objEntidade = null;

            switch (ClsTitulo.TipoEntidade)
            {
                case "C":
                    objEntidade = m_objErpBSO.Base.Clientes.Edita(ClsTitulo.Entidade);
                    break;
                case "F":
                    objEntidade = m_objErpBSO.Base.Fornecedores.Edita(ClsTitulo.Entidade);
                    break;
                case "D":
                case "R":
                case "O":
                default:
                    objEntidade = m_objErpBSO.Base.OutrosTerceiros.Edita(ClsTitulo.Entidade);
                    break;
                case "B":
                    objEntidade = m_objErpBSO.Tesouraria.Bancos.Edita(ClsTitulo.Entidade);
                    break;
            }

            if (Strings.Len(ClsTitulo.Entidade) == 0)
            {
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSTitulos.PreencheDadosEntidade", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9051, "GCP"));
            }

            ClsTitulo.ModoPag = Convert.ToString(objEntidade.ModoPag);
            ClsTitulo.CondPag = Convert.ToString(objEntidade.CondPag);
            ClsTitulo.Moeda = Convert.ToString(objEntidade.Moeda);

            objTitulo = ClsTitulo;
            objEntidade = null;

            return objTitulo;
        }

        /// <summary>
        /// Requires CondPag, which PreencheDadosEntidade fills on the full fill path, and computes
        /// DataVenc from DataDoc, so DataDoc must already be set. An empty CondPag throws
        /// ExpectedException 3000.
        /// </summary>
        private CctBE100.CctBETitulo PreencheDadosCondPag(CctBE100.CctBETitulo ClsTitulo)
        {
            CctBE100.CctBETitulo objTitulo = null;
            BasBE100.BasBECondPagamento objCondPag = null;
            if (Strings.Len(ClsTitulo.CondPag) == 0)
            {
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSTitulos.PreencheDadosCondPag", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9048, "GCP"));
            }
            objCondPag = m_objErpBSO.Base.CondsPagamento.Edita(ClsTitulo.CondPag);

            ClsTitulo.DataVenc = CalculaDataVenc(ClsTitulo.DataDoc, ClsTitulo.CondPag, ClsTitulo.TipoEntidade, ClsTitulo.Entidade);

            objTitulo = ClsTitulo;
            objCondPag = null;

            return objTitulo;
        }
        /// <summary>
        /// Public helper also used on the fill path; it passes 0 as the third argument along with
        /// the optional entity data, empty by default, to CalculaDataVencimento.
        /// </summary>
        public System.DateTime CalculaDataVenc(System.DateTime DataDoc, string CondPag, string TipoEntidade = "", string Entidade = "")
        {
            return m_objErpBSO.Base.CondsPagamento.CalculaDataVencimento(DataDoc, CondPag, 0, TipoEntidade, Entidade);
        }

        /// <summary>
        /// Requires Moeda and sets three rates for DataDoc: the bill's currency plus the currency
        /// codes taken from Contexto.MAltCambioCompra and MBaseCambioCompra, all read with
        /// DaCambioVenda, so DataDoc must be set first.
        /// </summary>
        private CctBE100.CctBETitulo PreencheDadosMoeda(CctBE100.CctBETitulo ClsTitulo)
        {
            if (Strings.Len(ClsTitulo.Moeda) == 0)
            {
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "CctBSTitulos.PreencheDadosMoeda", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9057, "GCP"));
            }
            ClsTitulo.Cambio = m_objErpBSO.Base.Moedas.DaCambioVenda(ClsTitulo.Moeda, ClsTitulo.DataDoc);
            ClsTitulo.CambioMAlt = m_objErpBSO.Base.Moedas.DaCambioVenda(m_objErpBSO.Contexto.MAltCambioCompra.ToString(), ClsTitulo.DataDoc);
            ClsTitulo.CambioMBase = m_objErpBSO.Base.Moedas.DaCambioVenda(m_objErpBSO.Contexto.MBaseCambioCompra.ToString(), ClsTitulo.DataDoc);
            return ClsTitulo;
        }

        /// <summary>
        /// Copies the bill into the history entity field by field. The document date also serves as
        /// extract and entry date, the bill's ID fills both ID and IDDoc, and the last update time
        /// is the current clock.
        /// </summary>
        private void PreencheHistorico(CctBE100.CctBEHistorico ClsHistorico, CctBE100.CctBETitulo ClsTitulo)
        {
            ClsHistorico.Filial = ClsTitulo.Filial;
            ClsHistorico.Serie = ClsTitulo.Serie;
            ClsHistorico.Modulo = ClsTitulo.Modulo;
            ClsHistorico.Tipodoc = ClsTitulo.Tipodoc;
            ClsHistorico.NumDocInt = ClsTitulo.NumDocInt;
            ClsHistorico.NumPrestacao = ClsTitulo.NumPrestacao;
            ClsHistorico.TipoEntidade = ClsTitulo.TipoEntidade;
            ClsHistorico.Observacoes = ClsTitulo.Observacoes;
            ClsHistorico.Cambio = ClsTitulo.Cambio;
            ClsHistorico.CambioMAlt = ClsTitulo.CambioMAlt;
            ClsHistorico.CambioMBase = ClsTitulo.CambioMBase;
            ClsHistorico.CodIva = ClsTitulo.CodIva;
            ClsHistorico.CondPag = ClsTitulo.CondPag;
            ClsHistorico.ContaBancaria = ClsTitulo.ContaBancaria;
            ClsHistorico.DataDoc = ClsTitulo.DataDoc;
            ClsHistorico.DataExtracto = ClsTitulo.DataDoc;
            ClsHistorico.DataVenc = ClsTitulo.DataVenc;
            ClsHistorico.DataIntroducao = ClsTitulo.DataDoc;
            ClsHistorico.Entidade = ClsTitulo.Entidade;
            ClsHistorico.ModoPag = ClsTitulo.ModoPag;
            ClsHistorico.Moeda = ClsTitulo.Moeda;
            ClsHistorico.MoedaDaUEM = ClsTitulo.MoedaDaUEM;
            ClsHistorico.NumAvisosVenc = ClsTitulo.NumAvisosVenc;
            ClsHistorico.NumDoc = ClsTitulo.NumDoc;
            ClsHistorico.TipoConta = ClsTitulo.TipoConta;
            ClsHistorico.TotalIva = ClsTitulo.TotalIva;
            ClsHistorico.ValorTotal = ClsTitulo.ValorTotal;
            ClsHistorico.Vendedor = ClsTitulo.Vendedor;
            ClsHistorico.ComissaoCobranca = ClsTitulo.ComissaoCobranca;
            ClsHistorico.ComissaoCobrancaEmPercentagem = ClsTitulo.ComissaoCobrancaEmPercentagem;
            ClsHistorico.ImpostoSelo = ClsTitulo.ImpostoSelo;
            ClsHistorico.ImpostoSeloLivrancas = ClsTitulo.ImpostoSeloLivrancas;
            ClsHistorico.JurosPostecipados = ClsTitulo.JurosPostecipados;
            ClsHistorico.Plafond = ClsTitulo.Plafond;
            ClsHistorico.Portes = ClsTitulo.Portes;
            ClsHistorico.TaxaJuroAnual = ClsTitulo.TaxaJuroAnual;
            ClsHistorico.RespCobranca = ClsTitulo.RespCobranca;
            ClsHistorico.Avalista = ClsTitulo.Avalista;
            ClsHistorico.NumContribuinteAvalista = ClsTitulo.NumContribuinteAvalista;
            ClsHistorico.NIB = ClsTitulo.NIB;
            ClsHistorico.NumAceite = ClsTitulo.NumAceite;
            ClsHistorico.EntidadeRemessa = ClsTitulo.EntidadeRemessa;
            ClsHistorico.ContraValor = ClsTitulo.ContraValor;
            ClsHistorico.DataUltimaActualizacao = DateTime.Now;
            ClsHistorico.IDCabecMovCbl = ClsTitulo.IDCabecMovCbl;
            ClsHistorico.CBLDiario = ClsTitulo.CBLDiario;
            ClsHistorico.CBLNumDiario = ClsTitulo.CBLNumDiario;
            ClsHistorico.CBLEstado = ClsTitulo.CBLEstado;
            ClsHistorico.CBLAno = ClsTitulo.CBLAno;
            ClsHistorico.Posto = ClsTitulo.Posto;
            ClsHistorico.Utilizador = ClsTitulo.Utilizador;
            ClsHistorico.ID = ClsTitulo.ID;
            ClsHistorico.IDDoc = ClsTitulo.ID;
            ClsHistorico.IDObra = ClsTitulo.IDObra;
            ClsHistorico.WBSItem = ClsTitulo.WBSItem;
            ClsHistorico.ContaDomiciliacao = ClsTitulo.ContaDomiciliacao;
            ClsHistorico.TipoLancamento = ClsTitulo.TipoLancamento;
        }

        /// <summary>
        /// Builds one batch of locking statements, the entity lock when an entity code is set and
        /// the SeriesCCT lock only for new bills, each ended with a carriage return, and runs it as
        /// a single command in the current transaction. Nothing runs when both parts are empty.
        /// </summary>
        private void BloqueiaRegistosDocumentoTit(CctBE100.CctBETitulo clsDocumentoTit)
        {
            string strSql = "";
            string strBloqueiaEntidade = "";
            string strBloqueiaRegistoSeriesCCT = "";

            if (Strings.Len(clsDocumentoTit.Entidade) > 0)
            {
                strBloqueiaEntidade = FuncoesComunsBS.Entidades.BloqueiaEntidadeSQL(clsDocumentoTit.TipoEntidade, clsDocumentoTit.Entidade);
            }

            if (!clsDocumentoTit.EmModoEdicao)
            {
                strBloqueiaRegistoSeriesCCT = strBloqueiaRegistoSeriesCCT + FuncoesComunsBS.Utils.BloqueiaRegistos("SeriesCCT", new object[] { "TipoDoc", clsDocumentoTit.Tipodoc, "Serie", clsDocumentoTit.Serie }) + Constants.vbCr;
            }

            if (Strings.Len(strBloqueiaEntidade) != 0)
            {
                strSql = strSql + strBloqueiaEntidade + Constants.vbCr;
            }
            if (Strings.Len(strBloqueiaRegistoSeriesCCT) != 0)
            {
                strSql = strSql + strBloqueiaRegistoSeriesCCT + Constants.vbCr;
            }
            if (Strings.Len(strSql) != 0)
            {

                System.Data.Common.DbCommand cm = null;
                cm = m_objErpBSO.DSO.BDAPL.CreateCommand();
                UpgradeHelpers.DB.DbConnectionHelper.ResetCommandTimeOut(cm);
                cm.CommandText = strSql;
                UpgradeHelpers.DB.TransactionManager.SetCommandTransaction(cm);
                m_objErpBSO.DSO.Plat.Registos.ExecutaComando(cm);
            }
        }
        
        #endregion

        #region DaDefCamposUtil
        /// <summary>
        /// Devolve uma coleccao com as definicoes dos campos utilizador da tabela DocumentosCc.
        /// </summary>
        public StdBE100.StdBEDefCamposUtil DaDefCamposUtil()
        {
            // Without database extensibility an empty definitions collection is returned instead
            // of asking the data layer.
            if (PossuiExtensibilidadeBD())
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.DaDefCamposUtil();
            }
            else
            {
                return new StdBE100.StdBEDefCamposUtil();
            }
        }
        #endregion DaDefCamposUtil

        #region ActualizaValorAtributo
        /// <summary>
        /// Actualiza o valor de atributo na tabela Titulos na versão na DSO.
        /// </summary>
        public void ActualizaValorAtributo(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, string Atributo, object Valor)
        {
            // Writes one attribute in its own transaction; after rollback, a lock error repeats
            // the whole write and any other error is rethrown.
            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.ActualizaValorAtributo(Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, NumTransferencia, Atributo, Valor);
                    m_objErpBSO.TerminaTransaccao();
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                    else
                    {
                        continue;
                    }
                }
                break;
            }
        }
        #endregion ActualizaValorAtributo

        #region ActualizaValorAtributos
        /// <summary>
        /// Actualiza o valor de atributos na tabela Titulos na versão na DSO.
        /// </summary>
        public void ActualizaValorAtributos(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, StdBE100.StdBECampos Atributos)
        {
            // A null collection raises ExpectedException 3000, while an empty one returns at once
            // without opening a transaction.
            if (Atributos == null)
            {
                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_CctBSTitulos.ActualizaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
            }
            else if (Atributos.NumItens == 0)
            {
                return;
            }
            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.ActualizaValorAtributos(Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, NumTransferencia, Atributos);
                    m_objErpBSO.TerminaTransaccao();
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        throw;
                    }
                    else
                    {
                        continue;
                    }
                }
                break;
            }
        }
        #endregion ActualizaValorAtributos

        #region DaValorAtributo
        /// <summary>
        /// Devolve o valor de atributo na tabela Titulos na versão na DSO.
        /// </summary>
        public object DaValorAtributo(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, string Atributo)
        {
            // Unlocked counterpart of DaValorAtributoLock, forwarded unchanged to the data layer.
            return m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.DaValorAtributo(Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, NumTransferencia, Atributo);
        }
        #endregion DaValorAtributo

        #region DaValorAtributos
        /// <summary>
        /// Devolve o valor dos atributos requeridos na tabela Titulos na versão na DSO.
        /// </summary>
        public StdBE100.StdBECampos DaValorAtributos(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, params string[] Atributos)
        {
            // Unlocked counterpart of DaValorAtributosLock; the params array goes through to the
            // data layer unchanged.
            return m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.DaValorAtributos(Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, NumTransferencia, Atributos);
        }
        #endregion DaValorAtributos

        #region NumInterno
        public int NumInterno(string Filial, string TipoDoc, string strSerie, int Numdoc, string TipoEntidade, string Entidade)
        {
            // Answered by the data layer; ValidaActualizacao treats any result other than -1 as an
            // existing bill.
            return m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.NumInterno(Filial, TipoDoc, strSerie, Numdoc, TipoEntidade, Entidade);
        }
        #endregion NumInterno

        public bool PendenteGeradoComDebitoEncargos(string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, int NumPrestacao, int NumTransferencia, ref string StrErro)
        {
            bool PendenteGeradoComDebitoEncargos = false;
            // A copy of StrErro is passed by reference to the data layer, and whatever text it
            // leaves is stored back through FStr, so the caller sees that text in place of what it
            // passed in.
            string StrErroTemp = StrErro;
            PendenteGeradoComDebitoEncargos = m_objErpBSO.DSO.PagamentosRecebimentos.Titulos.PendenteGeradoComDebitoEncargos(Filial, Modulo, TipoDoc, strSerie, Numdoc, NumPrestacao, NumTransferencia, ref StrErroTemp);
            StrErro = m_objErpBSO.DSO.Plat.Utils.FStr(StrErroTemp);
            return PendenteGeradoComDebitoEncargos;
        }

        /// <summary>
        /// No setup happens here; ErpBSO must be assigned before any other member is called.
        /// </summary>
        internal CctBSTitulos()
        {
        }
    }
}
