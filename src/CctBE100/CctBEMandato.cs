/*
 * Holds the fields of one mandate record and has no behaviour. Strings start empty and ValorLimite
 * starts at zero. Both dates start at 30 Dec 1899, so an unassigned DataValidade reads as that
 * date, not null.
 */
namespace CctBE100
{
    using System;

    // A SEPA direct-debit mandate.
    public class CctBEMandato
    {
        /// <summary>
        /// Both dates default to 30 Dec 1899, the value DateTime.FromOADate(0) yields, rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DataAssinatura { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataValidade { get; set; } = new DateTime(1899, 12, 30);
        public bool EmModoEdicao { get; set; }
        public string Entidade { get; set; } = "";
        public string Estado { get; set; } = "";
        public string IBAN { get; set; } = "";
        public string Mandato { get; set; } = "";
        public bool TemMandatoOrigem { get; set; }
        public string TipoEntidade { get; set; } = "";
        public double ValorLimite { get; set; }
    }
}
