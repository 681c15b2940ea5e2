/*
 * Wraps the platform cache for one business object: it collects key values and field names to
 * ignore, then answers existence queries by looking in the configured cache bag first and falling
 * back to a reflected Existe method on MotorDS. The CacheType set through Cache decides whether
 * reads and writes go to the dynamic store, the static store, or neither; with None, reads return
 * the sentinel string that marks a miss. A caller sets ErpBSO, MotorDS, CacheBag and Cache, adds
 * keys with AddKey in the order Existe expects, then calls Interface_Existe, which clears the keys
 * afterwards. On error, TrataErro drops the keys and empties the bag.
 */
namespace CctBS100
{
    using BasBE100;
    using ErpBS100;
    using Primavera.Platform.Exceptions;
    using Primavera.Platform.Helpers;
    using StdPlatBS100;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [
        ComVisible(true),
        Guid("1993E926-37BC-43B3-B34F-2D5AECBFD62F"),
        ClassInterface(ClassInterfaceType.None)
    ]
    internal partial class clsBasCache
    {
        /// <summary>
        /// Only ExistemCamposAIgnorar reads this flag; DaStringCamposIgnorados and
        /// IgnoraCacheAtributo work whether it is on or off.
        /// </summary>
        public bool UsaCamposIgnorados
        {
            get
            {
                return this.m_blnUsaCamposIgnorados;
            }
            set
            {
                this.m_blnUsaCamposIgnorados = value;
            }
        }

        /// <summary>
        /// Dynamic ignores are keyed by database field name, so adding the same CampoBD twice makes
        /// Dictionary.Add throw ArgumentException. ClearKeys discards the whole set, so these
        /// entries last only until the next clear.
        /// </summary>
        public void AddDynamicIgnore(string CampoBD, string CampoBE = "")
        {
            BasBECache cache = new BasBECache
            {
                CampoBD = CampoBD,
                CampoBE = CampoBE
            };
            if (this.m_colIngorarDynamic == null)
            {
                this.m_colIngorarDynamic = new Dictionary<string, BasBECache>();
            }
            this.m_colIngorarDynamic.Add(CampoBD, cache);
        }

        /// <summary>
        /// Static ignores use the same keying and also reject duplicates, but ClearKeys leaves them
        /// in place, so they persist across queries for the life of this instance.
        /// </summary>
        public void AddIgnore(string CampoBD, string CampoBE = "")
        {
            BasBECache cache = new BasBECache
            {
                CampoBD = CampoBD,
                CampoBE = CampoBE
            };
            if (this.m_colIngorarStatic == null)
            {
                this.m_colIngorarStatic = new Dictionary<string, BasBECache>();
            }
            this.m_colIngorarStatic.Add(CampoBD, cache);
        }

        /// <summary>
        /// Keys are kept in insertion order and passed by position to Existe, so the order must
        /// match that method's parameter list.
        /// </summary>
        public void AddKey(object Value)
        {
            if (this.m_colChaves == null)
            {
                this.m_colChaves = new List<object>();
            }
            this.m_colChaves.Add(Value);
        }

        /// <summary>
        /// Any failure while clearing is swallowed, so TrataErro can carry on to its rethrow.
        /// </summary>
        internal void CacheClear()
        {
            try
            {
                // The bag is emptied in the store that matches the configured type; None or any
                // other value falls through to the general Clear.
                switch (this.m_CacheType)
                {
                    case CacheType.DynamicCache:
                        this.m_objErpBSO.DSO.Plat.Cache.ClearDynamic(this.m_strCacheBag);
                        break;

                    case CacheType.StaticCache:
                        this.m_objErpBSO.DSO.Plat.Cache.ClearStatic(this.m_strCacheBag);
                        break;

                    default:
                        this.m_objErpBSO.DSO.Plat.Cache.Clear(this.m_strCacheBag);
                        break;
                }

                // The "F4" bag is cleared on every call, in addition to the configured bag.
                this.m_objErpBSO.DSO.Plat.Cache.Clear("F4");
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Static ignore fields are left untouched; only keys and dynamic ignores are reset.
        /// </summary>
        public void ClearKeys()
        {
            this.m_colChaves = null;
            this.m_colIngorarDynamic = null;
        }

        /// <summary>
        /// The array is sized to the combined count of both collections, then filled with static
        /// entries first and dynamic ones after, each in dictionary enumeration order. With blnBD
        /// false, the CampoBE values are returned, and these are empty strings where none was
        /// given. Example: two static entries and one dynamic entry give a length-3 array with the
        /// dynamic field at index 2.
        /// </summary>
        public string[] DaStringCamposIgnorados(bool blnBD = true)
        {
            int count = (this.m_colIngorarStatic != null ? this.m_colIngorarStatic.Count : 0) + (this.m_colIngorarDynamic != null ? this.m_colIngorarDynamic.Count : 0);
            string[] strArray = new string[count];
            int index = 0;
            if (m_colIngorarStatic != null)
            {
                foreach (BasBECache cache in this.m_colIngorarStatic.Values)
                {
                    if (blnBD)
                    {
                        strArray[index] = cache.CampoBD;
                    }
                    else
                    {
                        strArray[index] = cache.CampoBE;
                    }

                    index++;
                }
            }
            if (m_colIngorarDynamic != null)
            {
                foreach (BasBECache cache2 in this.m_colIngorarDynamic.Values)
                {
                    if (blnBD)
                    {
                        strArray[index] = cache2.CampoBD;
                    }
                    else
                    {
                        strArray[index] = cache2.CampoBE;
                    }

                    index++;
                }
            }

            return strArray;
        }

        /// <summary>
        /// Returns false whenever UsaCamposIgnorados is off, however many fields are registered;
        /// otherwise it returns true if either collection is non-empty.
        /// </summary>
        public bool ExistemCamposAIgnorar()
        {
            bool flag = false;
            if (this.m_blnUsaCamposIgnorados)
            {
                if (this.m_colIngorarStatic != null)
                {
                    flag = this.m_colIngorarStatic.Count > 0;
                }
                if (!flag && (this.m_colIngorarDynamic != null))
                {
                    flag = this.m_colIngorarDynamic.Count > 0;
                }
            }
            return flag;
        }

        /// <summary>
        /// An attribute counts as ignored only when it is registered and its CampoBD is non-empty.
        /// The static set is checked first, and the dynamic set only when that check fails. Any
        /// exception is logged and treated as not ignored.
        /// </summary>
        private bool IgnoraCacheAtributo(string Atributo)
        {
            bool flag = false;
            BasBECache cache = null;
            try
            {
                flag = false;
                if ((this.m_colIngorarStatic != null) && this.m_colIngorarStatic.ContainsKey(Atributo))
                {
                    cache = this.m_colIngorarStatic[Atributo];
                    flag = !string.IsNullOrEmpty(cache.CampoBD);
                }
                if (!flag && (this.m_colIngorarDynamic != null) && this.m_colIngorarDynamic.ContainsKey(Atributo))
                {
                    cache = this.m_colIngorarDynamic[Atributo];
                    flag = !string.IsNullOrEmpty(cache.CampoBD);
                }
            }
            catch (Exception exception)
            {
                StdLoggingHandler.FileTraceIgnoredException(exception);
                flag = false;
            }
            return flag;
        }

        public bool Interface_Existe()
        {
            bool flag = false;
            string key = "";
            string str2 = "";
            try
            {
                // With an empty key list, the method returns false without touching the cache or
                // MotorDS.
                if (this.m_colChaves.Count == 0)
                {
                    return flag;
                }
                // The result starts as the miss sentinel, so the reflective lookup below runs
                // whenever the cache is inactive; GetCacheValue also returns this sentinel for
                // CacheType.None.
                str2 = "{99C77fE4-2D82-4DA8-9700-E188E62A7445}";
                if (this.m_objErpBSO.CacheActiva)
                {
                    // The cache key comes from DaKey for the Existe function, and FStr turns the
                    // stored value into text so it can be compared with the sentinel.
                    key = m_objErpBSO.DSO.Plat.Utils.FStr(this.DaKey(CacheFunction.Existe));
                    str2 = m_objErpBSO.DSO.Plat.Utils.FStr(this.GetCacheValue(key));
                }
                if (str2 == "{99C77fE4-2D82-4DA8-9700-E188E62A7445}")
                {
                    // Picks the first public Existe overload whose parameter count equals the
                    // number of keys. If two overloads share that count, whichever GetMethods
                    // returns first is used.
                    Type type = this.MotorDS.GetType();
                    MethodInfo info = type.GetMethods().Where(x => x.Name.Equals("Existe") && x.GetParameters().Count() == this.m_colChaves.Count).FirstOrDefault();
                    object[] parameters = new object[0];
                    // Keys are copied into an argument array of matching length. Zero keys already
                    // returned above, so only more than eight keys reach the default branch and
                    // raise ExpectedException.
                    switch (this.m_colChaves.Count)
                    {
                        case 1:
                            parameters = new object[] { this.m_colChaves[0] };
                            break;

                        case 2:
                            parameters = new object[] { this.m_colChaves[0], this.m_colChaves[1] };
                            break;

                        case 3:
                            parameters = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2] };
                            break;

                        case 4:
                            parameters = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3] };
                            break;

                        case 5:
                            parameters = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], this.m_colChaves[4] };
                            break;

                        case 6:
                            parameters = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], this.m_colChaves[4], this.m_colChaves[5] };
                            break;

                        case 7:
                            parameters = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], this.m_colChaves[4], this.m_colChaves[5], this.m_colChaves[6] };
                            break;

                        case 8:
                            parameters = new object[] { this.m_colChaves[0], this.m_colChaves[1], this.m_colChaves[2], this.m_colChaves[3], this.m_colChaves[4], this.m_colChaves[5], this.m_colChaves[6], this.m_colChaves[7] };
                            break;

                        default:
                            throw new ExpectedException(0xbb8, "_Interface_Existe", "Falta Implementar interface");
                    }
                    // A fresh result is stored as a boolean. A later hit is read back as text and
                    // parsed with bool.Parse, so the stored value must round-trip through FStr as
                    // parseable boolean text.
                    flag = Convert.ToBoolean(info.Invoke(this.MotorDS, parameters));
                    if (this.m_objErpBSO.CacheActiva)
                    {
                        this.SetCacheValue(key, flag);
                    }
                }
                else
                {
                    flag = bool.Parse(str2);
                }
                // Keys and dynamic ignores are reset after every successful query, so the next
                // call starts from an empty key list.
                this.ClearKeys();
            }
            catch (Exception exception)
            {
                // TrataErro clears keys and cache, and it throws its own exception when the caught
                // one has an inner exception. The rethrow below is therefore reached only for
                // exceptions without an inner one.
                this.TrataErro(exception);
                throw exception;
            }
            return flag;
        }

        /// <summary>
        /// With no argument, or with no inner exception, this only resets state and returns.
        /// </summary>
        internal void TrataErro(Exception ex = null)
        {
            this.ClearKeys();
            this.CacheClear();
            if ((ex != null) && (ex.InnerException != null))
            {
                throw new Exception(ex.InnerException.Message, ex.InnerException);
            }
        }

        internal ErpBusiness ErpBSO
        {
            set
            {
                this.m_objErpBSO = value;
            }
        }

        /// <summary>
        /// Held as dynamic, and Interface_Existe finds Existe on it through reflection on its
        /// runtime type.
        /// </summary>
        internal dynamic MotorDS
        {
            get
            {
                return this.m_objMotorDS;
            }
            set
            {
                this.m_objMotorDS = value;
            }
        }

        /// <summary>
        /// Names the bag that every read, write and clear below targets, so it must be set before
        /// any cache access.
        /// </summary>
        internal string CacheBag
        {
            set
            {
                this.m_strCacheBag = value;
            }
        }

        internal string CacheItem
        {
            set
            {
                this.m_strCacheItem = value;
            }
        }

        public CacheType Cache
        {
            get
            {
                return this.m_CacheType;
            }
            set
            {
                this.m_CacheType = value;
            }
        }

        /// <summary>
        /// Returns the bag object from the configured store, or null for None or any unlisted
        /// value.
        /// </summary>
        internal object CacheManager
        {
            get
            {
                object objCache = null;
                switch (this.m_CacheType)
                {
                    case CacheType.DynamicCache:
                        objCache = this.m_objErpBSO.DSO.Plat.Cache.GetDynamic(this.m_strCacheBag);
                        break;

                    case CacheType.StaticCache:
                        objCache = this.m_objErpBSO.DSO.Plat.Cache.GetStatic(this.m_strCacheBag);
                        break;

                    case CacheType.None:
                        break;
                }

                return objCache;
            }
        }

        /// <summary>
        /// For None, this returns the sentinel string that Interface_Existe treats as a miss; any
        /// unlisted type yields null.
        /// </summary>
        internal object GetCacheValue(string Key)
        {
            object objValue = null;
            switch (this.m_CacheType)
            {
                case CacheType.DynamicCache:
                    objValue = this.m_objErpBSO.DSO.Plat.Cache.GetDynamicValue(this.m_strCacheBag, Key);
                    break;

                case CacheType.StaticCache:
                    objValue = this.m_objErpBSO.DSO.Plat.Cache.GetStaticValue(this.m_strCacheBag, Key);
                    break;

                case CacheType.None:
                    objValue = "{99C77fE4-2D82-4DA8-9700-E188E62A7445}";
                    break;
            }

            return objValue;
        }

        /// <summary>
        /// With None, the value is dropped, so nothing is cached and every query goes back to
        /// MotorDS.
        /// </summary>
        internal void SetCacheValue(string Key, object value)
        {
            switch (this.m_CacheType)
            {
                case CacheType.DynamicCache:
                    this.m_objErpBSO.DSO.Plat.Cache.AddDynamicValue(this.m_strCacheBag, Key, value);
                    break;

                case CacheType.StaticCache:
                    this.m_objErpBSO.DSO.Plat.Cache.AddStaticValue(this.m_strCacheBag, Key, value);
                    break;

                case CacheType.None:
                    break;
            }
        }

        /// <summary>
        /// Objects use separate GetDynamicObject and GetStaticObject calls rather than the value
        /// calls; None yields null.
        /// </summary>
        internal object GetCacheObject(string Key)
        {
            object objObject = null;
            switch (this.m_CacheType)
            {
                case CacheType.DynamicCache:
                    objObject = this.m_objErpBSO.DSO.Plat.Cache.GetDynamicObject(this.m_strCacheBag, Key);
                    break;

                case CacheType.StaticCache:
                    objObject = this.m_objErpBSO.DSO.Plat.Cache.GetStaticObject(this.m_strCacheBag, Key);
                    break;

                case CacheType.None:
                    break;
            }

            return objObject;
        }

        /// <summary>
        /// Mirrors SetCacheValue for objects; with None, the object is discarded.
        /// </summary>
        internal void SetCacheObject(string Key, object value)
        {
            switch (this.m_CacheType)
            {
                case CacheType.DynamicCache:
                    this.m_objErpBSO.DSO.Plat.Cache.AddDynamicObject(this.m_strCacheBag, Key, value);
                    break;

                case CacheType.StaticCache:
                    this.m_objErpBSO.DSO.Plat.Cache.AddStaticObject(this.m_strCacheBag, Key, value);
                    break;

                case CacheType.None:
                    break;
            }
        }
    }
}
