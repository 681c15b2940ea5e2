// Stand-in for the platform's key-field builder: collects name/value pairs into a StdBECampos.
namespace StdBE100
{
    public class StdBECamposChave
    {
        public StdBECampos CamposChave { get; } = new StdBECampos();

        public void AddCampoChave(string nome, object valor)
        {
            CamposChave.Insere(new StdBECampo { Nome = nome, Valor = valor });
        }
    }
}
