// Stand-in for the ERP's common data-service part of the module's settlement-type documents (headers in CabLiq, lines in LinhasLiq).
namespace ICctDS100
{
    using System;
    using System.Collections.Generic;
    using CctBE100;
    using StdBE100;

    public abstract class CctDSDocLiq : CctDSBaseID
    {
        // operacao: kind of document written to CabLiq.TipoOperacao; linhas: the entity's line collection; alias: "Column=LineProperty" pairs.
        private readonly string m_operacao;

        protected CctDSDocLiq(ErpDS100.ErpDSO dso, string operacao, string linhas, string alias, string aliasCab = "") : base(dso, "CabLiq", "Filial, TipoDoc, Serie, NumDoc")
        {
            m_operacao = operacao;
            DefLinhas = new[] { new Linhas(linhas, "LinhasLiq", "IdCabLiq=ID", alias) };
            AliasCab = Pares(aliasCab);
        }

        protected T EditaDoc<T>(string Filial, string TipoDoc, string Serie, object NumDoc) where T : new() { return LeReg<T>(Tabela, Chaves, Filial, TipoDoc, Serie, NumDoc); }
        protected T EditaDocID<T>(string Id) where T : new() { return LeReg<T>(Tabela, ChaveID, Id); }

        public bool Existe(string Filial, string TipoDoc, string Serie, int Numdoc) { return Existe_(Filial, TipoDoc, Serie, Numdoc); }
        public void Remove(string Filial, string TipoDoc, string Serie, int Numdoc) { RemoveReg(Tabela, Chaves, Filial, TipoDoc, Serie, Numdoc); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }
        public StdBEDefCamposUtil DaDefCamposUtilLinhas() { return DefCamposUtil("LinhasLiq"); }

        // Single fields by the document's key in the order Aceites, RemessasBancarias and Transferencias are called with.
        public object DaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo) { return Valor_(Atributo, Filial, TipoDoc, Serie, Numdoc); }
        public object DaValorAtributoLock(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo) { return Valor_(Atributo, Filial, TipoDoc, Serie, Numdoc); }
        public StdBECampos DaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos) { return Valores_(Atributos, Filial, TipoDoc, Serie, Numdoc); }
        public StdBECampos DaValorAtributosLock(string Filial, string TipoDoc, string Serie, int Numdoc, params string[] Atributos) { return Valores_(Atributos, Filial, TipoDoc, Serie, Numdoc); }
        public void ActualizaValorAtributo(string Filial, string TipoDoc, string Serie, int Numdoc, string Atributo, object Valor) { GravaValor_(Atributo, Valor, Filial, TipoDoc, Serie, Numdoc); }
        public void ActualizaValorAtributos(string Filial, string TipoDoc, string Serie, int Numdoc, StdBECampos Atributos) { GravaValores_(Atributos, Filial, TipoDoc, Serie, Numdoc); }

        // The same in the order Descontos, Recambios, Reformas and Liquidacoes are called with.
        public object DaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo) { return Valor_(Atributo, Filial, TipoDoc, Serie, Numdoc); }
        public object DaValorAtributoLock(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo) { return Valor_(Atributo, Filial, TipoDoc, Serie, Numdoc); }
        public StdBECampos DaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, params string[] Atributos) { return Valores_(Atributos, Filial, TipoDoc, Serie, Numdoc); }
        public StdBECampos DaValorAtributosLock(string TipoDoc, int Numdoc, string Filial, string Serie, params string[] Atributos) { return Valores_(Atributos, Filial, TipoDoc, Serie, Numdoc); }
        public void ActualizaValorAtributo(string TipoDoc, int Numdoc, string Filial, string Serie, string Atributo, object Valor) { GravaValor_(Atributo, Valor, Filial, TipoDoc, Serie, Numdoc); }
        public void ActualizaValorAtributos(string TipoDoc, int Numdoc, string Filial, string Serie, StdBECampos Atributos) { GravaValores_(Atributos, Filial, TipoDoc, Serie, Numdoc); }

        // Takes out of a document's lines those of the pending items it generated (they are not the document's); answers them in the order they were recorded.
        protected static List<TL> TiraLinhasGeradas<TL>(StdBEColeccao<TL> linhas, Func<TL, bool> pendenteGerado)
        {
            var geradas = new List<TL>();
            for (int i = linhas.NumItens; i >= 1; i--)
            {
                TL l = linhas.GetEdita(i);
                if (!pendenteGerado(l)) continue;
                linhas.Remove(i);
                geradas.Insert(0, l);
            }
            return geradas;
        }

        // Writes the header only (the lines are written one by one).
        protected void GravaCab(object doc)
        {
            GravaEntidade(doc, Tabela, Chaves, null, new Dictionary<string, object> { { "TipoOperacao", m_operacao } }, AliasCab);
        }

        // Header columns repeated on a line of the document.
        private Dictionary<string, object> DadosCab(object doc, string id)
        {
            return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                { "IdCabLiq", id }, { "Filial", LePropriedade(doc, "Filial") }, { "TipoDoc", LePropriedade(doc, "Tipodoc") },
                { "Serie", LePropriedade(doc, "Serie") }, { "NumDoc", LePropriedade(doc, "NumDoc") }, { "DataDoc", LePropriedade(doc, "DataDoc") }
            };
        }

        // Writes line numLinha of the document: origem true settles the origin pending item; false is the line of the pending item the
        // document generated, in the destination account type, state and entity.
        protected void GravaLinha(object doc, object linha, int numLinha, bool origem)
        {
            var extra = DadosCab(doc, Convert.ToString(LePropriedade(doc, "ID")));
            extra["NumLinha"] = numLinha;
            extra["PendenteGerado"] = !origem;
            if (!origem)
            {
                string estado = Convert.ToString(LePropriedade(doc, "EstadoDestino"));
                string conta = Convert.ToString(LePropriedade(doc, "TipoContaDestino"));
                if (estado != "") extra["Estado"] = estado;
                if (conta != "" && !Convert.ToBoolean(LePropriedade(doc, "ManterTipoContaOrigem"))) extra["TipoConta"] = conta;
                if (Convert.ToBoolean(LePropriedade(linha, "TransfereEntidade")))
                {
                    extra["TipoEntidade"] = LePropriedade(doc, "TipoEntidadeDestino");
                    extra["Entidade"] = LePropriedade(doc, "EntidadeDestino");
                }
            }
            foreach (string c in new[] { "TipoEntidade", "Entidade" })
            {
                string prop;
                if (!DefLinhas[0].Alias.TryGetValue(c, out prop)) prop = c;
                if (!extra.ContainsKey(c) && Convert.ToString(LePropriedade(linha, prop)) == "") extra[c] = LePropriedade(doc, c);
            }
            Insere(linha, "LinhasLiq", extra, DefLinhas[0].Alias);
            MarcaContratoFactoring(doc, linha, origem);
        }

        // A factoring transfer: the document's history carries its contract, and the pending item a line generated carries the line's.
        private void MarcaContratoFactoring(object doc, object linha, bool origem)
        {
            string contrato = Convert.ToString(LePropriedade(doc, "ContratoFactoring"));
            if (!string.IsNullOrEmpty(contrato)) Executa("UPDATE Historico SET ContratoFactoring = @p1 WHERE IdDoc = @p2", contrato, LePropriedade(doc, "ID"));
            object contratoLinha = LePropriedade(linha, "ContratoFactoring");
            if (origem || contratoLinha == null) return;
            Executa("UPDATE Pendentes SET ContratoFactoring = @p1 WHERE Filial = @p2 AND Modulo = @p3 AND TipoDoc = @p4 AND Serie = @p5 AND NumDocInt = @p6 AND NumPrestacao = @p7 AND NumTransferencia = @p8 AND Estado = @p9",
                contratoLinha, LePropriedade(linha, "FilialOrig"), LePropriedade(linha, "ModuloOrig"), LePropriedade(linha, "TipoDocOrig"), LePropriedade(linha, "SerieOrig"),
                LePropriedade(linha, "NumDocOrigInt"), LePropriedade(linha, "NumPrestacaoOrig"), LePropriedade(linha, "NumTransferencia"), LePropriedade(doc, "EstadoDestino"));
        }

        // Writes (inserts or updates by Id) a line that carries its own header link and generated flag.
        protected void GravaLinhaDoc(object linha, string idCab, string Filial, string TipoDoc, string Serie, object NumDoc)
        {
            var extra = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "IdCabLiq", idCab }, { "Filial", Filial }, { "TipoDoc", TipoDoc }, { "Serie", Serie }, { "NumDoc", NumDoc } };
            extra["NumLinha"] = Convert.ToInt32(Escalar("SELECT COUNT(*) FROM LinhasLiq WHERE IdCabLiq = @p1", idCab)) + 1;
            object data = Escalar("SELECT DataDoc FROM CabLiq WHERE Id = @p1", idCab);
            if (data != null) extra["DataDoc"] = data;
            GravaEntidade(linha, "LinhasLiq", ChaveID, null, extra, DefLinhas[0].Alias);
        }

        // Removes the document's lines of one origin document and entity.
        protected void RemoveLinhas(string Filial, string TipoDoc, string Serie, object NumDoc, string TipoDocOrig, object NumDocOrig, string TipoEntidade, string Entidade)
        {
            ApagaReg("LinhasLiq", Lista("Filial, TipoDoc, Serie, NumDoc, TipoDocOrig, NumDocOrigInt, TipoEntidade, Entidade"), Filial, TipoDoc, Serie, NumDoc, TipoDocOrig, NumDocOrig, TipoEntidade, Entidade);
        }

        // Removes the history records of the document's instalment for the entity type (every transfer).
        protected void RemoveHistoricoDoc(string Filial, string Modulo, string TipoDoc, string Serie, object NumDoc, int NumPrestacao, string TipoEntidade)
        {
            ApagaReg("Historico", Lista("Filial, Modulo, TipoDoc, Serie, NumDocInt, NumPrestacao, TipoEntidade"), Filial, Modulo, TipoDoc, Serie, NumDoc, NumPrestacao, TipoEntidade);
        }

        // No later (not cancelled) document settles the origin pending item of the line.
        protected bool UltimaOperacao(string idDoc, string FilialOrig, string ModuloOrig, string TipoDocOrig, string SerieOrig, object NumDocOrig, int NumPrestacao)
        {
            return Escalar("SELECT 1 FROM LinhasLiq l INNER JOIN CabLiq c ON c.Id = l.IdCabLiq WHERE l.FilialOrig = @p1 AND l.ModuloOrig = @p2 AND l.TipoDocOrig = @p3 AND l.SerieOrig = @p4 AND l.NumDocOrigInt = @p5 AND l.NumPrestacao = @p6"
                + " AND c.Id <> @p7 AND IFNULL(c.Anulado, 0) = 0 AND c.rowid > IFNULL((SELECT rowid FROM CabLiq WHERE Id = @p7), 0) LIMIT 1",
                FilialOrig, ModuloOrig, TipoDocOrig, SerieOrig, NumDocOrig, NumPrestacao, idDoc) == null;
        }

        // A line of a document of this kind has the document as origin (pendenteGerado false) or generated it (true); NumPrestacao 0 means any instalment.
        protected bool ExisteLinhaOrigem(bool pendenteGerado, string Filial, string Modulo, string TipoDoc, string Serie, int NumDoc, string TipoEntidade, int NumPrestacao)
        {
            return Escalar("SELECT 1 FROM LinhasLiq l INNER JOIN CabLiq c ON c.Id = l.IdCabLiq WHERE c.TipoOperacao = @p1 AND IFNULL(l.PendenteGerado, 0) = @p2 AND l.FilialOrig = @p3 AND l.ModuloOrig = @p4 AND l.TipoDocOrig = @p5"
                + " AND l.SerieOrig = @p6 AND l.NumDocOrigInt = @p7 AND l.TipoEntidade = @p8 AND (@p9 = 0 OR l.NumPrestacao = @p9) AND IFNULL(c.Anulado, 0) = 0 LIMIT 1",
                m_operacao, pendenteGerado ? 1 : 0, Filial, Modulo, TipoDoc, Serie, NumDoc, TipoEntidade, NumPrestacao) != null;
        }

        // Saves a bill and its history record as changed by the document.
        protected void GravaTituloHistorico(CctBETitulo titulo, CctBEHistorico historico)
        {
            DSO.PagamentosRecebimentos.Titulos.Actualiza(titulo);
            DSO.PagamentosRecebimentos.Historico.Actualiza(historico);
        }
    }
}
