// Stand-in for the platform's field collection: fields found by name (case-insensitive).
namespace StdBE100
{
    using System;

    public class StdBECampos : StdBEColeccao<StdBECampo>
    {
        public StdBECampo this[string nome]
        {
            get { return Procura(nome) ?? throw new ArgumentException("Field '" + nome + "' does not exist."); }
        }

        public bool Existe(string nome)
        {
            return Procura(nome) != null;
        }

        private StdBECampo Procura(string nome)
        {
            return Itens.Find(campo => string.Equals(campo.Nome, nome, StringComparison.OrdinalIgnoreCase));
        }
    }
}
