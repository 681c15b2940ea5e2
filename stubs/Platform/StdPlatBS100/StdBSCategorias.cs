// Stand-in for the platform's collection helpers (Plat.Categorias): whether a key exists in a keyed collection.
namespace StdPlatBS100
{
    using Primavera.Platform.Collections;

    public class StdBSCategorias
    {
        // The module's keyed collections are ordered dictionaries.
        public bool VerificaExisteCollection(object chave, object coleccao)
        {
            return ((PrimaveraOrderedDictionary)coleccao).Contains(chave);
        }
    }
}
