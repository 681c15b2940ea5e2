/*
 * Reads mostly pass straight to the data service, while Actualiza is the write path the transfer
 * members funnel into. Actualiza creates a history record when the item has none, adds a new
 * item's value to the entity's debt, writes the row, and rewrites its withholdings summary. A
 * transfer either creates the row of the target state or adds its value to the existing row.
 * Removing a generated item takes its value back out of the debt. The withholding helpers build a
 * summary from the entity's other withholdings and split a summary's total into guarantees and the
 * rest.
 */
namespace CctBS100
{
    using System;
    using CctBE100;
    using StdBE100;

    /// <summary>
    /// Pending items (table Pendentes): one row per document, instalment, transfer number and state.
    /// The other services reach it as ErpBSO.PagamentosRecebimentos.Pendentes; the rows are read and
    /// written through the data service DSO.PagamentosRecebimentos.Pendentes.
    /// </summary>
    public class CctBSPendentes : CctBSBaseService, ICctBS100.ICctBSPendentes
    {
        /// <summary>
        /// Set through ErpBSO before any call; every method dereferences it, so a call while it is
        /// still null throws NullReferenceException.
        /// </summary>
        private ErpBS100.ErpBusiness m_objErpBSO = null;

        /// <summary>
        /// Internal, so only code in this assembly can create the service.
        /// </summary>
        internal CctBSPendentes()
        {
        }

        /// <summary>
        /// Write-only: the reference is handed in once and read only through the field.
        /// </summary>
        internal ErpBS100.ErpBusiness ErpBSO
        {
            set
            {
                m_objErpBSO = value;
            }
        }

        /// <summary>
        /// This key has no Estado, unlike EditaPendenteEstado and the state-level members below.
        /// </summary>
        public bool Existe(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, int NumTransferencia)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.Existe(Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao, NumTransferencia);
        }

        public CctBEPendente Edita(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, int NumPrestacao, int NumTransferencia)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.Edita(Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao, NumTransferencia);
        }

        public CctBEPendente EditaID(string IdHistorico)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.EditaID(IdHistorico);
        }

        /// <summary>
        /// Note the argument order: NumTransferencia comes before NumPrestacao here, the reverse of
        /// Existe and Edita.
        /// </summary>
        public CctBEPendente EditaPendenteEstado(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string Estado, int NumTransferencia, int NumPrestacao)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.EditaPendenteEstado(Filial, Modulo, TipoDoc, Serie, NumDoc, Estado, NumTransferencia, NumPrestacao);
        }

        public CctBEPendentes EditaPendentesDoc(string Modulo, string TipoDoc, int NumDoc, string Serie, string Filial, bool SoPendentes)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.EditaPendentesDoc(Modulo, TipoDoc, NumDoc, Serie, Filial, SoPendentes);
        }

        public CctBEPendentes EditaPendentesContratoFactoring(string Contrato)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.EditaPendentesContratoFactoring(Contrato);
        }

        public bool ExistePendenteEstado(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string Estado, int NumPrestacao, int NumTransferencia)
        {
            // Swaps NumPrestacao and NumTransferencia back into the order EditaPendenteEstado
            // expects; a null result means no row in that state.
            return m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.EditaPendenteEstado(Filial, Modulo, TipoDoc, Serie, NumDoc, Estado, NumTransferencia, NumPrestacao) != null;
        }

        public CctBEPendente EditaPendenteEstadoID(string IdHistorico, string Estado)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.EditaPendenteEstadoID(IdHistorico, Estado);
        }

        public bool ExistePendenteEstadoID(string IdHistorico, string Estado)
        {
            return EditaPendenteEstadoID(IdHistorico, Estado) != null;
        }

        /// <summary>
        /// Writes the pending item with its withholdings summary. An item with no history record
        /// gets one first (its own values, as a bill's), and is linked to it.
        /// </summary>
        public void Actualiza(CctBEPendente Pendente)
        {
            // Checked through the business service, not the data service, before anything is
            // written.
            if (!m_objErpBSO.PagamentosRecebimentos.Historico.ExisteID(Pendente.IDHistorico))
            {
                CctBEHistorico objHistorico = new CctBEHistorico();
                // Copies every history property for which the item has a property of the same name
                // and the same type; names that differ or types that don't match keep the new
                // record's defaults.
                foreach (System.Reflection.PropertyInfo objCampo in typeof(CctBEHistorico).GetProperties())
                {
                    System.Reflection.PropertyInfo objOrigem = typeof(CctBEPendente).GetProperty(objCampo.Name);
                    if (objOrigem != null && objOrigem.PropertyType == objCampo.PropertyType) objCampo.SetValue(objHistorico, objOrigem.GetValue(Pendente));
                }
                // These assignments follow the copy loop so they override whatever values it
                // copied for these properties.
                objHistorico.ID = Pendente.IDHistorico;
                objHistorico.EmModoEdicao = false;
                objHistorico.DataExtracto = Pendente.DataDoc;
                objHistorico.DataIntroducao = Pendente.DataDoc;
                m_objErpBSO.PagamentosRecebimentos.Historico.Actualiza(objHistorico);
                // The ID is read back after the write, so the item is linked to the ID the record
                // holds once stored.
                Pendente.IDHistorico = objHistorico.ID;
            }
            // A new item's value enters the entity's debt.
            if (EditaPendenteEstado(Pendente.Filial, Pendente.Modulo, Pendente.Tipodoc, Pendente.Serie, Pendente.NumDocInt, Pendente.Estado, Pendente.NumTransferencia, Pendente.NumPrestacao) == null)
            {
                ActualizaTotalDebito(Pendente, Pendente.ValorPendente);
            }
            m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.Actualiza(Pendente);
            // A null Retencoes leaves the stored summary untouched; a non-null but empty one
            // clears it, because the old rows are removed before reinserting.
            if (Pendente.Retencoes != null && !string.IsNullOrEmpty(Pendente.IDHistorico))
            {
                m_objErpBSO.DSO.PagamentosRecebimentos.ResumoRetencoes.RemovePendente(Pendente.IDHistorico);
                // The collection is 1-based: items 1 to NumItens.
                for (int i = 1; i <= Pendente.Retencoes.NumItens; i++)
                {
                    m_objErpBSO.DSO.PagamentosRecebimentos.ResumoRetencoes.Actualiza(Pendente.Retencoes.GetEdita(i), Pendente.IDHistorico);
                }
            }
        }

        /// <summary>
        /// A pending item moved to another state by a transfer: the row of that state is created
        /// when missing, else its values are added to the existing row.
        /// </summary>
        public void ActualizaPendenteTransferencia(CctBEPendente Pendente, string StrAviso)
        {
            CctBEPendente objExistente = EditaPendenteEstado(Pendente.Filial, Pendente.Modulo, Pendente.Tipodoc, Pendente.Serie, Pendente.NumDocInt, Pendente.Estado, Pendente.NumTransferencia, Pendente.NumPrestacao);
            // Each branch adds the value to the debt exactly once: Actualiza does it itself for a
            // new row, the else branch does it explicitly.
            if (objExistente == null)
            {
                Actualiza(Pendente);
            }
            else
            {
                IncrementarValorPendente(Pendente.Filial, Pendente.Modulo, Pendente.Tipodoc, Pendente.Serie, Pendente.NumDocInt, Pendente.ValorPendente, Pendente.Estado, Pendente.NumPrestacao, Pendente.NumTransferencia);
                ActualizaTotalDebito(Pendente, Pendente.ValorPendente);
            }
        }

        /// <summary>
        /// The entity's debt follows a value that enters the item's state (a negative value leaves it): nature "C" gives
        /// the value negated to ActualizaTotalDebitoEntidade.
        /// </summary>
        private void ActualizaTotalDebito(CctBEPendente Pendente, double Valor)
        {
            // The debt only moves when daGereLimiteCredito is true for the item's module, document
            // type, account type and state.
            if (FuncoesComunsBS.Documentos.daGereLimiteCredito(Pendente.Modulo, Pendente.Tipodoc, Pendente.TipoConta, Pendente.Estado))
            {
                if (FuncoesComunsBS.Entidades.DaNaturezaEntidade(Pendente.TipoEntidade, Pendente.Entidade) == "C")
                {
                    // Example: ValorPendente 100 for an entity of nature "C" is passed on as -100.
                    Valor = -1 * Valor;
                }
                // Valor is passed by ref, but it is this method's own copy, so the caller's value
                // is not changed.
                FuncoesComunsBS.Entidades.ActualizaTotalDebitoEntidade(Pendente.TipoEntidade, Pendente.Entidade, ref Valor, Pendente.Cambio, Pendente.CambioMBase, Pendente.CambioMAlt, false, false);
            }
        }

        /// <summary>
        /// A pending item that a transfer gives to another account or entity: written with a history
        /// record of its own transfer number (the document's, with the item's account, entity and value).
        /// </summary>
        public void ActualizaTransferencia(CctBEPendente Pendente, string StrAviso)
        {
            CctBEHistorico objHistorico = m_objErpBSO.DSO.PagamentosRecebimentos.Historico.EditaID(Pendente.IDHistorico);
            // A new record is made only when the stored one belongs to another transfer number.
            // When no record is found, or the numbers match, the item keeps its IDHistorico and
            // Actualiza's own existence check decides.
            if (objHistorico != null && objHistorico.NumTransferencia != Pendente.NumTransferencia)
            {
                // A fresh GUID keeps the original transfer's record intact; the copy keeps the
                // document fields and takes the item's account, entity and amounts.
                objHistorico.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                objHistorico.NumTransferencia = Pendente.NumTransferencia;
                objHistorico.TipoConta = Pendente.TipoConta;
                objHistorico.TipoEntidade = Pendente.TipoEntidade;
                objHistorico.Entidade = Pendente.Entidade;
                objHistorico.ValorTotal = Pendente.ValorPendente;
                objHistorico.ValorRetencao = Pendente.ValorRetencao;
                objHistorico.ValorRetencaoGarantia = Pendente.ValorRetencaoGarantia;
                objHistorico.EmModoEdicao = false;
                m_objErpBSO.DSO.PagamentosRecebimentos.Historico.Actualiza(objHistorico);
                Pendente.IDHistorico = objHistorico.ID;
            }
            Actualiza(Pendente);
        }

        public void ActualizaValorPendente(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string Estado, int NumTransferencia, int NumPrestacao, double Valor)
        {
            // ActualizaValorAtributo expects Modulo first and NumPrestacao before Serie, so the
            // arguments are reordered here.
            ActualizaValorAtributo(Modulo, TipoDoc, NumDoc, NumPrestacao, Serie, Filial, Estado, NumTransferencia, "ValorPendente", Valor);
        }

        /// <summary>
        /// Adds the value to the pending amount of the item in that state; nothing happens when the
        /// item is not there.
        /// </summary>
        public void IncrementarValorPendente(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, double Valor, string Estado, int NumPrestacao, int NumTransferencia)
        {
            CctBEPendente objPendente = EditaPendenteEstado(Filial, Modulo, TipoDoc, Serie, NumDoc, Estado, NumTransferencia, NumPrestacao);
            if (objPendente != null)
            {
                // Example: stored 150 and Valor -50 gives 100; the new total is written whole, not
                // as a delta.
                ActualizaValorPendente(Filial, Modulo, TipoDoc, Serie, NumDoc, Estado, NumTransferencia, NumPrestacao, objPendente.ValorPendente + Valor);
            }
        }

        public void RemovePendente(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string Estado, int NumTransferencia, int NumPrestacao)
        {
            m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.Remove(Filial, Modulo, TipoDoc, Serie, NumDoc, Estado, NumTransferencia, NumPrestacao);
        }

        /// <summary>
        /// Removes the pending item that the document (FilialGer, TipoDocGer, SerieGer, NumDocGer)
        /// generated; the item is found by its own key, and its value leaves the entity's debt. The
        /// history record of a transfer number goes with the last item of that number.
        /// </summary>
        public void RemovePendenteGerado(string FilialGer, string TipoDocGer, string SerieGer, int NumDocGer, string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string Estado, int NumTransferencia, int NumPrestacao)
        {
            // Read before the removal so its value is still known for the debt.
            CctBEPendente objPendente = EditaPendenteEstado(Filial, Modulo, TipoDoc, Serie, NumDoc, Estado, NumTransferencia, NumPrestacao);
            RemovePendente(Filial, Modulo, TipoDoc, Serie, NumDoc, Estado, NumTransferencia, NumPrestacao);
            if (objPendente != null)
            {
                // The value is negated so it leaves the debt. Example: ValorPendente 200 becomes
                // -200, and for nature "C" ActualizaTotalDebito turns it into +200.
                ActualizaTotalDebito(objPendente, -1 * objPendente.ValorPendente);
            }
            // Transfer number 0 never loses its history here. For higher numbers the history goes
            // only when no item of that instalment and transfer number remains, in any state.
            if (NumTransferencia > 0 && !Existe(Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao, NumTransferencia))
            {
                m_objErpBSO.DSO.PagamentosRecebimentos.Historico.Remove(Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao, NumTransferencia);
            }
        }

        public object DaValorAtributo(string Modulo, string TipoDoc, int NumDoc, int NumPrestacao, string Serie, string Filial, string Estado, int NumTransferencia, string Atributo)
        {
            StdBECampos objCampos = DaValorAtributos(Modulo, TipoDoc, NumDoc, NumPrestacao, Serie, Filial, Estado, NumTransferencia, Atributo);
            // A null field set gives null; otherwise the field is looked up by the same name that
            // was requested.
            return objCampos == null ? null : objCampos[Atributo].Valor;
        }

        public StdBECampos DaValorAtributos(string Modulo, string TipoDoc, int NumDoc, int NumPrestacao, string Serie, string Filial, string Estado, int NumTransferencia, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.DaValorAtributos(Modulo, TipoDoc, NumDoc, NumPrestacao, Serie, Filial, Estado, NumTransferencia, Atributos);
        }

        public void ActualizaValorAtributo(string Modulo, string TipoDoc, int NumDoc, int NumPrestacao, string Serie, string Filial, string Estado, int NumTransferencia, string Atributo, object Valor)
        {
            // Wraps the single attribute in a one-field set so both update paths share
            // ActualizaValorAtributos.
            StdBECampos objCampos = new StdBECampos();
            StdBECampo objCampo = new StdBECampo();
            objCampo.Nome = Atributo;
            objCampo.Valor = Valor;
            objCampos.Insere(objCampo);
            ActualizaValorAtributos(Modulo, TipoDoc, NumDoc, NumPrestacao, Serie, Filial, Estado, NumTransferencia, objCampos);
        }

        public void ActualizaValorAtributos(string Modulo, string TipoDoc, int NumDoc, int NumPrestacao, string Serie, string Filial, string Estado, int NumTransferencia, StdBECampos Atributos)
        {
            m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.ActualizaValorAtributos(Modulo, TipoDoc, NumDoc, NumPrestacao, Serie, Filial, Estado, NumTransferencia, Atributos);
        }

        public void ActualizaValorAtributosID(string IdHistorico, string Estado, StdBECampos Atributos)
        {
            m_objErpBSO.DSO.PagamentosRecebimentos.Pendentes.ActualizaValorAtributosID(IdHistorico, Estado, Atributos);
        }

        /// <summary>
        /// The pending amount of the item in that state, in the document's currency, with the
        /// currency and the exchange rates of the document.
        /// </summary>
        public void DaValorOriginal(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string Estado, ref double ValorPendente, ref string Moeda, ref double Cambio, ref bool MoedaDaUEM, ref double CambioMBase, ref double CambioMAlt, int NumPrestacao, int NumTransferencia)
        {
            CctBEPendente objPendente = EditaPendenteEstado(Filial, Modulo, TipoDoc, Serie, NumDoc, Estado, NumTransferencia, NumPrestacao);
            // When the item is missing, every ref argument keeps the value the caller passed in.
            if (objPendente != null)
            {
                ValorPendente = objPendente.ValorPendente;
                Moeda = objPendente.Moeda;
                Cambio = objPendente.Cambio;
                MoedaDaUEM = objPendente.MoedaDaUEM;
                CambioMBase = objPendente.CambioMBase;
                CambioMAlt = objPendente.CambioMAlt;
            }
        }

        /// <summary>
        /// The other withholdings of the pending item's entity, each on the value without VAT: a
        /// percentage (TipoValor other than 0) of that incidence, or a fixed value.
        /// </summary>
        public CctBEResumoRetencoes CalculaRetencoes(double ValorTotal, double TotalIva, CctBEPendente Pendente)
        {
            CctBEResumoRetencoes objResumo = new CctBEResumoRetencoes();
            BasBE100.BasBEOutrasRetencoes objRetencoes = m_objErpBSO.PagamentosRecebimentos.OutrasRetencoes.ListaOutrasRetencoesEntidade(Pendente.TipoEntidade, Pendente.Entidade);
            // The result is rounded to the currency's DecArredonda decimals, converted with FInt.
            int intDecimais = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Moedas.DaValorAtributo(Pendente.Moeda, "DecArredonda"));
            // Example: ValorTotal 123 with TotalIva 23 gives an incidence of 100 for every line.
            double dblIncidencia = ValorTotal - TotalIva;

            foreach (BasBE100.BasBEOutraRetencao objRetencao in objRetencoes)
            {
                CctBEResumoRetencao objLinha = new CctBEResumoRetencao();
                objLinha.TipoEntidadeRetencao = objRetencao.TipoEntidadeRetencao;
                objLinha.EntidadeRetencao = objRetencao.EntidadeRetencao;
                // Every computed line is type 1, so none of them counts in
                // CalculaTotalRetencaoGarantia.
                objLinha.TipoRetencao = 1;
                objLinha.Incidencia = dblIncidencia;
                if (objRetencao.TipoValor != 0)
                {
                    objLinha.Percentagem = objRetencao.Valor;
                    // Example: a rate of 2.5 on an incidence of 100 gives 2.5, rounded to the
                    // currency's decimals.
                    objLinha.Valor = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri.Arredonda(dblIncidencia * objRetencao.Valor / 100, (short)intDecimais);
                }
                else
                {
                    // A fixed value is taken as is, without rounding, and Percentagem keeps its
                    // default.
                    objLinha.Valor = objRetencao.Valor;
                }
                objResumo.Insere(objLinha);
            }
            return objResumo;
        }

        /// <summary>
        /// Sum of the withholdings that are not guarantees (TipoRetencao 2).
        /// </summary>
        public double CalculaTotalRetencao(CctBEResumoRetencoes Retencoes)
        {
            double dblTotal = 0;
            foreach (CctBEResumoRetencao objRetencao in Retencoes)
            {
                // Together with CalculaTotalRetencaoGarantia this splits the summary on
                // TipoRetencao 2, so the two totals add up to all lines; an empty summary gives 0.
                if (objRetencao.TipoRetencao != 2) dblTotal += objRetencao.Valor;
            }
            return dblTotal;
        }

        /// <summary>
        /// Sum of the guarantee withholdings (TipoRetencao 2).
        /// </summary>
        public double CalculaTotalRetencaoGarantia(CctBEResumoRetencoes Retencoes)
        {
            double dblTotal = 0;
            foreach (CctBEResumoRetencao objRetencao in Retencoes)
            {
                // Only type 2 lines count; lines built by CalculaRetencoes are type 1 and never
                // appear here.
                if (objRetencao.TipoRetencao == 2) dblTotal += objRetencao.Valor;
            }
            return dblTotal;
        }
    }
}
