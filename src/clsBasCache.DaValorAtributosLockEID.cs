/*
 * Reads the values of named attributes for the record identified by the keys already collected in
 * m_colChaves, by calling a same-named method on MotorDS through reflection. Both methods pass the
 * collected keys positionally, followed by the attribute array, and support at most eight keys.
 * The cache name is the DaKey prefix for the function followed by each attribute name and an
 * underscore. The Lock variant only writes its result to the cache, while the Id variant reads the
 * cache first and can skip caching when IgnoraCacheAtributo flags an attribute. Callers must fill
 * m_colChaves before calling, and ClearKeys empties it after a successful read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasBE100;
using ErpBS100;

using StdBE100;
using System.Reflection;

namespace CctBS100
{
    internal partial class clsBasCache
    {
        /// <summary>
        /// Always goes to the data layer and never reads the cache, so a locked read gets current
        /// values, but the result still replaces any cached entry under the same name.
        /// </summary>
        public StdBE100.StdBECampos Interface_DaValorAtributosLock(params string[] Atributos)
        {
            StdBE100.StdBECampos DaValorAtributosLock = default;
            // Shallow copy of the attribute array, so the array handed to the data-layer method is
            // not the caller's own array.
            string[] vAtributos = (string[])Atributos.Clone();
            string Nome = "";

            try
            {
                // Creates the key list on first use so a call with no keys set reaches the
                // zero-key case rather than failing on a null list.
                if (m_colChaves is null)
                    m_colChaves = new List<object>();
                if (Atributos.Length == 0)
                    throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_DaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));

                if (m_objErpBSO.CacheActiva)
                {
                    // The DaKey prefix is added only when the cache is active; otherwise the name
                    // holds just the attribute names and is not used.
                    Nome = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.DaValorAtributos));
                }

                for (int Ind = 0, loopTo = Atributos.GetUpperBound(0); Ind <= loopTo; Ind++)
                {
                    Nome += Atributos[Ind] + "_";
                }

                // The lookup matches the exact name "DaValorAtributosLock", with no check on
                // parameter count, unlike the Id variant.
                Type tipo = (Type)MotorDS.GetType();
                MethodInfo metodo = tipo.GetMethod("DaValorAtributosLock");

                object[] parametros = new object[] { };
                // Each collected key becomes one positional argument, in insertion order, and the
                // attribute array is always the last one. For example, keys "A" and "B" with
                // attributes "Nome" and "Preco" give { "A", "B", ["Nome", "Preco"] }.
                switch (m_colChaves.Count)
                {
                    case 0:
                        {
                            parametros = new object[] { vAtributos };
                            break;
                        }

                    case 1:
                        {
                            parametros = new object[] { m_colChaves[0], vAtributos };
                            break;
                        }

                    case 2:
                        {
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], vAtributos };
                            break;
                        }

                    case 3:
                        {
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], vAtributos };
                            break;
                        }

                    case 4:
                        {
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], vAtributos };
                            break;
                        }

                    case 5:
                        {
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], vAtributos };
                            break;
                        }

                    case 6:
                        {
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], vAtributos };
                            break;
                        }

                    case 7:
                        {
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], vAtributos };
                            break;
                        }

                    case 8:
                        {
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], vAtributos };
                            break;
                        }

                    // Nine or more keys have no matching argument layout and end the call with an
                    // exception.
                    default:
                        {
                            throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_DaValorAtributos", "Falta Implementar interface");
                        }
                }
                DaValorAtributosLock = (StdBE100.StdBECampos)metodo.Invoke(MotorDS, parametros);
                if (m_objErpBSO.CacheActiva)
                {
                    // Stored under the prefixed name built above, which is the same name the Id
                    // variant builds for the same attributes only if both DaKey values agree.
                    SetCacheObject(Nome, DaValorAtributosLock);
                }
                // Reached only when the invoke succeeds; if anything throws, the collected keys
                // stay in m_colChaves.
                ClearKeys();
            }

            catch (Exception ex)
            {
                // The error goes to TrataErro first and is then thrown again to the caller.
                TrataErro(ex);
                throw ex;
            }

            return DaValorAtributosLock;
        }

        public StdBE100.StdBECampos Interface_DaValorAtributosId(params string[] Atributos)
        {
            StdBE100.StdBECampos DaValorAtributosId = default;
            string[] vAtributos = (string[])Atributos.Clone();
            string Nome = "";
            bool Ignora = false;
            try
            {
                // With no keys set, the method returns null at once, without calling the data
                // layer or ClearKeys.
                if (m_colChaves.Count == 0)
                {
                    return default;
                }
                if (Atributos.Length == 0)
                    throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_DaValorAtributosId", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
                Nome = "";
                for (int Ind = 0, loopTo = Atributos.GetUpperBound(0); Ind <= loopTo; Ind++)
                {
                    vAtributos[Ind] = Atributos[Ind];
                    Nome += Atributos[Ind] + "_";
                    // Once any attribute is flagged by IgnoraCacheAtributo, the rest are no longer
                    // checked, and the whole result bypasses the cache for both reading and
                    // writing.
                    if (!Ignora)
                    {
                        if (m_objErpBSO.CacheActiva)
                        {
                            Ignora = IgnoraCacheAtributo(m_objErpBSO.DSO.Plat.Utils.FStr(Atributos[Ind]));
                        }
                    }
                }
                if (m_objErpBSO.CacheActiva)
                {
                    // For attributes "Nome" and "Preco", the name becomes the DaKey prefix
                    // followed by "Nome_Preco_".
                    Nome = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.DaValorAtributosID)) + Nome;
                    if (!Ignora)
                    {
                        DaValorAtributosId = (StdBECampos)GetCacheObject(Nome);
                    }
                }
                // A null result here means a cache miss, an inactive cache, or a flagged
                // attribute, and in each case the data layer is asked.
                if (DaValorAtributosId is null)
                {
                    Type tipo = (Type)MotorDS.GetType();
                    // Overloads are told apart by parameter count, which is the number of keys
                    // plus one for the attribute array, and the name is compared
                    // case-insensitively. With two keys, only a three-parameter DaValorAtributosID
                    // is chosen.
                    MethodInfo metodo = tipo.GetMethods().Where(x => x.Name.Equals("DaValorAtributosID", StringComparison.CurrentCultureIgnoreCase) && x.GetParameters().Count() == m_colChaves.Count + 1).FirstOrDefault();
                    object[] parametros = new object[] { };
                    switch (m_colChaves.Count)
                    {
                        case 0:
                            {
                                parametros = new object[] { vAtributos };
                                break;
                            }

                        case 1:
                            {
                                parametros = new object[] { m_colChaves[0], vAtributos };
                                break;
                            }

                        case 2:
                            {
                                parametros = new object[] { m_colChaves[0], m_colChaves[1], vAtributos };
                                break;
                            }

                        case 3:
                            {
                                parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], vAtributos };
                                break;
                            }

                        case 4:
                            {
                                parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], vAtributos };
                                break;
                            }

                        case 5:
                            {
                                parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], vAtributos };
                                break;
                            }

                        case 6:
                            {
                                parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], vAtributos };
                                break;
                            }

                        case 7:
                            {
                                parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], vAtributos };
                                break;
                            }

                        case 8:
                            {
                                parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], vAtributos };
                                break;
                            }

                        default:
                            {
                                throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_DaValorAtributos", "Falta Implementar interface");
                            }
                    }
                    DaValorAtributosId = (StdBE100.StdBECampos)metodo.Invoke(MotorDS, parametros);
                    // A fresh result is cached only when no attribute was flagged, so later calls
                    // for the same keys and attributes can be answered from the cache.
                    if (m_objErpBSO.CacheActiva && !Ignora)
                    {
                        SetCacheObject(Nome, DaValorAtributosId);
                    }
                }
                // Clears the keys after either a cache hit or a data-layer read, so the next call
                // must collect its keys again.
                ClearKeys();
            }
            catch (Exception ex)
            {
                TrataErro(ex);
                throw ex;
            }

            return DaValorAtributosId;
        }
    }
}
