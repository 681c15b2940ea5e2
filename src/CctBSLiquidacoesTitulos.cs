namespace CctBS100
{
    /// <summary>
    /// Settlements of bills; CctBS sets it up like its siblings and no caller asks it for more.
    /// </summary>
    public class CctBSLiquidacoesTitulos : CctBSBaseService, ICctBS100.ICctBSLiquidacoesTitulos
    {
        private ErpBS100.ErpBusiness m_objErpBSO = null;

        internal CctBSLiquidacoesTitulos()
        {
        }

        internal ErpBS100.ErpBusiness ErpBSO
        {
            set
            {
                m_objErpBSO = value;
            }
        }
    }
}
