// Stands in for the ERP engine's licence object (ErpBusiness.Licenca).
namespace ErpBS100
{
    public class ErpLicenca
    {
        /// <summary>No sub-module is licensed here.</summary>
        public bool SubmoduloActivo(string submodulo)
        {
            return false;
        }
    }
}
