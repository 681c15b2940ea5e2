// Stand-in for the platform's database definition (Plat.DefinicaoBD): where the company database lives.
namespace StdPlatBS100
{
    using System;

    public class StdBSDefinicaoBD
    {
        // The database runs inside this process, so its server is this machine.
        public string NomeServidor()
        {
            return Environment.MachineName;
        }
    }
}
