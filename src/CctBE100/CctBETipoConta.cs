/*
 * Holds one account type: a Conta string, the owned EstadosConta collection created with the
 * object, and entity-kind flags that all start false. The same flags appear on CctBETabCCorrentes;
 * this class neither compares nor syncs them.
 */
namespace CctBE100
{
    using System;

    // An account type, with its states.
    public class CctBETipoConta
    {
        public bool Bancos { get; set; }
        public bool Clientes { get; set; }
        public bool Consultores { get; set; }
        public string Conta { get; set; } = "";
        public bool CredoresSubscricoesNaoLiberadas { get; set; }
        public DateTime DataUltimaActualizacao { get; set; } = new DateTime(1899, 12, 30);
        public bool EmModoEdicao { get; set; }
        public bool EntidadesPublicas { get; set; }
        /// <summary>
        /// EstadosConta is never null on a new instance, so states can be added at once.
        /// </summary>
        public CctBEEstadosConta EstadosConta { get; set; } = new CctBEEstadosConta();
        public bool Fornecedores { get; set; }
        public bool FornecedoresImobilizado { get; set; }
        public bool Funcionarios { get; set; }
        public bool Independentes { get; set; }
        public bool Obrigacionistas { get; set; }
        public bool OutrosCredores { get; set; }
        public bool OutrosDevedores { get; set; }
        public bool Sindicatos { get; set; }
        public bool Socios { get; set; }
        public bool SubscritoresCapital { get; set; }
    }
}
