// Stand-in for the ERP data service of the current-account history (table Historico).
namespace ICctDS100
{
    using System;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using CctBE100;
    using StdBE100;

    public class CctDSHistorico : CctDSBaseID
    {
        // Key columns in the order the value calls take them (Edita, Existe and Remove take Chaves).
        private static readonly string[] ChavesValor = Lista("TipoDoc, Modulo, Serie, Filial, NumDocInt, NumTransferencia, NumPrestacao");
        private static readonly string[] ChavesIDDoc = { "IdDoc", "NumPrestacao" };

        public CctDSHistorico(ErpDS100.ErpDSO dso) : base(dso, "Historico", "Filial, Modulo, TipoDoc, Serie, NumDocInt, NumPrestacao, NumTransferencia") { }

        public bool Existe(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia) { return Existe_(Filial, Modulo, TipoDoc, strSerie, NumDocInt, NumPrestacao, NumTransferencia); }
        public bool ExisteID(string Id) { return ExisteReg(Tabela, ChaveID, Id); }
        public CctBEHistorico Edita(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia) { return Edita_<CctBEHistorico>(Filial, Modulo, TipoDoc, strSerie, NumDocInt, NumPrestacao, NumTransferencia); }
        public CctBEHistorico EditaID(string Id) { return LeReg<CctBEHistorico>(Tabela, ChaveID, Id); }
        public void Actualiza(CctBEHistorico ClsHistorico) { Actualiza_(ClsHistorico); }
        public void Remove(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia) { Remove_(Filial, Modulo, TipoDoc, strSerie, NumDocInt, NumPrestacao, NumTransferencia); }
        public void RemoveID(string Id) { ApagaReg(Tabela, ChaveID, Id); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }

        public object DaValorAtributo(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, string Atributo) { return ValorReg(Tabela, ChavesValor, new object[] { TipoDoc, Modulo, Serie, Filial, NumDocInt, NumTransferencia, NumPrestacao }, Atributo); }
        /// <summary>
        /// Takes no lock here, unlike the ERP service, which locks the record read.
        /// </summary>
        public object DaValorAtributoLock(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, string Atributo) { return DaValorAtributo(TipoDoc, Modulo, Serie, Filial, NumDocInt, NumTransferencia, NumPrestacao, Atributo); }
        public StdBECampos DaValorAtributos(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, params string[] Atributos) { return ValoresReg(Tabela, ChavesValor, new object[] { TipoDoc, Modulo, Serie, Filial, NumDocInt, NumTransferencia, NumPrestacao }, Atributos); }
        public StdBECampos DaValorAtributosLock(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, params string[] Atributos) { return DaValorAtributos(TipoDoc, Modulo, Serie, Filial, NumDocInt, NumTransferencia, NumPrestacao, Atributos); }
        public void ActualizaValorAtributo(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, string Atributo, object Valor) { GravaValor(Tabela, ChavesValor, new object[] { TipoDoc, Modulo, Serie, Filial, NumDocInt, NumTransferencia, NumPrestacao }, Atributo, Valor); }
        public void ActualizaValorAtributos(string TipoDoc, string Modulo, string Serie, string Filial, int NumDocInt, int NumTransferencia, int NumPrestacao, StdBECampos Atributos) { GravaValores(Tabela, ChavesValor, new object[] { TipoDoc, Modulo, Serie, Filial, NumDocInt, NumTransferencia, NumPrestacao }, Atributos); }

        public object DaValorAtributoIDDoc(string IdDoc, int NumPrestacao, string Atributo) { return ValorReg(Tabela, ChavesIDDoc, new object[] { IdDoc, NumPrestacao }, Atributo); }
        /// <summary>
        /// Same as DaValorAtributoIDDoc in this stub; the ERP service also locks the record.
        /// </summary>
        public object DaValorAtributoIDDocLock(string IdDoc, int NumPrestacao, string Atributo) { return DaValorAtributoIDDoc(IdDoc, NumPrestacao, Atributo); }
        public StdBECampos DaValorAtributosIDDoc(string IdDoc, int NumPrestacao, params string[] Atributos) { return ValoresReg(Tabela, ChavesIDDoc, new object[] { IdDoc, NumPrestacao }, Atributos); }
        public StdBECampos DaValorAtributosIDDocLock(string IdDoc, int NumPrestacao, params string[] Atributos) { return DaValorAtributosIDDoc(IdDoc, NumPrestacao, Atributos); }

        public bool ExisteDocumento(string Modulo, string TipoDoc) { return ExisteReg(Tabela, Lista("Modulo, TipoDoc"), Modulo, TipoDoc); }

        public bool ExisteDocExterno(string Filial, string Modulo, string TipoDoc, string strSerie, string Numdoc, string TipoEntidade, string Entidade, int NumPrestacao, int NumTransferencia)
        {
            return ExisteReg(Tabela, Lista("Filial, Modulo, TipoDoc, Serie, NumDoc, TipoEntidade, Entidade, NumPrestacao, NumTransferencia"), Filial, Modulo, TipoDoc, strSerie, Numdoc, TipoEntidade, Entidade, NumPrestacao, NumTransferencia);
        }

        public void ActualizaDataLiquidacao(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia, DateTime DataLiq)
        {
            GravaValor_("DataLiq", DataLiq, Filial, Modulo, TipoDoc, strSerie, NumDocInt, NumPrestacao, NumTransferencia);
        }

        public void IncrementarValorTotal(string Filial, string Modulo, string TipoDoc, string strSerie, int NumDocInt, int NumPrestacao, int NumTransferencia, double Valor)
        {
            Executa("UPDATE Historico SET ValorTotal = IFNULL(ValorTotal, 0) + @p1 WHERE Filial = @p2 AND Modulo = @p3 AND TipoDoc = @p4 AND Serie = @p5 AND NumDocInt = @p6 AND NumPrestacao = @p7 AND NumTransferencia = @p8",
                Valor, Filial, Modulo, TipoDoc, strSerie, NumDocInt, NumPrestacao, NumTransferencia);
        }

        // Total of the document: the sum of its instalments as first recorded (transfer 0).
        public double DaTotalDoc(string Modulo, string TipoDoc, int NumDocInt, string Serie, string Filial)
        {
            return Convert.ToDouble(Escalar("SELECT IFNULL(SUM(ValorTotal), 0) FROM Historico WHERE Modulo = @p1 AND TipoDoc = @p2 AND NumDocInt = @p3 AND Serie = @p4 AND Filial = @p5 AND NumTransferencia = 0", Modulo, TipoDoc, NumDocInt, Serie, Filial));
        }

        // The VAT of the document's instalments as first recorded.
        public double DaValorIvaDedutivel(string IdCabec)
        {
            return Convert.ToDouble(Escalar("SELECT IFNULL(SUM(TotalIva), 0) FROM Historico WHERE IdDoc = @p1 AND NumTransferencia = 0", IdCabec));
        }

        // External number of the document's latest history record.
        public string DaUltimoNumDocExterno(string Filial, string Modulo, string TipoDoc, string Serie, int NumDocInt)
        {
            return Convert.ToString(Escalar("SELECT NumDoc FROM Historico WHERE Filial = @p1 AND Modulo = @p2 AND TipoDoc = @p3 AND Serie = @p4 AND NumDocInt = @p5 ORDER BY NumTransferencia DESC, NumPrestacao DESC LIMIT 1", Filial, Modulo, TipoDoc, Serie, NumDocInt));
        }

        // Third-party type of the documents a settlement settles.
        public string DaTipoTerceiroOrigem(string IdCabLiq)
        {
            return Convert.ToString(Escalar("SELECT h.TipoTerceiro FROM LinhasLiq l INNER JOIN Historico h ON h.Id = l.IdHistorico WHERE l.IdCabLiq = @p1 AND IFNULL(h.TipoTerceiro, '') <> '' ORDER BY l.rowid LIMIT 1", IdCabLiq));
        }

        // Removes the history records a document generated, with their pending items.
        public void RemoveDocsGerados(string IdDoc)
        {
            const string ids = "(SELECT Id FROM Historico WHERE IdDoc = @p1)";
            Executa("DELETE FROM LinhasPendentes WHERE IdHistorico IN " + ids, IdDoc);
            Executa("DELETE FROM ResumoRetencao WHERE IdHistorico IN " + ids, IdDoc);
            Executa("DELETE FROM Pendentes WHERE IdHistorico IN " + ids, IdDoc);
            ApagaReg(Tabela, new[] { "IdDoc" }, IdDoc);
        }

        // Statement lines of the entities up to the end date (earlier lines carry the opening balance); TipoData 1 dates by document, otherwise by statement date.
        // The values come as text in the current culture, as the caller parses them.
        public StdBELista LstExtracto(string TipoEntidade, string EntidadeInicial, string EntidadeFinal, string TipoConta, string Moeda, string Obra, int TipoData, DateTime DataIni, DateTime DataFim)
        {
            string data = TipoData == 1 ? "DataDoc" : "DataExtracto";
            bool todas = Moeda == FuncoesComunsDS.FuncoesUtilsDS.MoedasTodas;
            DataTable dt = Consulta("SELECT *, TotalAdiantamentos AS TotalAdiantamentosCC, IdObra AS ObraID FROM Historico WHERE TipoEntidade = @p1 AND Entidade >= @p2 AND Entidade <= @p3"
                + " AND (@p4 = '' OR TipoConta = @p4) AND (@p5 = 1 OR Moeda = @p6) AND (@p7 = '' OR IdObra = @p7) AND date(" + data + ") <= date(@p8) ORDER BY " + data + ", DataDoc, rowid",
                TipoEntidade, EntidadeInicial, EntidadeFinal, TipoConta, todas ? 1 : 0, Moeda, Obra, DataFim);
            var texto = new DataTable();
            foreach (DataColumn c in dt.Columns) texto.Columns.Add(c.ColumnName, typeof(string));
            foreach (DataRow r in dt.Rows)
            {
                texto.Rows.Add(dt.Columns.Cast<DataColumn>().Select(c => (object)Convert.ToString(r[c], CultureInfo.CurrentCulture)).ToArray());
            }
            return Lista(texto);
        }
    }
}
