// Stands in for the ERP's common document functions (FuncoesBS.Documentos): validations, accounting data, credit limits, withholdings, locks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using StdPlatBS100;
using u2ldivis = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2ldivis;
using u2lpri = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2lpri;

namespace FuncoesComuns100
{
    public class clsBSDocumentos
    {
        // Characters a code may not hold: they break SQL text, file names or searches.
        private const string CaracteresInvalidos = "'\"%*?[]\\/;&<>|#";

        // SAF-T document types of the current accounts: invoices and notes (debit or credit) and receipts.
        private static readonly string[] TiposSAFTDebito = { "FT", "FS", "FR", "ND" };
        private static readonly string[] TiposSAFTCredito = { "NC" };
        private static readonly string[] TiposSAFTRecibo = { "RC", "RG" };

        private readonly ErpBS100.ErpBusiness m_objErpBSO;
        private readonly clsBSEntidades m_objEntidades;
        private readonly clsFuncoesUtilsDS m_objUtilsDS;

        public clsBSDocumentos(ErpBS100.ErpBusiness objErpBSO, clsBSEntidades objEntidades)
        {
            m_objErpBSO = objErpBSO;
            m_objEntidades = objEntidades;
            m_objUtilsDS = new clsFuncoesUtilsDS(objErpBSO.DSO);
        }

        private DataTable Consulta(string sql, params object[] valores)
        {
            return m_objErpBSO.DSO.BaseDados.ConsultaParametros(sql, valores);
        }

        private string Texto(string texto, params object[] valores)
        {
            return m_objErpBSO.DSO.Plat.Strings.Formata(texto, valores) + Environment.NewLine;
        }

        /// <summary>Fills the document's accounting data (year, journal, number, state) from its posting, when it has one.</summary>
        public void PreencheDadosCBL(string Modulo, dynamic Documento)
        {
            int intAno = Documento.CBLAno;
            string strDiario = Documento.CBLDiario;
            int intNumDiario = Documento.CBLNumDiario;
            int intEstado = Documento.CBLEstado;
            DateTime dtData = StdBSUtils.DataVazia;
            m_objErpBSO.Base.LigacaoCBL.BDDevolveDiarioNumero((string)Documento.Filial, Modulo, (string)Documento.Tipodoc, (string)Documento.Serie, m_objErpBSO.DSO.Plat.Utils.FInt(Documento.NumDoc),
                ref intAno, ref strDiario, ref intNumDiario, ref dtData, ref intEstado);
            Documento.CBLAno = intAno;
            Documento.CBLDiario = strDiario;
            Documento.CBLNumDiario = intNumDiario;
            Documento.CBLEstado = intEstado;
        }

        /// <summary>Whether documents in this account and state count for the entity's debit total (the state is one of the account type's).</summary>
        public bool daGereLimiteCredito(string Modulo, string TipoDoc, string TipoConta, string Estado)
        {
            return Consulta("SELECT 1 FROM EstadosConta WHERE TipoConta = @p1 AND Estado = @p2", TipoConta, Estado).Rows.Count > 0;
        }

        /// <summary>A bill that raises the entity's debt over its credit limit (none when 0) adds a message and answers false, when the call's operation is the entity's setting.</summary>
        public bool ValidaLimiteCredito(string Modulo, CctBE100.CctBETabCCorrentes TabDoc, CctBE100.CctBETitulo Titulo, int Operacao, ref string Mensagem)
        {
            string strNatureza = m_objEntidades.DaNaturezaEntidade(Titulo.TipoEntidade, Titulo.Entidade);
            bool blnAumentaDivida = (strNatureza == "C" && TabDoc.Natureza == "D") || (strNatureza == "F" && TabDoc.Natureza == "C");
            if (!blnAumentaDivida)
            {
                return true;
            }
            double dblLimite = m_objErpBSO.DSO.Plat.Utils.FDbl(m_objEntidades.DaValorEntidade(Titulo.TipoEntidade, Titulo.Entidade, "LimiteCredito"));
            if (dblLimite <= 0)
            {
                return true;
            }
            // The module writes an entity's debt into TotalDeb as a negative amount (customers and suppliers alike).
            double dblDivida = -m_objErpBSO.DSO.Plat.Utils.FDbl(m_objEntidades.DaValorEntidade(Titulo.TipoEntidade, Titulo.Entidade, "TotalDeb"));
            double dblTotal = dblDivida + u2ldivis.X_TransfMOrigMBaseEx(Math.Abs(Titulo.ValorTotal), Titulo.Cambio, Titulo.CambioMBase, 0, 1);
            // The entity's OperacaoLimiteCredito says whether going over the limit warns or blocks (blocks when not set).
            bool blnAvisa = m_objErpBSO.DSO.Plat.Utils.FInt(m_objEntidades.DaValorEntidade(Titulo.TipoEntidade, Titulo.Entidade, "OperacaoLimiteCredito")) == ConstantesPrimavera100.LimitesCredito.Operacao_Avisar;
            if (dblTotal <= dblLimite || Operacao != (blnAvisa ? ConstantesPrimavera100.LimitesCredito.Operacao_Avisar : ConstantesPrimavera100.LimitesCredito.Operacao_Bloquear))
            {
                return true;
            }
            Mensagem = Mensagem + Texto("O limite de crédito (@1@) da entidade @2@ é excedido: o total em dívida passa a @3@.", dblLimite, Titulo.Entidade, dblTotal);
            return false;
        }

        /// <summary>+1 for a debit document, -1 for a credit one.</summary>
        public int DaFactorNaturezaDoc(string Modulo, string TipoDoc, string IdMovCBL)
        {
            int intControlo = -1;
            return m_objUtilsDS.DaFactorNaturezaDoc(Modulo, TipoDoc, ref intControlo, IdMovCBL);
        }

        /// <summary>Records the document type as an origin of documents of the module (with its scenario).</summary>
        public void CriaTipoOrigemDocumento(string Origem, string Modulo, CctBE100.CctBETabCCorrentes Documento)
        {
            m_objErpBSO.DSO.BaseDados.ExecutaParametros("DELETE FROM TiposOrigem WHERE Origem = @p1 AND Modulo = @p2 AND TipoDocumento = @p3", Origem, Modulo, Documento.Documento);
            m_objErpBSO.DSO.BaseDados.ExecutaParametros("INSERT INTO TiposOrigem (Origem, Modulo, TipoDocumento, CodigoCenario) VALUES (@p1, @p2, @p3, @p4)", Origem, Modulo, Documento.Documento, Documento.CodigoCenario);
        }

        /// <summary>Whether a code holds none of the characters a code may not hold.</summary>
        public bool ValidaCaracteresInvalidos(string Codigo)
        {
            return (Codigo ?? "").IndexOfAny(CaracteresInvalidos.ToCharArray()) < 0;
        }

        /// <summary>Each bank link of a document type must name a treasury movement that exists.</summary>
        public bool ValidaLigaBancos(object LigacoesBancos, ref string Erro)
        {
            bool blnValida = true;
            if (LigacoesBancos is IEnumerable ligacoes)
            {
                foreach (dynamic ligacao in ligacoes)
                {
                    string strMovim = ligacao.Movim;
                    if (!string.IsNullOrEmpty(strMovim) && !m_objErpBSO.Tesouraria.TabBancos.Existe(strMovim))
                    {
                        blnValida = false;
                        Erro = Erro + Texto("O movimento de tesouraria @1@ não existe.", strMovim);
                    }
                }
            }
            return blnValida;
        }

        /// <summary>A document type that may be reversed must name its reversal document: an existing one of the opposite nature, with an existing series when given.</summary>
        public bool ValidaDocEstorno(CctBE100.CctBETabCCorrentes Documento, ref string Erro, string Modulo)
        {
            if (!Documento.PermiteEstorno)
            {
                return true;
            }
            if (string.IsNullOrEmpty(Documento.DocumentoEstorno))
            {
                Erro = Erro + Texto("É obrigatório indicar o documento de estorno do documento @1@.", Documento.Documento);
                return false;
            }
            bool blnValida = true;
            if (Documento.DocumentoEstorno != Documento.Documento)
            {
                DataTable dt = Consulta("SELECT Natureza FROM DocumentosCCT WHERE Documento = @p1", Documento.DocumentoEstorno);
                if (dt.Rows.Count == 0)
                {
                    Erro = Erro + Texto("O documento de estorno @1@ não existe.", Documento.DocumentoEstorno);
                    return false;
                }
                if (m_objErpBSO.DSO.Plat.Utils.FStr(dt.Rows[0][0]) == Documento.Natureza)
                {
                    blnValida = false;
                    Erro = Erro + Texto("O documento de estorno @1@ tem de ter a natureza inversa da do documento @2@.", Documento.DocumentoEstorno, Documento.Documento);
                }
            }
            if (!string.IsNullOrEmpty(Documento.SerieDocEstorno) && !m_objErpBSO.Base.Series.Existe(Modulo, Documento.DocumentoEstorno, Documento.SerieDocEstorno))
            {
                blnValida = false;
                Erro = Erro + Texto("A série @1@ do documento de estorno @2@ não existe.", Documento.SerieDocEstorno, Documento.DocumentoEstorno);
            }
            return blnValida;
        }

        /// <summary>The document types that use this one as their reversal document must keep the opposite nature of this one.</summary>
        public bool ValidaDocsEstornoAssociados(CctBE100.CctBETabCCorrentes Documento, ref string Erro, string Modulo)
        {
            bool blnValida = true;
            DataTable dt = Consulta("SELECT Documento FROM DocumentosCCT WHERE DocumentoEstorno = @p1 AND Documento <> @p1 AND PermiteEstorno = 1 AND Natureza = @p2 ORDER BY Documento", Documento.Documento, Documento.Natureza);
            foreach (DataRow r in dt.Rows)
            {
                blnValida = false;
                Erro = Erro + Texto("O documento @1@ usa @2@ como documento de estorno e tem a mesma natureza.", r[0], Documento.Documento);
            }
            return blnValida;
        }

        /// <summary>A SAF-T type, when given, must be one of the current accounts' (invoices, notes, receipts) and of the document's nature.</summary>
        public bool ValidaTipoDocumentoSAFT(string Modulo, string TipoDocumentoSAFT, int TipoDocumento, bool AutoFacturacao, string Natureza, bool EmModoEdicao, DateTime Data, ref string Erro, ref string Avisos, bool DocumentoExterno, bool ValidaNatureza)
        {
            if (string.IsNullOrEmpty(TipoDocumentoSAFT))
            {
                return true;
            }
            bool blnDebito = Array.IndexOf(TiposSAFTDebito, TipoDocumentoSAFT) >= 0;
            bool blnCredito = Array.IndexOf(TiposSAFTCredito, TipoDocumentoSAFT) >= 0;
            if (!blnDebito && !blnCredito && Array.IndexOf(TiposSAFTRecibo, TipoDocumentoSAFT) < 0)
            {
                Erro = Erro + Texto("O tipo de documento SAF-T @1@ não é válido para o módulo @2@.", TipoDocumentoSAFT, Modulo);
                return false;
            }
            if ((blnDebito && Natureza != "D") || (blnCredito && Natureza != "C"))
            {
                Erro = Erro + Texto("O tipo de documento SAF-T @1@ não corresponde à natureza @2@ do documento.", TipoDocumentoSAFT, Natureza);
                return false;
            }
            return true;
        }

        /// <summary>Whether the company's location requires certified documents (Portugal).</summary>
        public bool LocalizacaoCertificacao()
        {
            return m_objErpBSO.Contexto.LocalizacaoSede == StdBE100.StdBETipos.EnumLocalizacaoSede.POR;
        }

        /// <summary>The other withholdings of a sales or purchase document's entity on its total less VAT, all read from its header.</summary>
        public CctBE100.CctBEResumoRetencoes CalculaRetencoesVndComp(dynamic Documento, string Modulo, double Incidencia, double TotalIva, string TipoEntidade, string Entidade, string Moeda, bool IncidenciaComIva)
        {
            DataTable dt = Consulta("SELECT IFNULL(TotalDocumento, 0) - IFNULL(TotalIva, 0) FROM " + (Modulo == "C" ? "CabecCompras" : "CabecDoc") + " WHERE ID = @p1", (string)Documento.ID);
            double dblIncidencia = dt.Rows.Count == 0 ? 0 : m_objErpBSO.DSO.Plat.Utils.FDbl(dt.Rows[0][0]);
            int intDecimais = m_objErpBSO.DSO.Plat.Utils.FInt(m_objErpBSO.Base.Moedas.DaValorAtributo((string)Documento.Moeda, "DecArredonda"));
            return Retencoes((string)Documento.TipoEntidade, (string)Documento.Entidade, dblIncidencia, intDecimais);
        }

        /// <summary>The other withholdings of a history line's entity on its pending value less VAT and discount, with the document's sign.</summary>
        public CctBE100.CctBEResumoRetencoes CalculaRetencoesEmFalta(string IdHistorico, string IdLinhaDoc, DateTime Data, double ValorPendente, double TotalIva, double ValorDesconto, int DecArredonda, int FactorNatureza,
            DataTable RetencoesExistentes, Dictionary<string, CmpBE100.CmpBEDocumentoCompra> DocumentosCompra, Dictionary<string, VndBE100.VndBEDocumentoVenda> DocumentosVenda, bool CalculaEmFalta)
        {
            DataTable dt = Consulta("SELECT TipoEntidade, Entidade FROM Historico WHERE ID = @p1", IdHistorico);
            if (dt.Rows.Count == 0)
            {
                return new CctBE100.CctBEResumoRetencoes();
            }
            double dblIncidencia = (Math.Abs(ValorPendente) - TotalIva - ValorDesconto) * (FactorNatureza < 0 ? -1 : 1);
            return Retencoes(m_objErpBSO.DSO.Plat.Utils.FStr(dt.Rows[0]["TipoEntidade"]), m_objErpBSO.DSO.Plat.Utils.FStr(dt.Rows[0]["Entidade"]), dblIncidencia, DecArredonda);
        }

        // One withholding line per other withholding of the entity: a percentage of the incidence, or its fixed value (TipoValor 0).
        private CctBE100.CctBEResumoRetencoes Retencoes(string TipoEntidade, string Entidade, double Incidencia, int Decimais)
        {
            var objResumo = new CctBE100.CctBEResumoRetencoes();
            DataTable dt = Consulta("SELECT TipoEntidadeRetencao, EntidadeRetencao, TipoValor, Valor FROM OutrasRetencoes WHERE TipoEntidade = @p1 AND Entidade = @p2 ORDER BY rowid", TipoEntidade, Entidade);
            foreach (DataRow r in dt.Rows)
            {
                string strTipoEntRet = m_objErpBSO.DSO.Plat.Utils.FStr(r["TipoEntidadeRetencao"]);
                string strEntRet = m_objErpBSO.DSO.Plat.Utils.FStr(r["EntidadeRetencao"]);
                double dblValor = m_objErpBSO.DSO.Plat.Utils.FDbl(r["Valor"]);
                var objLinha = new CctBE100.CctBEResumoRetencao
                {
                    TipoEntidadeRetencao = strTipoEntRet,
                    EntidadeRetencao = strEntRet,
                    TipoRetencao = 1,
                    Incidencia = Incidencia
                };
                if (m_objErpBSO.DSO.Plat.Utils.FInt(r["TipoValor"]) != 0)
                {
                    objLinha.Percentagem = dblValor;
                    objLinha.Valor = u2lpri.Arredonda(Incidencia * dblValor / 100, (short)Decimais);
                }
                else
                {
                    objLinha.Valor = Incidencia < 0 ? -dblValor : dblValor;
                }
                objResumo.Insere(objLinha);
            }
            return objResumo;
        }

        /// <summary>The reason of a reversal, with its description, for a document's notes ("" without a reason).</summary>
        public string DaInfoMotivoEstorno(string Motivo)
        {
            if (string.IsNullOrEmpty(Motivo))
            {
                return "";
            }
            DataTable dt = Consulta("SELECT Descricao FROM MotivosEstorno WHERE Motivo = @p1", Motivo);
            return dt.Rows.Count == 0 ? "Motivo: " + Motivo : "Motivo: " + Motivo + " - " + m_objErpBSO.DSO.Plat.Utils.FStr(dt.Rows[0][0]);
        }

        /// <summary>Row locks of a settlement or transfer (its entity and series): one process holds the whole database inside its transaction, so there is nothing to lock.</summary>
        public void BloqueiaRegistosDocumentoLiquidacaoTransferencia(dynamic Documento)
        {
        }

        /// <summary>A document sent electronically must name an entity that exists (documents without an entity type go as they are).</summary>
        public bool ValidaTransacaoElectronica(dynamic Documento, string Modulo, ref string Erros, string CodComunicacao)
        {
            string strTipoEntidade = Documento.TipoEntidade;
            if (string.IsNullOrEmpty(strTipoEntidade))
            {
                return true;
            }
            return m_objEntidades.ExisteEntidade(strTipoEntidade, (string)Documento.Entidade, ref Erros);
        }

        /// <summary>Whether an active communication channel handles documents of this module and type.</summary>
        public bool DocumentoTrataTransacao(ErpBS100.ErpBusiness objErpBSO, string Modulo, dynamic Documento, string CodComunicacao)
        {
            return objErpBSO.DSO.BaseDados.ConsultaParametros("SELECT 1 FROM ParametrosComunicacaoDocs D INNER JOIN ParametrosComunicacao P ON P.CodComunicacao = D.CodComunicacao"
                + " WHERE D.CodComunicacao = @p1 AND D.Modulo = @p2 AND D.TipoDoc = @p3 AND IFNULL(P.Activo, 0) = 1", CodComunicacao, Modulo, (string)Documento.Tipodoc).Rows.Count > 0;
        }

        /// <summary>A document of this branch is dated within its series' period and, where certified, a new one not before the series' last.</summary>
        public bool ValidaDatasDocumentos(string Modulo, string Filial, string TipoDoc, string Serie, int NumDoc, DateTime DataDoc, bool EmModoEdicao, ref string Erro)
        {
            if (Modulo != "M" || (!string.IsNullOrEmpty(Filial) && Filial != m_objErpBSO.Base.Filiais.CodigoFilial))
            {
                return true;
            }
            DataTable dt = Consulta("SELECT DataInicial, DataFinal, DataUltimoDoc FROM SeriesCCT WHERE TipoDoc = @p1 AND Serie = @p2", TipoDoc, Serie);
            if (dt.Rows.Count == 0)
            {
                return true;
            }
            bool blnValida = true;
            DateTime dtInicial = m_objErpBSO.DSO.Plat.Utils.FData(dt.Rows[0]["DataInicial"], true);
            DateTime dtFinal = m_objErpBSO.DSO.Plat.Utils.FData(dt.Rows[0]["DataFinal"], true);
            DateTime dtUltimo = m_objErpBSO.DSO.Plat.Utils.FData(dt.Rows[0]["DataUltimoDoc"], true);
            if ((dtInicial > StdBSUtils.DataVazia && DataDoc.Date < dtInicial) || (dtFinal > StdBSUtils.DataVazia && DataDoc.Date > dtFinal))
            {
                blnValida = false;
                Erro = Erro + Texto("A data do documento está fora do período da série @1@ do documento @2@.", Serie, TipoDoc);
            }
            if (!EmModoEdicao && LocalizacaoCertificacao() && dtUltimo > StdBSUtils.DataVazia && DataDoc.Date < dtUltimo)
            {
                blnValida = false;
                Erro = Erro + Texto("A data do documento é anterior à do último documento da série @1@ do documento @2@.", Serie, TipoDoc);
            }
            return blnValida;
        }

        /// <summary>True when a later settlement (by date, then last update), not cancelled, settled the same origin item again.</summary>
        public bool VerificaSeUltimaLiquidacao(string TipoDoc, int NumDoc, string Serie, DateTime DataDoc, string ModuloOrig, string SerieOrig, string FilialOrig, string TipoDocOrig, int NumDocOrigInt, int NumPrestacaoOrig, int NumTransferencia,
            DateTime DataUltimaActualizacao, string TipoEntidade, string TipoConta, string Estado, ref string Erro)
        {
            DataTable dt = Consulta("SELECT L.TipoDoc, L.NumDoc, L.Serie FROM LinhasLiq L INNER JOIN CabLiq C ON C.Id = L.IdCabLiq AND IFNULL(C.Anulado, 0) = 0"
                + " WHERE L.ModuloOrig = @p1 AND L.FilialOrig = @p2 AND L.TipoDocOrig = @p3 AND L.SerieOrig = @p4 AND L.NumDocOrigInt = @p5 AND L.NumPrestacao = @p6 AND L.NumTransferencia >= @p7"
                + " AND NOT (L.TipoDoc = @p8 AND L.NumDoc = @p9 AND L.Serie = @p10)"
                + " AND (C.DataDoc > @p11 OR (C.DataDoc = @p11 AND C.DataUltimaActualizacao > @p12)) LIMIT 1",
                ModuloOrig, FilialOrig, TipoDocOrig, SerieOrig, NumDocOrigInt, NumPrestacaoOrig, NumTransferencia, TipoDoc, NumDoc, Serie, DataDoc, DataUltimaActualizacao);
            if (dt.Rows.Count == 0)
            {
                return false;
            }
            Erro = Erro + Texto("O documento @1@ @2@/@3@ liquidou depois o mesmo pendente.", dt.Rows[0]["TipoDoc"], dt.Rows[0]["Serie"], dt.Rows[0]["NumDoc"]);
            return true;
        }
    }
}
