// Stand-in for the Accounting module's entity types (accounting documents, account-link table kinds).
namespace CblBE100
{
    public class CblBEDocumento
    {
        public string ID { get; set; } = "";
        public bool Anulado { get; set; }
    }

    public class CblBECnfTabLinhaLigCBL
    {
        public enum TETipoTabela { tcBSO_TipoContaCorrente = 1 }
    }
}
