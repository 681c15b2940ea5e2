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

        private string m_strMBaseCambioCompra;
        private string m_strMAltCambioCompra;

        /// <summary>Currency whose rate gives the base-currency exchange of a document; the base currency unless set.</summary>
        public string MBaseCambioCompra
        {
            get { return m_strMBaseCambioCompra ?? MoedaBase; }
            set { m_strMBaseCambioCompra = value; }
        }

        /// <summary>Currency whose rate gives the alternative-currency exchange of a document; the alternative currency unless set.</summary>
        public string MAltCambioCompra
        {
            get { return m_strMAltCambioCompra ?? MoedaAlternativa; }
            set { m_strMAltCambioCompra = value; }
        }
    }
}
