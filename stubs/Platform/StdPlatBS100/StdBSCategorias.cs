// Stand-in for the platform's collection helpers (Plat.Categorias): whether a key exists in a keyed collection.
namespace StdPlatBS100
{
    using System.Collections;
    using Primavera.Platform.Collections;

    public class StdBSCategorias
    {
        public bool VerificaExisteCollection(object chave, object coleccao)
        {
            switch (coleccao)
            {
                case null:
                    return false;
                case PrimaveraOrderedDictionary dicionario:
                    return dicionario.Contains(chave);
                case IDictionary dicionario:
                    return chave != null && dicionario.Contains(chave);
                default:
                    return false;
            }
        }
    }
}
