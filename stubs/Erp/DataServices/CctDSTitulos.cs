// Stand-in for the ERP data service of bills: a bill is its pending item (Pendentes, IdHistorico = bill ID) over its history record (Historico).
namespace ICctDS100
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using CctBE100;
    using StdBE100;

    public class CctDSTitulos : CctDSBase
    {
        private static readonly string[] ChavesValor = Lista("Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, NumTransferencia");
        private static readonly string[] ChavesGravacao = Lista("Filial, TipoDoc, Serie, NumDocInt, TipoEntidade, NumPrestacao");

        public CctDSTitulos(ErpDS100.ErpDSO dso) : base(dso, "Pendentes", "Filial, TipoDoc, Serie, NumDocInt, TipoEntidade") { }

        public bool LogActivo { get; set; }

        public bool Existe(string Filial, string TipoDoc, string Serie, int NumDocInt, string TipoEntidade) { return Existe_(Filial, TipoDoc, Serie, NumDocInt, TipoEntidade); }

        public CctBETitulo Edita(string Filial, string TipoDoc, string Serie, int NumDocInt, string TipoEntidade)
        {
            DataTable dt = Registos(Tabela, Chaves, new object[] { Filial, TipoDoc, Serie, NumDocInt, TipoEntidade }, "NumPrestacao, NumTransferencia, rowid");
            if (dt.Rows.Count == 0) return null;
            string id = Convert.ToString(dt.Rows[0]["IdHistorico"]);
            DataTable hist = Registos("Historico", new[] { "Id" }, new object[] { id });
            var titulo = hist.Rows.Count > 0 ? Carrega<CctBETitulo>("Historico", hist.Rows[0]) : new CctBETitulo();
            Preenche(titulo, dt.Rows[0]);
            titulo.ID = id;
            titulo.EmModoEdicao = true;
            return titulo;
        }

        public void Actualiza(CctBETitulo ClsTitulo)
        {
            GravaEntidade(ClsTitulo, Tabela, ChavesGravacao, null, new Dictionary<string, object> { { "IdHistorico", ClsTitulo.ID } });
        }

        // Removes the bill's pending items with their lines and withholding summaries.
        public void Remove(string Filial, string TipoDoc, string Serie, int NumDocInt, string TipoEntidade)
        {
            const string ids = "(SELECT IdHistorico FROM Pendentes WHERE Filial = @p1 AND TipoDoc = @p2 AND Serie = @p3 AND NumDocInt = @p4 AND TipoEntidade = @p5)";
            Executa("DELETE FROM LinhasPendentes WHERE IdHistorico IN " + ids, Filial, TipoDoc, Serie, NumDocInt, TipoEntidade);
            Executa("DELETE FROM ResumoRetencao WHERE IdHistorico IN " + ids, Filial, TipoDoc, Serie, NumDocInt, TipoEntidade);
            Remove_(Filial, TipoDoc, Serie, NumDocInt, TipoEntidade);
        }

        public object DaValorAtributo(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, string Atributo) { return ValorReg(Tabela, ChavesValor, new object[] { Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, NumTransferencia }, Atributo); }
        /// <summary>
        /// This and DaValorAtributosLock just call their plain forms and take no row lock, unlike
        /// the ERP, whose Lock reads lock the record for the running transaction.
        /// </summary>
        public object DaValorAtributoLock(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, string Atributo) { return DaValorAtributo(Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, NumTransferencia, Atributo); }
        public StdBECampos DaValorAtributos(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, params string[] Atributos) { return ValoresReg(Tabela, ChavesValor, new object[] { Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, NumTransferencia }, Atributos); }
        public StdBECampos DaValorAtributosLock(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, params string[] Atributos) { return DaValorAtributos(Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, NumTransferencia, Atributos); }
        public void ActualizaValorAtributo(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, string Atributo, object Valor) { GravaValor(Tabela, ChavesValor, new object[] { Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, NumTransferencia }, Atributo, Valor); }
        public void ActualizaValorAtributos(string Modulo, string TipoEntidade, string TipoDoc, int NumDocInt, int NumPrestacao, string Serie, string Filial, int NumTransferencia, StdBECampos Atributos) { GravaValores(Tabela, ChavesValor, new object[] { Modulo, TipoEntidade, TipoDoc, NumDocInt, NumPrestacao, Serie, Filial, NumTransferencia }, Atributos); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }

        // Internal number of the entity's bill with that external number (-1 when none).
        public int NumInterno(string Filial, string TipoDoc, string Serie, int Numdoc, string TipoEntidade, string Entidade)
        {
            return Convert.ToInt32(Escalar("SELECT NumDocInt FROM Historico WHERE Filial = @p1 AND TipoDoc = @p2 AND Serie = @p3 AND NumDoc = @p4 AND TipoEntidade = @p5 AND Entidade = @p6 ORDER BY NumPrestacao, NumTransferencia LIMIT 1",
                Filial, TipoDoc, Serie, Numdoc.ToString(), TipoEntidade, Entidade) ?? -1);
        }

        // The bill instalment generated a pending item through a charges-debit document (kind 6), which is named in StrErro.
        public bool PendenteGeradoComDebitoEncargos(string Filial, string Modulo, string TipoDoc, string Serie, int Numdoc, int NumPrestacao, int NumTransferencia, ref string StrErro)
        {
            DataTable dt = Consulta("SELECT l.TipoDoc, l.NumDoc, l.Serie FROM LinhasLiq l INNER JOIN DocumentosCCT d ON d.Documento = l.TipoDoc INNER JOIN CabLiq c ON c.Id = l.IdCabLiq WHERE l.FilialOrig = @p1 AND l.ModuloOrig = @p2"
                + " AND l.TipoDocOrig = @p3 AND l.SerieOrig = @p4 AND l.NumDocOrigInt = @p5 AND l.NumPrestacao = @p6 AND l.NumTransferencia = @p7 AND l.PendenteGerado = 1 AND d.TipoDocumento = 6 AND IFNULL(c.Anulado, 0) = 0 LIMIT 1",
                Filial, Modulo, TipoDoc, Serie, Numdoc, NumPrestacao, NumTransferencia);
            if (dt.Rows.Count == 0) return false;
            StrErro += DSO.Plat.Strings.Formata(DSO.Plat.Localizacao.DaResStringApl(16418, "GCP"), new object[] { dt.Rows[0]["TipoDoc"], dt.Rows[0]["NumDoc"], dt.Rows[0]["Serie"] }) + Environment.NewLine;
            return true;
        }
    }
}
