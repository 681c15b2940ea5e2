// Stands in for the ERP engine's company context (ErpBusiness.Contexto): company, user, currencies, location.
using StdBE100;

namespace ErpBS100
{
    public class ErpContexto
    {
        public string CodEmp { get; set; } = "";

        public string UtilizadorActual { get; set; } = "";

        public string MoedaBase { get; set; } = "";

        public string MoedaAlternativa { get; set; } = "";

        public string MoedaEuro { get; set; } = "";

        public StdBETipos.EnumLocalizacaoSede LocalizacaoSede { get; set; }

        public StdBETipos.EnumSentidoCambios SentidoCambios { get; set; }

        /// <summary>Kind of installation of the platform the company runs on.</summary>
        public int TipoPlataforma { get; set; }

        /// <summary>Currency whose rate gives the base-currency exchange of a document: the base currency.</summary>
        public string MBaseCambioCompra
        {
            get { return MoedaBase; }
        }

        /// <summary>Currency whose rate gives the alternative-currency exchange of a document: the alternative currency.</summary>
        public string MAltCambioCompra
        {
            get { return MoedaAlternativa; }
        }
    }
}
