// Stand-in for the platform's entity collections: a list with 1-based access, as the module's code uses it.
namespace StdBE100
{
    using System.Collections;
    using System.Collections.Generic;

    public class StdBEColeccao<T> : IEnumerable<T>
    {
        protected readonly List<T> Itens = new List<T>();

        public int NumItens { get { return Itens.Count; } }

        public void Insere(T item) { Itens.Add(item); }

        public T GetEdita(int index) { return Itens[index - 1]; }

        public void Remove(int index) { Itens.RemoveAt(index - 1); }

        public void RemoveTodos() { Itens.Clear(); }

        public IEnumerator<T> GetEnumerator() { return Itens.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return Itens.GetEnumerator(); }
    }
}
