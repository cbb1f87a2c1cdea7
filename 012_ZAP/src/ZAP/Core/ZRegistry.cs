/*
 * Wraps the native registry, a key-value store reached through handles, so managed code can read
 * and write string, integer, long, boolean and time values. The nested Component's Init creates
 * the single shared instance from the native registry handle, and its Shutdown disposes it and
 * clears it. Instance is therefore null before Init and after Shutdown. Each required-value getter
 * throws ZException when the key is missing, and each getter that takes a default returns that
 * default instead. Setters, Delete, Commit, SetInitial and Keys turn any result code other than OK
 * from the native call into a ZException.
 */
using System;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
    public class ZRegistry : ZObject
    {
        /// <summary>
        /// Takes ownership of an existing native registry handle; Init passes the handle returned
        /// by NZRegistry_GetRegistry.
        /// </summary>
        public ZRegistry(IntPtr obj) : base(obj) { }

        /// <summary>
        /// "__Internal" makes these entry points resolve against native code linked into the
        /// running process rather than a separate library.
        /// </summary>
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZRegistry_GetRegistry();
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZRegistry_SetStringField(IntPtr nzObj, IntPtr field, IntPtr valuePtr, int lazy);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZRegistry_SetLongField(IntPtr nzObj, IntPtr field, int value, int lazy);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZRegistry_SetLongLongField(IntPtr nzObj, IntPtr field, long value, int lazy);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZRegistry_SetTimeField(IntPtr nzObj, IntPtr field, uint value, int lazy);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZRegistry_Delete(IntPtr nzReg, IntPtr nzPrefix);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZRegistry_Commit(IntPtr nzReg);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZRegistry_SetInitial(IntPtr nzReg, IntPtr nzPrefix);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZRegistry_Keys(IntPtr nzReg, IntPtr nzPrefix, out IntPtr nzEnum);

        /// <summary>
        /// An empty dependency list means no other component has to be initialised before the
        /// registry.
        /// </summary>
        public class Component : ZComponent
        {
            static readonly Type[] dependencies = new Type[] {};

            public override Type[] Dependencies { get { return dependencies; } }

            public override void Init() { ZRegistry.Init(); }
            public override void Shutdown() { ZRegistry.Shutdown(); }
        }

        /// <summary>
        /// Written only by Init and Shutdown; readers must not cache it across a Shutdown.
        /// </summary>
        static ZRegistry instance;
        public static ZRegistry Instance { get { return instance; } }

        private static void Init()
        {
            instance = new ZRegistry(NZRegistry_GetRegistry());
        }

        private static void Shutdown()
        {
            // Shutdown requires a prior Init, because a null instance here throws
            // NullReferenceException.
            instance.Dispose();
            instance = null;
        }

        /// <summary>
        /// Throws ZException when the key is absent, so use the overload that takes a default when
        /// missing keys are expected.
        /// </summary>
        public ZString Get(ZString key)
        {
            ZString value;
            if (!GetStringField(key, out value))
            {
                throw new ZException("ZRegistry.Get({0}) not found", key);
            }
            return value;
        }

        /// <summary>
        /// A missing key returns defaultValue instead of throwing.
        /// </summary>
        public ZString Get(ZString key, ZString defaultValue)
        {
            return GetStringField(key, defaultValue);
        }

        public int GetInt(ZString key)
        {
            int value;
            if (!GetIntField(key, out value))
            {
                throw new ZException("ZRegistry.GetInt({0}) not found", key);
            }
            return value;
        }

        public int GetInt(ZString key, int defaultValue)
        {
            return GetIntField(key, defaultValue);
        }

        public long GetLong(ZString key)
        {
            long value;
            if (!GetLongField(key, out value))
            {
                throw new ZException("ZRegistry.GetLong({0}) not found", key);
            }
            return value;
        }

        public long GetLong(ZString key, long defaultValue)
        {
            return GetLongField(key, defaultValue);
        }

        /// <summary>
        /// SetBoolean writes this same string for true, so a stored true reads back as true.
        /// </summary>
        private static readonly ZString True = ZStrings.True;
        /// <summary>
        /// Besides "true", GetBoolean also accepts "1" and any value beginning with "Y" or "y".
        /// </summary>
        private static readonly ZString One = (ZString)"1";
        private static readonly ZString Y = (ZString)"Y";
        private static readonly ZString y = (ZString)"y";

        public bool GetBoolean(ZString key)
        {
            return GetBoolean(key, false);
        }

        /// <summary>
        /// Reads the value as a string and interprets it, because true values are stored as strings
        /// and not as numbers.
        /// </summary>
        public bool GetBoolean(ZString key, bool defaultValue)
        {
            // Don't use Field version of this function, since our returned true
            // types are strings
            var str = GetStringField(key, defaultValue ? True : null);
            // A missing key with defaultValue false yields null here and so returns false; with
            // defaultValue true the default "true" comes back and returns true.
            if (str == null) return false;
            // For example "true", "1", "Yes" and "yep" give true, while "false", "0", "no" and
            // "TRUE" give false, because the comparisons are case-sensitive.
            return (True.Equals(str) || One.Equals(str) || str.StartsWith(Y) || str.StartsWith(y));
        }

        /// <summary>
        /// The value is a uint count of seconds, matching what SetTime and SetDateTime store.
        /// </summary>
        public uint GetTime(ZString key)
        {
            uint value;
            if (!GetTimeField(key, out value))
            {
                throw new ZException("ZRegistry.GetTime({0}) not found", key);
            }
            return value;
        }

        public uint GetTime(ZString key, uint defaultValue)
        {
            return GetTimeField(key, defaultValue);
        }

        // DateTime result is in UTC
        public DateTime GetDateTime(ZString key)
        {
            DateTime value;
            if (!GetDateTimeField(key, out value))
            {
                throw new ZException("ZRegistry.GetDateTime({0}) not found", key);
            }
            return value;
        }

        // DateTime result is in UTC
        public DateTime GetDateTime(ZString key, DateTime defaultValue)
        {
            return GetDateTimeField(key, defaultValue);
        }


        // Store string value in the registry
        public void Set(ZString key, ZString value)
        {
            Set(key, value, false);
        }

        // Store string value in the registry
        public void Set(ZString key, ZString value, bool lazy)
        {
            // A null value is sent to the native setter as IntPtr.Zero rather than dereferenced.
            IntPtr valuePtr = value == null ? IntPtr.Zero : value._obj;
            // The lazy flag is passed to the native call as 1 for true and 0 for false.
            ZResultCode result = NZRegistry_SetStringField(_obj, key._obj, valuePtr, lazy ? 1 : 0);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZRegistry.Set({0}, {1})", key, value);
            }
        }

        // Store int value in the registry
        public void SetInt(ZString key, int value)
        {
            SetInt(key, value, false);
        }

        // Store int value in the registry
        public void SetInt(ZString key, int value, bool lazy)
        {
            // The int goes through the native long-field setter, and GetInt reads it back.
            ZResultCode result = NZRegistry_SetLongField(_obj, key._obj, value, lazy ? 1 : 0);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZRegistry.SetInt({0}, {1})", key, value);
            }
        }

        // Store long value in the registry
        public void SetLong(ZString key, long value)
        {
            SetLong(key, value, false);
        }

        // Store long value in the registry
        public void SetLong(ZString key, long value, bool lazy)
        {
            // Uses the separate long-long entry point so the full 64-bit value is passed.
            ZResultCode result = NZRegistry_SetLongLongField(_obj, key._obj, value, lazy ? 1 : 0);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZRegistry.SetLong({0}, {1})", key, value);
            }
        }

        // Store boolean value in the registry
        public void SetBoolean(ZString key, bool value)
        {
            SetBoolean(key, value, false);
        }

        // Store boolean value in the registry
        public void SetBoolean(ZString key, bool value, bool lazy)
        {
            // False is written as a null string instead of "false"; GetBoolean still reads a null
            // value as false.
            Set(key, value ? True : null, lazy);
        }

        // Store time value (in seconds since 1970) in the registry
        public void SetTime(ZString key, uint value)
        {
            SetTime(key, value, false);
        }

        // Store time value (in seconds since 1970) in the registry
        public void SetTime(ZString key, uint value, bool lazy)
        {
            ZResultCode result = NZRegistry_SetTimeField(_obj, key._obj, value, lazy ? 1 : 0);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZRegistry.SetTime({0}, {1})", key, value);
            }
        }

        // Store DateTime in the registry
        // DateTime must be in UTC
        public void SetDateTime(ZString key, DateTime value)
        {
            SetDateTime(key, value, false);
        }

        // Store DateTime in the registry
        // DateTime must be in UTC
        public void SetDateTime(ZString key, DateTime value, bool lazy)
        {
            // ZTime.Unix turns the DateTime into the uint seconds value that the native time field
            // stores.
            ZResultCode result = NZRegistry_SetTimeField(_obj, key._obj, ZTime.Unix(value), lazy ? 1 : 0);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZRegistry.SetDateTime({0}, {1})", key, value);
            }
        }


        public void Delete(ZString prefix)
        {
            // Sends the prefix to the native side as given, which decides which keys it matches.
            ZResultCode result = NZRegistry_Delete(_obj, prefix._obj);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZRegistry.Delete({0})", prefix);
            }

        }

        public void Commit()
        {
            // Any result other than OK from the native commit becomes a ZException.
            ZResultCode result = NZRegistry_Commit(_obj);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZRegistry.Commit()");
            }
        }

        public void SetInitial(ZString prefix)
        {
            // Passes the prefix to the native registry and throws ZException on any result other
            // than OK.
            ZResultCode result = NZRegistry_SetInitial(_obj, prefix._obj);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZRegistry.SetInitial({0})", prefix);
            }
        }

        public ZEnumerator Keys()
        {
            // Uses ZStrings.Star, the string "*", as the prefix.
            return Keys(ZStrings.Star);
        }

        public ZEnumerator Keys(ZString prefix)
        {
            IntPtr enumObj;
            ZResultCode result = NZRegistry_Keys(_obj, prefix._obj, out enumObj);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZRegistry.Keys({0})", prefix);
            }
            // Wraps the enumerator handle, which is reached only after the native call returned
            // OK.
            return new ZEnumerator(enumObj);
        }
    }
}
