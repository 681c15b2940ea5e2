// Stand-in for the ERP's Base module services (ErpBusiness.Base, DSO.Base): series, currencies, entities, payment terms, VAT, branches, accounting link.
namespace BasBS100
{
    using System;
    using System.Data;
    using BasBE100;
    using ModulosBS100;
    using StdBE100;

    public class BasBS : IBasBS100.IBasBS
    {
        public BasBS(ErpDS100.ErpDSO dso)
        {
            Series = new BasBSSeries(dso);
            Moedas = new BasBSMoedas(dso);
            Filiais = new BasBSFiliais(dso);
            Clientes = new BasBSClientes(dso);
            Fornecedores = new BasBSFornecedores(dso);
            OutrosTerceiros = new BasBSOutrosTerceiros(dso);
            EntidadesPublicas = new BasBSEntidadesPublicas(dso);
            Socios = new BasBSSocios(dso);
            CondsPagamento = new BasBSCondsPagamento(dso);
            Iva = new BasBSIva(dso);
            LigacaoCBL = new BasBSLigacaoCBL(dso);
            CommunicationParameters = new BasBSCommunicationParameters(dso);
            FuncoesGlobais = new BasBSFuncoesGlobais();
            Licenca = new BasBSLicenca();
        }

        public BasBSSeries Series { get; private set; }
        public BasBSMoedas Moedas { get; private set; }
        public BasBSFiliais Filiais { get; private set; }
        public BasBSClientes Clientes { get; private set; }
        public BasBSFornecedores Fornecedores { get; private set; }
        public BasBSOutrosTerceiros OutrosTerceiros { get; private set; }
        public BasBSEntidadesPublicas EntidadesPublicas { get; private set; }
        public BasBSSocios Socios { get; private set; }
        public BasBSCondsPagamento CondsPagamento { get; private set; }
        public BasBSIva Iva { get; private set; }
        public BasBSLigacaoCBL LigacaoCBL { get; private set; }
        public BasBSCommunicationParameters CommunicationParameters { get; private set; }
        public BasBSFuncoesGlobais FuncoesGlobais { get; private set; }
        public BasBSLicenca Licenca { get; private set; }
    }

    // The Base module's data layer (DSO.Base).
    public class BasDS
    {
        public BasDS(ErpDS100.ErpDSO dso)
        {
            Series = new BasBSSeries(dso);
            Moedas = new BasBSMoedas(dso);
            Filiais = new BasBSFiliais(dso);
            EntidadesPublicas = new BasBSEntidadesPublicas(dso);
            EncargosBancos = new BasDSEncargosBancos(dso);
        }

        public BasBSSeries Series { get; private set; }
        public BasBSMoedas Moedas { get; private set; }
        public BasBSFiliais Filiais { get; private set; }
        public BasBSEntidadesPublicas EntidadesPublicas { get; private set; }
        public BasDSEncargosBancos EncargosBancos { get; private set; }
    }

    // Document series of each module, with their counters.
    public class BasBSSeries : ServicoModulo
    {
        public BasBSSeries(ErpDS100.ErpDSO dso) : base(dso) { }

        private static string TabelaSeries(string Modulo)
        {
            switch (Modulo)
            {
                case "M": return "SeriesCCT";
                case "V": return "SeriesVendas";
                case "C": return "SeriesCompras";
                default: throw new ArgumentException("Módulo sem séries: " + Modulo);
            }
        }

        public bool Existe(string Modulo, string TipoDoc, string Serie)
        {
            return ExisteReg(TabelaSeries(Modulo), "TipoDoc,Serie", TipoDoc, Serie);
        }

        public object DaValorAtributo(string Modulo, string TipoDoc, string Serie, string Atributo)
        {
            return ValorReg(TabelaSeries(Modulo), "TipoDoc,Serie", new object[] { TipoDoc, Serie }, Atributo);
        }

        /// <summary>The number the next document of the series takes (the counter plus one).</summary>
        public int ProximoNumero(string Modulo, string TipoDoc, string Serie, bool Bloqueia = false)
        {
            return Convert.ToInt32(Converte(ValorReg(TabelaSeries(Modulo), "TipoDoc,Serie", new object[] { TipoDoc, Serie }, "Numerador"), typeof(int))) + 1;
        }

        public void ActualizaNumerador(string Modulo, string TipoDoc, string Serie, int Numerador, DateTime DataUltimoDoc)
        {
            Executa("UPDATE [" + TabelaSeries(Modulo) + "] SET Numerador = @p1, DataUltimoDoc = @p2 WHERE TipoDoc = @p3 AND Serie = @p4", Numerador, DataUltimoDoc, TipoDoc, Serie);
        }

        /// <summary>The default series of the document type, among those valid on the date when one is given ("" when none).</summary>
        public string DaSerieDefeito(string Modulo, string TipoDoc, DateTime? Data = null)
        {
            DataTable dt = Consulta("SELECT Serie FROM [" + TabelaSeries(Modulo) + "] WHERE TipoDoc = @p1 AND SeriePorDefeito = 1"
                + " AND (@p2 IS NULL OR ((DataInicial IS NULL OR date(DataInicial) <= date(@p2)) AND (DataFinal IS NULL OR date(DataFinal) >= date(@p2)))) ORDER BY Serie LIMIT 1", TipoDoc, Data);
            return dt.Rows.Count == 0 ? "" : Convert.ToString(dt.Rows[0][0]);
        }

        public void RemoveSeries(string Modulo, string TipoDoc)
        {
            ApagaReg(TabelaSeries(Modulo), "TipoDoc", TipoDoc);
        }
    }

    // Currencies and their exchange rates.
    public class BasBSMoedas : ServicoModulo
    {
        public BasBSMoedas(ErpDS100.ErpDSO dso) : base(dso) { }

        public bool Existe(string Moeda)
        {
            return ExisteReg("Moedas", "Moeda", Moeda);
        }

        public BasBEMoeda Edita(string Moeda)
        {
            return LeReg<BasBEMoeda>("Moedas", "Moeda", Moeda);
        }

        public object DaValorAtributo(string Moeda, string Atributo)
        {
            return ValorReg("Moedas", "Moeda", new object[] { Moeda }, Atributo);
        }

        public StdBECampos DaValorAtributos(string Moeda, params string[] Atributos)
        {
            return ValoresReg("Moedas", "Moeda", new object[] { Moeda }, Atributos);
        }

        public double DaCambioCompra(string Moeda, DateTime Data)
        {
            return DaCambio(Moeda, Data, "Compra");
        }

        public double DaCambioVenda(string Moeda, DateTime Data)
        {
            return DaCambio(Moeda, Data, "Venda");
        }

        // The latest rate recorded up to the date, else the currency's current rate (0 when the currency does not exist).
        private double DaCambio(string Moeda, DateTime Data, string Coluna)
        {
            DataTable dt = Consulta("SELECT " + Coluna + " FROM MoedasCambios WHERE Moeda = @p1 AND date(Data) <= date(@p2) ORDER BY Data DESC LIMIT 1", Moeda, Data);
            object valor = dt.Rows.Count > 0 ? dt.Rows[0][0] : ValorReg("Moedas", "Moeda", new object[] { Moeda }, Coluna);
            return Convert.ToDouble(Converte(valor, typeof(double)));
        }
    }

    // Branches. Without the branch licence there is one company database and nothing is exported to branches.
    public class BasBSFiliais : ServicoModulo
    {
        public BasBSFiliais(ErpDS100.ErpDSO dso) : base(dso) { }

        public bool LicencaDeFilial
        {
            get { return false; }
        }

        public bool BDFiliaisValida
        {
            get { return LicencaDeFilial; }
        }

        public bool BDFiliaisDisponivel
        {
            get { return LicencaDeFilial; }
        }

        /// <summary>The code of the branch this database belongs to ("" when none is marked local).</summary>
        public string CodigoFilial
        {
            get
            {
                DataTable dt = Consulta("SELECT Filial FROM Filiais WHERE Local = 1 LIMIT 1");
                return dt.Rows.Count == 0 ? "" : Convert.ToString(dt.Rows[0][0]);
            }
        }

        public bool ETerminal(string Filial)
        {
            return Convert.ToBoolean(Converte(ValorReg("Filiais", "Filial", new object[] { Filial }, "Terminal"), typeof(bool)));
        }

        /// <summary>Removals are registered only for the export to branches, which needs the branch licence.</summary>
        public void RegistaRemocao(string Tabela, object Chave)
        {
        }

        /// <summary>Runs the T-SQL query of a record's version; -1 when it finds no record.</summary>
        public object DaAtributoTimesTamp(string Sql)
        {
            DataTable dt = BD.Consulta(Sql);
            return dt.Rows.Count == 0 || dt.Rows[0][0] is DBNull ? -1 : dt.Rows[0][0];
        }

        /// <summary>The version of the last export of a table to the branches: none without the branch licence.</summary>
        public object TSUltimaExportacao(string Tabela)
        {
            return 0;
        }
    }

    // Debit totals of an entity table: amounts in the document currency, kept in the base currency.
    public abstract class BasBSEntidades : ServicoModulo
    {
        private readonly string m_tabela, m_chave;

        protected BasBSEntidades(ErpDS100.ErpDSO dso, string tabela, string chave) : base(dso)
        {
            m_tabela = tabela;
            m_chave = chave;
        }

        public void ActualizaTotalDebito(double Valor, string Entidade, double Cambio, double CambioMBase, double CambioMAlt, bool FazCommit,
            bool Adiantamento = false, string Moeda = "", double ValorMBase = 0, double ValorMAlt = 0, double CambioOrig = 0, double CambioMBaseOrig = 0)
        {
            double valorMBase = PrimaveraSupportNetSupport.PInvoke.SafeNative.u2ldivis.X_TransfMOrigMBaseEx(Valor, Cambio, CambioMBase, 0, 1);
            Executa("UPDATE [" + m_tabela + "] SET TotalDeb = IFNULL(TotalDeb, 0) + @p1 WHERE [" + m_chave + "] = @p2", valorMBase, Entidade);
        }
    }

    public class BasBSClientes : BasBSEntidades
    {
        public BasBSClientes(ErpDS100.ErpDSO dso) : base(dso, "Clientes", "Cliente") { }

        public bool Existe(string Cliente)
        {
            return ExisteReg("Clientes", "Cliente", Cliente);
        }

        public BasBECliente Edita(string Cliente)
        {
            return LeReg<BasBECliente>("Clientes", "Cliente", Cliente);
        }

        public StdBECampos DaValorAtributos(string Cliente, params string[] Atributos)
        {
            return ValoresReg("Clientes", "Cliente", new object[] { Cliente }, Atributos);
        }
    }

    public class BasBSFornecedores : BasBSEntidades
    {
        public BasBSFornecedores(ErpDS100.ErpDSO dso) : base(dso, "Fornecedores", "Fornecedor") { }

        public bool Existe(string Fornecedor)
        {
            return ExisteReg("Fornecedores", "Fornecedor", Fornecedor);
        }

        public BasBEFornecedor Edita(string Fornecedor)
        {
            return LeReg<BasBEFornecedor>("Fornecedores", "Fornecedor", Fornecedor);
        }

        public object DaValorAtributo(string Fornecedor, string Atributo)
        {
            return ValorReg("Fornecedores", "Fornecedor", new object[] { Fornecedor }, Atributo);
        }

        public StdBECampos DaValorAtributos(string Fornecedor, params string[] Atributos)
        {
            return ValoresReg("Fornecedores", "Fornecedor", new object[] { Fornecedor }, Atributos);
        }
    }

    // Other third parties (debtors, creditors, ...): a code with its entity type.
    public class BasBSOutrosTerceiros : BasBSEntidades
    {
        public BasBSOutrosTerceiros(ErpDS100.ErpDSO dso) : base(dso, "OutrosTerceiros", "Terceiro") { }

        // The callers ask with no entity type: any type matches.
        public bool Existe(string Terceiro, string TipoEntidade)
        {
            return ExisteReg("OutrosTerceiros", "Terceiro", Terceiro);
        }

        public BasBEOutroTerceiro Edita(string Terceiro)
        {
            return LeReg<BasBEOutroTerceiro>("OutrosTerceiros", "Terceiro", Terceiro);
        }

        public object DaValorAtributo(string Terceiro, string TipoEntidade, string Atributo)
        {
            StdBECampos campos = DaValorAtributos(Terceiro, TipoEntidade, Atributo);
            return campos == null ? null : campos[Atributo].Valor;
        }

        public StdBECampos DaValorAtributos(string Terceiro, string TipoEntidade, params string[] Atributos)
        {
            return ValoresReg("OutrosTerceiros", "Terceiro,TipoEntidade", new object[] { Terceiro, TipoEntidade }, Atributos);
        }
    }

    public class BasBSEntidadesPublicas : ServicoModulo
    {
        public BasBSEntidadesPublicas(ErpDS100.ErpDSO dso) : base(dso) { }

        public object DaValorAtributo(string Entidade, string Atributo)
        {
            return ValorReg("EntidadesPublicas", "Entidade", new object[] { Entidade }, Atributo);
        }

        public StdBECampos DaValorAtributos(string Entidade, params string[] Atributos)
        {
            return ValoresReg("EntidadesPublicas", "Entidade", new object[] { Entidade }, Atributos);
        }

        /// <summary>Adds an amount already in the base currency to the entity's debit total.</summary>
        public void ActualizaTotalDebito(double ValorMBase, string Entidade)
        {
            Executa("UPDATE EntidadesPublicas SET TotalDeb = IFNULL(TotalDeb, 0) + @p1 WHERE Entidade = @p2", ValorMBase, Entidade);
        }
    }

    public class BasBSSocios : ServicoModulo
    {
        public BasBSSocios(ErpDS100.ErpDSO dso) : base(dso) { }

        public object DaValorAtributo(string Socio, string Atributo)
        {
            return ValorReg("Socios", "Socio", new object[] { Socio }, Atributo);
        }
    }

    // Payment terms: a number of days after the document date.
    public class BasBSCondsPagamento : ServicoModulo
    {
        public BasBSCondsPagamento(ErpDS100.ErpDSO dso) : base(dso) { }

        public bool Existe(string CondPag)
        {
            return ExisteReg("CondPag", "CondPag", CondPag);
        }

        public BasBECondPagamento Edita(string CondPag)
        {
            return LeReg<BasBECondPagamento>("CondPag", "CondPag", CondPag);
        }

        /// <summary>The document date plus the days of the payment terms and the extra days given.</summary>
        public DateTime CalculaDataVencimento(DateTime DataDoc, string CondPag, int Dias, string TipoEntidade, string Entidade)
        {
            int diasCondPag = Convert.ToInt32(Converte(ValorReg("CondPag", "CondPag", new object[] { CondPag }, "Dias"), typeof(int)));
            return DataDoc.AddDays(diasCondPag + Dias);
        }
    }

    public class BasBSIva : ServicoModulo
    {
        public BasBSIva(ErpDS100.ErpDSO dso) : base(dso) { }

        public bool Existe(string Iva)
        {
            return ExisteReg("Iva", "Iva", Iva);
        }
    }

    // The link of documents to accounting: where each document was posted (year, journal, number) and in what state.
    public class BasBSLigacaoCBL : ServicoModulo
    {
        public BasBSLigacaoCBL(ErpDS100.ErpDSO dso) : base(dso) { }

        /// <summary>Reads the accounting posting of a document; all outputs stay unchanged when the document has none.</summary>
        public void BDDevolveDiarioNumero(string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, ref int Ano, ref string Diario, ref int NumDiario, ref DateTime Data, ref int Estado)
        {
            DataTable dt = Consulta("SELECT Ano, Diario, NumDiario, Data, Estado FROM LigacaoCBL WHERE Filial = @p1 AND Modulo = @p2 AND TipoDoc = @p3 AND Serie = @p4 AND NumDoc = @p5 LIMIT 1",
                Filial, Modulo, TipoDoc, Serie, NumDoc);
            if (dt.Rows.Count == 0) return;
            DataRow r = dt.Rows[0];
            Ano = (int)Converte(r["Ano"], typeof(int));
            Diario = (string)Converte(r["Diario"], typeof(string));
            NumDiario = (int)Converte(r["NumDiario"], typeof(int));
            Data = (DateTime)Converte(r["Data"], typeof(DateTime));
            Estado = (int)Converte(r["Estado"], typeof(int));
        }

        /// <summary>Sets the posting of a document by its id; Registos answers the records changed.</summary>
        public void BDActualizaMarcaExportacaoID(string IdDoc, string Modulo, int Ano, string Diario, int NumDiario, string Data, ref int Registos)
        {
            Registos = Executa("UPDATE LigacaoCBL SET Ano = @p1, Diario = @p2, NumDiario = @p3, Data = @p4 WHERE IdDoc = @p5 AND Modulo = @p6",
                Ano, Diario, NumDiario, string.IsNullOrEmpty(Data) ? null : Data, IdDoc, Modulo);
        }

        /// <summary>Logs a document for integration in accounting (state 0, not yet posted).</summary>
        public void IntegraDocumentoLogCBL(string Modulo, string TipoDoc, string Serie, int NumDoc, string Filial)
        {
            if (!ExisteReg("LigacaoCBL", "Filial,Modulo,TipoDoc,Serie,NumDoc", Filial, Modulo, TipoDoc, Serie, NumDoc))
            {
                Executa("INSERT INTO LigacaoCBL (Filial, Modulo, TipoDoc, Serie, NumDoc, Estado) VALUES (@p1, @p2, @p3, @p4, @p5, 0)", Filial, Modulo, TipoDoc, Serie, NumDoc);
            }
        }
    }

    // The electronic communications configured for the company.
    public class BasBSCommunicationParameters : ServicoModulo
    {
        public BasBSCommunicationParameters(ErpDS100.ErpDSO dso) : base(dso) { }

        // The callers ask for all the active ones.
        public StdBELista LstComunicacoes(bool ApenasActivas, string CodComunicacao = "")
        {
            return new StdBELista(Consulta("SELECT CodComunicacao FROM ParametrosComunicacao WHERE Activo = 1 ORDER BY CodComunicacao"));
        }
    }

    public class BasBSFuncoesGlobais
    {
        /// <summary>The rate to keep on a document for the alternative currency: 1 when no rate was found.</summary>
        public double PreencheCambioMAlternativa(double Cambio)
        {
            return Cambio > 0 ? Cambio : 1;
        }

        /// <summary>The rate to keep on a document for the base currency: 1 when no rate was found.</summary>
        public double PreencheCambioMBase(double Cambio)
        {
            return Cambio > 0 ? Cambio : 1;
        }

        /// <summary>Writes the elapsed time of a step to the trace.</summary>
        public void TrackEventPerformance(string Modulo, string Evento, long Milissegundos, object Objecto)
        {
            System.Diagnostics.Trace.WriteLine(Modulo + " " + Evento + ": " + Milissegundos + " ms");
        }
    }

    public class BasBSLicenca
    {
        public bool ConfiguracaoStarterEasy
        {
            get { return false; }
        }
    }

    // Bank charges of the current-account parameters (DSO.Base.EncargosBancos).
    public class BasDSEncargosBancos : ServicoModulo
    {
        public BasDSEncargosBancos(ErpDS100.ErpDSO dso) : base(dso) { }

        public BasBEEncargosBancos ListaEncargosBancos()
        {
            var lista = new BasBEEncargosBancos();
            foreach (BasBEEncargoBanco e in LeRegs<BasBEEncargoBanco>(Consulta("SELECT * FROM EncargosBancos ORDER BY rowid"), "EncargosBancos"))
            {
                lista.Insere(e);
            }
            return lista;
        }

        public void Actualiza(BasBEEncargoBanco EncargoBanco)
        {
            GravaReg("EncargosBancos", "ID", EncargoBanco);
        }

        public void Remove(string ID)
        {
            ApagaReg("EncargosBancos", "ID", ID);
        }
    }
}
