/*
 * Holds one heading record with no behaviour. Rubrica and RubricaNatInversa are plain strings
 * starting empty, and DataUltimaActualizacao starts at 30 Dec 1899.
 */
namespace CctBE100
{
    using System;

    // A current-account heading.
    public class CctBERubricaCCT
    {
        public DateTime DataUltimaActualizacao { get; set; } = new DateTime(1899, 12, 30);
        public string Descricao { get; set; } = "";
        public bool EmModoEdicao { get; set; }
        public string IDProjecto { get; set; } = "";
        public string IVA { get; set; } = "";
        public string Natureza { get; set; } = "";
        public string Rubrica { get; set; } = "";
        public string RubricaNatInversa { get; set; } = "";
        public string WBSItem { get; set; } = "";
    }
}
