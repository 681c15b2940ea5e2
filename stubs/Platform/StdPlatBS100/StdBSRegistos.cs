// Stand-in for the platform's record services (Plat.Registos): runs a prepared command on the company database.
namespace StdPlatBS100
{
    using System.Data.Common;

    public class StdBSRegistos
    {
        private readonly StdPlatBS plataforma;

        public StdBSRegistos(StdPlatBS plataforma)
        {
            this.plataforma = plataforma;
        }

        public int ExecutaComando(DbCommand comando)
        {
            return plataforma.BaseDados.ExecutaComando(comando);
        }
    }
}
