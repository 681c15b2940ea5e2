/*
 * Validates, loads and removes bank remittance documents, handing storage to the data layer
 * reached through m_objErpBSO.DSO. ValidaActualizacaoEX checks a remittance before it is saved and
 * appends messages to the caller's Erros string. Its shorter overloads and ValidaActualizacao only
 * fill in default arguments. Removal goes from RemoveID or RemoveNumRemessa into Remove, which
 * reloads the document with Edita and checks it with ValidaRemocao. ValidaRemocao in turn uses
 * ValidaAnulacaoRemessa and DaTipoTransferencia, and Remove then deletes everything inside one
 * transaction. Edita, EditaID, Remove and RemoveID raise a before event and an after event around
 * their work.
 */
using System;

namespace CctBS100
{

    public partial class CctBSRemessasBanc : CctBS100.CctBSBaseService, ICctBS100.ICctBSRemessasBanc
    {

        /// <summary>
        /// Passes straight through to the data layer. That call fills the four ref strings, and its
        /// bool result is returned unchanged.
        /// </summary>
        public bool DaValoresContaDomiciliacao(string TipoEntidade, string Entidade, string Conta, ref string IBAN, ref string SWIFT, ref string Mandato, ref string Estado)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.DaValoresContaDomiciliacao(TipoEntidade, Entidade, Conta, ref IBAN, ref SWIFT, ref Mandato, ref Estado);
        }

        /// <summary>
        /// Returns true only when every check passes. Each failing check appends a localized
        /// message and a newline to Erros instead of replacing it, so callers can pass in text they
        /// have already collected. Some failures return at once; others let the remaining checks
        /// run, so several errors can be reported together. DocTrataTransacaoElectronica turns on
        /// the electronic-transaction check.
        /// </summary>
        public bool ValidaActualizacaoEX(CctBE100.CctBERemessaBanc RemessaBancaria, ref string Erros, ref string Avisos, bool DocTrataTransacaoElectronica)
        {
            bool functionReturnValue = default(bool);
            StdBE100.StdBECampos objCampos = null;
            int Num_Renamed = 0;
            try
            {

                // Starts as true. Each failed check below clears it, and nothing sets it back to
                // true.
                functionReturnValue = true;

                // Without a document type, the attribute lookup below has no key, so validation
                // stops here.
                if (string.IsNullOrEmpty(RemessaBancaria.Tipodoc))
                {
                    functionReturnValue = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9820, "GCP") + Environment.NewLine;
                    return functionReturnValue;
                }

                // Reads the six document-type attributes that the later checks rely on. A null
                // result means the type is not defined, and the method returns.
                objCampos = m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributos(RemessaBancaria.Tipodoc, new string[] { "TipoDocumento", "Formato", "RemessaBancaria", "ManterTipoContaOrigem", "PropostaPagamento", "Natureza" });

                if (objCampos == null)
                {
                    functionReturnValue = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2955, "GCP"), RemessaBancaria.Tipodoc) + Environment.NewLine;
                    objCampos = null;
                    return functionReturnValue;
                }

                // Copied onto the entity before the remaining checks run. The remittance therefore
                // carries the format even when validation fails later.
                RemessaBancaria.FormatoMagnetico = m_objErpBSO.DSO.Plat.Utils.FStr(objCampos["Formato"]);

                // The type's TipoDocumento attribute must equal 5. Any other value ends validation
                // immediately.
                if (m_objErpBSO.DSO.Plat.Utils.FInt(objCampos["TipoDocumento"]) != 5)
                {
                    functionReturnValue = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9884, "GCP") + RemessaBancaria.Tipodoc + "; " + Num_Renamed.ToString() + Environment.NewLine;
                    return functionReturnValue;
                }

                // A document type must allow at least remittances or payment proposals. When it
                // allows neither, an error naming the type is appended and checking continues.
                if (!(m_objErpBSO.DSO.Plat.Utils.FBool(objCampos["RemessaBancaria"])) && !(m_objErpBSO.DSO.Plat.Utils.FBool(objCampos["PropostaPagamento"])))
                {
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(objCampos["RemessaBancaria"]))
                    {
                        functionReturnValue = false;
                        Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17960, "GCP"), RemessaBancaria.Tipodoc) + Environment.NewLine;
                    }
                    else if (!m_objErpBSO.DSO.Plat.Utils.FBool(objCampos["PropostaPagamento"]))
                    {
                        functionReturnValue = false;
                        Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata("O documento @1@ não está configurado para ser usado no processo de propostas de pagamentos.", RemessaBancaria.Tipodoc) + Environment.NewLine;
                    }
                }

                // TipoConta must be exactly "T" or "C". The comparison is case-sensitive, so "t"
                // fails. This is the one message here appended without a trailing newline.
                if (!(RemessaBancaria.TipoConta == "T") && !(RemessaBancaria.TipoConta == "C"))
                {
                    functionReturnValue = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17961, "GCP");
                }

                // A destination account type is required only when the document type does not keep
                // the origin account type.
                if (string.IsNullOrEmpty(RemessaBancaria.TipoContaDestino) && !(m_objErpBSO.DSO.Plat.Utils.FBool(objCampos["ManterTipoContaOrigem"])))
                {
                    functionReturnValue = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9875, "GCP") + Environment.NewLine;
                }

                // A destination state is always required. Only when one is present is it checked
                // against the destination account type, and ManterTipoContaOrigem waives that
                // check too.
                if (string.IsNullOrEmpty(RemessaBancaria.EstadoDestino))
                {
                    functionReturnValue = false;
                    Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9876, "GCP") + Environment.NewLine;
                }
                else
                {
                    if (!(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.ExisteEstado(RemessaBancaria.TipoContaDestino, RemessaBancaria.EstadoDestino)) && !(m_objErpBSO.DSO.Plat.Utils.FBool(objCampos["ManterTipoContaOrigem"])))
                    {
                        functionReturnValue = false;
                        Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9961, "GCP"), RemessaBancaria.EstadoDestino, RemessaBancaria.TipoContaDestino) + Environment.NewLine;
                    }
                }

                // ver se o periodo via documento está bloqueado
                if (RemessaBancaria.DataDoc > DateTime.FromOADate(0))
                {
                    // The blocked-period test runs only when DataDoc is later than
                    // DateTime.FromOADate(0). An entity whose DataDoc is DateTime.MinValue or the
                    // OLE Automation zero date skips it.
                    if (m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.PeriodoBloqueado(RemessaBancaria.Tipodoc, RemessaBancaria.DataDoc))
                    {
                        functionReturnValue = false;
                        Erros = Erros + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2826, "GCP") + Environment.NewLine;
                    }
                }

                // Only new remittances are checked for a duplicate number within the same bank
                // account; in edit mode the check is skipped. A duplicate returns at once.
                if (!RemessaBancaria.EmModoEdicao)
                {
                    if (ExisteNumRemessa(RemessaBancaria.ContaBancaria, RemessaBancaria.NumeroRemessa))
                    {
                        functionReturnValue = false;
                        Erros = Erros + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17000, "GCP"), RemessaBancaria.NumeroRemessa, RemessaBancaria.ContaBancaria) + Environment.NewLine;
                        return functionReturnValue;
                    }
                }

 
                // ValidaTransacaoElectronica appends its own messages to Erros through the ref
                // parameter. Here only its result flag is taken.
                if (DocTrataTransacaoElectronica)
                {
                    if (!(FuncoesComunsBS.Documentos.ValidaTransacaoElectronica(RemessaBancaria, "M", ref Erros, "eTrans")))
                    {
                        functionReturnValue = false;
                    }
                }

                // The && short-circuits, so line validation runs only if every earlier check
                // passed. Header errors are therefore reported without line errors. Natureza is
                // read through .Valor, unlike the other attributes.
                functionReturnValue = functionReturnValue && (ValidaActualizacaoLinhas(RemessaBancaria, m_objErpBSO.DSO.Plat.Utils.FStr(objCampos["Natureza"].Valor), ref Erros, ref Avisos));

                // Like the line check, this is skipped once anything has failed.
                functionReturnValue = functionReturnValue && (ValidaPropostaSubmetidaParaAprovacao(RemessaBancaria, ref Erros));

                objCampos = null;
            }

            catch
            {
                // Any exception is rethrown after the result is cleared. No message is appended to
                // Erros for it.
                functionReturnValue = false;
                throw;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Leaves the electronic-transaction check off.
        /// </summary>
        public bool ValidaActualizacaoEX(CctBE100.CctBERemessaBanc RemessaBancaria, ref string Erros, ref string Avisos)
        {
            return ValidaActualizacaoEX(RemessaBancaria, ref Erros, ref Avisos, false);
        }

        /// <summary>
        /// For callers that do not need warnings. Avisos is a local, so anything the validation
        /// writes to it is discarded.
        /// </summary>
        public bool ValidaActualizacaoEX(CctBE100.CctBERemessaBanc RemessaBancaria, ref string Erros)
        {
            string Avisos = "";
            return ValidaActualizacaoEX(RemessaBancaria, ref Erros, ref Avisos, false);
        }

        /// <summary>
        /// Returns false when another CabLiq header that is not annulled shares a history entry
        /// (IdHistorico) with this header's lines and was updated more recently. IdRemessa is
        /// matched against CabLiq.Id. In that case one message is appended, holding the type,
        /// number and series of the conflicting document.
        /// </summary>
        public bool ValidaAnulacaoRemessa(string IdRemessa, ref string Erro)
        {
            bool functionReturnValue = false;
            StdBE100.StdBELista objListaAux = null;
            System.Text.StringBuilder strSQL = null;

            functionReturnValue = true;
            strSQL = new System.Text.StringBuilder();

            // TOP 1 is used because one conflicting document is enough to refuse. The derived
            // table L1 holds this header's last update time and the history ids of its lines.
            strSQL.Append("SELECT TOP 1 C.TipoDoc, C.NumDoc, C.Serie FROM CabLiq C " + Environment.NewLine);
            strSQL.Append("INNER JOIN LinhasLiq L ON L.IdCabLiq = C.Id " + Environment.NewLine);
            strSQL.Append("INNER JOIN " + Environment.NewLine);
            strSQL.Append(" (SELECT c.DataUltimaActualizacao, l.IdHistorico FROM Cabliq C " + Environment.NewLine);
            strSQL.Append("  INNER JOIN LinhasLiq L ON L.IdCabLiq = C.Id " + Environment.NewLine);
            strSQL.Append("  WHERE C.Id = @1@) L1 " + Environment.NewLine);
            // FormatSQLExt replaces both @1@ markers with IdRemessa: once to select this header
            // inside L1, and once to exclude it from the matches.
            strSQL.Append("ON L1.IdHistorico = L.IdHistorico AND C.DataUltimaActualizacao > L1.DataUltimaActualizacao AND C.Id <> @1@");
            // Rows with a null Anulado count as not annulled.
            strSQL.Append(" AND ISNULL(C.Anulado, 0) = 0 ");

            objListaAux = m_objErpBSO.Consulta(m_objErpBSO.DSO.Plat.Sql.FormatSQLExt(strSQL.ToString(), IdRemessa));

            // The message is appended to Erro, so any text already in it is kept.
            if (!objListaAux.Vazia())
            {
                functionReturnValue = false;
                Erro = Erro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(5341, "GCP"), objListaAux.Valor("TipoDoc"), objListaAux.Valor("NumDoc"), objListaAux.Valor("Serie")) + Environment.NewLine;
            }

            objListaAux = null;
            strSQL = null;
            
            return functionReturnValue;
        }

        /// <summary>
        /// Raises AntesDeEditar, loads the remittance through the data layer, then raises
        /// DepoisDeEditar with the same four keys. Whatever the data layer returns is passed back
        /// without checks.
        /// </summary>
        public CctBE100.CctBERemessaBanc Edita(string Filial, string TipoDoc, string Serie, int Numdoc)
        {
            CctBE100.CctBERemessaBanc objRemessaBanc = default(CctBE100.CctBERemessaBanc);
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeEditar", Filial, TipoDoc, Serie, Numdoc);
            objRemessaBanc = m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.Edita(Filial, TipoDoc, Serie, Numdoc);
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeEditar", Filial, TipoDoc, Serie, Numdoc);
            return objRemessaBanc;
        }

        /// <summary>
        /// Works like Edita, but is keyed by the record id and raises the ID-suffixed events.
        /// </summary>
        public CctBE100.CctBERemessaBanc EditaID(string Id)
        {
            CctBE100.CctBERemessaBanc objRemessaBanc = default(CctBE100.CctBERemessaBanc);
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeEditarID", Id);
            objRemessaBanc = m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.EditaID(Id);
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeEditarID", Id);
            return objRemessaBanc;
        }

        /// <summary>
        /// Loads a remittance by bank account and remittance number without raising any
        /// extensibility events.
        /// </summary>
        public CctBE100.CctBERemessaBanc EditaNumRemessa(string ContaBancaria, int NumRemessa)
        {
            CctBE100.CctBERemessaBanc objCctBERemessaBanc = default(CctBE100.CctBERemessaBanc);

            objCctBERemessaBanc = m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.EditaNumRemessa(ContaBancaria, NumRemessa);

            return objCctBERemessaBanc;
        }

        /// <summary>
        /// Delegates directly to the data layer; no events are raised.
        /// </summary>
        public bool ExisteID(string Id)
        {
            bool functionReturnValue = false;

            functionReturnValue = m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.ExisteID(Id);

            return functionReturnValue;
        }

        /// <summary>
        /// Explicit interface implementation, so it can be called only through an
        /// ICctBSRemessasBanc reference. The lookup itself is done by the data layer.
        /// </summary>
        bool ICctBS100.ICctBSRemessasBanc.ExisteNumRemessa(string ContaBancaria, int NumRemessa)
        {
            bool functionReturnValue = false;

            functionReturnValue = m_objErpBSO.DSO.PagamentosRecebimentos.RemessasBancarias.ExisteNumRemessa(ContaBancaria, NumRemessa);

            return functionReturnValue;

        }

        /// <summary>
        /// Plain removal with no annulment reason. It forwards to the full overload with an empty
        /// reason and empty notes, which makes that overload delete rather than annul.
        /// </summary>
        public bool Remove(string Filial, string TipoDoc, string Serie, int Numdoc, string StrAviso = "")
        {
            return Remove(Filial, TipoDoc, Serie, Numdoc, StrAviso, "", "");
        }

        /// <summary>
        /// Order matters here. The document is reloaded and validated before the transaction
        /// starts, so a validation failure throws ExpectedException 3000 with the collected
        /// messages and nothing needs rolling back. The accounting document, the mandate history
        /// and the transfer are then handled in one transaction, so a failure in any of them undoes
        /// the others. If Edita returns null, nothing is removed, DepoisDeAnular still fires and
        /// the result is false.
        /// </summary>
        public bool Remove(string Filial, string TipoDoc, string Serie, int Numdoc, string StrAviso = "", string strMotivoAnulacao = "", string strObservacoesAnulacao = "")
        {
            bool functionReturnValue = false;
            CctBE100.CctBERemessaBanc objRemessaOrigem = default(CctBE100.CctBERemessaBanc);
            string StrErro = "";
            // Records whether this call opened the transaction, so the catch rolls back only a
            // transaction it started.
            bool InicieiTransaccao = false;

            try
            {
                m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnular", Filial, TipoDoc, Serie, Numdoc, StrAviso);

                objRemessaOrigem = Edita(Filial, TipoDoc, Serie, Numdoc);

                if (objRemessaOrigem != null)
                {
                    // iniciar validacoes da remocao
                    if (!ValidaRemocao(objRemessaOrigem, ref StrErro))
                    {
                        // StrErro holds every message that ValidaRemocao appended.
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Remove", StrErro);
                    }

                    // tem os valores bem, remver agora
                    m_objErpBSO.IniciaTransaccao();

                    // Set only after IniciaTransaccao returns, so a failure while opening the
                    // transaction does not trigger a rollback.
                    InicieiTransaccao = true;

                    // verificar se tem documento da contabilidade gerado
                    if (!string.IsNullOrEmpty(objRemessaOrigem.IDCabecMovCbl))
                    {
                        // The accounting entry linked through IDCabecMovCbl is prepared and then
                        // removed before the remittance itself. When the id is empty there is no
                        // entry, and this step is skipped.
                        PreparaRemocaoDocCBLBD("M", objRemessaOrigem.IDCabecMovCbl);
                        m_objErpBSO.Contabilidade.Documentos.RemoveID(objRemessaOrigem.IDCabecMovCbl, null, null);
                    }

                    // Mandate history is annulled only for remittances that were already generated
                    // as a magnetic file in the SEPA SDD format.
                    if (objRemessaOrigem.GeradoMagnetico == true && objRemessaOrigem.FormatoMagnetico == ConstantesPartilhadas.FORMATO_BANCOS_SEPA_SDD)
                    {
                        m_objErpBSO.PagamentosRecebimentos.Mandatos.AnulaHistoricoMandato(objRemessaOrigem.ID);
                    }
                    
                    // An empty reason means a plain removal, and its result is returned. A reason
                    // switches to annulling the document with that reason and the notes, which
                    // reports true whenever it does not throw.
                    if (string.IsNullOrEmpty(strMotivoAnulacao))
                    {
                        functionReturnValue = m_objErpBSO.PagamentosRecebimentos.Transferencias.Remove(Filial, TipoDoc, Serie, Numdoc, StrAviso);
                    }
                    else
                    {
                        m_objErpBSO.PagamentosRecebimentos.Transferencias.AnulaDocumento(Filial, TipoDoc, Serie, Numdoc, strMotivoAnulacao, strObservacoesAnulacao);
                        functionReturnValue = true;
                    }

                    // Commits, then clears the flag. A later exception from the DepoisDeAnular
                    // handler then does not try to undo a committed transaction.
                    m_objErpBSO.TerminaTransaccao();

                    InicieiTransaccao = false;
                }
                m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnular", Filial, TipoDoc, Serie, Numdoc, StrAviso);
            }
            catch
            {
                // Rolls back only a transaction this call opened, then rethrows so the caller sees
                // the original exception.
                if (InicieiTransaccao)
                {
                    m_objErpBSO.DesfazTransaccao();
                    InicieiTransaccao = false;
                }
                functionReturnValue = false;
                throw;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Resolves the id to branch, type, series and number, then delegates to Remove. The nested
        /// AntesDeAnular and DepoisDeAnular events therefore fire inside the ID-suffixed ones. When
        /// the id is not found, nothing is removed, the result stays false and DepoisDeAnularID
        /// still fires.
        /// </summary>
        public bool RemoveID(string Id, string StrAviso = "")
        {
            bool functionReturnValue = false;
            StdBE100.StdBECampos objCamposAtributos = null;
            try
            {

                m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnularID", Id, StrAviso);

                objCamposAtributos = m_objErpBSO.PagamentosRecebimentos.RemessasBancarias.DaValorAtributosID(Id, new string[] { "TipoDoc", "Filial", "Serie", "NumDoc" });

                if (objCamposAtributos != null)
                {
                    functionReturnValue = Remove(m_objErpBSO.DSO.Plat.Utils.FStr(objCamposAtributos["Filial"]), m_objErpBSO.DSO.Plat.Utils.FStr(objCamposAtributos["TipoDoc"]), m_objErpBSO.DSO.Plat.Utils.FStr(objCamposAtributos["Serie"]), m_objErpBSO.DSO.Plat.Utils.FInt(objCamposAtributos["NumDoc"]), StrAviso);
                }

                m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnularID", Id, StrAviso);

            }
            catch
            {
                functionReturnValue = false;
                throw;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Loads the remittance by account and number, then removes it through Remove with no
        /// annulment reason. NumDoc is a string on the entity, so it is parsed as a double and
        /// converted; for example, "42" becomes 42. Parsing follows the current culture.
        /// </summary>
        public bool RemoveNumRemessa(string ContaBancaria, int NumRemessa, string StrAviso = "")
        {
            bool functionReturnValue = false;
            CctBE100.CctBERemessaBanc objRemessaBanc = default(CctBE100.CctBERemessaBanc);

            try
            {

                objRemessaBanc = EditaNumRemessa(ContaBancaria, NumRemessa);

                functionReturnValue = Remove(objRemessaBanc.Filial, objRemessaBanc.Tipodoc, objRemessaBanc.Serie, Convert.ToInt32(double.Parse(objRemessaBanc.NumDoc)), StrAviso);

                objRemessaBanc = null;

            }
            catch
            {
                functionReturnValue = false;
                throw;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Collects every reason the remittance cannot be removed into StrErro and returns false if
        /// any applies. Messages are appended and never replace earlier text. A null remittance is
        /// itself an error, reported with two empty format arguments.
        /// </summary>
        public bool ValidaRemocao(CctBE100.CctBERemessaBanc objRemessaBanc, ref string StrErro)
        {
            bool functionReturnValue = false;
            CctBE100.CctBELinhaRemessaBanc objLinhaRemessa = default(CctBE100.CctBELinhaRemessaBanc);

            functionReturnValue = true;

            if (objRemessaBanc != null)
            {
                // A remittance handled by a B2B transaction that already has a B2B document id
                // cannot be removed.
                if (objRemessaBanc.B2BTrataTrans && !string.IsNullOrEmpty(objRemessaBanc.IDDocB2B))
                {
                    functionReturnValue = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(17924, "GCP"), objRemessaBanc.Tipodoc, objRemessaBanc.Serie, objRemessaBanc.NumDoc);
                }

                // Validar se os documentos já não tem uma remessa de liquidacao gerada
                functionReturnValue = functionReturnValue && (ValidaAnulacaoRemessa(objRemessaBanc.ID, ref StrErro));

                // Every line is checked even after a failure, so all problem lines are listed. A
                // line not flagged PendenteGerado must still have its settlement, and each line's
                // history entry must exist.
                foreach (CctBE100.CctBELinhaRemessaBanc tempLoopVar_objLinhaRemessa in objRemessaBanc.Documentos)
                {
                    objLinhaRemessa = tempLoopVar_objLinhaRemessa;
                    if (!(objLinhaRemessa.PendenteGerado == true)) // se estiver marcado já é para ser eliminada
                    {
                        if (!(m_objErpBSO.PagamentosRecebimentos.Liquidacoes.ExisteLiquidacao(objLinhaRemessa.Filial, objLinhaRemessa.Modulo, objLinhaRemessa.Tipodoc, objLinhaRemessa.Serie, objLinhaRemessa.NumDocInt, objLinhaRemessa.NumTransferencia, objLinhaRemessa.NumPrestacao)))
                        {
                            functionReturnValue = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9520, "GCP"), objLinhaRemessa.Filial, objLinhaRemessa.Serie, objLinhaRemessa.Tipodoc, objLinhaRemessa.NumDoc) + System.Environment.NewLine;
                        }
                    }

                    // DaTipoTransferencia classifies the line against the remittance's destination
                    // account type. Both branches require a history entry for the line and report
                    // its module, type and internal number.
                    if (DaTipoTransferencia(objLinhaRemessa, objRemessaBanc.TipoContaDestino) != TipoTransferencia.TpTransfEstado)
                    {
                        if (!(m_objErpBSO.PagamentosRecebimentos.Historico.Existe(objLinhaRemessa.Filial, objLinhaRemessa.Modulo, objLinhaRemessa.Tipodoc, objLinhaRemessa.Serie, objLinhaRemessa.NumDocInt, objLinhaRemessa.NumPrestacao, objLinhaRemessa.NumTransferencia)))
                        {
                            functionReturnValue = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9867, "GCP") + objLinhaRemessa.Modulo + " - " + objLinhaRemessa.Tipodoc + " - " + objLinhaRemessa.NumDocInt.ToString() + System.Environment.NewLine;
                        }
                    }
                    else
                    {
                        if (!(m_objErpBSO.PagamentosRecebimentos.Historico.Existe(objLinhaRemessa.Filial, objLinhaRemessa.Modulo, objLinhaRemessa.Tipodoc, objLinhaRemessa.Serie, objLinhaRemessa.NumDocInt, objLinhaRemessa.NumPrestacao, objLinhaRemessa.NumTransferencia)))
                        {
                            functionReturnValue = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9867, "GCP") + objLinhaRemessa.Modulo + " - " + objLinhaRemessa.Tipodoc + " - " + objLinhaRemessa.NumDocInt.ToString() + System.Environment.NewLine;
                        }

                    }
                }
            }
            else
            {
                functionReturnValue = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9871, "GCP"), string.Empty, string.Empty) + System.Environment.NewLine;
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Vai verificar se é uma transferenca por estado
        /// </summary>
        /// <param name="objRemessaBanc">objecto a ser analisado</param>
        public bool TransferenciaEstado(CctBE100.CctBERemessaBanc objRemessaBanc)
        {

            // Counts the lines classified as TpTransfEstado in the 1-based Documentos collection
            // and compares that count with the item count. Three lines that are all state
            // transfers give true, three with only two give false, and an empty collection gives
            // true because 0 equals 0.
            TipoTransferencia Tipo = default(TipoTransferencia);
            int Num = 0;
            for (int i = 1, loopto = objRemessaBanc.Documentos.NumItens; i <= loopto; i++)
            {
                Tipo = DaTipoTransferencia(objRemessaBanc.Documentos.GetEdita(i), objRemessaBanc.TipoContaDestino);

                if (Tipo == TipoTransferencia.TpTransfEstado)
                {
                    Num = Num + 1;
                }
            }

            return Num == objRemessaBanc.Documentos.NumItens;
        }

        /// <summary>
        /// Goes through the two-argument overload, so warnings are discarded and the
        /// electronic-transaction check stays off.
        /// </summary>
        public bool ValidaActualizacao(CctBE100.CctBERemessaBanc RemessaBancaria, ref string Erros)
        {
            return ValidaActualizacaoEX(RemessaBancaria, ref Erros);
        }


    }


}
