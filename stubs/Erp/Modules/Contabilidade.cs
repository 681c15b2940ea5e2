// Stand-in for the ERP's Accounting module services (ErpBusiness.Contabilidade, DSO.Contabilidade): document links, journals, accounting documents, stamp plan.
namespace CblBS100
{
    using System.Data;
    using CblBE100;
    using ModulosBS100;

    public class CblBS : ICblBS100.ICblBS
    {
        public CblBS(ErpDS100.ErpDSO dso)
        {
            ConfiguracaoDocCBL = new CblBSConfiguracaoDocCBL(dso);
            Diarios = new CblBSDiarios(dso);
            Documentos = new CblBSDocumentos(dso);
            Params = new CblBSParams(dso);
            PlanoSelo = new CblBSPlanoSelo(dso);
        }

        public CblBSConfiguracaoDocCBL ConfiguracaoDocCBL { get; private set; }
        public CblBSDiarios Diarios { get; private set; }
        public CblBSDocumentos Documentos { get; private set; }
        public CblBSParams Params { get; private set; }
        public CblBSPlanoSelo PlanoSelo { get; private set; }
    }

    // The Accounting module's data layer (DSO.Contabilidade).
    public class CblDS
    {
        public CblDS(ErpDS100.ErpDSO dso)
        {
            ConfiguracaoDocCBL = new CblBSConfiguracaoDocCBL(dso);
            ConfiguracaoTabCBL = new CblDSConfiguracaoTabCBL(dso);
        }

        public CblBSConfiguracaoDocCBL ConfiguracaoDocCBL { get; private set; }
        public CblDSConfiguracaoTabCBL ConfiguracaoTabCBL { get; private set; }
    }

    // How each document type of each module links to accounting, per fiscal year and chart.
    public class CblBSConfiguracaoDocCBL : ServicoModulo
    {
        public CblBSConfiguracaoDocCBL(ErpDS100.ErpDSO dso) : base(dso) { }

        public dynamic DaValorAtributo(int Ano, string Plano, string Modulo, string TipoDoc, string Atributo)
        {
            return ValorReg("ConfiguracaoDocCBL", "Ano,Plano,Modulo,TipoDoc", new object[] { Ano, Plano, Modulo, TipoDoc }, Atributo);
        }

        public void Remove(string Modulo, string TipoDoc)
        {
            ApagaReg("ConfiguracaoDocCBL", "Modulo,TipoDoc", Modulo, TipoDoc);
        }
    }

    // Account-link settings of entities of the other tables (account types, ...).
    public class CblDSConfiguracaoTabCBL : ServicoModulo
    {
        public CblDSConfiguracaoTabCBL(ErpDS100.ErpDSO dso) : base(dso) { }

        public void LimpaDadosEntidade(CblBECnfTabLinhaLigCBL.TETipoTabela TipoTabela, string Entidade)
        {
            ApagaReg("ConfiguracaoTabCBL", "TipoTabela,Entidade", TipoTabela, Entidade);
        }
    }

    public class CblBSDiarios : ServicoModulo
    {
        public CblBSDiarios(ErpDS100.ErpDSO dso) : base(dso) { }

        /// <summary>Releases a number reserved in a journal.</summary>
        public void AnulaReserva(int Ano, string Diario, int NumDiario)
        {
            ApagaReg("DiariosReservas", "Ano,Diario,NumDiario", Ano, Diario, NumDiario);
        }
    }

    public class CblBSDocumentos : ServicoModulo
    {
        public CblBSDocumentos(ErpDS100.ErpDSO dso) : base(dso) { }

        /// <summary>The accounting document with this id marked as cancelled, ready to be saved (null when there is none).</summary>
        public CblBEDocumento PreencheDadosDocumentoAnuladoID(string ID, string ModuloOrigem)
        {
            CblBEDocumento documento = LeReg<CblBEDocumento>("CabecMovCBL", "ID", ID);
            if (documento != null) documento.Anulado = true;
            return documento;
        }

        public void Actualiza(CblBEDocumento Documento)
        {
            GravaReg("CabecMovCBL", "ID", Documento);
        }

        public void Remove(int Ano, string Diario, int NumDiario, bool RemoveLigacoes, string Avisos, string Origem)
        {
            ApagaReg("CabecMovCBL", "Ano,Diario,NumDiario", Ano, Diario, NumDiario);
        }

        public void RemoveID(string ID, string Avisos = null, string Origem = null)
        {
            ApagaReg("CabecMovCBL", "ID", ID);
        }
    }

    public class CblBSParams : ServicoModulo
    {
        public CblBSParams(ErpDS100.ErpDSO dso) : base(dso) { }

        /// <summary>The default entry type of the accounting parameters ("" when not set).</summary>
        public string TipoLancamentoBase
        {
            get
            {
                DataTable dt = Consulta("SELECT TipoLancamentoBase FROM ParametrosCBL LIMIT 1");
                return dt.Rows.Count == 0 ? "" : (string)Converte(dt.Rows[0][0], typeof(string));
            }
        }
    }

    public class CblBSPlanoSelo : ServicoModulo
    {
        public CblBSPlanoSelo(ErpDS100.ErpDSO dso) : base(dso) { }

        public bool Existe(int Ano, string Selo)
        {
            return ExisteReg("PlanoSelo", "Ano,Selo", Ano, Selo);
        }
    }
}
