// Stand-in for the platform's activity log (Plat.Log): records which entity of which application was read or updated.
namespace StdPlatBS100
{
    using System;
    using System.Collections.Generic;

    public class StdBSLog
    {
        private readonly StdPlatBS plataforma;
        private readonly List<string> registos = new List<string>();

        public StdBSLog(StdPlatBS plataforma)
        {
            this.plataforma = plataforma;
        }

        public void Edita(object entidade)
        {
            Regista("Edita", entidade);
        }

        public void Actualiza(object entidade)
        {
            Regista("Actualiza", entidade);
        }

        private void Regista(string operacao, object entidade)
        {
            registos.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + plataforma.AbvtApl + " " + operacao + " " + entidade.GetType().Name);
        }
    }
}
