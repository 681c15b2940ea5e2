// Stand-in for the platform's session context (Plat.Contexto): the licence of the installation.
namespace StdPlatBS100
{
    public class StdBSContexto
    {
        public StdBSLicenca Licenca { get; } = new StdBSLicenca();
    }
}
