/*
 * Reads one attribute value through the data engine held in MotorDS, using key values already
 * gathered in m_colChaves. Each method picks the engine method by name, builds an argument array
 * from the gathered keys in the order they were added plus the attribute name, and invokes it by
 * reflection. When the ERP object reports CacheActiva, the result is stored under a key made from
 * DaKey and the attribute name. After a successful call the keys are cleared, so callers must add
 * the keys before each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StdPlatBS100;
using ErpBS100;
using Primavera.Platform.Exceptions;

namespace CctBS100
{
    /// <summary>
    /// Classe Cache
    /// Gere a cache aplicacional do sistema
    /// Classe que contem os métodos de leitura e escrita da cache aplicacional do sistema.
    /// </summary>
    internal partial class clsBasCache
    {
#region Métodos Internal

/// <summary>
/// Interface_DaValorAtributoLinhaLock (função)
/// Função que devolve o valor de um atributo para uma linha da tabela respetiva a interface e a sua chave
///  A gestão das keys usadas na cache é feita automaticamente na função
/// </summary>
/// <param name="Atributo"> Atributo </param>
/// <returns>object - Valor contido no atributo da tabela</returns>
        public object Interface_DaValorAtributoLinhaLock(string Atributo)
        {
            // Stays null when there are no keys, so a call with an empty key list returns null
            // without touching the engine.
            object functionReturnValue = default(object);
            string Chave = "";
            try
            {
                // The line variant needs at least one key; with none it returns at once, and
                // ClearKeys is not called on this path.
                if (m_colChaves.Count == 0)
                {
                    return functionReturnValue;
                }
                // This fixed string marks the value as not yet obtained, and the check below runs
                // the engine call while the value still holds it.
                functionReturnValue = "{99C77fE4-2D82-4DA8-9700-E188E62A7445}";

                if (m_objErpBSO.CacheActiva)
                {
                    // The cache key is the DaKey text for the line function followed by the
                    // attribute name. For example, if DaKey gave "K1" and the attribute were
                    // "Nome", the key would be "K1Nome". When the cache is off, Chave stays empty
                    // and is never used.
                    Chave = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.DaValorAtributoLinha)) + Atributo;
                }

                if (m_objErpBSO.DSO.Plat.Utils.FStr(functionReturnValue) == "{99C77fE4-2D82-4DA8-9700-E188E62A7445}")
                {
                    Type objType = MotorDS.GetType();

                    // The engine method is looked up by name on the runtime type of MotorDS, so
                    // the argument array below must match one of its signatures.
                    var m1 = objType.GetMethod("DaValorAtributoLinhaLock");
                    object[] parameters = new object[0];
                    // Each count from one to eight passes the gathered keys in the order they were
                    // added, followed by the attribute name.
                    switch (m_colChaves.Count)
                    {
                        case 1:
                            {
                                parameters = new object[] { m_colChaves[0], Atributo };
                                break;
                            }
                        case 2:
                            {
                                parameters = new object[] { m_colChaves[0], m_colChaves[1], Atributo };
                                break;
                            }
                        case 3:
                            {
                                parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], Atributo };
                                break;
                            }
                        case 4:
                            {
                                parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], Atributo };
                                break;
                            }
                        case 5:
                            {
                                parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], Atributo };
                                break;
                            }
                        case 6:
                            {
                                parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], Atributo };
                                break;
                            }
                        case 7:
                            {
                                parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], Atributo };
                                break;
                            }
                        case 8:
                            {
                                parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], Atributo };
                                break;
                            }
                        default:
                            {
                                // Nine or more keys end in ExpectedException 3000 before any
                                // engine call.
                                throw (new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_DaValorAtributoLinhaLock", "Falta Implementar interface"));
                            }
                    }

                    // Reflection passes the array as positional arguments. For example, keys "A"
                    // and 10 with attribute "Nome" give the call ("A", 10, "Nome").
                    functionReturnValue = m1.Invoke(MotorDS, parameters);

                    if (m_objErpBSO.CacheActiva)
                    {
                        // Chave was built only under the same CacheActiva check, so a value is
                        // stored only when a real key exists.
                        SetCacheValue(Chave, functionReturnValue);
                    }
                }
                // Clearing happens only after a successful call. If the lookup or the call throws,
                // the gathered keys are left in place for the next call.
                ClearKeys();
            }
            catch (Exception ex)
            {
                // Errors are handed to TrataErro first and then thrown again, so the caller still
                // sees the failure.
                TrataErro(ex);
                throw ex;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Interface_DaValorAtributoLock (função)
        /// Função que devolve o valor de um atributo para uma linha da tabela respetiva a interface e a sua chave
        /// A gestão das keys usadas na cache é feita automaticamente na função
        /// </summary>
        /// <param name="Atributo">string - Nome do atributo.</param>
        /// <returns>object - O valor contido no atributo da tabela</returns>
        public object Interface_DaValorAtributoLock(string Atributo)
        {
            // Unlike the line variant, there is no early return, so the engine is always called,
            // even with no keys.
            object functionReturnValue = default(object);
            string Chave = "";
            try
            {
                // A null key list is treated as empty, which leads to the zero-key case below.
                if (m_colChaves == null)
                {
                    m_colChaves = new List<object>();
                }

                if (m_objErpBSO.CacheActiva)
                {
                    // The prefix comes from the DaValorAtributo cache function, so these keys
                    // differ from the ones the line variant builds for the same attribute.
                    Chave = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.DaValorAtributo)) + Atributo;
                }

                Type objType = MotorDS.GetType() ;
                // The engine method is found by name on the actual MotorDS type, as in the line
                // variant, but under a different method name.
                var m = objType.GetMethod("DaValorAtributoLock");
                object[] parameters = new object[0];
                switch (m_colChaves.Count)
                {
                    // With no keys, only the attribute name is passed.
                    case 0:
                        {
                            parameters = new object[] { Atributo };
                            break;
                        }
                    case 1:
                        {
                            parameters = new object[] { m_colChaves[0], Atributo };
                            break;
                
                        }
                    case 2:
                        {
                            parameters = new object[] { m_colChaves[0], m_colChaves[1], Atributo };
                            break;
                        }
                    case 3:
                        {
                            parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], Atributo };
                            break;
                        }
                    case 4:
                        {
                            parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], Atributo };
                            break;
                        }
                    case 5:
                        {
                            parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], Atributo };
                            break;
                        }
                    case 6:
                        {
                            parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], Atributo };
                            break;
                        }
                    case 7:
                        {
                            parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], Atributo };
                            break;
                        }
                    case 8:
                        {
                            parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], Atributo };
                            break;
                        }
                    default:
                        {
                            // The limit is eight keys. A ninth key stops the call here with code
                            // 3000.
                            throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_DaValorAtributo", "Falta Implementar interface");
                        }
                }

                // This call returns the engine result unchanged. It is cached if caching is active
                // and is always returned to the caller.
                functionReturnValue = m.Invoke(MotorDS, parameters);

                if (m_objErpBSO.CacheActiva)
                {
                    // Only active caching stores the value, keyed by Chave from the DaKey text
                    // plus the attribute name.
                    SetCacheValue(Chave, functionReturnValue);
                }
                // Keys are cleared only after success, so each lookup starts from an empty list
                // unless an earlier call failed.
                ClearKeys();
            }
            catch (Exception ex)
            {
                // TrataErro handles the error first, and the error is then thrown again, so
                // ClearKeys above is skipped on failure.
                TrataErro(ex);
                throw ex;
            }
            return functionReturnValue;
        }
#endregion
    }
} //Fim do Namespace
