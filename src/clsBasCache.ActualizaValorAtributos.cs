/*
 * Forwards attribute updates to a data-access object reached by reflection, passes the key values
 * held in m_colChaves ahead of the fields, and then clears the cache and the keys. The three
 * update methods share one flow: check the fields, build an argument array sized to the key count
 * (up to eight), invoke the method of the same name on MotorDS, then reset. DaKey builds cache
 * keys from the company code, m_strCacheItem, a function name and the joined key values.
 * AtribuiValoresBE copies field values into an entity by property name. Keys must be loaded into
 * m_colChaves before an update or a DaKey call, because both read them.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using System.Runtime.InteropServices;

namespace CctBS100
{
    partial class clsBasCache
    {
        /// <summary>
        /// Null fields throw. Empty fields return at once, so MotorDS is not called and the cache
        /// and keys are left as they were.
        /// </summary>
        public void Interface_ActualizaValorAtributos(StdBE100.StdBECampos Atributos)
        {
            try
            {
                // A null key list is replaced with an empty one so the count switch can run; with
                // zero keys only the fields are passed.
                if (m_colChaves == null)
                {
                    m_colChaves = new System.Collections.Generic.List<object>();
                }

                if (Atributos == null)
                {
                    throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_ActualizaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
                }
                if (Atributos.NumItens == 0)
                {
                    return;
                }
                var motorType = MotorDS.GetType();
                // The lookup is by name alone on the runtime type of MotorDS. That type must have
                // exactly one public method of this name, because an overloaded name makes
                // GetMethod throw and a missing one leaves methodInfo null.
                var methodInfo = motorType.GetMethod("ActualizaValorAtributos");

                object[] parameters = new object[0];
                // Keys go first, in list order, and the fields always go last. For example, keys
                // ["A", 5] give { "A", 5, Atributos }. A list of nine or more keys throws instead
                // of calling the method.
                switch (m_colChaves.Count)
                {
                    case 0:
                        parameters = new object[] { Atributos };
                        break;
                    case 1:
                        parameters = new object[] { m_colChaves[0], Atributos };
                        break;
                    case 2:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], Atributos };
                        break;
                    case 3:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2] , Atributos };
                        break;
                    case 4:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], Atributos };
                        break;
                    case 5:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], Atributos };
                        break;
                    case 6:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], Atributos };
                        break;
                    case 7:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], Atributos };
                        break;
                    case 8:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], Atributos };
                        break;
                    default:
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_ActualizaValorAtributos", "Falta Implementar interface");
                }
                // Any exception raised inside the invoked method reaches the catch below wrapped
                // in a TargetInvocationException.
                methodInfo.Invoke(MotorDS, parameters);

                // These lines run only after a successful invoke. The cache is cleared so reads do
                // not return values from before the update, and the keys are cleared so the next
                // call starts empty. If the invoke fails, both are left as they were.
                CacheClear();
                ClearKeys();
            }
            catch (System.Exception ex)
            {
                // TrataErro handles the error first, and then the exception is rethrown so the
                // caller still sees the failure.
                TrataErro(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Same flow and key layout as Interface_ActualizaValorAtributos, but the invoked method is
        /// ActualizaValorAtributosId.
        /// </summary>
        public void Interface_ActualizaValorAtributosId(StdBE100.StdBECampos Atributos)
        {
            try
            {
                if (m_colChaves == null)
                {
                    m_colChaves = new System.Collections.Generic.List<object>();
                }

                if (Atributos == null)
                {
                    throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_ActualizaValorAtributosId", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
                }
                if (Atributos.NumItens == 0)
                {
                    return;
                }
                var motorType = MotorDS.GetType();
                var methodInfo = motorType.GetMethod("ActualizaValorAtributosId");

                object[] parameters = new object[0];
                switch (m_colChaves.Count)
                {
                    case 0:
                        parameters = new object[] { Atributos };
                        break;
                    case 1:
                        parameters = new object[] { m_colChaves[0], Atributos };
                        break;
                    case 2:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], Atributos };
                        break;
                    case 3:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], Atributos };
                        break;
                    case 4:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], Atributos };
                        break;
                    case 5:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], Atributos };
                        break;
                    case 6:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], Atributos };
                        break;
                    case 7:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], Atributos };
                        break;
                    case 8:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], Atributos };
                        break;
                    default:
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_ActualizaValorAtributosId", "Falta Implementar interface");
                }
                methodInfo.Invoke(MotorDS, parameters);

                CacheClear();
                ClearKeys();
            }
            catch (System.Exception ex)
            {
                TrataErro(ex);
                throw ex;
            }
        }

        public void Interface_ActualizaValorAtributosLinha(StdBE100.StdBECampos Atributos)
        {
            try
            {
                // Unlike the other two update methods, this one returns silently when there are no
                // keys. Because this check comes first, null fields with no keys do not throw
                // here.
                if (m_colChaves == null || m_colChaves.Count == 0)
                {
                    return;
                }
                if (Atributos == null)
                {
                    throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_ActualizaValorAtributosLinha", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
                }
                if (Atributos.NumItens == 0)
                {
                    return;
                }
                var motorType = MotorDS.GetType();
                var methodInfo = motorType.GetMethod("ActualizaValorAtributosLinha");

                object[] parameters = new object[0];
                switch (m_colChaves.Count)
                {
                    case 0:
                        parameters = new object[] { Atributos };
                        break;
                    case 1:
                        parameters = new object[] { m_colChaves[0], Atributos };
                        break;
                    case 2:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], Atributos };
                        break;
                    case 3:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2] , Atributos };
                        break;
                    case 4:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], Atributos };
                        break;
                    case 5:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], Atributos };
                        break;
                    case 6:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], Atributos };
                        break;
                    case 7:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], Atributos };
                        break;
                    case 8:
                        parameters = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], Atributos };
                        break;
                    default:
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_Interface_ActualizaValorAtributosLinha", "Falta Implementar interface");
                }
                methodInfo.Invoke(MotorDS, parameters);

                CacheClear();
                ClearKeys();
            }
            catch (System.Exception ex)
            {
                TrataErro(ex);
                // This variant also writes the exception to the file trace before rethrowing.
                Primavera.Platform.Helpers.StdLoggingHandler.FileTraceWithThrow(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Maps the function kind to a fixed name and returns BuildKey's result with the joined
        /// keys appended. For example, EditaId with keys ["C1", 2] gives BuildKey(CodEmp,
        /// m_strCacheItem, "EditaID") followed by "C1_2". A kind with no case here leaves the name
        /// null.
        /// </summary>
        public object DaKey(CacheFunction Funcao, string CostumKey = "")
        {
            object cacheFunctionName = null;
            switch (Funcao)
            {
                case CacheFunction.Existe:
                    cacheFunctionName = "Existe";
                    break;
                case CacheFunction.ExisteId:
                    // The spelling "ExisteID" differs from the enum member, and it forms part of
                    // the stored key. Renaming it would make lookups miss entries written under
                    // the old key.
                    cacheFunctionName = "ExisteID";
                    break;
                case CacheFunction.Edita:
                    cacheFunctionName = "Edita";
                    break;
                case CacheFunction.EditaId:
                    cacheFunctionName = "EditaID";
                    break;
                case CacheFunction.DaValorAtributo:
                    cacheFunctionName = "DaValorAtributo";
                    break;
                case CacheFunction.DaValorAtributoID:
                    cacheFunctionName = "DaValorAtributoID";
                    break;
                case CacheFunction.DaValorAtributos:
                    cacheFunctionName = "DaValorAtributos";
                    break;
                case CacheFunction.DaValorAtributosLinha:
                    cacheFunctionName = "DaValorAtributosLinha";
                    break;
                case CacheFunction.DaValorAtributoLinha:
                    cacheFunctionName = "DaValorAtributoLinha";
                    break;
                case CacheFunction.DaValorAtributosID:
                    cacheFunctionName = "DaValorAtributosID";
                    break;
                case CacheFunction.Custom:
                    // A Custom request without a key name falls back to "#NotDefined#", so all
                    // such calls share one key per company, item and key set.
                    if (!string.IsNullOrEmpty(CostumKey))
                    {
                        cacheFunctionName = CostumKey;
                    }
                    else
                    {
                        cacheFunctionName = "#NotDefined#";
                    }
                    break;
            }

            // The joined keys are appended directly, with no separator. DaKeyChave returns null
            // when there are no keys, and FStr formats that result before it is appended.
            return m_objErpBSO.DSO.Plat.Cache.BuildKey(m_objErpBSO.Contexto.CodEmp, m_strCacheItem, cacheFunctionName)
                     + m_objErpBSO.DSO.Plat.Utils.FStr(DaKeyChave());
        }

        /// <summary>
        /// Joins the key values with "_", formatting each one with FStr. For example, ["C1", 2]
        /// gives "C1_2". It returns null both for a null list and for an empty one, because the
        /// loop never runs on an empty list.
        /// </summary>
        private string DaKeyChave()
        {
            string result = null;
            if (m_colChaves == null)
            {
                return result;
            }
            int i;
            var loopTo = m_colChaves.Count;
            // i runs from 1 to Count and reads item i - 1. Only the first item is written without
            // a leading "_".
            for (i = 1; i <= loopTo; i++)
            {
                if (i == 1)
                {
                    result = m_objErpBSO.DSO.Plat.Utils.FStr(m_colChaves[i - 1]);
                }
                else
                {
                    result = result + "_" + m_objErpBSO.DSO.Plat.Utils.FStr(m_colChaves[i - 1]);
                }
            }

            return result;
        }

        /// <summary>
        /// For each cache mapping, this sets the property named by CampoBE on objBE to the value of
        /// field CampoBD through late-bound CallByName. Each mapping is tried on its own.
        /// </summary>
        public void AtribuiValoresBE(object objBE, StdBE100.StdBECampos objCampos)
        {
            if (objCampos != null)
            {
                if (m_colIngorarStatic != null)
                {
                    foreach (BasBE100.BasBECache item in m_colIngorarStatic.Values)
                    {
                        try
                        {
                            // A missing field, a missing property or a type mismatch throws here.
                            // The error is logged and that mapping is skipped, so the other
                            // mappings are still copied.
                            Interaction.CallByName(objBE, item.CampoBE, CallType.Set, objCampos[item.CampoBD].Valor);
                        }
                        catch (Exception ex)
                        {
                            Primavera.Platform.Helpers.StdLoggingHandler.FileTraceIgnoredException(ex);
                        }
                    }
                }
            }
            // Dynamic mappings are applied after the static ones. If both map to the same CampoBE,
            // the dynamic value is the one left on objBE.
            if (m_colIngorarDynamic != null)
            {
                foreach (BasBE100.BasBECache item in m_colIngorarDynamic.Values)
                {
                    try
                    {
                        Interaction.CallByName(objBE, item.CampoBE, CallType.Set, objCampos[item.CampoBD].Valor);
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged as ignored exceptions and are not rethrown, so
                        // AtribuiValoresBE itself does not report a failed mapping to its caller.
                        Primavera.Platform.Helpers.StdLoggingHandler.FileTraceIgnoredException(ex);
                    }
                }
            }
        }
    }
}
