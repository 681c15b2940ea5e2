using System;
using Microsoft.CSharp;
using System.Reflection;
using Microsoft.VisualBasic;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace CctBS100
{
    internal partial class clsBasCache
    {
        /// <summary>
        /// Loads the record for the first stored key, serving it from the cache when caching is on
        /// and blnUsaCache is true, otherwise from MotorDS. Returns null when no key is stored.
        /// </summary>
        public dynamic Interface_ConsultaID(bool blnUsaCache = true)
        {
            string strKey = "";
            StdBE100.StdBECampos objStdBECampos = null;
            dynamic ret = null;
            try
            {
                ret = null;
                //Sair
                if (m_colChaves.Count == 0)
                {
                    return null;
                }

                //**Verifica se utiliza cache

                if (m_objErpBSO.CacheActiva == true)
                {
                    //'Check - Novo modo de verificar os Id's na cache
                    strKey = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.EditaId, ""));
                    // With blnUsaCache false the cache is skipped for reading, but the freshly
                    // fetched record still overwrites the cached entry under strKey.
                    if (blnUsaCache == true)
                    {
                        ret = GetCacheObject(strKey);
                    }
                }

                if (ret == null)
                {

                    //** Requer ao motor de dados o Registo (com lock ou sem lock)
                    ret = MotorDS.EditaId(m_colChaves[0]);


                    //** SE a cache estiver activa guardar informação na cache
                    if (m_objErpBSO.CacheActiva == true)
                    {
                        SetCacheObject(strKey, ret);
                    }
                }
                else
                {

                    //'Passar os valores da cache para o RecordSet
                    //'Não copiar os Campos a Ignorar outras a informação é proveniente de uma EditaID

                    if (ExistemCamposAIgnorar())
                    {
                        // A cached record lacks the ignored fields, so their current values are
                        // read and copied back onto it.
                        objStdBECampos = Interface_DaValorAtributos(DaStringCamposIgnorados(true));
                        AtribuiValoresBEConsulta(ret, objStdBECampos);
                    }

                }

                // Keys are cleared before returning, so every call must set its keys again first.
                ClearKeys();

                //'Se a entidade suportar bloqueio, marcá-la como bloqueada
                if (ret != null && ret.GetType().GetProperty("Locked") != null)
                {
                    // Set through the dynamic binder only when the runtime type exposes a Locked
                    // property, cached or fetched alike.
                    ret.Locked = true;
                }



                return ret;
            }

            catch (Exception ex)
            {

                // The error is handled here and then rethrown with its original stack.
                TrataErro(ex);
                throw;

            }
        }
    }
}
