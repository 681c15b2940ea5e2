// Stands in for the ERP engine's base class of business services (ErpBS100.ErpBSBaseService).
namespace ErpBS100
{
    public class ErpBSBaseService
    {
        /// <summary>Module code of the general (sales/purchases) messages.</summary>
        public string ModuloGCP { get { return "GCP"; } }

        /// <summary>The engine always carries the database's user fields; their definitions come from the data services.</summary>
        public bool PossuiExtensibilidadeBD()
        {
            return true;
        }
    }
}
