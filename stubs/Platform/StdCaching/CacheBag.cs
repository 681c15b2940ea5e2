// Stand-in for the platform's cache bag: one named set of cached entries.
namespace StdCaching
{
    using System.Collections.Generic;

    public class CacheBag
    {
        private readonly Dictionary<string, object> entradas = new Dictionary<string, object>();

        public bool Contains(string chave) { return entradas.ContainsKey(chave); }

        public object Get(string chave) { return entradas.TryGetValue(chave, out object valor) ? valor : null; }

        public void Add(string chave, object valor) { entradas[chave] = valor; }

        public void Clear() { entradas.Clear(); }
    }
}
