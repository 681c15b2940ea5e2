// Stand-in for the ERP data service of current-account document types (DocumentosCCT, their account/state pairs and blocked periods).
namespace ICctDS100
{
    using System;
    using System.Collections.Generic;
    using CctBE100;
    using StdBE100;

    public class CctDSTabCCorrentes : CctDSBase
    {
        // Entity type code -> flag column of TiposConta saying the account type serves it.
        private static readonly Dictionary<string, string> ContaTipoEntidade = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "C", "Clientes" }, { "F", "Fornecedores" }, { "S", "Socios" }, { "E", "EntidadesPublicas" }, { "L", "CredoresSubscricoesNaoLiberadas" },
            { "T", "Consultores" }, { "I", "FornecedoresImobilizado" }, { "U", "Funcionarios" }, { "G", "Obrigacionistas" }, { "N", "Sindicatos" },
            { "A", "SubscritoresCapital" }, { "R", "OutrosCredores" }, { "D", "OutrosDevedores" }, { "B", "Bancos" }
        };

        public CctDSTabCCorrentes(ErpDS100.ErpDSO dso) : base(dso, "DocumentosCCT", "Documento")
        {
            DefLinhas = new[] { new Linhas("ContasEstado", "DocumentosCCContaEstado", "Documento") };
        }

        public bool LogActivo { get; set; }

        public bool Existe(string Documento) { return Existe_(Documento); }
        public CctBETabCCorrentes Edita(string Documento) { return Edita_<CctBETabCCorrentes>(Documento); }
        public void Actualiza(CctBETabCCorrentes clsTabCCorrente) { GravaEntidade(clsTabCCorrente, Tabela, Chaves); }
        public object DaValorAtributo(string Documento, string Atributo) { return Valor_(Atributo, Documento); }
        /// <summary>
        /// This and DaValorAtributosLock read exactly like their plain forms and take no row lock,
        /// unlike the ERP, whose Lock reads lock the record for the running transaction.
        /// </summary>
        public object DaValorAtributoLock(string Documento, string Atributo) { return Valor_(Atributo, Documento); }
        public StdBECampos DaValorAtributos(string Documento, params string[] Atributos) { return Valores_(Atributos, Documento); }
        public StdBECampos DaValorAtributosLock(string Documento, params string[] Atributos) { return Valores_(Atributos, Documento); }
        public void ActualizaValorAtributo(string Documento, string Atributo, object Valor) { GravaValor_(Atributo, Valor, Documento); }
        public void ActualizaValorAtributos(string Documento, StdBECampos Atributos) { GravaValores_(Atributos, Documento); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }

        public void Remove(string Documento)
        {
            RemoveTodosPeriodos(Documento);
            Remove_(Documento);
        }

        public void ActualizaContaEstado(CctBEContaEstadoCCT tmpContaEstado) { GravaEntidade(tmpContaEstado, "DocumentosCCContaEstado", Lista("Documento, TipoConta, Estado")); }
        public void RemoveContaEstado(string Documento) { ApagaReg("DocumentosCCContaEstado", Chaves, Documento); }
        public bool ExisteDocContaEstado(string Documento, string TipoConta, string Estado) { return ExisteReg("DocumentosCCContaEstado", Lista("Documento, TipoConta, Estado"), Documento, TipoConta, Estado); }

        public string DaEstadoConta(string Documento, string TipoConta)
        {
            object estado = Escalar("SELECT Estado FROM DocumentosCCContaEstado WHERE Documento = @p1 AND TipoConta = @p2 ORDER BY rowid LIMIT 1", Documento, TipoConta);
            return Convert.ToString(estado ?? Valor_("Estado", Documento));
        }

        // The document's account type that serves the entity type (the document's own account type when none of its pairs does).
        public string DaConta(string Documento, string TipoEntidade, bool ComAdiantamentos)
        {
            string coluna;
            object conta = null;
            if (ContaTipoEntidade.TryGetValue(TipoEntidade, out coluna))
            {
                conta = Escalar("SELECT d.TipoConta FROM DocumentosCCContaEstado d INNER JOIN TiposConta t ON t.Conta = d.TipoConta WHERE d.Documento = @p1 AND t.[" + coluna + "] = 1 ORDER BY d.rowid LIMIT 1", Documento);
            }
            return Convert.ToString(conta ?? Valor_("TipoConta", Documento));
        }

        public StdBELista LstDocCCorrentes() { return Lista(Consulta("SELECT * FROM DocumentosCCT ORDER BY Documento")); }

        public string DaNaturezaDoc(string TipoDocumento) { return Convert.ToString(Valor_("Natureza", TipoDocumento)); }

        public void BDDocLigacoes(string TipoDoc, ref bool LigaBNC, ref bool LigaCBL, ref bool MostraCBL)
        {
            StdBECampos campos = Valores_(new[] { "LigaBNC", "LigaCBL", "MostraCBL" }, TipoDoc);
            if (campos == null) return;
            LigaBNC = Convert.ToBoolean(campos["LigaBNC"].Valor);
            LigaCBL = Convert.ToBoolean(campos["LigaCBL"].Valor);
            MostraCBL = Convert.ToBoolean(campos["MostraCBL"].Valor);
        }

        public bool DocMovimentado(string Documento)
        {
            return Escalar("SELECT 1 WHERE EXISTS (SELECT 1 FROM Historico WHERE Modulo = 'M' AND TipoDoc = @p1) OR EXISTS (SELECT 1 FROM CabLiq WHERE TipoDoc = @p1)", Documento) != null;
        }

        public bool SerieMovimentada(string Documento, string Serie)
        {
            return Escalar("SELECT 1 WHERE EXISTS (SELECT 1 FROM Historico WHERE Modulo = 'M' AND TipoDoc = @p1 AND Serie = @p2) OR EXISTS (SELECT 1 FROM CabLiq WHERE TipoDoc = @p1 AND Serie = @p2)", Documento, Serie) != null;
        }

        public bool ExistemDocumentosCertificados(string TipoDocumento)
        {
            return ExistemDocumentosCertificados(TipoDocumento, null);
        }

        // Documents of the type (and series) that carry a signature.
        public bool ExistemDocumentosCertificados(string TipoDocumento, string Serie)
        {
            return Escalar("SELECT 1 FROM CabLiq WHERE TipoDoc = @p1 AND (@p2 IS NULL OR Serie = @p2) AND IFNULL(Assinatura, '') <> '' LIMIT 1", TipoDocumento, Serie) != null;
        }

        public bool ExistePeriodo(string strDocumento, DateTime datDataInicial, DateTime datDataFinal)
        {
            return Escalar("SELECT 1 FROM PeriodosDocumentosCCT WHERE Documento = @p1 AND date(DataInicial) = date(@p2) AND date(DataFinal) = date(@p3)", strDocumento, datDataInicial, datDataFinal) != null;
        }

        public void ActualizaPeriodo(string strDocumento, DateTime datDataInicial, DateTime datDataFinal)
        {
            if (!ExistePeriodo(strDocumento, datDataInicial, datDataFinal))
            {
                Executa("INSERT INTO PeriodosDocumentosCCT (Documento, DataInicial, DataFinal) VALUES (@p1, @p2, @p3)", strDocumento, datDataInicial, datDataFinal);
            }
        }

        public void RemovePeriodo(string strDocumento, DateTime datDataInicial, DateTime datDataFinal)
        {
            Executa("DELETE FROM PeriodosDocumentosCCT WHERE Documento = @p1 AND date(DataInicial) = date(@p2) AND date(DataFinal) = date(@p3)", strDocumento, datDataInicial, datDataFinal);
        }

        public void RemoveTodosPeriodos(string strDocumento) { ApagaReg("PeriodosDocumentosCCT", Chaves, strDocumento); }

        public StdBELista LstPeriodos(string strDocumento)
        {
            return Lista(Consulta("SELECT Documento, DataInicial, DataFinal FROM PeriodosDocumentosCCT WHERE Documento = @p1 ORDER BY DataInicial", strDocumento));
        }

        public bool PeriodoBloqueado(string strDocumento, DateTime datData)
        {
            return Escalar("SELECT 1 FROM PeriodosDocumentosCCT WHERE Documento = @p1 AND date(DataInicial) <= date(@p2) AND date(DataFinal) >= date(@p2) LIMIT 1", strDocumento, datData) != null;
        }
    }
}
