// Stand-in for the platform's cache (Plat.Cache): named bags of values and objects, dynamic (per session) or static.
namespace StdPlatBS100
{
    using System.Collections.Generic;
    using StdCaching;

    public class StdBSCache
    {
        // What a value read answers when the key is not cached.
        public const string ValorInexistente = "{99C77fE4-2D82-4DA8-9700-E188E62A7445}";

        private readonly Dictionary<string, CacheBag> dinamicos = new Dictionary<string, CacheBag>();
        private readonly Dictionary<string, CacheBag> estaticos = new Dictionary<string, CacheBag>();

        public bool Enabled { get; set; } = true;

        public void Create(string nome)
        {
            Saco(dinamicos, nome, true);
            Saco(estaticos, nome, true);
        }

        public string BuildKey(object empresa, object item, object funcao)
        {
            return empresa + "|" + item + "|" + funcao + "|";
        }

        public CacheBag GetDynamic(string nome) { return Saco(dinamicos, nome, false); }

        public CacheBag GetStatic(string nome) { return Saco(estaticos, nome, false); }

        public object GetDynamicValue(string nome, string chave) { return LeValor(dinamicos, nome, chave); }

        public object GetStaticValue(string nome, string chave) { return LeValor(estaticos, nome, chave); }

        public void AddDynamicValue(string nome, string chave, object valor) { Saco(dinamicos, nome, true).Add(chave, valor); }

        public void AddStaticValue(string nome, string chave, object valor) { Saco(estaticos, nome, true).Add(chave, valor); }

        public object GetDynamicObject(string nome, string chave) { return Saco(dinamicos, nome, false)?.Get(chave); }

        public object GetStaticObject(string nome, string chave) { return Saco(estaticos, nome, false)?.Get(chave); }

        public void AddDynamicObject(string nome, string chave, object valor) { Saco(dinamicos, nome, true).Add(chave, valor); }

        public void AddStaticObject(string nome, string chave, object valor) { Saco(estaticos, nome, true).Add(chave, valor); }

        public void ClearDynamic(string nome) { Saco(dinamicos, nome, false)?.Clear(); }

        public void ClearStatic(string nome) { Saco(estaticos, nome, false)?.Clear(); }

        public void Clear(string nome)
        {
            ClearDynamic(nome);
            ClearStatic(nome);
        }

        private object LeValor(Dictionary<string, CacheBag> sacos, string nome, string chave)
        {
            CacheBag saco = Saco(sacos, nome, false);
            return saco != null && saco.Contains(chave) ? saco.Get(chave) : ValorInexistente;
        }

        private CacheBag Saco(Dictionary<string, CacheBag> sacos, string nome, bool cria)
        {
            if (!sacos.TryGetValue(nome, out CacheBag saco) && cria)
                sacos[nome] = saco = new CacheBag();
            return saco;
        }
    }
}
