// Stand-in for the ERP data service of bank remittances (CabLiq/LinhasLiq documents of kind REM).
namespace ICctDS100
{
    using System;
    using System.Data;
    using CctBE100;

    public class CctDSRemessasBancarias : CctDSDocLiq
    {
        public CctDSRemessasBancarias(ErpDS100.ErpDSO dso)
            : base(dso, "REM", "Documentos", "FilialOrig=Filial, ModuloOrig=Modulo, TipoDocOrig=Tipodoc, SerieOrig=Serie, NumDocOrig=NumDoc, NumDocOrigInt=NumDocInt, DataDocOrig=DataDoc", "NumRemessa=NumeroRemessa") { }

        public bool ExisteID(string Id) { return ExisteReg(Tabela, ChaveID, Id); }
        public CctBERemessaBanc Edita(string Filial, string TipoDoc, string Serie, int Numdoc) { return EditaDoc<CctBERemessaBanc>(Filial, TipoDoc, Serie, Numdoc); }
        public CctBERemessaBanc EditaID(string Id) { return EditaDocID<CctBERemessaBanc>(Id); }

        public void ActualizaCabLiq(CctBERemessaBanc objRemessaBanc) { GravaCab(objRemessaBanc); }
        public void ActualizaLinhaLiq(CctBERemessaBanc objRemessaBanc, int NumLinha, bool Origem) { GravaLinha(objRemessaBanc, objRemessaBanc.Documentos.GetEdita(NumLinha), NumLinha, Origem); }

        private const string FiltroNumRemessa = " FROM CabLiq WHERE (ContaBancaria = @p1 OR (TipoEntidade = 'B' AND Entidade = @p1)) AND NumRemessa = @p2";

        public bool ExisteNumRemessa(string ContaBancaria, int NumRemessa) { return Escalar("SELECT 1" + FiltroNumRemessa + " LIMIT 1", ContaBancaria, NumRemessa) != null; }

        public CctBERemessaBanc EditaNumRemessa(string ContaBancaria, int NumRemessa)
        {
            string id = Convert.ToString(Escalar("SELECT Id" + FiltroNumRemessa + " ORDER BY rowid LIMIT 1", ContaBancaria, NumRemessa));
            return id == "" ? null : EditaID(id);
        }

        // IBAN and SWIFT of the entity's domiciliation account, with the entity's active mandate for that IBAN and its state.
        public bool DaValoresContaDomiciliacao(string TipoEntidade, string Entidade, string Conta, ref string IBAN, ref string SWIFT, ref string Mandato, ref string Estado)
        {
            DataTable conta = Consulta("SELECT IBAN, SWIFT FROM ContasBancariasEntidades WHERE TipoEntidade = @p1 AND Entidade = @p2 AND Conta = @p3", TipoEntidade, Entidade, Conta);
            if (conta.Rows.Count == 0) return false;
            IBAN = Convert.ToString(conta.Rows[0]["IBAN"]);
            SWIFT = Convert.ToString(conta.Rows[0]["SWIFT"]);
            DataTable mandato = Consulta("SELECT Mandato, Estado FROM Mandatos WHERE TipoEntidade = @p1 AND Entidade = @p2 AND IBAN = @p3 AND IFNULL(Activo, 1) = 1 ORDER BY DataAssinatura DESC LIMIT 1", TipoEntidade, Entidade, IBAN);
            Mandato = mandato.Rows.Count == 0 ? "" : Convert.ToString(mandato.Rows[0]["Mandato"]);
            Estado = mandato.Rows.Count == 0 ? "" : Convert.ToString(mandato.Rows[0]["Estado"]);
            return true;
        }
    }
}
