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

        public static T RedimPreserve<T>(T array, int[] tamanhos)
        {
            var origem = array as Array;
            Type tipoElemento = typeof(T).GetElementType();
            Array novo = Array.CreateInstance(tipoElemento, tamanhos);
            if (tamanhos.Length == 1)
            {
                for (int i = 0; i < tamanhos[0]; i++)
                {
                    if (origem != null && i < origem.Length)
                        novo.SetValue(origem.GetValue(i), i);
                    else
                        novo.SetValue(NovoElemento(tipoElemento), i);
                }
            }
            else if (origem != null)
            {
                Array.Copy(origem, novo, Math.Min(origem.Length, novo.Length));
            }
            return (T)(object)novo;
        }

        private static object NovoElemento(Type tipo)
        {
            if (tipo == typeof(string))
                return "";
            MethodInfo cria = tipo.GetMethod("CreateInstance", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, null, Type.EmptyTypes, null);
            if (cria != null && cria.ReturnType == tipo)
                return cria.Invoke(null, null);
            if (tipo.IsValueType)
                return Activator.CreateInstance(tipo);
            return null;
        }
    }
}
