// Stand-in for the ERP data service of transfers (CabLiq/LinhasLiq documents of kind TRF, details in LinhasLiqDetalhe).
namespace ICctDS100
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CctBE100;
    using Primavera.Platform.Collections;
    using StdBE100;

    public class CctDSTransferencias : CctDSDocLiq
    {
        public CctDSTransferencias(ErpDS100.ErpDSO dso)
            : base(dso, "TRF", "DocumentosTransferir", "IdCabLiq=IDDocTransf, NumPrestacao=NumPrestacaoOrig, TipoEntidade=TipoEntidadeOrigem, Entidade=EntidadeOrigem") { }

        public CctBEDocumentoTransf Edita(string Filial, string TipoDoc, string Serie, int Numdoc) { return EditaDoc<CctBEDocumentoTransf>(Filial, TipoDoc, Serie, Numdoc); }
        public CctBEDocumentoTransf EditaID(string Id) { return EditaDocID<CctBEDocumentoTransf>(Id); }

        public void GravaCabLiq(CctBEDocumentoTransf DocTransferencia) { GravaCab(DocTransferencia); }
        public void GravaLinhaLiq(CctBEDocumentoTransf ClsDocTransf, int Indice, bool Origem) { GravaLinha(ClsDocTransf, ClsDocTransf.DocumentosTransferir.GetEdita(Indice), Indice, Origem); }
        public void RemoveCabLiq(string Filial, string TipoDoc, string Serie, int NumDoc)
        {
            Executa("DELETE FROM LinhasLiqDetalhe WHERE IdCabLiq IN (SELECT Id FROM CabLiq WHERE Filial = @p1 AND TipoDoc = @p2 AND Serie = @p3 AND NumDoc = @p4)", Filial, TipoDoc, Serie, NumDoc);
            Remove(Filial, TipoDoc, Serie, NumDoc);
        }

        // Removes the document's lines of one origin instalment transfer in the given entity type and state.
        public void RemoveLinhaLiq(string Filial, string TipoDoc, string Serie, int NumDoc, string FilialOrig, string TipoDocOrig, string SerieOrig, int NumDocOrigInt, int NumTransferencia, string TipoEntidade, string Estado)
        {
            ApagaReg("LinhasLiq", Lista("Filial, TipoDoc, Serie, NumDoc, FilialOrig, TipoDocOrig, SerieOrig, NumDocOrigInt, NumTransferencia, TipoEntidade, Estado"),
                Filial, TipoDoc, Serie, NumDoc, FilialOrig, TipoDocOrig, SerieOrig, NumDocOrigInt, NumTransferencia, TipoEntidade, Estado);
        }

        // Stores one detail row (its fields that are columns of LinhasLiqDetalhe) of a transfer line.
        public void ActualizaDetalheLiq(CctBEDocumentoTransf ObjDocTrans, CctBELinhaTransf ObjLinhaTrans, StdBECampos Detalhe)
        {
            var cols = Colunas("LinhasLiqDetalhe");
            var valores = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (StdBECampo c in Detalhe.Where(c => cols.Contains(c.Nome))) valores[c.Nome] = c.Valor;
            valores["IdCabLiq"] = ObjDocTrans.ID;
            valores["IdLinhaLiq"] = ObjLinhaTrans.ID;
            Executa("INSERT INTO LinhasLiqDetalhe (" + string.Join(", ", valores.Keys.Select(k => "[" + k + "]")) + ") VALUES (" + ListaIn(1, valores.Count) + ")", valores.Values.ToArray());
        }

        // Sets the state of the pending items listed (each an IdHistorico) of the entity type.
        public void ActualizaEstadosTrf(PrimaveraOrderedDictionary Registos, string Estado, string TipoEntidade, string contexto)
        {
            var estado = new StdBECampos();
            estado.Insere(new StdBECampo { Nome = "Estado", Valor = Estado });
            estado.Insere(new StdBECampo { Nome = "Utilizador", Valor = contexto });
            foreach (object registo in Registos)
            {
                var chave = new StdBECampos();
                chave.Insere(new StdBECampo { Nome = "IdHistorico", Valor = Convert.ToString(registo) });
                if (!string.IsNullOrEmpty(TipoEntidade)) chave.Insere(new StdBECampo { Nome = "TipoEntidade", Valor = TipoEntidade });
                GravaValores("Pendentes", chave.Select(c => (string)c.Nome).ToArray(), chave.Select(c => (object)c.Valor).ToArray(), estado);
            }
        }

        public void AnulaDocumento(string Filial, string TipoDoc, string Serie, int NumDoc, string MotivoAnulacao, string Observacoes)
        {
            Executa("UPDATE CabLiq SET Anulado = 1, MotivoAnulacao = @p1, Observacoes = @p2, DataUltimaActualizacao = @p3 WHERE Filial = @p4 AND TipoDoc = @p5 AND Serie = @p6 AND NumDoc = @p7",
                MotivoAnulacao, Observacoes, DateTime.Now, Filial, TipoDoc, Serie, NumDoc);
        }
    }
}
