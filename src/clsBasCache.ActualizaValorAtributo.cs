/*
 * Reads and writes attribute values on the record named by the key values already loaded into
 * m_colChaves, by calling a same-named method on MotorDS through reflection. Each method builds an
 * argument array of the keys in list order followed by its own attribute arguments, invokes the
 * motor, then calls ClearKeys, so keys must be loaded before each call. The read can serve its
 * result from the object cache under a key made from a DaKey prefix plus the attribute names. Each
 * write clears the whole cache. Exceptions go through TrataErro and are rethrown.
 */
using ICctDS100;
using ICctBS100;
using CctBE100;
using StdBE100;
using StdPlatBS100;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using UpgradeHelpers.DB;
using UpgradeHelpers.DB.ADO;
using System.Runtime.InteropServices;
using ErpBS100;
using Primavera.Platform.Exceptions;

namespace CctBS100
{
    internal partial class clsBasCache
    {
        /// <summary>
        /// Returns the motor's StdBECampos for the requested attributes of the keyed record, taken
        /// from the cache when possible and fetched and stored there otherwise.
        /// </summary>
        public StdBECampos Interface_DaValorAtributosIdLock(params string[] Atributos)
        {
            StdBECampos r_objCampos = null;
            // Copies the array so the motor receives a separate array instance. The copy is
            // shallow and shares the same strings.
            string[] vAtr = (string[])Atributos.Clone();
            string cEmpresa="";
            bool lIgnora = false;

            try
            {
                // With no keys loaded, null is returned at once. The cache is not consulted, the
                // attributes are not validated and ClearKeys is not called.
                if (m_colChaves.Count == 0) return r_objCampos;

                // An empty attribute list is rejected with error 3000 and a localized message
                // taken from resource 8868.
                if (Atributos.Length == 0)
                {
                    throw new ExpectedException(3000, "_Interface_DaValorAtributosIdLock", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));   //Parâmetros obrigatórios

                }
                cEmpresa = "";
                // Builds the attribute part of the cache key in call order. For example, ("Nome",
                // "Morada") gives "Nome_Morada_". The same names in another order produce a
                // different key.
                for (int I = 0; I <= Atributos.GetUpperBound(0); I++)
                {
                    cEmpresa += Atributos[I] + "_";
                    // Once one attribute is reported as not cacheable, the short-circuit stops
                    // further checks, and the whole call then bypasses the cache for both reading
                    // and storing.
                    if (!lIgnora && m_objErpBSO.CacheActiva) lIgnora = IgnoraCacheAtributo(Atributos[I]);
                }
                if (m_objErpBSO.CacheActiva)
                {

                    // Prefixes the DaKey value for DaValorAtributosID, so the full key looks like
                    // prefix + "Nome_Morada_". When caching is off, cEmpresa stays without the
                    // prefix and is never used as a key.
                    cEmpresa = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.DaValorAtributosID, "")) + cEmpresa;
                    if (!lIgnora)
                    {
                        r_objCampos = (StdBECampos)this.GetCacheObject(cEmpresa);
                    }
                }

                // A cache miss, an ignored attribute, inactive caching and a cached null all lead
                // here to a motor call.
                if (r_objCampos == null)
                {
                    object motor = MotorDS;
                    Type type = motor.GetType();
                    // Chooses the overload by name, ignoring case, and by arity: one parameter per
                    // key plus the attribute array. With 2 keys it looks for 3 parameters. If no
                    // overload matches, metodoInterface is null and the Invoke below throws into
                    // the catch block.
                    var metodoInterface = type.GetMethods().Where(x => x.Name.Equals("DaValorAtributosIDLock", StringComparison.CurrentCultureIgnoreCase) && x.GetParameters().Count() == m_colChaves.Count + 1).FirstOrDefault();
                    object[] parametros = new object[0];
                    // Case 0 cannot be reached here because the method already returned when there
                    // are no keys. Keys are passed positionally in list order.
                    switch (m_colChaves.Count)
                    {
                        case 0:
                            parametros = new object[] { vAtr };
                            break;
                        case 1:
                            parametros = new object[] { m_colChaves[0], vAtr };
                            break;
                        case 2:
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], vAtr };
                            break;
                        case 3:
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], vAtr };
                            break;
                        case 4:
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], vAtr };
                            break;
                        case 5:
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], vAtr };
                            break;
                        case 6:
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], vAtr };
                            break;
                        case 7:
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], vAtr };
                            break;
                        case 8:
                            parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], vAtr };
                            break;
                        // More than 8 keys has no argument layout and fails with error 3000.
                        default:
                            throw new ExpectedException(3000, "_Interface_DaValorAtributosIDLock", "Falta Implementar interface");
                    }
                    // Exceptions thrown inside the motor method arrive wrapped in a
                    // TargetInvocationException, as reflection invocation does.
                    r_objCampos = (StdBECampos)metodoInterface.Invoke(motor, parametros);

                    // Stores under the same composite key used for the lookup, so a later call
                    // with the same keys and attribute order is served from the cache.
                    if ((m_objErpBSO.CacheActiva) && (!lIgnora))
                    {
                        this.SetCacheObject(cEmpresa, r_objCampos);
                    }

                }

                // Runs only on success, after both cache hits and motor calls, so the next call
                // starts with an empty key list.
                ClearKeys();
            }
            catch (System.Exception excep)
            {
                // TrataErro handles the error first, then the original exception is rethrown with
                // its stack intact.
                TrataErro(excep);
                throw;
            }

            return r_objCampos;
        }

        /// <summary>
        /// Writes one attribute value through the motor's ActualizaValorAtributo, passing the
        /// loaded keys followed by Atributo and Value. It always returns null.
        /// </summary>
        public object Interface_ActualizaValorAtributo(string Atributo, object Value)
        {
            try
            {
                // A null key list is replaced with an empty one, which allows the zero-key call
                // form (Atributo, Value).
                if (m_colChaves == null)
                {
                    m_colChaves = new System.Collections.Generic.List<object>();
                }

                object motor = MotorDS;
                Type type = motor.GetType();
                // Looks up the method by its exact, case-sensitive name. If the motor has
                // overloads, GetMethod throws AmbiguousMatchException. If the name is missing, the
                // result is null and the Invoke fails.
                var metodoInterface = type.GetMethod("ActualizaValorAtributo");
                object[] parametros = new object[0];
                // Builds the arguments as keys in list order, then Atributo, then Value. For
                // example, 2 keys give four arguments. The motor's return value is discarded.
                switch (m_colChaves.Count)
                {
                    case 0:
                        parametros = new object[] { Atributo, Value };
                        break;
                    case 1:
                        parametros = new object[] { m_colChaves[0], Atributo, Value };
                        break;
                    case 2:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], Atributo, Value };
                        break;
                    case 3:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], Atributo, Value };
                        break;
                    case 4:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], Atributo, Value };
                        break;
                    case 5:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], Atributo, Value };
                        break;
                    case 6:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], Atributo, Value };
                        break;
                    case 7:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], Atributo, Value };
                        break;
                    case 8:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], Atributo, Value };
                        break;
                    default:
                        throw new ExpectedException(3000, "_Interface_ActualizaValorAtributo", "Falta Implementar interface");
                }
                metodoInterface.Invoke(motor, parametros);
                // Clears the whole cache after the write, because entries stored by
                // Interface_DaValorAtributosIdLock could still hold the old value.
                CacheClear();
                ClearKeys();
            }
            catch (System.Exception excep)
            {
                TrataErro(excep);
                throw;
            }
            return null;
        }

        /// <summary>
        /// Works like Interface_ActualizaValorAtributo but targets the motor method
        /// ActualizaValorAtributoID. The key handling, cache clearing and null result are the same.
        /// </summary>
        public object Interface_ActualizaValorAtributoId(string Atributo, object Value)
        {
            try
            {
                if (m_colChaves == null)
                {
                    m_colChaves = new System.Collections.Generic.List<object>();
                }

                object motor = MotorDS;
                Type type = motor.GetType();
                // This name is also matched exactly, so "ActualizaValorAtributoId" would not be
                // found.
                var metodoInterface = type.GetMethod("ActualizaValorAtributoID");
                object[] parametros = new object[0];
                switch (m_colChaves.Count)
                {
                    case 0:
                        parametros = new object[] { Atributo, Value };
                        break;
                    case 1:
                        parametros = new object[] { m_colChaves[0], Atributo, Value };
                        break;
                    case 2:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], Atributo, Value };
                        break;
                    case 3:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], Atributo, Value };
                        break;
                    case 4:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], Atributo, Value };
                        break;
                    case 5:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], Atributo, Value };
                        break;
                    case 6:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], Atributo, Value };
                        break;
                    case 7:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], Atributo, Value };
                        break;
                    case 8:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], Atributo, Value };
                        break;
                    default:
                        throw new ExpectedException(3000, "_Interface_ActualizaValorAtributoId", "Falta Implementar interface");
                }
                metodoInterface.Invoke(motor, parametros);
                CacheClear();
                ClearKeys();
            }
            catch (System.Exception excep)
            {
                TrataErro(excep);
                throw;
            }
            return null;
        }

        /// <summary>
        /// Writes a line-level attribute through ActualizaValorAtributoLinha. Unlike the other
        /// writers, it needs at least one key.
        /// </summary>
        public object Interface_ActualizaValorAtributoLinha(string Atributo, object Value)
        {
            try
            {
                // With no keys, the call returns null without invoking the motor, clearing the
                // cache or clearing the keys. Unlike the other writers, it does not replace a null
                // list, so a null key list throws here and reaches the catch.
                if (m_colChaves.Count == 0)
                {
                    return null;
                }

                object motor = MotorDS;
                Type type = motor.GetType();
                var metodoInterface = type.GetMethod("ActualizaValorAtributoLinha");
                object[] parametros = new object[0];
                // Only 1 to 8 keys are mapped. The zero-key form does not exist because of the
                // early return above.
                switch (m_colChaves.Count)
                {
                    case 1:
                        parametros = new object[] { m_colChaves[0], Atributo, Value };
                        break;
                    case 2:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], Atributo, Value };
                        break;
                    case 3:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], Atributo, Value };
                        break;
                    case 4:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], Atributo, Value };
                        break;
                    case 5:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], Atributo, Value };
                        break;
                    case 6:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], Atributo, Value };
                        break;
                    case 7:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], Atributo, Value };
                        break;
                    case 8:
                        parametros = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], Atributo, Value };
                        break;
                    default:
                        throw new ExpectedException(3000, "_Interface_ActualizaValorAtributoLinha", "Falta Implementar interface");
                }
                metodoInterface.Invoke(motor, parametros);
                // Invalidates cached reads after the line update, just as the other writers do,
                // then resets the keys.
                CacheClear();
                ClearKeys();
            }
            catch (System.Exception excep)
            {
                TrataErro(excep);
                throw;
            }
            // Null is returned in every successful path, including the early exit with no keys.
            return null;
        }
    }
}
