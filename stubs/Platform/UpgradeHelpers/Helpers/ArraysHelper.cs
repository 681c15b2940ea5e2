// Stand-in for the migration library's array helper: creates and resizes arrays keeping their contents.
namespace UpgradeHelpers.Helpers
{
    using System;
    using System.Reflection;

    public static class ArraysHelper
    {
        public static T[] InitializeArray<T>(int tamanho)
        {
            var resultado = new T[tamanho];
            for (int i = 0; i < tamanho; i++)
                resultado[i] = (T)NovoElemento(typeof(T));
            return resultado;
        }

        // One-dimensional arrays (a missing one counts as empty), as the module resizes them.
        public static T RedimPreserve<T>(T array, int[] tamanhos)
        {
            var origem = array as Array;
            int anteriores = origem == null ? 0 : origem.Length;
            Type tipoElemento = typeof(T).GetElementType();
            Array novo = Array.CreateInstance(tipoElemento, tamanhos[0]);
            for (int i = 0; i < novo.Length; i++)
                novo.SetValue(i < anteriores ? origem.GetValue(i) : NovoElemento(tipoElemento), i);
            return (T)(object)novo;
        }

        // The module's arrays hold numbers and structures; some structures initialise themselves in CreateInstance.
        private static object NovoElemento(Type tipo)
        {
            MethodInfo cria = tipo.GetMethod("CreateInstance", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
            return cria != null ? cria.Invoke(null, null) : Activator.CreateInstance(tipo);
        }
    }
}
