/*
 * Fetches an entity for the keys held in m_colChaves, either from a cache entry built by
 * DaKey(CacheFunction.Edita) or by calling the Edita method of MotorDS through reflection. A fresh
 * fetch is stored in the cache when caching is on. A cache hit instead gets its ignored fields
 * refreshed through Interface_DaValorAtributos and AtribuiValoresBE, and may be written to the
 * platform log. After a successful lookup the keys are cleared, so they must be set again before
 * the next call. With caching on, the caller receives a clone rather than the cached instance.
 */
using System;
using System.Linq;
using StdPlatBS100;
using StdBE100;
using CctBE100;
using CmpBE100;
using BasBE100;
using Microsoft.VisualBasic;
using UpgradeHelpers.DB;
using System.Data;
using Primavera.Platform.Exceptions;
using System.Reflection;
using UpgradeHelpers.DB.ADO;

namespace CctBS100
{
    internal partial class clsBasCache
    {
        //########PUBLIC##############################
        //Esta rotina chama o evento Edita do objecto associado
        public object Interface_Edita(bool blnUsaCache = true)
        {
            string strKeyCache = "";
            StdBE100.StdBECampos objRegistoAtributos;
            dynamic objDev;

            try
            {
                objDev = null;
                // With no keys set, null is returned without touching the cache or MotorDS, and
                // the keys are not cleared.
                if (m_colChaves.Count == 0) return objDev;

                if (m_objErpBSO.CacheActiva)
                {
                    // The key is built even when blnUsaCache is false, so a forced fresh fetch
                    // still replaces the cached entry.
                    strKeyCache = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.Edita, ""));
                    if (blnUsaCache)
                    {
                        objDev = GetCacheObject(strKeyCache);
                    }
                }

                if (objDev == null)
                {
                    object[] aobjParameters = new object[] { };
                    // Keys are passed by position, so the order they were added must match the
                    // parameter order of Edita. For example, two keys give Edita(key0, key1). Nine
                    // or more keys throw error 3000.
                    switch (m_colChaves.Count)
                    {
                        case 1: aobjParameters = new object[] { m_colChaves[0] };
                            break;
                        case 2: aobjParameters = new object[] { m_colChaves[0], m_colChaves[1] };
                            break;
                        case 3: aobjParameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2] };
                            break;
                        case 4: aobjParameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3] };
                            break;
                        case 5: aobjParameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4] };
                            break;
                        case 6: aobjParameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4],
																	m_colChaves[5]};
                            break;
                        case 7: aobjParameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4],
																	m_colChaves[5], m_colChaves[6]};
                            break;
                        case 8: aobjParameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4],
																	m_colChaves[5], m_colChaves[6], m_colChaves[7]};
                            break;
                        default:
                            throw new ExpectedException(3000, "_Interface_Edita", "Falta Implementar interface");
                    }

                    objDev = MotorDS.GetType().GetMethod("Edita").Invoke(MotorDS, aobjParameters);
                    // Only freshly fetched objects are stored here; cache hits are not stored
                    // again.
                    if (m_objErpBSO.CacheActiva) SetCacheObject(strKeyCache, objDev);
                }
                else
                {
                    if (ExistemCamposAIgnorar())
                    {
                        // A cached object may be locked, so Locked is cleared first when the
                        // property exists. This lets the ignored fields be reassigned.
                        if (objDev.GetType().GetProperty("Locked") != null)
                        {
                            objDev.Locked = false;
                        }
                        // The current values of the ignored fields are read and copied onto the
                        // cached object, so those fields do not keep their cached values.
                        objRegistoAtributos = Interface_DaValorAtributos(DaStringCamposIgnorados(true));
                        //Passar os valores á mao
                        AtribuiValoresBE(objDev, objRegistoAtributos);
                    }

                    //só ira apresentar no log se for possivel
                    bool blnAtivoLog = true;
                    try
                    {
                        Type objTipo = objDev.GetType();
                        // Logging happens only for objects that expose EstadoBE. If reflection
                        // fails here, blnAtivoLog stays true.
                        blnAtivoLog = objTipo.GetProperties().Where(p => p.Name.Equals("EstadoBE")).Any();
                    }
                    catch { }

                    if (m_objErpBSO.DSO.LogActivo && blnAtivoLog)
                    {
                        m_objErpBSO.DSO.Plat.SetAbvtApl(objDev.AbvtApl);
                        m_objErpBSO.DSO.Plat.Log.Edita(objDev);
                    }
                }

                // Clearing here means the next call starts with no keys. It is skipped when an
                // exception is thrown.
                ClearKeys();

                bool blnLocked = false;
                if (objDev != null)
                {
                    blnLocked = objDev.GetType().GetProperty("Locked") != null;
                }

                if (m_objErpBSO.CacheActiva)
                {
                    if (blnLocked)
                    {
                        objDev.Locked = false;
                    }

                    // Cloning keeps caller changes out of the cached instance. Locked is cleared
                    // on the object before cloning and again on the clone that is returned.
                    objDev = m_objErpBSO.DSO.Plat.FuncoesGlobais.ClonaObjecto(objDev);

                    if (blnLocked)
                    {
                        objDev.Locked = false;
                    }
                }

                return objDev;
            }
            catch (Exception e)
            {
                // TrataErro handles the error first, and then the exception is thrown again to the
                // caller.
                TrataErro(e);
                throw e;
            }
        }
    }
}
