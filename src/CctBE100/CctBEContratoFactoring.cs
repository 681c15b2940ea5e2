/*
 * Holds one factoring contract as plain data: a contract code, the entity and its factor, each
 * given as a type plus a code, a validity window and an inactive flag. Nothing here checks that
 * the window's end follows its start.
 */
namespace CctBE100
{
    using System;

    // A factoring contract between an entity and its factor.
    public class CctBEContratoFactoring
    {
        public string Contrato { get; set; } = "";
        /// <summary>
        /// Both window dates start at the OLE Automation zero date rather than DateTime.MinValue,
        /// so an unset date compares as that value.
        /// </summary>
        public DateTime DataFinalPrazo { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataInicialPrazo { get; set; } = new DateTime(1899, 12, 30);
        public bool EmModoEdicao { get; set; }
        public string Entidade { get; set; } = "";
        public string EntidadeFactor { get; set; } = "";
        public bool Inativo { get; set; }
        public string TipoEntidade { get; set; } = "";
        public string TipoEntidadeFactor { get; set; } = "";
    }
}
