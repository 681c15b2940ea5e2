/*
 * Reads attribute values for a record identified by the keys in m_colChaves, going through a
 * cache. The cache key is the DaValorAtributoID key from DaKey with the attribute name appended.
 * The plain read returns the cached value when the cache is active and the attribute is not
 * excluded; otherwise it calls MotorDS by reflection and stores the result. The lock read always
 * calls MotorDS and refreshes the same cache entry. Keys must be set beforehand and are cleared
 * after a successful call.
 */
using Microsoft.CSharp.RuntimeBinder;
using Primavera.Extensibility.Attributes;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Platform.Exceptions;
using Primavera.Platform.Helpers;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UpgradeHelpers.Helpers;
using ErpBS100;
using StdPlatBS100;
using Microsoft.VisualBasic;

namespace CctBS100
{
    internal partial class clsBasCache
    {
        #region Funções

        #region DaValorAtributoId
        public dynamic Interface_DaValorAtributoId(string Atributo)
        {
            dynamic _DaValorAtributoIdRet = default(dynamic);
            string vKey = "";
            try
            {
                // With no keys set, returns the dynamic default without touching MotorDS or
                // clearing keys.
                if (m_colChaves.Count == 0)
                    return _DaValorAtributoIdRet;

                // Marker meaning no cached value. It stays in place unless GetCacheValue replaces
                // it, so an inactive cache or an excluded attribute leads to the MotorDS lookup
                // below.
                _DaValorAtributoIdRet = "{99C77fE4-2D82-4DA8-9700-E188E62A7445}";

                if (m_objErpBSO.CacheActiva)
                {
                    vKey = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.DaValorAtributoID, "")) + Atributo;

                    if (!IgnoraCacheAtributo(Atributo))
                        _DaValorAtributoIdRet = GetCacheValue(vKey);
                }

                if (m_objErpBSO.DSO.Plat.Utils.FStr(_DaValorAtributoIdRet) == "{99C77fE4-2D82-4DA8-9700-E188E62A7445}")
                {
                    Type vtType = MotorDS.GetType();

                    // Picks the DaValorAtributoID overload taking one parameter per key plus the
                    // attribute; with one key that is two parameters.
                    var methodInfo = vtType.GetMethods()
                        .Where(x => x.Name.Equals("DaValorAtributoID", StringComparison.CurrentCultureIgnoreCase) && x.GetParameters().Count() == (m_colChaves.Count + 1))
                        .FirstOrDefault();

                    object[] lstParametros = new object[] { };
                    // Only one key is supported; any other count throws error 3000.
                    switch (m_colChaves.Count)
                    {
                        case 1:
                            lstParametros = new object[] { m_colChaves[0], Atributo };
                            break;

                        default:
                            throw new ExpectedException(3000, "_Interface_DaValorAtributoID", "Falta Implementar interface");

                    }

                    _DaValorAtributoIdRet = methodInfo.Invoke(MotorDS, lstParametros);

                    if (m_objErpBSO.CacheActiva && !IgnoraCacheAtributo(Atributo))
                        SetCacheValue(vKey, (object)_DaValorAtributoIdRet);
                }
                // Reached only on success, so keys stay set when an exception is rethrown.
                ClearKeys();
            }
            catch (Exception e)
            {
                TrataErro(e);
                throw e;
            }
            return _DaValorAtributoIdRet;
        }
        #endregion

        #region DaValorAtributoIdLock
        public dynamic Interface_DaValorAtributoIdLock(string Atributo)
        {
            dynamic _DaValorAtributoIdRet = default(dynamic);
            string vKey = "";
            
            try
            {
                if (m_colChaves.Count == 0)
                    return _DaValorAtributoIdRet;

                // Uses the same cache key as Interface_DaValorAtributoId, so the lock read
                // refreshes that entry, and it does not consult IgnoraCacheAtributo.
                if (m_objErpBSO.CacheActiva)
                    vKey = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.DaValorAtributoID, "")) + Atributo;

                // Passes only the first key, converted to a string.
                _DaValorAtributoIdRet = MotorDS.DaValorAtributoIDLock(m_colChaves[0].ToString(), Atributo);

                if (m_objErpBSO.CacheActiva)
                    SetCacheValue(vKey, (object)_DaValorAtributoIdRet);
                ClearKeys();
            }
            catch (Exception e)
            {
                TrataErro(e);
                throw e;
            }
            return _DaValorAtributoIdRet;
        }
        #endregion

        #endregion
    }
}
