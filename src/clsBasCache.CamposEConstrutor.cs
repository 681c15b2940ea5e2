/*
 * Declares the cache's state and a helper that copies field values into a locked entity, unlocking
 * it only while AtribuiValoresBE runs and only if either ignore dictionary exists; the finalizer
 * clears keys and drops references.
 */
using System;
using System.Collections.Generic;
using ErpBS100;
using StdBE100;
using BasBE100;
using Primavera.Platform.Helpers;

namespace CctBS100
{
    internal partial class clsBasCache
	{
		/// <summary>
		/// Always returns null; exceptions are logged and swallowed, so callers see no failure.
		/// </summary>
		private object AtribuiValoresBEConsulta(dynamic objBE, StdBECampos objCampos)
		{
			try
			{
				if (objCampos != null)
				{
					// Without either dictionary the entity is left untouched.
					if (m_colIngorarStatic != null || m_colIngorarDynamic != null)
					{
						objBE.Locked = false;
						AtribuiValoresBE(objBE, objCampos);
						objBE.Locked = true;
					}
				}
			}
			catch (Exception p)
			{
				StdLoggingHandler.FileTraceIgnoredException(p);
			}
			return null;
		}
		private ErpBusiness m_objErpBSO = null;
		private dynamic m_objMotorDS = null;
		private List<dynamic> m_colChaves = null;
		private Dictionary<string, BasBECache> m_colIngorarStatic = null;
		private Dictionary<string, BasBECache> m_colIngorarDynamic = null;
		private string m_strCacheBag = "";
		private string m_strCacheItem = "";
		private CacheType m_CacheType = CacheType.None;
		private bool m_blnUsaCamposIgnorados = true;
		public clsBasCache()
		{
			m_CacheType = CacheType.None;
		}
		~clsBasCache()
		{
			ClearKeys();
			m_objErpBSO = null;
			m_objMotorDS = null;
			m_colIngorarStatic = null;
		}
    }
}
