/*
 * Checks whether a record identified by the keys collected in m_colChaves exists. It tries the ERP
 * cache first when caching is active. On a miss, or with caching off, it calls the data service's
 * ExisteId method by reflection and caches the answer.
 */
using ConstantesPrimavera100;
using ErpBS100;
using FuncoesComuns100;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Platform.Exceptions;
using StdBE100;
using StdPlatBS100;
using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CctBS100
{
	internal partial class clsBasCache
	{
        public bool Interface_ExisteID()
        {
            bool Interface_ExisteIDRet = default;
            bool bExiste = false;
            string chave = "";
            string retorno = "";

            try
            {
                // With no keys collected, it returns false without touching the cache or the data
                // service.
                if (m_colChaves.Count == 0)
                {
                    Interface_ExisteIDRet = bExiste;
                    return Interface_ExisteIDRet;
                }

                // The sentinel preset lets a disabled cache fall through to the reflective call;
                // an active cache returning the same sentinel counts as a miss.
                retorno = "{99C77fE4-2D82-4DA8-9700-E188E62A7445}";
                if (m_objErpBSO.CacheActiva)
                {
                    chave = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.ExisteId, ""));
                    retorno = m_objErpBSO.DSO.Plat.Utils.FStr(GetCacheValue(chave));
                }

                if (retorno == "{99C77fE4-2D82-4DA8-9700-E188E62A7445}")
                {

                    Type MotorDSType = ((Type)MotorDS.GetType());
                    // Takes the first public ExisteId overload, matched case-insensitively, whose
                    // parameter count equals the key count.
                    System.Reflection.MethodInfo info = MotorDSType.GetMethods().Where(x => x.Name.Equals("ExisteId", StringComparison.CurrentCultureIgnoreCase) && x.GetParameters().Count() == m_colChaves.Count)?.FirstOrDefault();

                    object[] paramList = new object[] { };
                    var keyCount = m_colChaves.Count;
                    // Only a single key is handled; two or more keys raise ExpectedException 3000.
                    switch (keyCount)
                    {
                        case 1:
                            paramList = new object[] { this.m_colChaves[0] };
                            break;

                        default:
                            throw new ExpectedException(3000, "_Interface_ExisteID", "Falta Implementar interface");
                 
                    }
                    bExiste = Convert.ToBoolean(info.Invoke(MotorDS, paramList));

                    if (m_objErpBSO.CacheActiva)
                    {
                        // Later calls with the same key then skip reflection.
                        SetCacheValue(chave, bExiste);
                    }
                }
                else
                {
                    // A cache hit holds the stored boolean as text, converted back here.
                    bExiste = m_objErpBSO.DSO.Plat.Utils.FBool(retorno);
                }

                // Callers must add keys again before the next lookup.
                ClearKeys();
            }
            catch (Exception ex)
            {
                // The shared error handler runs before the exception propagates.
                TrataErro(ex);
                throw ex;
            }

            Interface_ExisteIDRet = bExiste;
            return Interface_ExisteIDRet;
        }

    }
}
