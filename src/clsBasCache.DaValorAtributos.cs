/*
 * Wraps three lookups on MotorDS behind a string-keyed cache. Each method joins the requested
 * attribute names into a key and passes the keys held in m_colChaves, followed by the attribute
 * array, to the MotorDS method of the same name without the Interface_ prefix, found by
 * reflection. After a successful call it clears those keys with ClearKeys, so callers must fill
 * m_colChaves right before each call. The plain and line variants read the cache first, unless
 * caching is off or IgnoraCacheAtributo flags an attribute. The lock variant never reads the cache
 * but writes its result under a key built like the line variant's.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Microsoft.VisualBasic;
using Primavera.Extensibility.BusinessEntities;
using VndBE100;
using Primavera.Platform.Exceptions;
using FuncoesComuns100;
using StdBE100;
using ErpBS100;
using StdPlatBS100;
using ICctBS100;
using CctBE100;
using CmpBE100;
using ICmpBS100;
using StdCaching;

namespace CctBS100
{
    internal partial class clsBasCache
	{
		#region WrapperMethods
		/// <summary>
		/// Returns the requested attribute values, from the cache when possible and otherwise from
		/// MotorDS.DaValorAtributos. Errors go through TrataErro and are then rethrown.
		/// </summary>
		public StdBECampos Interface_DaValorAtributos(params string[] Atributos)
		{
			StdBECampos result = null;
			// The copy is what gets forwarded to MotorDS, so the caller's array is not the
			// instance the invoked method receives.
			string[] AtributosTmp = (string[])Atributos.Clone();
			string sKeyAtributos = "";
			bool bIgnoraCache = false;
			try
			{
				// Creates the key list lazily so the Count switch below also works when no keys
				// were ever set.
				if (m_colChaves == null)
					m_colChaves = new List<object>();

				if (Atributos.Length == 0)
				{
					throw new ExpectedException(3000, "_Interface_DaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
				}
				sKeyAtributos = "";
				// Builds the key suffix by appending each name and an underscore, e.g.
				// "Nome","Morada" gives "Nome_Morada_".
				for (int i = 0; i <= Atributos.GetUpperBound(0); i++)
				{
					sKeyAtributos = sKeyAtributos + Atributos[i] + "_";
					// Once one attribute is flagged, later ones are not checked; a single flagged
					// attribute bypasses the cache for the whole request.
					if (!bIgnoraCache && m_objErpBSO.CacheActiva)
					{
						bIgnoraCache = IgnoraCacheAtributo(Atributos[i]);
					}
				}

				if (m_objErpBSO.CacheActiva)
				{
					// The DaKey prefix comes first, so the same attribute list under a different
					// DaKey value maps to a different entry.
					sKeyAtributos = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.DaValorAtributos, "")) + sKeyAtributos;
					if (!bIgnoraCache)
					{
						result = (StdBECampos)GetCacheObject(sKeyAtributos);
					}
				}

				// A null result here means a cache miss, caching off, or a bypass; all three fall
				// through to the real call.
				if (result == null)
				{
					Type objType = MotorDS.GetType();
					MethodInfo objMethod = objType.GetMethod("DaValorAtributos");
					object[] myArray = new object[0];
					// Reflection does not expand params arrays, so the attribute array must be one
					// trailing element after the keys. With two keys the call receives (key0,
					// key1, string[]). Only zero to eight keys are handled.
					switch (m_colChaves.Count)
					{
						case 0:
							myArray = new object[] { AtributosTmp };
							break;
						case 1:
							myArray = new object[] { m_colChaves[0], AtributosTmp };
							break;
						case 2:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], AtributosTmp };
							break;
						case 3:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], AtributosTmp };
							break;
						case 4:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], AtributosTmp };
							break;
						case 5:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], AtributosTmp };
							break;
						case 6:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], AtributosTmp };
							break;
						case 7:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], AtributosTmp };
							break;
						case 8:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], AtributosTmp };
							break;
						default:
							throw new ExpectedException(3000, "_Interface_DaValorAtributos", "Falta Implementar interface");
					}

					result = (StdBECampos)objMethod.Invoke(MotorDS, myArray);

					// A flagged request is neither read from nor written to the cache.
					if (m_objErpBSO.CacheActiva && !bIgnoraCache)
					{
						SetCacheObject(sKeyAtributos, result);
					}
				}

				// Reached only when no exception occurs, so the keys are consumed by this one
				// call.
				ClearKeys();

			}
			catch (Exception ex)
			{
				TrataErro(ex);
				// The exception still reaches the caller after TrataErro has handled it.
				throw ex;
			}

			return result;

		}

		/// <summary>
		/// Same flow as Interface_DaValorAtributos, but it targets MotorDS.DaValorAtributosLinha
		/// and uses the DaValorAtributosLinha cache prefix, so line and header results never share
		/// entries.
		/// </summary>
		public StdBECampos Interface_DaValorAtributosLinha(params string[] Atributos)
		{
			StdBECampos result = null;
			string[] AtributosTmp = (string[])Atributos.Clone();
			string sKeyAtributos = "";
			bool bIgnoraCache = false;
			try
			{
				if (m_colChaves == null)
					m_colChaves = new List<object>();

				if (Atributos.Length == 0)
				{
					throw new ExpectedException(3000, "_Interface_DaValorAtributosLinha", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP"));
				}
				sKeyAtributos = "";
				for (int i = 0; i <= Atributos.GetUpperBound(0); i++)
				{
					sKeyAtributos = sKeyAtributos + Atributos[i] + "_";
					if (!bIgnoraCache && m_objErpBSO.CacheActiva)
					{
						bIgnoraCache = IgnoraCacheAtributo(Atributos[i]);
					}
				}

				if (m_objErpBSO.CacheActiva)
				{
					// This prefix plus the attribute suffix is the layout
					// Interface_DaValorAtributosLinhaLock also writes to.
					sKeyAtributos = m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.DaValorAtributosLinha, "")) + sKeyAtributos;
					if (!bIgnoraCache)
					{
						result = (StdBECampos)GetCacheObject(sKeyAtributos);
					}
				}

				if (result == null)
				{
					Type objType = MotorDS.GetType();
					MethodInfo objMethod = objType.GetMethod("DaValorAtributosLinha");
					object[] myArray = new object[0];

					// Keys come before the cloned attribute array, exactly as in
					// Interface_DaValorAtributos.
					switch (m_colChaves.Count)
					{
						case 0:
							myArray = new object[] { AtributosTmp };
							break;
						case 1:
							myArray = new object[] { m_colChaves[0], AtributosTmp };
							break;
						case 2:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], AtributosTmp };
							break;
						case 3:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], AtributosTmp };
							break;
						case 4:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], AtributosTmp };
							break;
						case 5:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], AtributosTmp };
							break;
						case 6:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], AtributosTmp };
							break;
						case 7:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], AtributosTmp };
							break;
						case 8:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], AtributosTmp };
							break;
						default:
							throw new ExpectedException(3000, "_Interface_DaValorAtributos", "Falta Implementar interface");
					}

					result = (StdBECampos)objMethod.Invoke(MotorDS, myArray);

					if (m_objErpBSO.CacheActiva && !bIgnoraCache)
					{
						SetCacheObject(sKeyAtributos, result);
					}
				}

				// Reached only on success, so the next call starts with an empty key list.
				ClearKeys();

			}
			catch (Exception ex)
			{
				TrataErro(ex);
				throw ex;
			}
			return result;

		}

		/// <summary>
		/// Always calls MotorDS.DaValorAtributosLinhaLock without reading the cache, then stores
		/// the fresh result when caching is on. A later Interface_DaValorAtributosLinha call with
		/// the same keys and attributes can then be served from the cache.
		/// </summary>
		public StdBECampos Interface_DaValorAtributosLinhaLock(params string[] Atributos)
		{
			StdBECampos result = null;
			string[] AtributosTmp = (string[])Atributos.Clone();
			string sKeyAtributos = "";
			try
			{
				// With no keys it returns null at once, without calling MotorDS or ClearKeys.
				if (m_colChaves.Count == 0)
				{
					return result;
				}
				if (m_objErpBSO.CacheActiva)
				{

					// The prefix is added before the attribute loop, which gives the same key
					// layout as the line variant.
					sKeyAtributos = sKeyAtributos + m_objErpBSO.DSO.Plat.Utils.FStr(DaKey(CacheFunction.DaValorAtributosLinha, ""));
				}

				// IgnoraCacheAtributo is not consulted here, so every attribute set is written to
				// the cache when caching is active.
				for (int i = 0; i <= Atributos.GetUpperBound(0); i++)
				{
					AtributosTmp[i] = Atributos[i];
					sKeyAtributos = sKeyAtributos + Atributos[i] + "_";
				}

				if (result == null)
				{
					Type objType = MotorDS.GetType();
					MethodInfo objMethod = objType.GetMethod("DaValorAtributosLinhaLock");
					object[] myArray = new object[0];

					// The caller's own Atributos array is forwarded here, not the copy.
					switch (m_colChaves.Count)
					{
						case 0:
							myArray = new object[] { Atributos };
							break;
						case 1:
							myArray = new object[] { m_colChaves[0], Atributos };
							break;
						case 2:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], Atributos };
							break;
						case 3:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], Atributos };
							break;
						case 4:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], Atributos };
							break;
						case 5:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], Atributos };
							break;
						case 6:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], Atributos };
							break;
						case 7:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], Atributos };
							break;
						case 8:
							myArray = new object[] { m_colChaves[0], m_colChaves[1], m_colChaves[2], m_colChaves[3], m_colChaves[4], m_colChaves[5], m_colChaves[6], m_colChaves[7], Atributos };
							break;
						default:
							throw new ExpectedException(3000, "_Interface_DaValorAtributosLinhaLock", "Falta Implementar interface");
					}

					result = (StdBECampos)objMethod.Invoke(MotorDS, myArray);

					// Overwrites any earlier entry under this key with the value just read.
					if (m_objErpBSO.CacheActiva)
					{
						SetCacheObject(sKeyAtributos, result);
					}
				}


				// Clears the keys only on a successful call, as in the other two wrappers.
				ClearKeys();

			}
			catch (Exception ex)
			{
				TrataErro(ex);
				throw ex;
			}
			return result;

		}

		#endregion //WrapperMethods
	}
}
