/*
 * Resolves attribute values through a cache in front of a reflective call to the engine object
 * MotorDS. Both methods follow the same path. They put a marker string in the result and try the
 * cache when it is active. If the marker is still there, they call the engine's method of the same
 * name with the keys queued in m_colChaves followed by the attribute, then store the result. The
 * keys must be added before each call, because ClearKeys runs once a call has gone through the
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StdPlatBS100;
using StdBE100;
using CctBE100;
using ErpBS100;
using CmpBE100;
using ICmpBS100;
using ICctBS100;

namespace CctBS100
{
    #region clsBasCache
    internal partial class clsBasCache
    {
        #region Motor

        /// <summary>
        /// Returns the value of Atributo for the current keys. With no keys queued, the engine is
        /// called with the attribute alone.
        /// </summary>
        public object Interface_DaValorAtributo(string Atributo)
        {
            object objRetorno = null;
            string strKey = "";
            try
            {
                // Creates the key list on first use so that the Count read below never sees null.
                if (m_colChaves == null)
                {
                    this.m_colChaves = new List<object>();
                }

                // The marker stays in the result unless the cache lookup replaces it. Finding it
                // after the lookup is what triggers the engine call.
                objRetorno = "{99C77fE4-2D82-4DA8-9700-E188E62A7445}";
                if (m_objErpBSO.CacheActiva)
                {
                    // The cache key is the DaKey prefix for this function, converted with FStr,
                    // with the attribute name appended.
                    strKey = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.DaValorAtributo, "")) + Atributo;

                    // Attributes that IgnoraCacheAtributo flags are never read from or written to
                    // the cache, so they reach the engine on every call.
                    if (IgnoraCacheAtributo(Atributo) == false)
                    {
                        objRetorno = GetCacheValue(strKey);
                    }
                }

                // The result is compared as a string through FStr, so a cached value whose text
                // equals the marker also leads to a fresh engine call.
                if (m_objErpBSO.DSO.Plat.Utils.FStr(objRetorno) == "{99C77fE4-2D82-4DA8-9700-E188E62A7445}")
                {
                    System.Type oTipoUser = null;
                    System.Reflection.MethodInfo oMetodoUser = null;
                    
                    oTipoUser = MotorDS.GetType();
                    // The engine method is found by name only, on the runtime type of MotorDS.
                    oMetodoUser = oTipoUser.GetMethod("DaValorAtributo");                    
                    object[] Param = new object[0];
                    // The arguments are the queued keys in order, with Atributo last. For example,
                    // keys k1 and k2 give the call DaValorAtributo(k1, k2, Atributo).
                    switch (this.m_colChaves.Count)
                    {
                        case 0:
                            Param = new object[] { Atributo };
                            break;
                        case 1:
                            Param = new object[] { this.m_colChaves[0], Atributo };
                            break;
                        case 2:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], Atributo };
                            break;
                        case 3:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], Atributo };
                            break;
                        case 4:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], Atributo };
                            break;
                        case 5:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], this.m_colChaves[4], Atributo };
                            break;
                        case 6:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], this.m_colChaves[4], this.m_colChaves[5], Atributo };
                            break;
                        case 7:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], this.m_colChaves[4], this.m_colChaves[5], this.m_colChaves[6], Atributo };
                            break;
                        case 8:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], this.m_colChaves[4], this.m_colChaves[5], this.m_colChaves[6], this.m_colChaves[7], Atributo };
                            break;
                        // More than eight queued keys cannot be passed and raise error 3000.
                        default:
                            throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_DaValorAtributo", "Falta Implementar interface"); ;
                    }

                    // Whatever the engine returns, including null, becomes the result.
                    objRetorno = oMetodoUser.Invoke(MotorDS, Param);

                    // The result is stored under the same key that was used for the lookup, so a
                    // later call with the same prefix and attribute can be served from the cache.
                    if (m_objErpBSO.CacheActiva)
                    {
                        if (IgnoraCacheAtributo(Atributo) == false)
                        {
                            SetCacheValue(strKey, objRetorno);
                        }
                    }
                }
                // Clears the consumed keys so that the next call starts from an empty key list.
                ClearKeys();
            }
            catch (Exception ex)
            {
                // TrataErro handles the exception first, and the bare throw then passes it on to
                // the caller with its original stack.
                TrataErro(ex);
                throw;
            }

            return objRetorno;


        }
        /// <summary>
        /// This is the line-level counterpart of Interface_DaValorAtributo. It uses its own DaKey
        /// prefix and calls the engine's DaValorAtributoLinha.
        /// </summary>
        public object Interface_DaValorAtributoLinha(string Atributo)
        {
            object objRetorno = null;
            string strKey = "";
            try
            {
                // With no keys queued, the method returns null at once. No cache read, no engine
                // call and no ClearKeys take place. Unlike the method above, it does not create
                // the list here.
                if (this.m_colChaves.Count == 0)
                {                    
                    return objRetorno;
                }

                objRetorno = "{99C77fE4-2D82-4DA8-9700-E188E62A7445}";
                if (m_objErpBSO.CacheActiva)
                {
                    // The prefix comes from CacheFunction.DaValorAtributoLinha instead of
                    // DaValorAtributo.
                    strKey = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.DaValorAtributoLinha, "")) + Atributo;

                    if (IgnoraCacheAtributo(Atributo) == false)
                    {
                        objRetorno = GetCacheValue(strKey);
                    }
                }

                if (m_objErpBSO.DSO.Plat.Utils.FStr(objRetorno) == "{99C77fE4-2D82-4DA8-9700-E188E62A7445}")
                {
                    System.Type oTipoUser = null;
                    System.Reflection.MethodInfo oMetodoUser = null;                    
                    oTipoUser = MotorDS.GetType();
                    oMetodoUser = oTipoUser.GetMethod("DaValorAtributoLinha");
                    
                    object[] Param = new object[0];
                    // Case 0 cannot be reached here because of the early return. Between one and
                    // eight keys are passed before Atributo.
                    switch (this.m_colChaves.Count)
                    {
                        case 0:
                            Param = new object[] { Atributo };
                            break;
                        case 1:
                            Param = new object[] { this.m_colChaves[0], Atributo };
                            break;
                        case 2:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], Atributo };
                            break;
                        case 3:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], Atributo };
                            break;
                        case 4:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], Atributo };
                            break;
                        case 5:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], this.m_colChaves[4], Atributo };
                            break;
                        case 6:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], this.m_colChaves[4], this.m_colChaves[5], Atributo };
                            break;
                        case 7:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], this.m_colChaves[4], this.m_colChaves[5], this.m_colChaves[6], Atributo };
                            break;
                        case 8:
                            Param = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], this.m_colChaves[4], this.m_colChaves[5], this.m_colChaves[6], this.m_colChaves[7], Atributo };
                            break;
                        default:
                            throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_DaValorAtributoLinha", "Falta Implementar interface"); ;
                    }
                    
                    // Runs only when the marker survived the cache step.
                    objRetorno = oMetodoUser.Invoke(MotorDS, Param);
                    if (m_objErpBSO.CacheActiva)
                    {
                        if (IgnoraCacheAtributo(Atributo) == false)
                        {
                            SetCacheValue(strKey, objRetorno);
                        }
                    }
                }
                // This clears the keys only on this path. The early return above leaves the list
                // as it was.
                ClearKeys();
            }
            catch (Exception ex)
            {
                TrataErro(ex);
                throw;
            }

            return objRetorno;
        }
        #endregion
    }

}
    #endregion
