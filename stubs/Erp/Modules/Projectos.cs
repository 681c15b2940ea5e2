// Stand-in for the ERP's Projects module services (ErpBusiness.Projectos): not licensed here.
namespace PjtBS100
{
    public class PjtBS
    {
        public PjtBSLicenca Licenca { get; } = new PjtBSLicenca();
        public PjtBSProjectos Projectos { get; } = new PjtBSProjectos();
    }

    public class PjtBSLicenca
    {
        public PjtBSLicencaProjectos Projectos { get; } = new PjtBSLicencaProjectos();
    }

    public class PjtBSLicencaProjectos
    {
        public bool Base
        {
            get { return false; }
        }
    }

    public class PjtBSProjectos
    {
        /// <summary>Moves a project on by a document of another module: without the Projects licence there is no project to move.</summary>
        public void TransitaEstadoId(string IdProjecto, string Modulo, string TipoDoc, string Serie, string NumDoc)
        {
        }
    }
}
