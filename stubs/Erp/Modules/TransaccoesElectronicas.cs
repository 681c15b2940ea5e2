// Stand-in for the ERP's Electronic Transactions module services (ErpBusiness.TransaccoesElectronicas): communication records and B2B transactions.
namespace TTEBS100
{
    using ModulosBS100;
    using TTEBE100;

    public class TTEBS
    {
        public TTEBS(ErpDS100.ErpDSO dso)
        {
            RegistoComunicacoes = new TTEBSRegistoComunicacoes(dso);
            B2BTransaccoes = new TTEBSB2BTransaccoes(dso);
        }

        public TTEBSRegistoComunicacoes RegistoComunicacoes { get; private set; }
        public TTEBSB2BTransaccoes B2BTransaccoes { get; private set; }
    }

    // Records of a document's communications, one per communication channel.
    public class TTEBSRegistoComunicacoes : ServicoModulo
    {
        public TTEBSRegistoComunicacoes(ErpDS100.ErpDSO dso) : base(dso) { }

        /// <summary>The records of a document for a channel (null when there are none).</summary>
        public TTEBERegistoComunicacoes DaListaRegistos(string IdCabec, string CodComunicacao)
        {
            var lista = new TTEBERegistoComunicacoes();
            foreach (TTEBERegistoComunicacao r in LeRegs<TTEBERegistoComunicacao>(Consulta("SELECT * FROM RegistoComunicacoes WHERE IdCabec = @p1 AND CodComunicacao = @p2 ORDER BY rowid", IdCabec, CodComunicacao), "RegistoComunicacoes"))
            {
                lista.Insere(r);
            }
            return lista.NumItens == 0 ? null : lista;
        }

        public void Actualiza(TTEBERegistoComunicacao Registo, string Avisos = "")
        {
            GravaReg("RegistoComunicacoes", "ID", Registo);
        }

        public void ActualizaValorAtributo(string ID, string Atributo, object Valor)
        {
            GravaValor("RegistoComunicacoes", "ID", new object[] { ID }, Atributo, Valor);
        }
    }

    public class TTEBSB2BTransaccoes : ServicoModulo
    {
        public TTEBSB2BTransaccoes(ErpDS100.ErpDSO dso) : base(dso) { }

        public object DaValorAtributo(string ID, string Atributo)
        {
            return ValorReg("B2BTransaccoes", "ID", new object[] { ID }, Atributo);
        }
    }
}
