// Stand-in for the ERP data service of SEPA mandates (table Mandatos) and their state history (HistoricoMandatos).
namespace ICctDS100
{
    using System;
    using System.Data;
    using CctBE100;
    using StdBE100;

    public class CctDSMandatos : CctDSBase
    {
        public CctDSMandatos(ErpDS100.ErpDSO dso) : base(dso, "Mandatos", "Mandato") { }

        public bool Existe(string strMandato) { return Existe_(strMandato); }
        public CctBEMandato Edita(string strMandato) { return Edita_<CctBEMandato>(strMandato); }
        public void Actualiza(CctBEMandato objBE) { Actualiza_(objBE); }
        public object DaValorAtributo(string strMandato, string Atributo) { return Valor_(Atributo, strMandato); }
        /// <summary>
        /// Takes no lock here, unlike the ERP service, which locks the record read.
        /// </summary>
        public object DaValorAtributoLock(string strMandato, string Atributo) { return Valor_(Atributo, strMandato); }
        public StdBECampos DaValorAtributos(string strMandato, params string[] Atributos) { return Valores_(Atributos, strMandato); }
        public StdBECampos DaValorAtributosLock(string strMandato, params string[] Atributos) { return Valores_(Atributos, strMandato); }
        public void ActualizaValorAtributo(string strMandato, string Atributo, object Valor) { GravaValor_(Atributo, Valor, strMandato); }
        public void ActualizaValorAtributos(string strMandato, StdBECampos Atributos) { GravaValores_(Atributos, strMandato); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }

        public void Remove(string strMandato)
        {
            ApagaReg("HistoricoMandatos", Chaves, strMandato);
            Remove_(strMandato);
        }

        public DataTable DaHistoricoDt(string strMandato, string strCamposSelect)
        {
            return Consulta("SELECT " + strCamposSelect + " FROM HistoricoMandatos WHERE Mandato = @p1 ORDER BY Data, rowid", strMandato);
        }

        public StdBELista DaHistorico(string strMandato, string strCamposSelect)
        {
            return Lista(DaHistoricoDt(strMandato, strCamposSelect));
        }

        // Records the move of the mandate to a new state by a bank remittance and sets the new state.
        public bool ProcessaAlteracaoEstado(string strMandato, string strIdRemessa, string strRemessa, string strNovoEstado)
        {
            string estadoActual = Convert.ToString(Valor_("Estado", strMandato));
            int remessa;
            int.TryParse(strRemessa, out remessa);
            Executa("INSERT INTO HistoricoMandatos (Id, Mandato, Data, EstadoAnterior, Estado, IdRemessa, Remessa) VALUES (@p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                Guid.NewGuid().ToString().ToUpperInvariant(), strMandato, DateTime.Now, estadoActual, strNovoEstado, strIdRemessa, remessa);
            GravaValor_("Estado", strNovoEstado, strMandato);
            return true;
        }

        // Records a change of state made on the mandate itself.
        public bool RegistaAlteracaoEstado(string strMandato, string strEstadoAtual, string strEstado)
        {
            Executa("INSERT INTO HistoricoMandatos (Id, Mandato, Data, EstadoAnterior, Estado, IdRemessa, Remessa) VALUES (@p1, @p2, @p3, @p4, @p5, NULL, 0)",
                Guid.NewGuid().ToString().ToUpperInvariant(), strMandato, DateTime.Now, strEstadoAtual, strEstado);
            return true;
        }
    }
}
