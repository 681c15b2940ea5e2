/*
 * Holds one bill as flat properties with no behaviour. It shares much of CctBEPendente's shape:
 * the Cambio fields, the CBL fields, the document keys, ValorTotal and ValorPendente. It adds
 * fields such as ComissaoCobranca, ImpostoSelo, JurosPostecipados and the MoedaContaBancaria pair,
 * but no code here converts between the two classes. Strings start empty, numbers zero and the
 * three dates at 30 Dec 1899.
 */
namespace CctBE100
{
    using System;

    // A bill (letter/promissory note) of the current account, with the history fields it is saved with.
    public class CctBETitulo
    {
        public string Avalista { get; set; } = "";
        public double Cambio { get; set; }
        public double CambioMAlt { get; set; }
        public double CambioMBase { get; set; }
        /// <summary>
        /// CambioMoedaContaBancaria pairs with MoedaContaBancaria, separate from Moeda and the
        /// other Cambio values; nothing here checks that they agree.
        /// </summary>
        public double CambioMoedaContaBancaria { get; set; }
        public int CBLAno { get; set; }
        public string CBLDiario { get; set; } = "";
        public int CBLEstado { get; set; }
        public int CBLNumDiario { get; set; }
        public string CodIva { get; set; } = "";
        /// <summary>
        /// ComissaoCobranca is a bare double; the flag ComissaoCobrancaEmPercentagem beside it is
        /// not applied to it anywhere in this class.
        /// </summary>
        public double ComissaoCobranca { get; set; }
        public bool ComissaoCobrancaEmPercentagem { get; set; }
        public string CondPag { get; set; } = "";
        public string ContaBancaria { get; set; } = "";
        public string ContaDomiciliacao { get; set; } = "";
        public double ContraValor { get; set; }
        public DateTime DataDoc { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataPrevTes { get; set; } = new DateTime(1899, 12, 30);
        public DateTime DataVenc { get; set; } = new DateTime(1899, 12, 30);
        public bool EmModoEdicao { get; set; }
        public string Entidade { get; set; } = "";
        public string EntidadeRemessa { get; set; } = "";
        public string Estado { get; set; } = "";
        public string Filial { get; set; } = "";
        public string ID { get; set; } = "";
        public string IDCabecMovCbl { get; set; } = "";
        public string IDObra { get; set; } = "";
        /// <summary>
        /// ImpostoSelo and ImpostoSeloLivrancas are independent doubles, derived neither from each
        /// other nor from ValorTotal.
        /// </summary>
        public double ImpostoSelo { get; set; }
        public double ImpostoSeloLivrancas { get; set; }
        public double JurosPostecipados { get; set; }
        public string ModoPag { get; set; } = "";
        public string Modulo { get; set; } = "";
        public string Moeda { get; set; } = "";
        public string MoedaContaBancaria { get; set; } = "";
        public bool MoedaDaUEM { get; set; }
        public string NIB { get; set; } = "";
        public string NumAceite { get; set; } = "";
        public int NumAvisosVenc { get; set; }
        public string NumContribuinteAvalista { get; set; } = "";
        /// <summary>
        /// NumDoc is text beside the integer NumDocInt, with nothing keeping them equal.
        /// </summary>
        public string NumDoc { get; set; } = "";
        public int NumDocInt { get; set; }
        public int NumPrestacao { get; set; }
        public string Observacoes { get; set; } = "";
        public double Plafond { get; set; }
        public double Portes { get; set; }
        public string Posto { get; set; } = "";
        public string RespCobranca { get; set; } = "";
        public string Serie { get; set; } = "";
        /// <summary>
        /// TaxaJuroAnual is a plain double starting at zero; the class does not compute
        /// JurosPostecipados from it.
        /// </summary>
        public double TaxaJuroAnual { get; set; }
        public string TipoConta { get; set; } = "";
        public string Tipodoc { get; set; } = "";
        public string TipoDocLiq { get; set; } = "";
        public string TipoEntidade { get; set; } = "";
        public string TipoLancamento { get; set; } = "";
        public double TotalIva { get; set; }
        public string Utilizador { get; set; } = "";
        public double ValorPendente { get; set; }
        public double ValorTotal { get; set; }
        public string Vendedor { get; set; } = "";
        public string WBSItem { get; set; } = "";
    }

    /// <summary>
    /// No members beyond StdBEColeccao.
    /// </summary>
    public class CctBETitulos : StdBE100.StdBEColeccao<CctBETitulo> { }
}
