/*
 * Fetches one record by key, reusing a cached copy when the business object's cache is active,
 * otherwise calling an EditaId method on MotorDS by reflection and caching that result. On a cache
 * hit, when ExistemCamposAIgnorar is true, values from Interface_DaValorAtributos are written onto
 * the cached record. Keys are cleared after each lookup, and with caching on the caller gets a
 * clone rather than the cached instance.
 */
using System;
using System.Linq;
using System.Runtime;
using StdBE100;
using Microsoft.VisualBasic;
using StdPlatBS100;
using System.Reflection;

namespace CctBS100
{
    internal partial class clsBasCache
    {
        public dynamic Interface_EditaID(bool blnUsaCache = true)
        {
            dynamic Interface_EditaID = default(dynamic);
            StdBE100.StdBECampos rsCamposFinal = default(StdBE100.StdBECampos);

            try
            {
                dynamic rsRecord = null;
                string strChaveMemoria = "";

                // With no keys there is nothing to look up, so null is returned before the cache
                // or data layer is touched, and the keys are not cleared on this path.
                if (m_colChaves.Count == 0)
                {
                    Interface_EditaID = null;
                    return Interface_EditaID;
                }

                //Obtem a Chave em Cache 
                if (m_objErpBSO.CacheActiva)
                {
                    // The key is built whenever caching is active, even when blnUsaCache is false,
                    // so a fresh read still overwrites the cache entry below.
                    strChaveMemoria = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.EditaId, ""));

                    if (blnUsaCache)
                    {
                        rsRecord = GetCacheObject(strChaveMemoria);
                    }
                }

                //Se nao Exite em cache vai ao DS
                if (rsRecord == null)
                {
                    var motorDsObj = (object)MotorDS;
                    var motorDsType = motorDsObj.GetType();

                    // Takes the first public EditaId overload, matched case-insensitively, whose
                    // parameter count equals the number of keys; it is null if none matches.
                    MethodInfo metodo = motorDsType.GetMethods()
                        .Where(x => x.Name.Equals("EditaId", StringComparison.CurrentCultureIgnoreCase) && x.GetParameters().Count() == m_colChaves.Count).FirstOrDefault();
                    object[] parametros = new object[0];
                    // Only a single key is supported; any other count raises ExpectedException
                    // 3000.
                    switch (m_colChaves.Count)
                    {
                        case 1:
                            parametros = new object[] { m_colChaves[0] };
                            break;
                        default:
                            throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_EditaID", "Falta Implementar interface");
                    }

                    rsRecord = metodo.Invoke(MotorDS, parametros);

                    if (m_objErpBSO.CacheActiva)
                    {
                        SetCacheObject(strChaveMemoria, rsRecord);
                    }
                }
                //Adiciona a lista de campos a ignorar
                else if (ExistemCamposAIgnorar())
                {
                    // Locked is cleared, when the record type has it, before AtribuiValoresBE
                    // writes values onto the record.
                    if (rsRecord.GetType().GetProperty("Locked") != null)
                        rsRecord.Locked = false;

                    rsCamposFinal = Interface_DaValorAtributos(DaStringCamposIgnorados(true));
                    AtribuiValoresBE(rsRecord, rsCamposFinal);
                }


                //Apaga registo de chaves
                ClearKeys();

                if (m_objErpBSO.CacheActiva)
                {
                    bool blnLocked = false;

                    if (rsRecord != null)
                    {
                        blnLocked = rsRecord.GetType().GetProperty("Locked") != null;
                    }

                    if (blnLocked)
                        rsRecord.Locked = false;

                    // The cache keeps the original instance and the caller receives this clone, so
                    // caller edits do not alter the cached record; Locked is reset on both sides
                    // of the copy.
                    rsRecord = m_objErpBSO.DSO.Plat.FuncoesGlobais.ClonaObjecto(rsRecord);

                    if (blnLocked)
                        rsRecord.Locked = false;
                }

                // devolve cópia do registo
                Interface_EditaID = rsRecord;
            }
            catch (Exception ex)
            {
                TrataErro(ex);
                throw ex;
            }
            return Interface_EditaID;
        }
    }
}
