namespace CctBE100
{
    // The module's licence, taken from the platform licence (which licenses nothing here).
    public class CctBELicenca
    {
        public void IniciaLicenca(StdPlatBS100.StdBSLicenca Licenca, int TipoPlataforma)
        {
        }
    }
}
