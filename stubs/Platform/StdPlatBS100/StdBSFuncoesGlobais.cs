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

        // A new deep copy of the object (the callers never ask for a superficial copy nor give a destination).
        public object ClonaObjecto(object origem, bool superficial = false, object destino = null)
        {
            return Copia(origem, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        public int DaExercicioEconomico(DateTime data)
        {
            return data.Year;
        }

        private static object Copia(object origem, Dictionary<object, object> copias)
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
                if (!tipo.GetElementType().IsPrimitive)
                    for (int i = 0; i < array.Length; i++)
                        novoArray.SetValue(Copia(array.GetValue(i), copias), i);
                return novoArray;
            }
            object novo = RuntimeHelpers.GetUninitializedObject(tipo);
            copias[origem] = novo;
            CopiaCampos(origem, novo, tipo, copias);
            return novo;
        }

        private static void CopiaCampos(object origem, object destino, Type tipo, Dictionary<object, object> copias)
        {
            for (Type t = tipo; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo campo in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    campo.SetValue(destino, Copia(campo.GetValue(origem), copias));
                }
            }
        }
    }
}
