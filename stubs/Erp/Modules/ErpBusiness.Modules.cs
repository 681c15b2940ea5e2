// Stand-in for the ERP engine's properties that reach the other modules' services (ErpBusiness.Base, .Vendas, ...).
namespace ErpBS100
{
    public partial class ErpBusiness
    {
        private IBasBS100.IBasBS m_base;
        private IVndBS100.IVndBS m_vendas;
        private ICmpBS100.ICmpBS m_compras;
        private ITesBS100.ITesBS m_tesouraria;
        private ICblBS100.ICblBS m_contabilidade;
        private IInvBS100.IInvBS m_inventario;
        private PjtBS100.PjtBS m_projectos;
        private EqpBS100.EqpBS m_equipamentos;
        private TTEBS100.TTEBS m_transaccoesElectronicas;

        public IBasBS100.IBasBS Base
        {
            get { return m_base ?? (m_base = new BasBS100.BasBS(DSO)); }
        }

        public IVndBS100.IVndBS Vendas
        {
            get { return m_vendas ?? (m_vendas = new VndBS100.VndBS(DSO)); }
        }

        public ICmpBS100.ICmpBS Compras
        {
            get { return m_compras ?? (m_compras = new CmpBS100.CmpBS(DSO)); }
        }

        public ITesBS100.ITesBS Tesouraria
        {
            get { return m_tesouraria ?? (m_tesouraria = new TesBS100.TesBS(DSO)); }
        }

        public ICblBS100.ICblBS Contabilidade
        {
            get { return m_contabilidade ?? (m_contabilidade = new CblBS100.CblBS(DSO)); }
        }

        public IInvBS100.IInvBS Inventario
        {
            get { return m_inventario ?? (m_inventario = new InvBS100.InvBS(DSO)); }
        }

        public PjtBS100.PjtBS Projectos
        {
            get { return m_projectos ?? (m_projectos = new PjtBS100.PjtBS()); }
        }

        public EqpBS100.EqpBS Equipamentos
        {
            get { return m_equipamentos ?? (m_equipamentos = new EqpBS100.EqpBS(DSO)); }
        }

        public TTEBS100.TTEBS TransaccoesElectronicas
        {
            get { return m_transaccoesElectronicas ?? (m_transaccoesElectronicas = new TTEBS100.TTEBS(DSO)); }
        }
    }
}
