// Stand-in for the platform's general functions (Plat.FuncoesGlobais): new identifiers, object copies, fiscal year.
namespace StdPlatBS100
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    public class StdBSFuncoesGlobais
    {
        public string CriaGuid(bool semChavetas = false)
        {
            string guid = Guid.NewGuid().ToString("D").ToUpperInvariant();
            return semChavetas ? guid : "{" + guid + "}";
        }

        // A copy of the object: a deep copy by default, or a copy that shares the referenced objects (superficial).
        // When a destination is given, the origin's fields are copied into it.
        public object ClonaObjecto(object origem, bool superficial = false, object destino = null)
        {
            if (origem == null)
                return null;
            var copias = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (destino == null)
                return Copia(origem, superficial, copias);
            copias[origem] = destino;
            CopiaCampos(origem, destino, origem.GetType(), superficial, copias);
            return destino;
        }

        public int DaExercicioEconomico(DateTime data)
        {
            return data.Year;
        }

        private static object Copia(object origem, bool superficial, Dictionary<object, object> copias)
        {
            if (origem == null)
                return null;
            Type tipo = origem.GetType();
            if (tipo.IsPrimitive || tipo.IsEnum || origem is string || origem is decimal || origem is DateTime || origem is Type || origem is Delegate)
                return origem;
            if (copias.TryGetValue(origem, out object existente))
                return existente;
            if (origem is Array array)
            {
                Array novoArray = (Array)array.Clone();
                copias[origem] = novoArray;
                if (!superficial && !tipo.GetElementType().IsPrimitive)
                {
                    var indices = new int[array.Rank];
                    CopiaElementos(array, novoArray, 0, indices, copias);
                }
                return novoArray;
            }
            object novo = RuntimeHelpers.GetUninitializedObject(tipo);
            copias[origem] = novo;
            CopiaCampos(origem, novo, tipo, superficial, copias);
            return novo;
        }

        private static void CopiaElementos(Array origem, Array destino, int dimensao, int[] indices, Dictionary<object, object> copias)
        {
            for (int i = origem.GetLowerBound(dimensao); i <= origem.GetUpperBound(dimensao); i++)
            {
                indices[dimensao] = i;
                if (dimensao == origem.Rank - 1)
                    destino.SetValue(Copia(origem.GetValue(indices), false, copias), indices);
                else
                    CopiaElementos(origem, destino, dimensao + 1, indices, copias);
            }
        }

        private static void CopiaCampos(object origem, object destino, Type tipo, bool superficial, Dictionary<object, object> copias)
        {
            for (Type t = tipo; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo campo in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object valor = campo.GetValue(origem);
                    campo.SetValue(destino, superficial ? valor : Copia(valor, false, copias));
                }
            }
        }
    }
}
