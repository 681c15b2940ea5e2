/*
 * Describes one state of an account type, identified by TipoConta and Estado, with a description
 * and a responsibility flag. CctBEEstadosConta groups them and adds no behaviour.
 */
namespace CctBE100
{
    // A state of an account type.
    public class CctBEEstadoConta
    {
        public string Descricao { get; set; } = "";
        public string Estado { get; set; } = "";
        public bool Responsabilidade { get; set; }
        public string TipoConta { get; set; } = "";
    }

    public class CctBEEstadosConta : StdBE100.StdBEColeccao<CctBEEstadoConta> { }
}
