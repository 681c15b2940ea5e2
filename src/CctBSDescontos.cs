/*
 * Reads, validates, writes and removes discount documents (module "M") together with their
 * discounted-document lines, and keeps the linked titles, pending items and entity history in
 * step. Actualiza and Remove each wrap their work in a transaction that is rolled back on any
 * exception and run again from the top of the loop while VerificaErroLock returns true; the
 * attribute writers use the same retry loop. Actualiza validates through ValidaActualizacao and
 * writes the header. It then builds one history record per account/entity group through
 * AgregaLinhasDesc and PreencheHistorico, and for each line saves it twice and updates the source
 * title with ActualizaTituloDescontado. Remove validates through ValidaRemocao, drops linked
 * treasury and accounting documents, deletes lines, header and history, and restores titles with
 * the "R" branch of ActualizaTituloDescontado. Most methods go through m_objErpBSO, which must be
 * set through ErpBSO before any call.
 */
using System;
using System.Collections.Generic;
using StdBE100;
using CmpBE100;
using ErpBS100;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;
using Primavera.Platform.Exceptions;
using UpgradeHelpers.Helpers;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace CctBS100
{
    /// <summary>
    /// Service class exposed through ICctBSDescontos; its constructor is internal, so instances are
    /// created inside this assembly and then receive the business object through ErpBSO.
    /// </summary>
    public class CctBSDescontos : CctBSBaseService, ICctBS100.ICctBSDescontos
    {
        /// <summary>
        /// Finalizer only drops the reference to the shared business object; nothing else is
        /// released here.
        /// </summary>
        ~CctBSDescontos()
        {
            m_objErpBSO = null;
        }

        /// <summary>
        /// Write-only injection point for the business object; there is no getter, and any member
        /// that dereferences m_objErpBSO throws a NullReferenceException if this was never set.
        /// </summary>
        internal ErpBusiness ErpBSO
        {
            set { m_objErpBSO = value; }
        }

        /// <summary>
        /// Passes the lookup straight to the data layer; unlike Edita, no extensibility events or
        /// transaction are involved.
        /// </summary>
        public object DaValorAtributoLock(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.DaValorAtributoLock(TipoDoc, Numdoc, Filial, Serie, Atributo);
        }

        /// <summary>
        /// Same pass-through as DaValorAtributoLock, but for several attributes at once, returned
        /// as a StdBECampos collection.
        /// </summary>
        public StdBECampos DaValorAtributosLock(string TipoDoc, int Numdoc, string Filial, string Serie, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.DaValorAtributosLock(TipoDoc, Numdoc, Filial, Serie, Atributos);
        }

        /// <summary>
        /// Deletes one discount document and undoes its effects inside a transaction. StrAviso is
        /// not read. The only value ever returned is true; a failed validation or any other
        /// non-lock error is thrown, so callers must handle exceptions rather than expect false.
        /// </summary>
        public bool Remove(string Filial, string TipoDoc, string strSerie, int Numdoc, string StrAviso = "")
        {
            bool tmpRemove = false;
            string StrErro = "";

            // Retry loop: the catch block rolls back and, when VerificaErroLock reports a lock
            // error, falls through so the whole removal runs again, including the AntesDeAnular
            // event; any other error is rethrown.
            while (true)
            {
                try
                {
                    // ************************************************************************************************
                    // INICIO ANULAR
                    // Chama AntesDeAnular
                    // ************************************************************************************************
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnular", Filial, TipoDoc, strSerie, Numdoc);

                    // The event above fires before the transaction begins, and it fires again on
                    // every retry.
                    m_objErpBSO.IniciaTransaccao();

                    //apanha o cabecalho do desconto
                    CctBE100.CctBEDocumentoDesconto clsDocDesconto = Edita(Filial, TipoDoc, strSerie, Numdoc);

                    //verifica se o desconto pode ser eliminado
                    if (ValidaRemocao(clsDocDesconto, ref StrErro))
                    {
                        //bloqueia a entidade
                        string StrSQl = FuncoesComunsBS.Entidades.BloqueiaEntidadeSQL(clsDocDesconto.TipoEntidade, clsDocDesconto.Entidade);
                        // BloqueiaEntidadeSQL may return an empty string, in which case no locking
                        // statement is executed for the entity.
                        if (Strings.Len(StrSQl) != 0)
                        {
                            m_objErpBSO.DSO.ExecuteSQL(StrSQl);
                        }
                        //bloqueia a serie
                        m_objErpBSO.BloqueiaRegistos("SeriesCCT", "TipoDoc", clsDocDesconto.Tipodoc, "Serie", clsDocDesconto.Serie);

                        // A treasury document created from this discount is looked up by the
                        // discount's ID with module "M"; when the lookup returns null this step is
                        // skipped.
                        TesBE100.TesBEDocumentoTesouraria SDBDocTestouraria = m_objErpBSO.Tesouraria.Documentos.EditaIDOriginal(clsDocDesconto.ID, "M");
                        if (SDBDocTestouraria != null)
                        {
                            m_objErpBSO.Tesouraria.Documentos.Remove(SDBDocTestouraria.Filial, SDBDocTestouraria.Tipodoc, SDBDocTestouraria.Serie, SDBDocTestouraria.NumDoc);
                        }
                        //remove o documento da contabilidade, se existir
                        if (!string.IsNullOrEmpty(clsDocDesconto.IDCabecMovCbl))
                        {
                            // Only runs when the discount carries an accounting header ID; an
                            // empty or null ID skips it.
                            m_objErpBSO.Contabilidade.Documentos.RemoveID(clsDocDesconto.IDCabecMovCbl, null, null);
                        }
                        //a primeira fase tem de apanhar as linhas do documento
                        //caso exista algum titulo que foi devolvido o desconto nao pode ser removido
                        for (int a = 1, loopTo = clsDocDesconto.DocumentosDescontados.NumItens; a <= loopTo; a++)
                        {
                            CctBE100.CctBELinhaDesconto ClsLinhaDesconto = clsDocDesconto.DocumentosDescontados.GetEdita(a);
                            // The row is identified by the discount's branch, type, series and
                            // number, plus the source document type and number and the discount's
                            // entity.
                            m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.RemoveLinhaDesconto(clsDocDesconto.Filial,
                                                                   clsDocDesconto.Tipodoc,
                                                                   clsDocDesconto.Serie,
                                                                   clsDocDesconto.NumDoc,
                                                                   ClsLinhaDesconto.TipoDocOrig,
                                                                   ClsLinhaDesconto.NumDocOrig,
                                                                   clsDocDesconto.TipoEntidade, clsDocDesconto.Entidade);
                            // *************************************************************************************
                            // Se é a última operação no Documento Pendente, actualiza o título todo descontado
                            if (m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.EUltimaOperacao(clsDocDesconto, Convert.ToInt32(a)))
                            {
                                //Só o faz se o pendente não for um pendente gerado
                                if (ClsLinhaDesconto.PendenteGerado == false)
                                {
                                    // With "R", ActualizaTituloDescontado writes back the account
                                    // type, state and bank account saved on the line, restoring
                                    // the title and its history record; lines marked
                                    // PendenteGerado are left as they are.
                                    ActualizaTituloDescontado("R", clsDocDesconto, a);
                                }
                            }

                        }

                        //remove os cabecalhos do documento e os dados de extensibilidade
                        m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.RemoveCabDesconto(clsDocDesconto.Filial, clsDocDesconto.Tipodoc, clsDocDesconto.Serie, clsDocDesconto.NumDoc);

                        //remove o historico do documento através do receivablepayable
                        m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.RemoveHistorico(clsDocDesconto.Filial, clsDocDesconto.Modulo, clsDocDesconto.Tipodoc, clsDocDesconto.Serie, clsDocDesconto.NumDoc, 1, clsDocDesconto.TipoEntidade);
                        //faz o registo da remocao
                        m_objErpBSO.Base.Filiais.RegistaRemocao("CabLiq", clsDocDesconto.ID);
                    }
                    else
                    {
                        tmpRemove = false;
                        // A validation failure is raised as ExpectedException 3000 carrying the
                        // collected messages; the catch below rolls back and rethrows it unless
                        // VerificaErroLock treats it as a lock error.
                        throw new ExpectedException(3000, "_CctBSDescontos.Remove", StrErro);
                    }
                    // The transaction is ended before DepoisDeAnular; an exception from that event
                    // still reaches the catch, which calls DesfazTransaccao.
                    m_objErpBSO.TerminaTransaccao();
                    // ************************************************************************************************
                    // Chama DepoisDeAnular
                    // ************************************************************************************************
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnular", Filial, TipoDoc, strSerie, Numdoc);

                    // ************************************************************************************************
                    // FIM ANULAR
                    // ************************************************************************************************
                    tmpRemove = true;
                    return tmpRemove;
                }
                catch
                {
                    // Rollback runs on every failure, including validation failures and errors
                    // thrown by the extensibility events.
                    m_objErpBSO.DesfazTransaccao();
                    // trata a excepccao de lock
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        tmpRemove = false;
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Loads a discount document from the data layer, firing AntesDeEditar before the read and
        /// DepoisDeEditar after it. The result is whatever the data layer returns; it is not
        /// checked here, and a null document is what ValidaRemocao reports with message 9568.
        /// </summary>
        public CctBE100.CctBEDocumentoDesconto Edita(string Filial, string TipoDoc, string strSerie, int Numdoc)
        {
            // ************************************************************************************************
            // Chama AntesDeEditar
            // ************************************************************************************************
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeEditar", Filial, TipoDoc, strSerie, Numdoc);

            CctBE100.CctBEDocumentoDesconto tmpEdita = m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.Edita(Filial, TipoDoc, strSerie, Numdoc);

            // ************************************************************************************************
            // Chama DepoisDeEditar
            // ************************************************************************************************
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeEditar", Filial, TipoDoc, strSerie, Numdoc);

            return tmpEdita;
        }

        /// <summary>
        /// Checks whether a discount may be removed. One localized message per problem is appended
        /// to StrErro, which may already hold text, and false is returned if any check fails. For
        /// every line, both a settlement and a history record must still exist for the source
        /// title; all lines are checked, so each missing one is reported. A blocked period for the
        /// document type and date ends the check at once.
        /// </summary>
        public bool ValidaRemocao(CctBE100.CctBEDocumentoDesconto clsDocDesconto, ref string StrErro)
        {
            bool ValidaRemocao = false;
            CctBE100.CctBELinhaDesconto Linha = null;
            ValidaRemocao = true;
            if (clsDocDesconto != null)
            {
                foreach (CctBE100.CctBELinhaDesconto tempLoopVar_Linha in clsDocDesconto.DocumentosDescontados)
                {
                    Linha = tempLoopVar_Linha;
                    if (m_objErpBSO.PagamentosRecebimentos.Liquidacoes.ExisteLiquidacao(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrig, Linha.NumTransferencia, Linha.NumPrestacaoOrig) == false)
                    {
                        ValidaRemocao = false;

                        // The resource string is formatted with the source branch, series, type
                        // and number, so the message identifies the offending line.
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9520, "GCP"), Linha.FilialOrig, Linha.SerieOrig, Linha.TipoDocOrig, Linha.NumDocOrig) + Environment.NewLine;
                    }
                    if (m_objErpBSO.PagamentosRecebimentos.Historico.Existe(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrig, Linha.NumPrestacaoOrig, Linha.NumTransferencia) == false)
                    {
                        ValidaRemocao = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9521, "GCP"), Linha.ModuloOrig, Linha.TipoDocOrig, Linha.NumDocOrig) + Environment.NewLine;
                    }
                    Linha = null;
                }
                // The period check is skipped when DataDoc is DBNull, when Tipodoc is empty, or
                // when DataDoc is not later than the OLE Automation zero date, which is treated as
                // no date.
                if (Convert.IsDBNull(clsDocDesconto.DataDoc) == false)
                {
                    if (Strings.Len(clsDocDesconto.Tipodoc) > 0 && clsDocDesconto.DataDoc > DateTime.FromOADate(0))
                    {
                        if (m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.PeriodoBloqueado(clsDocDesconto.Tipodoc, clsDocDesconto.DataDoc))
                        {
                            ValidaRemocao = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9065, "GCP") + Environment.NewLine + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2826, "GCP");
                            return ValidaRemocao;
                        }
                    }
                }
            }
            else
            {
                // A null document fails validation with message 9568, formatted with an empty
                // string and zero as its arguments.
                ValidaRemocao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9568, "GCP"), string.Empty, 0) + Environment.NewLine;
            }
            Linha = null;
            return ValidaRemocao;
        }

        /// <summary>
        /// Groups discount lines by the exact, case-sensitive triple TipoConta, TipoEntidade,
        /// Entidade and sums Valor per group into LinhasAgregadas, a 1-based array whose element 0
        /// stays unused. Each new group gets NumTransferencia equal to its index. Example: lines
        /// (A,C,E1,100), (A,C,E2,50), (A,C,E1,30) yield [1] = E1 with total 130 and
        /// NumTransferencia 1, and [2] = E2 with total 50 and NumTransferencia 2.
        /// </summary>
        private void AgregaLinhasDesc(CctBE100.CctBELinhasDesconto Linhas, ref TLinhaAgregada[] LinhasAgregadas)
        {
            int i = 0;
            bool e = false;
            TLinhaAgregada LinhaAgregada = TLinhaAgregada.CreateInstance();

            // Replaces whatever the caller passed with a one-element array; element 0 is a
            // placeholder, so groups start at index 1.
            LinhasAgregadas = ArraysHelper.InitializeArray<TLinhaAgregada>(1);
            foreach (CctBE100.CctBELinhaDesconto Linha in Linhas)
            {
                e = false;
                // Linear search over the existing groups; on a match the break leaves i at the
                // matching index, which the write-back at the end of the iteration uses.
                for (i = 1; i <= LinhasAgregadas.GetUpperBound(0); i++)
                {
                    // TLinhaAgregada is a struct, so this is a copy; changes made to it only take
                    // effect through the assignment back into the array.
                    LinhaAgregada = LinhasAgregadas[i];
                    if (LinhaAgregada.TipoConta == Linha.TipoConta && LinhaAgregada.TipoEntidade == Linha.TipoEntidade && LinhaAgregada.Entidade == Linha.Entidade)
                    {
                        e = true;
                        break;
                    }
                }
                if (e == true)
                {
                    //adiciona os valores
                    LinhaAgregada.TotalRecebido = LinhaAgregada.TotalRecebido + Linha.Valor;
                }
                else
                {
                    //faz o redimensiona
                    i = LinhasAgregadas.GetUpperBound(0);
                    // RedimPreserve to length i + 2 raises the upper bound from i to i + 1 (for
                    // example from 2 to 3) and keeps existing entries; i is then moved to the new
                    // slot.
                    LinhasAgregadas =  ArraysHelper.RedimPreserve(LinhasAgregadas, new[] { i + 2 });
                    //adiciona um registo
                    i = i + 1;

                    // The struct copy may still hold values from the last group compared; all five
                    // fields are overwritten here, so nothing carries over.
                    LinhaAgregada.Entidade = Linha.Entidade;
                    LinhaAgregada.TipoConta = Linha.TipoConta;
                    LinhaAgregada.TipoEntidade = Linha.TipoEntidade;
                    LinhaAgregada.TotalRecebido = Linha.Valor;

                    // Convert.ToInt16 throws OverflowException past 32767 groups.
                    LinhaAgregada.NumTransferencia = Convert.ToInt16(i);
                }
                LinhasAgregadas[i] = LinhaAgregada;
            }
        }

        /// <summary>
        /// Creates a discount document or, when it is in edit mode, replaces it, all inside one
        /// retried transaction. In edit mode the stored document is first removed through Remove
        /// and then written again with its existing header and line IDs. Otherwise new GUIDs are
        /// assigned and, where numbering applies, a number is taken from the series. Validation
        /// failures are thrown as ExpectedException 3000.
        /// </summary>
        public void Actualiza(CctBE100.CctBEDocumentoDesconto DocDesconto, string StrAviso = "")
        {
            CctBE100.CctBELinhaDesconto Linha = null;
            string StrErro = "";
            double VlrRec = 0;
            string MoedaDoc = "";
            double CambioDoc = 0;
            double CambioMAlt = 0;
            double CambioMBase = 0;
            bool MoedaUEM = false;
            bool ModoEdicao = false;
            CctBE100.CctBEHistorico ClsMovCCor = null;
            TLinhaAgregada[] LinhaAgregada = null;
            string StrSql = "";

            // Runs once, before the retry loop, so the accounting data filled in here is not
            // recomputed when a lock error causes a retry.
            FuncoesComunsBS.Documentos.PreencheDadosCBL("M", DocDesconto);
            // Edit mode is captured up front because the flag on the document is cleared after
            // Remove; the captured value restores it on each retry and decides whether new IDs are
            // generated.
            ModoEdicao = DocDesconto.EmModoEdicao;

            while (true)
            {
                try
                {
                    // ************************************************************************************************
                    // INICIO ACTUALIZAR
                    // Chama AntesDeGravar
                    // ************************************************************************************************
                    using (var extensibilityResult = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", DocDesconto, StrAviso))
                    {
                        if (extensibilityResult.IsSuccess())
                        {
                            StrAviso = (string)extensibilityResult.Result?.strAvisos;
                        }
                    }

                    //pede exclusividade para a actualizacao
                    m_objErpBSO.IniciaTransaccao();
                    // Entity and series locks are requested before any number is taken from the
                    // series; an empty statement from BloqueiaEntidadeSQL skips the entity lock.
                    StrSql = FuncoesComunsBS.Entidades.BloqueiaEntidadeSQL(DocDesconto.TipoEntidade, DocDesconto.Entidade);
                    if (Strings.Len(StrSql) != 0)
                    {
                        m_objErpBSO.DSO.ExecuteSQL(StrSql);
                    }
                    //bloqueia a serie
                    m_objErpBSO.BloqueiaRegistos("SeriesCCT", "TipoDoc", DocDesconto.Tipodoc, "Serie", DocDesconto.Serie);

                    // An empty Filial defaults to the current branch; this must precede the
                    // numbering check, which compares Filial with the current branch.
                    if (Strings.Len(DocDesconto.Filial) == 0)
                    {
                        DocDesconto.Filial = m_objErpBSO.Base.Filiais.CodigoFilial;
                    }
                    if (Strings.Len(DocDesconto.TipoLancamento) == 0)
                    {
                        // An empty TipoLancamento is taken from the series attribute for the
                        // document's module, type and series.
                        DocDesconto.TipoLancamento = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Series.DaValorAtributo(DocDesconto.Modulo, DocDesconto.Tipodoc, DocDesconto.Serie, "TipoLancamento"));
                    }
                    // A date equal to the OLE Automation zero is treated as unset and replaced
                    // with the current time.
                    if (DocDesconto.DataUltimaActualizacao == DateTime.FromOADate(0))
                    {
                        DocDesconto.DataUltimaActualizacao = DateTime.Now;
                    }

                    DocDesconto.EmModoEdicao = ModoEdicao;
                    // New documents are numbered only when they belong to the current branch;
                    // documents for other branches keep the number they carry.
                    if (DocDesconto.EmModoEdicao == false)
                    {
                        if (DocDesconto.Filial == m_objErpBSO.Base.Filiais.CodigoFilial)
                        {
                            // By operator precedence this reads NumDoc == 0 ? -1 : (0 |
                            // NumeracaoAutomatica), so a number is drawn when NumDoc is 0, or when
                            // NumDoc is set and the series attribute is non-zero. Example: NumDoc
                            // 15 with NumeracaoAutomatica 1 gives true and the document is
                            // renumbered; NumDoc 15 with 0 keeps 15.
                            if (Convert.ToBoolean(DocDesconto.NumDoc == 0 ? -1 : 0 | Convert.ToInt32(m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Series.DaValorAtributo("M", DocDesconto.Tipodoc, DocDesconto.Serie, "NumeracaoAutomatica")))))
                            {
                                DocDesconto.NumDoc = m_objErpBSO.Base.Series.ProximoNumero(DocDesconto.Modulo, DocDesconto.Tipodoc, DocDesconto.Serie, true);
                            }
                        }
                    }
                    else
                    {
                        //remove primeiro o registo
                        Remove(DocDesconto.Filial, DocDesconto.Tipodoc, DocDesconto.Serie, DocDesconto.NumDoc);
                        // Remove, called above, runs its own events and validation and begins and
                        // ends its own transaction while this one is open; if its validation
                        // fails, the thrown exception aborts the save. The flag is then cleared so
                        // the rest of the save treats the document as a fresh write.
                        DocDesconto.EmModoEdicao = false;
                    }
                    // In edit mode validation runs after the removal, so it checks the data as
                    // Remove left it.
                    if (ValidaActualizacao(DocDesconto, ref StrErro))
                    {
                        if (ModoEdicao == false)
                        {
                            // Only new documents get a fresh header ID; in edit mode the header
                            // keeps the ID it had before removal.
                            DocDesconto.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                        }

                        if (Strings.Len(DocDesconto.EstadoDestino) == 0)
                        {
                            // An empty EstadoDestino defaults to the Estado attribute of the
                            // discount's document type.
                            DocDesconto.EstadoDestino = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(DocDesconto.Tipodoc, "Estado"));
                        }
                        //guarda o cabecalho do desconto
                        m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.GravaCabDesconto(DocDesconto);

                        //preenche o Historico do documento de desconto
                        //as linhas do desconto fazem parte dum uma entidade
                        //tem que agregar as linhas de modo a que so : uma linha por titulo e entidade
                        AgregaLinhasDesc(DocDesconto.DocumentosDescontados, ref LinhaAgregada);
                        //actualiza os dados respectivos no historico das entidades 
                        for (int I = 1, loopTo = LinhaAgregada.GetUpperBound(0); I <= loopTo; I++)
                        {
                            // Each aggregate gets a history record of its own.
                            ClsMovCCor = new CctBE100.CctBEHistorico();
                            // The group supplies entity, account type, total and NumTransferencia,
                            // and the rest comes from the header; the loop starts at 1 because
                            // element 0 of the array is the placeholder.
                            PreencheHistorico(DocDesconto, LinhaAgregada[I], ref ClsMovCCor);
                            m_objErpBSO.PagamentosRecebimentos.Historico.Actualiza(ClsMovCCor);
                        }
                        ClsMovCCor = null;

                        //percorre as linhas de desconto efectuado

                        int NumLinhas = DocDesconto.DocumentosDescontados.NumItens;
                        //trabalha com a linha indiciada
                        for (int Index = 1; Index <= NumLinhas; Index++)
                        {
                            // Lines are visited by 1-based index because the save helpers below
                            // take the document and an index rather than the line itself.
                            Linha = DocDesconto.DocumentosDescontados.GetEdita(Index);
                            //Como uma linha do pendente descontado pode ter Id's de Histórico diferentes,
                            //no caso de independentes, temos que apanhar especificamente o histórico respectivo a esta linha
                            Linha.IDHistorico = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.Historico.DaValorAtributo(Linha.TipoDocOrig, Linha.ModuloOrig, Linha.SerieOrig, Linha.FilialOrig, Linha.NumDocOrig, Linha.NumTransferencia, Linha.NumPrestacaoOrig, "ID"));

                            // so para actualizar os campos em causa
                            // mas como vai buscar os valores na tabela de pendentes e historico... resulta no erro
                            // de retrocesso de estado
                            m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorOriginal(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrig, Linha.Estado, ref VlrRec, ref MoedaDoc, ref CambioDoc, ref MoedaUEM, ref CambioMBase, ref CambioMAlt, Linha.NumPrestacaoOrig, Linha.NumTransferencia);

                            // The out-values from DaValorOriginal are copied onto the line, so the
                            // saved row carries the source pending item's value, currency, rates
                            // and currency flag.
                            Linha.ValorRecMoedaOrig = VlrRec;
                            Linha.MoedaDocOrig = MoedaDoc;
                            Linha.CambioDocOrig = CambioDoc;
                            Linha.CambioMAltDocOrig = CambioMAlt;
                            Linha.CambioMBaseDocOrig = CambioMBase;
                            Linha.CorreccaoMonetaria = 0;//As correcções ponderadas agora estão a ser gravadas noutro sítio
                            Linha.MoedaDaUEMDocOrig = MoedaUEM;
                            // In edit mode the line keeps its previous ID at this point, although
                            // GravaLinhaLiqNPendente below replaces it with a fresh GUID.
                            if (ModoEdicao == false)
                            {
                                Linha.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
                            }
                            // IDCabDesc links the line to the header; it must be set here because
                            // GravaLinhaDesconto does not set it itself.
                            Linha.IDCabDesc = DocDesconto.ID;
                            //guarda as linhas do desconto feito
                            GravaLinhaDesconto(DocDesconto, Index);
                            // Second write of the same line, with the data-layer flag false and a
                            // new line ID.
                            GravaLinhaLiqNPendente(DocDesconto, Index);
                            //ACTUALIZAR O HISTÓRICO DO TÍTULO (ECRÃ GESTÃO) - DATA DA ÚLTIMA LIQUIDAÇÃO
                            m_objErpBSO.PagamentosRecebimentos.Historico.ActualizaDataLiquidacao(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrig, Linha.NumPrestacaoOrig, Linha.NumTransferencia, DocDesconto.DataDoc);
                            //actualiza o titulo
                            ActualizaTituloDescontado("A", DocDesconto, Index);
                        }
                        //actualiza o numerador correspondente
                        ActualizaNumerador(DocDesconto);
                        // ACERTOS -> 27-08-2001
                        if (m_objErpBSO.Projectos.Licenca.Projectos.Base)
                        {
                            // By this point EmModoEdicao is false in both branches, so the project
                            // state transition runs whenever IDObra is set and the projects
                            // licence check above passes.
                            if (Strings.Len(DocDesconto.IDObra) > 0 && DocDesconto.EmModoEdicao == false)
                            {
                                m_objErpBSO.Projectos.Projectos.TransitaEstadoId(DocDesconto.IDObra, "M", DocDesconto.Tipodoc, DocDesconto.Serie, DocDesconto.NumDoc.ToString());
                            }
                        }
                    }
                    else
                    {
                        // Raised inside the try, so the catch rolls back before rethrowing it with
                        // the collected StrErro text.
                        throw new ExpectedException(3000, "_CctBSDescontos.Actualiza", StrErro);
                    }
                    // The transaction ends before DepoisDeGravar; as with AntesDeGravar, StrAviso
                    // is refreshed from the result's strAvisos only when the event reports
                    // success.
                    m_objErpBSO.TerminaTransaccao();

                    // ************************************************************************************************
                    // Chama DepoisDeGravar
                    // ************************************************************************************************
                    using (var extensibilityResult = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", DocDesconto, StrAviso))
                    {
                        if (extensibilityResult.IsSuccess())
                        {
                            StrAviso = (string)extensibilityResult.Result?.strAvisos;
                        }
                    }

                    // ************************************************************************************************
                    // FIM ACTUALIZAR
                    // ************************************************************************************************
                    Linha = null;
                    return;
                }
                catch
                {
                    // Every failure rolls back; only a lock error, as judged by VerificaErroLock,
                    // leads to another pass, which repeats AntesDeGravar, locking, numbering and
                    // validation.
                    m_objErpBSO.DesfazTransaccao();

                    // trata a excepccao de lock
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        Linha = null;
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Advances the series counter only when the saved number is at or beyond the series' next
        /// number, so a lower, manually chosen number leaves the counter unchanged. Example: with
        /// next number 10, NumDoc 12 updates the counter with 12 and DataDoc, while NumDoc 7 does
        /// nothing.
        /// </summary>
        private void ActualizaNumerador(CctBE100.CctBEDocumentoDesconto clsDocDesconto)
        {
            //actualiza o numerador
            if (clsDocDesconto.NumDoc >= m_objErpBSO.Base.Series.ProximoNumero("M", clsDocDesconto.Tipodoc, clsDocDesconto.Serie, false))
            {
                m_objErpBSO.Base.Series.ActualizaNumerador(clsDocDesconto.Modulo, clsDocDesconto.Tipodoc, clsDocDesconto.Serie, clsDocDesconto.NumDoc, clsDocDesconto.DataDoc);
            }
        }

        /// <summary>
        /// Writes the line at Indice through the data layer with the flag true, using the IDs
        /// already set on the line by Actualiza.
        /// </summary>
        private void GravaLinhaDesconto(CctBE100.CctBEDocumentoDesconto clsDocDesconto, int Indice)
        {
            CctBE100.CctBELinhaDesconto Linha = null;

            Linha = clsDocDesconto.DocumentosDescontados.GetEdita(Indice);
            //guarda as linhas do desconto feito
            m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.GravaLinhaDesconto(clsDocDesconto, Indice, true);
        }

        /// <summary>
        /// Gives the line at Indice the header's ID as IDCabDesc and a fresh GUID as its own ID,
        /// then writes it with the flag false; the line keeps that new ID afterwards.
        /// </summary>
        private void GravaLinhaLiqNPendente(CctBE100.CctBEDocumentoDesconto clsDocDesconto, int Indice)
        {
            CctBE100.CctBELinhaDesconto Linha = null;

            Linha = clsDocDesconto.DocumentosDescontados.GetEdita(Indice);
            Linha.IDCabDesc = clsDocDesconto.ID;
            Linha.ID = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
            m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.GravaLinhaDesconto(clsDocDesconto, Indice, false);
        }

        /// <summary>
        /// Updates a source title and its history record for one discount line. With operacao "R"
        /// the title gets back the state and bank account saved on the line. Any other value, such
        /// as the "A" that Actualiza passes, sets the state from the discount type's Estado
        /// attribute and the bank account from the discount. TipoConta comes from the line in both
        /// cases, and the fields from NumAceite to JurosPostecipados are always copied from the
        /// discount header.
        /// </summary>
        private void ActualizaTituloDescontado(string operacao, CctBE100.CctBEDocumentoDesconto clsDocDesconto, int Indice)
        {
            CctBE100.CctBETitulo ClsTitulo = null;
            CctBE100.CctBEHistorico ClsHistorico = null;
            string StrEstado = "";
            string StrEstadoDoc = "";
            string ContaBancaria = "";
            CctBE100.CctBELinhaDesconto Linha = null;

            Linha = clsDocDesconto.DocumentosDescontados.GetEdita(Indice);
            if (operacao == "R")
            {
                StrEstado = Linha.TipoConta;
                StrEstadoDoc = Linha.Estado;
                ContaBancaria = Linha.ContaBancosOrig;
            }
            else
            {
                StrEstado = Linha.TipoConta;
                StrEstadoDoc = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(clsDocDesconto.Tipodoc, "Estado"));
                ContaBancaria = clsDocDesconto.ContaBancaria;
            }
            //bloqueia e apanha o titulo
            ClsTitulo = null;
            // The title is loaded by the line's source branch, type, series and number, with the
            // discount's entity type.
            ClsTitulo = m_objErpBSO.PagamentosRecebimentos.Titulos.Edita(Linha.FilialOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrig, clsDocDesconto.TipoEntidade);
            //prepara o titulo para ser alterado
            ClsTitulo.EmModoEdicao = true;
            //actualiza os valores
            ClsTitulo.TipoConta = StrEstado;
            // Only the title receives the state; the history record gets the account type but not
            // the state.
            ClsTitulo.Estado = StrEstadoDoc;
            //**********************************
            ClsTitulo.NumAceite = clsDocDesconto.NumAceite;
            ClsTitulo.ContaBancaria = ContaBancaria;
            ClsTitulo.Avalista = clsDocDesconto.Avalista;
            ClsTitulo.NumContribuinteAvalista = clsDocDesconto.NumContribuinteAvalista;
            ClsTitulo.NIB = clsDocDesconto.NIB;
            ClsTitulo.Plafond = clsDocDesconto.Plafond;
            ClsTitulo.TaxaJuroAnual = clsDocDesconto.TaxaJuroAnual;
            ClsTitulo.ComissaoCobranca = clsDocDesconto.ComissaoCobranca;
            ClsTitulo.ComissaoCobrancaEmPercentagem = clsDocDesconto.ComissaoCobrancaEmPercentagem;
            ClsTitulo.ImpostoSelo = clsDocDesconto.ImpostoSelo;
            ClsTitulo.ImpostoSeloLivrancas = clsDocDesconto.ImpostoSeloLivrancas;
            ClsTitulo.Portes = clsDocDesconto.Portes;
            ClsTitulo.JurosPostecipados = clsDocDesconto.JurosPostecipados;
            if (operacao != "R") //Ao remover não vamos colocar a data de vencimento estimada como sendo a real, por causa das correcções monetárias
            {
                ClsTitulo.DataVenc = Linha.DataVenc;
            }

            //apanha o historico do titulo associado
            ClsHistorico = null;
            // The history record is located with the full source key, including NumPrestacaoOrig
            // and NumTransferencia, so it matches the line that was discounted.
            ClsHistorico = m_objErpBSO.PagamentosRecebimentos.Historico.Edita(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrig, Linha.NumPrestacaoOrig, Linha.NumTransferencia);
            //prepara o historico para ser alterado
            ClsHistorico.EmModoEdicao = true;
            //actualiza os valores
            ClsHistorico.TipoConta = StrEstado;
            //**********************************
            ClsHistorico.NumAceite = clsDocDesconto.NumAceite;
            ClsHistorico.ContaBancaria = ContaBancaria;
            ClsHistorico.Avalista = clsDocDesconto.Avalista;
            ClsHistorico.NumContribuinteAvalista = clsDocDesconto.NumContribuinteAvalista;
            ClsHistorico.NIB = clsDocDesconto.NIB;
            ClsHistorico.Plafond = clsDocDesconto.Plafond;
            ClsHistorico.TaxaJuroAnual = clsDocDesconto.TaxaJuroAnual;
            ClsHistorico.ComissaoCobranca = clsDocDesconto.ComissaoCobranca;
            ClsHistorico.ComissaoCobrancaEmPercentagem = clsDocDesconto.ComissaoCobrancaEmPercentagem;
            ClsHistorico.ImpostoSelo = clsDocDesconto.ImpostoSelo;
            ClsHistorico.ImpostoSeloLivrancas = clsDocDesconto.ImpostoSeloLivrancas;
            ClsHistorico.Portes = clsDocDesconto.Portes;
            ClsHistorico.JurosPostecipados = clsDocDesconto.JurosPostecipados;
            // DataExtracto is reset to the history record's own DataDoc, not to the discount's
            // date.
            ClsHistorico.DataExtracto = ClsHistorico.DataDoc;
            if (operacao != "R") //Ao remover não vamos colocar a data de vencimento estimada como sendo a real, por causa das correcções monetárias
            {
                ClsHistorico.DataVenc = Linha.DataVenc;
            }

            // A title without TipoLancamento takes it from its own series attribute, mirroring the
            // default applied to the discount header in Actualiza.
            if (Strings.Len(ClsTitulo.TipoLancamento) == 0)
            {
                ClsTitulo.TipoLancamento = m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.Base.Series.DaValorAtributo(ClsTitulo.Modulo, ClsTitulo.Tipodoc, ClsTitulo.Serie, "TipoLancamento"));
            }

            // Title and history record are written together by a single data-layer call.
            m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.ActualizaTituloDescontado(ClsTitulo, ClsHistorico);
        }

        /// <summary>
        /// Fills a history record for one aggregated group: entity, account type, total and
        /// NumTransferencia come from the group, and everything else comes from the discount
        /// header. DataDoc, DataExtracto and DataIntroducao all take the document date.
        /// </summary>
        private void PreencheHistorico(CctBE100.CctBEDocumentoDesconto clsDocDesconto, TLinhaAgregada LinhaAgregada, ref CctBE100.CctBEHistorico ClsHistorico)
        {
            ClsHistorico.IDDoc = clsDocDesconto.ID;
            ClsHistorico.Modulo = clsDocDesconto.Modulo;
            ClsHistorico.TipoEntidade = LinhaAgregada.TipoEntidade;
            ClsHistorico.Entidade = LinhaAgregada.Entidade;
            ClsHistorico.TipoConta = LinhaAgregada.TipoConta;
            ClsHistorico.ValorTotal = LinhaAgregada.TotalRecebido;
            ClsHistorico.NumTransferencia = LinhaAgregada.NumTransferencia;

            ClsHistorico.Filial = clsDocDesconto.Filial;
            ClsHistorico.Serie = clsDocDesconto.Serie;
            ClsHistorico.Tipodoc = clsDocDesconto.Tipodoc;
            ClsHistorico.NumDoc = clsDocDesconto.NumDoc.ToString();
            ClsHistorico.NumDocInt = clsDocDesconto.NumDoc;
            ClsHistorico.DataDoc = clsDocDesconto.DataDoc;
            ClsHistorico.DataExtracto = clsDocDesconto.DataDoc;//O valor tem que ser gravado na criação
            ClsHistorico.DataIntroducao = clsDocDesconto.DataDoc;

            ClsHistorico.Moeda = clsDocDesconto.Moeda;
            ClsHistorico.Cambio = clsDocDesconto.Cambio;
            ClsHistorico.CambioMAlt = clsDocDesconto.CambioMAlt;
            ClsHistorico.CambioMBase = clsDocDesconto.CambioMBase;
            ClsHistorico.CorreccaoMonetaria = clsDocDesconto.CorreccaoMonetaria;
            ClsHistorico.NumPrestacao = 1;//serve para o Remove funcionar em conjunto com Transferencias de estado.

            ClsHistorico.Observacoes = clsDocDesconto.Observacoes;
            ClsHistorico.MoedaDaUEM = clsDocDesconto.MoedaDaUEM;
            ClsHistorico.IDCabecMovCbl = clsDocDesconto.IDCabecMovCbl;
            ClsHistorico.CBLDiario = clsDocDesconto.CBLDiario;
            ClsHistorico.CBLNumDiario = clsDocDesconto.CBLNumDiario;
            ClsHistorico.CBLEstado = clsDocDesconto.CBLEstado;
            ClsHistorico.CBLAno = clsDocDesconto.CBLAno;

            // Associação de Letras
            ClsHistorico.NumAceite = clsDocDesconto.NumAceite;
            ClsHistorico.ContaBancaria = clsDocDesconto.ContaBancaria;
            ClsHistorico.Avalista = clsDocDesconto.Avalista;
            ClsHistorico.NumContribuinteAvalista = clsDocDesconto.NumContribuinteAvalista;
            ClsHistorico.NIB = clsDocDesconto.NIB;
            ClsHistorico.TaxaJuroAnual = clsDocDesconto.TaxaJuroAnual;
            ClsHistorico.ComissaoCobranca = clsDocDesconto.ComissaoCobranca;
            ClsHistorico.Plafond = clsDocDesconto.Plafond;
            ClsHistorico.ComissaoCobrancaEmPercentagem = clsDocDesconto.ComissaoCobrancaEmPercentagem;
            ClsHistorico.ImpostoSelo = clsDocDesconto.ImpostoSelo;
            ClsHistorico.ImpostoSeloLivrancas = clsDocDesconto.ImpostoSeloLivrancas;
            ClsHistorico.Portes = clsDocDesconto.Portes;
            ClsHistorico.JurosPostecipados = clsDocDesconto.JurosPostecipados;
            ClsHistorico.TransferenciaEstado = true;

            ClsHistorico.Utilizador = ClsHistorico.Utilizador;
            ClsHistorico.Posto = ClsHistorico.Posto;
            ClsHistorico.DataUltimaActualizacao = clsDocDesconto.DataUltimaActualizacao;
            ClsHistorico.IDObra = clsDocDesconto.IDObra;
            ClsHistorico.WBSItem = clsDocDesconto.WBSItem;

            // TransferenciaEstado is set to true just above, so this branch always copies the
            // header's TipoLancamento.
            if (ClsHistorico.TransferenciaEstado == true)
            {
                ClsHistorico.TipoLancamento = clsDocDesconto.TipoLancamento;
            }
        }

        /// <summary>
        /// Checks a discount before saving, appending localized messages to StrErro and returning
        /// false on any failure. The document type's TipoDocumento attribute must equal 7;
        /// otherwise only message 9584 is added. Each line must have history and pending records,
        /// and its Valor must equal the recomputed pending value. The account type and state of its
        /// pending item must also pass ExisteDocContaEstado for the discount type.
        /// </summary>
        public bool ValidaActualizacao(CctBE100.CctBEDocumentoDesconto clsDocDesconto, ref string StrErro)
        {
            bool ValidaActualizacao = false;
            CctBE100.CctBELinhaDesconto Linha = null;
            StdBECampos RsTemp = null;
            double VlrRec = 0;
            double VlrRecPend = 0;
            string MoedaDoc = "";
            double CambioDoc = 0;
            double CambioMAlt = 0;
            double CambioMBase = 0;
            STDPriAPIDivisas.MOEDASTipoArred DecArrondOrigem = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
            bool MoedaUEM = false;
            string StrEstado = "";
            string StrEstadoDoc = "";

            ValidaActualizacao = true;
            if (Conversions.ToInteger(m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(clsDocDesconto.Tipodoc, "TipoDocumento"))) == 7)
            {
                // An empty line collection fails with message 9530; the state-check loop further
                // down then has nothing to visit.
                if (clsDocDesconto.DocumentosDescontados.NumItens >= 1)
                {
                    int NumLinhas = clsDocDesconto.DocumentosDescontados.NumItens;
                    for (int i = 1; i <= NumLinhas; i++)
                    {
                        Linha = clsDocDesconto.DocumentosDescontados.GetEdita(i);
                        if (m_objErpBSO.PagamentosRecebimentos.Historico.Existe(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrig, Linha.NumPrestacaoOrig, Linha.NumTransferencia) == false)
                        {
                            ValidaActualizacao = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9523, "GCP"), Linha.FilialOrig, Linha.SerieOrig, Linha.TipoDocOrig, Linha.NumDocOrig) + Environment.NewLine;
                        }
                        if (m_objErpBSO.PagamentosRecebimentos.Pendentes.Existe(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrig, Linha.NumPrestacaoOrig, Linha.NumTransferencia) == false)
                        {
                            ValidaActualizacao = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9525, "GCP"), Linha.FilialOrig, Linha.SerieOrig, Linha.TipoDocOrig, Linha.NumDocOrig) + Environment.NewLine;
                        }
                        //verifica se o multiplicador corresponde
                        m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorOriginal(Linha.FilialOrig, Linha.ModuloOrig, Linha.TipoDocOrig, Linha.SerieOrig, Linha.NumDocOrig, Linha.Estado, ref VlrRec, ref MoedaDoc, ref CambioDoc, ref MoedaUEM, ref CambioMAlt, ref CambioMBase, Linha.NumPrestacaoOrig, Linha.NumTransferencia);
                        DecArrondOrigem = ReflectionHelper.GetPrimitiveValue<STDPriAPIDivisas.MOEDASTipoArred>(m_objErpBSO.Base.Moedas.DaValorAtributo(clsDocDesconto.Moeda, "DecArredonda"));
                        // The source pending value is converted from the source document's rate
                        // CambioDoc to the discount's Cambio, rounded by the DecArredonda setting
                        // of the discount's currency.
                        VlrRecPend = STDPriAPIDivisas.TransfMOrigMEsp(VlrRec, (double)CambioDoc, clsDocDesconto.Cambio, (int)DecArrondOrigem);
                        // The comparison is exact, so any rounding difference between the stored
                        // line value and the recomputed one fails the line with message 9527.
                        if (Linha.Valor != VlrRecPend)
                        {
                            ValidaActualizacao = false;
                            StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9527, "GCP"), clsDocDesconto.Tipodoc, Linha.TipoDocOrig, Linha.NumDocOrig, Linha.NumPrestacaoOrig) + Environment.NewLine;
                        }
                        // The blocked-period check does not depend on the line, yet it sits inside
                        // the loop; when it fires the method returns at once, skipping the
                        // remaining lines and the state checks.
                        if (Strings.Len(clsDocDesconto.Tipodoc) > 0 && clsDocDesconto.DataDoc > DateTime.FromOADate(0))
                        {
                            if (m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.PeriodoBloqueado(clsDocDesconto.Tipodoc, clsDocDesconto.DataDoc))
                            {
                                ValidaActualizacao = false;
                                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9065, "GCP") + Environment.NewLine + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(2826, "GCP");
                                return ValidaActualizacao;
                            }
                        }
                    }
                }
                else
                {
                    ValidaActualizacao = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9530, "GCP") + Environment.NewLine;
                }
                foreach (CctBE100.CctBELinhaDesconto tempLoopVar_Linha in clsDocDesconto.DocumentosDescontados)
                {
                    Linha = tempLoopVar_Linha;
                    // TipoConta and Estado are read from the line's pending item; when nothing
                    // comes back, StrEstado and StrEstadoDoc keep the previous line's values, or
                    // empty strings for the first line.
                    RsTemp = m_objErpBSO.PagamentosRecebimentos.Pendentes.DaValorAtributos(Linha.ModuloOrig, Linha.TipoDocOrig, Linha.NumDocOrig, Linha.NumPrestacaoOrig, Linha.SerieOrig, Linha.FilialOrig, Linha.Estado, Linha.NumTransferencia, new[] { "TipoConta", "Estado" });
                    if (RsTemp is object)
                    {
                        StrEstado = m_objErpBSO.DSO.Plat.Utils.FStr(RsTemp["TipoConta"].Valor);
                        StrEstadoDoc = m_objErpBSO.DSO.Plat.Utils.FStr(RsTemp["Estado"].Valor);
                        RsTemp = null;
                    }
                    // The discount type, account type and state are checked together; a false
                    // result adds message 9533 naming the source document and the discount type.
                    if (m_objErpBSO.DSO.PagamentosRecebimentos.TabCCorrentes.ExisteDocContaEstado(clsDocDesconto.Tipodoc, StrEstado, StrEstadoDoc) == false)
                    {
                        ValidaActualizacao = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9533, "GCP"), Linha.TipoDocOrig, Linha.NumDocOrig, clsDocDesconto.Tipodoc) + Environment.NewLine;
                    }
                    Linha = null;
                }
            }
            else
            {
                ValidaActualizacao = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9584, "GCP"), clsDocDesconto.Tipodoc, Conversions.ToInteger(m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.PagamentosRecebimentos.TabCCorrentes.DaValorAtributo(clsDocDesconto.Tipodoc, "TipoDocumento")))) + Environment.NewLine;
            }
            RsTemp = null;

            return ValidaActualizacao;
        }

        /// <summary>
        /// Existence check passed straight to the data layer, with no events.
        /// </summary>
        public bool Existe(string Filial, string TipoDoc, string strSerie, int Numdoc)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.Existe(Filial, TipoDoc, strSerie, Numdoc);
        }

        /// <summary>
        /// Adds one line for a source title to the given discount and returns that same instance.
        /// The title is read with Titulos.Edita only to build the suggested line; a ValorRecMLiq of
        /// 0 means the title's full ValorTotal is used.
        /// </summary>
        public CctBE100.CctBEDocumentoDesconto AdicionaLinha(CctBE100.CctBEDocumentoDesconto clsDocDesconto, string Filial, string Modulo, string TipoDoc, string strSerie, int Numdoc, double ValorRecMLiq)
        {
            CctBE100.CctBEDocumentoDesconto tmpAdicionaLinha = null;
            CctBE100.CctBELinhaDesconto Linha = null;
            //criado para permitir que o titulo esteja bloqueado por outro utilizador
            //o titulo e apenas necessitado para ser utilizado em adicionar linha
            CctBE100.CctBETitulo ClsTitulo = null;

            ClsTitulo = m_objErpBSO.PagamentosRecebimentos.Titulos.Edita(Filial, TipoDoc, strSerie, Numdoc, clsDocDesconto.TipoEntidade);
            //sugere a linha de desconto
            Linha = SugereDesconto(ClsTitulo, clsDocDesconto.Tipodoc, clsDocDesconto.TipoEntidade, clsDocDesconto.Entidade, Modulo, clsDocDesconto.Cambio, clsDocDesconto.MoedaDaUEM, clsDocDesconto.Moeda, ValorRecMLiq);
            //le os dados do documento original
            clsDocDesconto.DocumentosDescontados.Insere(Linha);
            tmpAdicionaLinha = clsDocDesconto;

            ClsTitulo = null;
            Linha = null;

            return tmpAdicionaLinha;
        }

        /// <summary>
        /// Builds a new line from the title's keys, rates, account type, state, entity and bank
        /// account; NumPrestacaoOrig is fixed at 1 and the source module comes from the caller. The
        /// amounts are then filled in by CalculaValoresADescontar.
        /// </summary>
        private CctBE100.CctBELinhaDesconto SugereDesconto(CctBE100.CctBETitulo ClsTitulo, string TipoDoc, string TipoEntidade, string Entidade, string Modulo, double CambioMoeda, bool MoedaDaUEM, string Moeda, double ValorRec)
        {
            CctBE100.CctBELinhaDesconto clsLinha = null;
            CctBE100.CctBELinhaDesconto tempSugereDesconto = null;
            double MoedaOrig = 0;

            tempSugereDesconto =  new CctBE100.CctBELinhaDesconto();
            clsLinha = tempSugereDesconto;

            clsLinha.FilialOrig = ClsTitulo.Filial;
            clsLinha.SerieOrig = ClsTitulo.Serie;
            clsLinha.NumDocOrig = ClsTitulo.NumDocInt;
            clsLinha.TipoDocOrig = ClsTitulo.Tipodoc;
            clsLinha.CambioDocOrig = ClsTitulo.Cambio;
            clsLinha.CambioMBaseDocOrig = ClsTitulo.CambioMBase;
            clsLinha.CambioMAltDocOrig = ClsTitulo.CambioMAlt;
            clsLinha.CorreccaoMonetaria = 0; //Serão gravadas no Desconto e não aqui!
            clsLinha.NumPrestacaoOrig = 1;
            clsLinha.TipoConta = ClsTitulo.TipoConta;
            clsLinha.Estado = ClsTitulo.Estado;
            clsLinha.TipoEntidade = ClsTitulo.TipoEntidade;
            clsLinha.Entidade = ClsTitulo.Entidade;
            clsLinha.ModuloOrig = Modulo;
            clsLinha.MoedaDocOrig = ClsTitulo.Moeda;
            clsLinha.MoedaDaUEMDocOrig = ClsTitulo.MoedaDaUEM;
            clsLinha.ContaBancosOrig = ClsTitulo.ContaBancaria;
            // A zero ValorRec selects the title's ValorTotal; any other value is used as given.
            if (ValorRec == 0)
            {
                MoedaOrig = ClsTitulo.ValorTotal;
            }
            else
            {
                MoedaOrig = ValorRec;
            }

            CalculaValoresADescontar(ClsTitulo, clsLinha, CambioMoeda, MoedaDaUEM, Moeda, MoedaOrig);

            tempSugereDesconto = clsLinha;
            clsLinha = null;

            return tempSugereDesconto;
        }

        /// <summary>
        /// Fills the line's two amounts. Valor is the title's ValorPendente converted from the
        /// title's rate to the discount rate CambioMoeda, rounded for the discount currency.
        /// ValorRecMoedaOrig is ValorRec converted the other way, from CambioMoeda back to the
        /// title's rate, rounded for the title currency.
        /// </summary>
        private void CalculaValoresADescontar(CctBE100.CctBETitulo ClsTitulo, CctBE100.CctBELinhaDesconto clsLinha, double CambioMoeda, bool MoedaDaUEM, string Moeda, double ValorRec)
        {
            // Both rounding modes start at MOEDAS_ArredValor and keep it when Moeda is empty; the
            // second lookup, for the title's currency, is also gated on the discount currency
            // being set.
            STDPriAPIDivisas.MOEDASTipoArred DecArredondo = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
            STDPriAPIDivisas.MOEDASTipoArred DecArredondoOrigem = STDPriAPIDivisas.MOEDASTipoArred.MOEDAS_ArredValor;
            double VlrRecOriginal = 0;

            // ************ DESCONTO ************
            //Determina as decimas de arrendondamento do documento do desconto

            if (Strings.Len(Moeda) != 0)
            {
                DecArredondo = ReflectionHelper.GetPrimitiveValue<STDPriAPIDivisas.MOEDASTipoArred>(m_objErpBSO.Base.Moedas.DaValorAtributo(Moeda, "DecArredonda"));
            }

            // Pending value of the title in the discount currency.
            VlrRecOriginal = STDPriAPIDivisas.TransfMOrigMEsp(ClsTitulo.ValorPendente, ClsTitulo.Cambio, CambioMoeda, (int)DecArredondo);

            //Calcula o Valor em Moeda da UEM
            clsLinha.Valor = VlrRecOriginal;

            // ************ Histórico ************
            //Determina as decimas de arrendondamento
            if (Strings.Len(Moeda) != 0)
            {
                DecArredondoOrigem = ReflectionHelper.GetPrimitiveValue<STDPriAPIDivisas.MOEDASTipoArred>(m_objErpBSO.Base.Moedas.DaValorAtributo(ClsTitulo.Moeda, "DecArredonda"));
            }

            //Calcula o Valor em Moeda da UEM
            clsLinha.ValorRecMoedaOrig = STDPriAPIDivisas.TransfMOrigMEsp(ValorRec, CambioMoeda, ClsTitulo.Cambio, (int)DecArredondoOrigem);
        }

        /// <summary>
        /// Writes one attribute in its own transaction, with the same lock-retry loop as Remove; no
        /// extensibility events are fired.
        /// </summary>
        public void ActualizaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo, object Valor)
        {
            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    // Utilizar a primeira camada da DLL para trabalhar sobre os registos da tabela DocumentosDesconto
                    m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.ActualizaValorAtributo(TipoDoc, Numdoc, Filial, Serie, Atributo, Valor);
                    m_objErpBSO.TerminaTransaccao();
                    return;
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        //Não é LOCK propaga a excepção
                        throw;
                    }
                }
            }
        }

        public void ActualizaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, StdBECampos Atributos)
        {
            // A null collection is rejected with ExpectedException 3000 before any transaction
            // starts; an empty one returns without touching the database.
            if (Atributos is null)
            {
                throw new ExpectedException(3000, "_CctBSDescontos.ActualizaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
            }
            if (Atributos.NumItens == 0)
            {
                return;
            }
            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    // Utilizar a primeira camada da DLL para trabalhar sobre os registos da tabela Descontos
                    m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.ActualizaValorAtributos(TipoDoc, Numdoc, Filial, Serie, Atributos);
                    m_objErpBSO.TerminaTransaccao();
                    return;
                }
                catch
                {
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        //Não é LOCK propaga a excepção
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the data layer's user-field definitions only when PossuiExtensibilidadeBD is
        /// true; otherwise a new, empty StdBEDefCamposUtil, so the result is never null.
        /// </summary>
        public StdBEDefCamposUtil DaDefCamposUtil()
        {
            // Modulos - 28/07/2003 - Novos atributos de extensibilidade
            if (PossuiExtensibilidadeBD())
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.DaDefCamposUtil();
            }
            else
            {
                return new StdBEDefCamposUtil();
            }
        }

        /// <summary>
        /// Single-attribute read passed straight to the data layer, without locking or events.
        /// </summary>
        public object DaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo)
        {
            // Utilizar a primeira camada da DLL para trabalhar sobre os registos da tabela Descontos
            return m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.DaValorAtributo(TipoDoc, Numdoc, Filial, Serie, Atributo);
        }

        public StdBECampos DaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.Descontos.DaValorAtributos(TipoDoc, Numdoc, Filial, Serie, Atributos);
        }

        public string ExtensibilityController = "CctBSDescontos";

        /// <summary>
        /// Shared business object used by most methods; set through ErpBSO and cleared by the
        /// finalizer.
        /// </summary>
        private ErpBusiness m_objErpBSO = null;

        internal CctBSDescontos()
        {
        }

        /// <summary>
        /// Aggregation record filled by AgregaLinhasDesc and read by PreencheHistorico; as a struct
        /// it is copied on every assignment, which is why AgregaLinhasDesc writes each changed
        /// element back into the array.
        /// </summary>
        private struct TLinhaAgregada
        {
            public string TipoConta;
            public string TipoEntidade;
            public string Entidade;
            public double TotalRecebido;
            public short NumTransferencia;

            /// <summary>
            /// A default struct has null strings; this sets the three key strings to empty, while
            /// TotalRecebido and NumTransferencia keep their default of zero.
            /// </summary>
            public static TLinhaAgregada CreateInstance()
            {
                TLinhaAgregada result = new TLinhaAgregada();
                result.TipoConta = string.Empty;
                result.TipoEntidade = string.Empty;
                result.Entidade = string.Empty;
                return result;
            }
        }
    }
}
