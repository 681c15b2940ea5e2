// Stand-in for the data-access object's layers of the other modules (DSO.Base, DSO.Tesouraria, DSO.Contabilidade, DSO.Equipamentos).
namespace ErpDS100
{
    public partial class ErpDSO
    {
        private BasBS100.BasDS m_base;
        private TesBS100.TesDS m_tesouraria;
        private CblBS100.CblDS m_contabilidade;
        private EqpBS100.EqpBS m_equipamentos;

        public BasBS100.BasDS Base
        {
            get { return m_base ?? (m_base = new BasBS100.BasDS(this)); }
        }

        public TesBS100.TesDS Tesouraria
        {
            get { return m_tesouraria ?? (m_tesouraria = new TesBS100.TesDS(this)); }
        }

        public CblBS100.CblDS Contabilidade
        {
            get { return m_contabilidade ?? (m_contabilidade = new CblBS100.CblDS(this)); }
        }

        public EqpBS100.EqpBS Equipamentos
        {
            get { return m_equipamentos ?? (m_equipamentos = new EqpBS100.EqpBS(this)); }
        }
    }
}
