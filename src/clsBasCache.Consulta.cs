/*
 * Fetches an entity for the keys held in m_colChaves, using a cached copy when the ERP cache is
 * active. On a miss it calls the data engine's Edita method by reflection, passing the keys as
 * positional arguments, and stores the result in the cache. On a hit it re-reads the ignored
 * fields from the data source. The keys are then cleared and the entity is locked, so each query
 * needs its keys supplied again.
 */
namespace CctBS100
{
    using Primavera.Platform.Exceptions;
    using System;

    internal partial class clsBasCache
    {
        /// <summary>
        /// When blnUsaCache is false the cache is not read, but with the cache active the fresh
        /// result still replaces the cached entry under the same key.
        /// </summary>
        public object Interface_Consulta(bool blnUsaCache = true)
        {
            string str = "";
            StdBE100.StdBECampos campos = null;
            dynamic objectValue = null;
            try
            {
                objectValue = null;
                // With no keys there is nothing to look up, and this early return leaves the keys
                // collection untouched because ClearKeys is never reached.
                if (m_colChaves.Count == 0)
                {
                    return null;
                }
                if (m_objErpBSO.CacheActiva)
                {
                    // The cache key is built whenever the cache is active, even when the read is
                    // skipped, because the store after the engine call reuses it.
                    str = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.Edita, ""));
                    if (blnUsaCache)
                    {
                        objectValue = GetCacheObject(str);
                    }
                }
                if (objectValue == null)
                {
                    // Edita is looked up on the runtime type of MotorDS, so the number of keys
                    // must match that method's parameter count or Invoke fails.
                    System.Reflection.MethodInfo target = ((Type)MotorDS.GetType()).GetMethod("Edita");
                    object[] arguments = new object[0];
                    // The key count becomes the argument count: three keys give Edita(k0, k1, k2),
                    // and more than eight keys raise error 0xbb8.
                    switch (m_colChaves.Count)
                    {
                        case 1:
                            arguments = new object[] { m_colChaves[0] };
                            break;

                        case 2:
                            arguments = new object[] { m_colChaves[0], m_colChaves[1] };
                            break;

                        case 3:
                            arguments = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2] };
                            break;

                        case 4:
                            arguments = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3] };
                            break;

                        case 5:
                            arguments = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4] };
                            break;

                        case 6:
                            arguments = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5] };
                            break;

                        case 7:
                            arguments = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6] };
                            break;

                        case 8:
                            arguments = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7] };
                            break;

                        default:
                            throw new ExpectedException(0xbb8, "_Interface_Consulta", "Falta Implementar interface");
                    }
                    objectValue = target.Invoke(MotorDS, arguments);
                    if (m_objErpBSO.CacheActiva)
                    {
                        SetCacheObject(str, objectValue);
                    }
                }
                else if (ExistemCamposAIgnorar())
                {
                    campos = Interface_DaValorAtributos(DaStringCamposIgnorados(true));
                    AtribuiValoresBEConsulta(objectValue, campos);
                }
                ClearKeys();
                // The entity is marked as locked only when its type exposes a Locked property;
                // other types are returned unchanged.
                if (objectValue != null && objectValue.GetType().GetProperty("Locked") != null)
                {
                    objectValue.Locked = true;
                }
                return objectValue;
            }
            catch (Exception exception)
            {
                // Errors are passed to TrataErro and then rethrown, and the keys are not cleared
                // on this path.
                TrataErro(exception);
                throw exception;
            }
        }
    }
}
