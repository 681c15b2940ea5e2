// Stand-in for the platform's ordered dictionary: items kept in insertion order, found by key or by position.
namespace Primavera.Platform.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class PrimaveraOrderedDictionary : IEnumerable
    {
        private readonly List<KeyValuePair<object, object>> itens = new List<KeyValuePair<object, object>>();

        public int Count { get { return itens.Count; } }

        public dynamic this[int indice]
        {
            get { return itens[indice].Value; }
        }

        public dynamic this[object chave]
        {
            get
            {
                int i = IndiceDe(chave);
                if (i < 0)
                    throw new KeyNotFoundException("Key '" + chave + "' does not exist.");
                return itens[i].Value;
            }
        }

        public void Add(object valor)
        {
            itens.Add(new KeyValuePair<object, object>(null, valor));
        }

        public void Add(object chave, object valor)
        {
            if (IndiceDe(chave) >= 0)
                throw new ArgumentException("An item with the key '" + chave + "' already exists.");
            itens.Add(new KeyValuePair<object, object>(chave, valor));
        }

        public bool Contains(object chave)
        {
            return IndiceDe(chave) >= 0;
        }

        public void Remove(object chave)
        {
            int i = IndiceDe(chave);
            if (i >= 0)
                itens.RemoveAt(i);
        }

        public dynamic GetItem(int indice)
        {
            return itens[indice - 1].Value;
        }

        private int IndiceDe(object chave)
        {
            for (int i = 0; i < itens.Count; i++)
            {
                if (itens[i].Key != null && itens[i].Key.Equals(chave))
                    return i;
            }
            return -1;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (var item in itens)
                yield return item.Value;
        }
    }
}
