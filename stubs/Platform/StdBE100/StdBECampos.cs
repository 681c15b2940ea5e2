// Stand-in for the platform's field collection: fields found by name (case-insensitive).
namespace StdBE100
{
    using System;

    public class StdBECampos : StdBEColeccao<StdBECampo>
    {
        public StdBECampo this[string nome]
        {
            get
            {
                foreach (StdBECampo campo in Itens)
                {
                    if (string.Equals(campo.Nome, nome, StringComparison.OrdinalIgnoreCase))
                        return campo;
                }
                throw new ArgumentException("Field '" + nome + "' does not exist.");
            }
        }

        public bool Existe(string nome)
        {
            foreach (StdBECampo campo in Itens)
            {
                if (string.Equals(campo.Nome, nome, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
