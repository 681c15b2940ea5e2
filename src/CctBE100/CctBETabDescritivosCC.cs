/*
 * Holds one description record: Descricao and IVA strings, an edit flag and a date starting at 30
 * Dec 1899.
 */
namespace CctBE100
{
    using System;

    // A current-account description.
    public class CctBETabDescritivosCC
    {
        public DateTime DataUltimaActualizacao { get; set; } = new DateTime(1899, 12, 30);
        public string Descricao { get; set; } = "";
        public bool EmModoEdicao { get; set; }
        public string IVA { get; set; } = "";
    }
}
