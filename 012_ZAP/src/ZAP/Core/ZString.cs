/*
 * Wraps a native string object, held as the handle _obj from ZObject, and forwards almost every
 * operation to exported NZString_* functions. Methods that produce text (Trim, Substring, Concat,
 * case changes, URL coding) get a new native handle back and wrap it in a new ZString; ToString
 * copies native text into a managed string. Equality, hashing, == and ParseBoolean compare
 * handles, not characters, so two ZStrings match only when they hold the same native pointer. A
 * static flag and a self-renewing finalizer drive periodic native cleanup, which ZString.Component
 * switches on in Init and off in Shutdown.
 */
using System;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
    sealed public class ZString: ZObject, IComparable
    {
        /// <summary>
        /// Set by Init and cleared by Shutdown; Cleanup reads it to decide whether to call the
        /// native cleanup and whether the Cleaner chain goes on.
        /// </summary>
        static private bool cleanupEnable;
        /// <summary>
        /// Holds no data; it exists only so its finalizer runs on a garbage collection after it
        /// becomes unreachable.
        /// </summary>
        private class Cleaner
        {
            public Cleaner()
            {
            }
            /// <summary>
            /// Each finalization runs one native cleanup and, while cleanup is enabled, allocates
            /// an unreferenced replacement whose finalizer repeats this on a later collection. Once
            /// Shutdown clears the flag the next finalization creates nothing and the chain stops.
            /// </summary>
            ~Cleaner()
            {
                if(ZString.Cleanup())
                {
                    new Cleaner();
                }
            }
        }

        /// <summary>
        /// Create uses CharSet.Auto while the other imports use Ansi; ToString reads text back with
        /// PtrToStringAuto to match.
        /// </summary>
        [DllImport ("__Internal", EntryPoint="NZString_Create", CharSet = CharSet.Auto)]
        static extern private IntPtr NZString_Create(string str);
        [DllImport ("__Internal", EntryPoint="NZString_CreateFromInt", CharSet = CharSet.Ansi)]
        static extern private IntPtr NZString_CreateFromInt(int n);
        [DllImport ("__Internal", EntryPoint="NZString_GetLength", CharSet = CharSet.Ansi)]
        static extern private int NZString_GetLength(IntPtr nzStr);
        [DllImport ("__Internal", EntryPoint="NZString_StartsWith", CharSet = CharSet.Ansi)]
        static extern private int NZString_StartsWith(IntPtr nzStr, IntPtr nzPrefix);
        [DllImport ("__Internal", EntryPoint="NZString_EndsWith", CharSet = CharSet.Ansi)]
        static extern private int NZString_EndsWith(IntPtr nzStr, IntPtr nzPostfix);
        [DllImport ("__Internal", EntryPoint="NZString_IndexOfChar", CharSet = CharSet.Ansi)]
        static extern private int NZString_IndexOfChar(IntPtr nzStr, int ch);
        [DllImport ("__Internal", EntryPoint="NZString_IndexOfString", CharSet = CharSet.Ansi)]
        static extern private int NZString_IndexOfString(IntPtr nzStr, IntPtr nzNeedle);
        [DllImport ("__Internal", EntryPoint="NZString_LastIndexOfChar", CharSet = CharSet.Ansi)]
        static extern private int NZString_LastIndexOfChar(IntPtr nzStr, int ch);
        [DllImport ("__Internal", EntryPoint="NZString_LastIndexOfString", CharSet = CharSet.Ansi)]
        static extern private int NZString_LastIndexOfString(IntPtr nzStr, IntPtr nzNeedle);
        [DllImport ("__Internal", EntryPoint="NZString_CharAt", CharSet = CharSet.Ansi)]
        static extern private int NZString_CharAt(IntPtr nzStr, int i);
        [DllImport ("__Internal", EntryPoint="NZString_ParseLong", CharSet = CharSet.Ansi)]
        static extern private ZResultCode NZString_ParseLong(IntPtr nzStr, out long result, int wholeWord);
        [DllImport ("__Internal", EntryPoint="NZString_ParseHex", CharSet = CharSet.Ansi)]
        static extern private ZResultCode NZString_ParseHex(IntPtr nzStr, int limit, out long result, int wholeWord);
        [DllImport ("__Internal", EntryPoint="NZString_ParseFixed", CharSet = CharSet.Ansi)]
        static extern private ZResultCode NZString_ParseFixed(IntPtr nzStr, out int result);
        [DllImport ("__Internal", EntryPoint="NZString_Substring", CharSet = CharSet.Ansi)]
        static extern private IntPtr NZString_Substring(IntPtr nzStr, int startoff, int endoff);
        [DllImport ("__Internal", EntryPoint="NZString_Concat", CharSet = CharSet.Ansi)]
        static extern private IntPtr NZString_Concat(IntPtr nzStr1, IntPtr nzStr2, IntPtr nzStr3, IntPtr nzStr4,IntPtr nzStr5, IntPtr nzStr6);
        [DllImport ("__Internal", EntryPoint="NZString_ToLower", CharSet = CharSet.Ansi)]
        static extern private IntPtr NZString_ToLower(IntPtr nzStr1);
        [DllImport ("__Internal", EntryPoint="NZString_ToUpper", CharSet = CharSet.Ansi)]
        static extern private IntPtr NZString_ToUpper(IntPtr nzStr1);
        [DllImport ("__Internal", EntryPoint="NZString_CompareTo", CharSet = CharSet.Ansi)]
        static extern private int NZString_CompareTo(IntPtr nzStr1, IntPtr nzStr2);
        [DllImport ("__Internal", EntryPoint="NZString_CaselessCompareTo", CharSet = CharSet.Ansi)]
        static extern private int NZString_CaselessCompareTo(IntPtr nzStr1, IntPtr nzStr2);
        [DllImport ("__Internal", EntryPoint="NZString_Trim", CharSet = CharSet.Ansi)]
        static extern private IntPtr NZString_Trim(IntPtr nzStr);
        [DllImport ("__Internal", EntryPoint="NZString_UrlEncode", CharSet = CharSet.Ansi)]
        static extern private IntPtr NZString_UrlEncode(IntPtr nzStr);
        [DllImport ("__Internal", EntryPoint="NZString_UrlDecode", CharSet = CharSet.Ansi)]
        static extern private IntPtr NZString_UrlDecode(IntPtr nzStr);
        [DllImport ("__Internal", EntryPoint="NZString_ToString", CharSet = CharSet.Ansi)]
        static extern private IntPtr NZString_ToString(IntPtr nzStr);
        [DllImport ("__Internal", EntryPoint="NZString_Release", CharSet = CharSet.Ansi)]
        static extern private void NZString_Release(IntPtr nzs);
        [DllImport ("__Internal", EntryPoint="NZString_Cleanup", CharSet = CharSet.Ansi)]
        static extern private void NZString_Cleanup();

        /// <summary>
        /// Takes an existing native handle as is, as the wrapping methods below do with the handles
        /// returned by native calls.
        /// </summary>
        public ZString(IntPtr obj): base(obj)
        {
        }

        public ZString(string str)
        {
            // The string is marshalled to the native side, and the returned handle is stored
            // through SetObj after the base constructor has run.
            SetObj(NZString_Create(str));
        }

        public ZString(int n): base(NZString_CreateFromInt(n))
        {
        }

        public int Length
        {
            get {
                return NZString_GetLength(_obj);
            }
        }

        public string Text
        {
            get {
                return this.ToString();
            }
        }

        public char this[int i]
        {
            get {
                // The native call signals an out-of-range index with a negative value, which
                // becomes an IndexOutOfRangeException here.
                int c = NZString_CharAt(_obj, i);
                if(c < 0) {
                    throw new IndexOutOfRangeException();
                }
                return (char)c;
            }
        }

        static public bool IsNullOrEmpty(ZString str)
        {
            bool b = true;
            // Null and zero length both count as empty; a non-null string reads its length from
            // the native side.
            if((null != str) && (str.Length > 0))
            {
                b = false;
            }
            return b;
        }

        static public bool NotNullAndNotEmpty(ZString str)
        {
            // Unlike IsNullOrEmpty this checks no length; it compares against ZStrings.Empty with
            // the handle-based != operator.
            return (null != str) && (ZStrings.Empty != str);
        }

        static private void Init()
        {
            cleanupEnable = true;
            // Starts the Cleaner chain; the object is left unreferenced so the collector can
            // finalize it.
            new Cleaner();
        }

        static private void Shutdown()
        {
            cleanupEnable = false;
        }

        static public ZString Create(string str)
        {
            // A null managed string yields null instead of a wrapper.
            return (null != str) ? new ZString(str) : null;
        }

        static public ZString Create(int n)
        {
            return new ZString(n);
        }

        static public ZString Format(ZString fmt, params object[] args)
        {
            // Converts the native format string to managed text and formats it with String.Format
            // through the string overload.
            return Format(fmt.ToString(), args);
        }

        static public ZString Format(string fmt, params object[] args)
        {
            return new ZString(String.Format(fmt, args));
        }

        public bool StartsWith(ZString prefix)
        {
            return 0 != NZString_StartsWith(_obj, prefix._obj);
        }

        public bool EndsWith(ZString postfix)
        {
            return 0 != NZString_EndsWith(_obj, postfix._obj);
        }

        public int IndexOf(char ch)
        {
            return NZString_IndexOfChar(_obj, ch);
        }

        public int IndexOf(ZString str)
        {
            return NZString_IndexOfString(_obj, str._obj);
        }

        public int LastIndexOf(char ch)
        {
            return NZString_LastIndexOfChar(_obj, ch);
        }

        public int LastIndexOf(ZString str)
        {
            return NZString_LastIndexOfString(_obj, str._obj);
        }

        public ZString Trim()
        {
            // Trim, UrlEncode and UrlDecode each return a new ZString around the handle from
            // native code and leave this one as it is.
            return new ZString(NZString_Trim(_obj));
        }

        public ZString UrlEncode()
        {
            return new ZString(NZString_UrlEncode(_obj));
        }

        public ZString UrlDecode()
        {
            return new ZString(NZString_UrlDecode(_obj));
        }

        public ZString Substring(int startoff)
        {
            // Passes the current Length as the end offset so the substring runs to the end, e.g.
            // for a 5-character string Substring(1) calls Substring(1, 5).
            return Substring(startoff, Length);
        }

        public ZString Substring(int startoff, int endoff)
        {
            IntPtr p = NZString_Substring(_obj,startoff,endoff);
            // A zero pointer from the native side marks invalid offsets and is turned into an
            // IndexOutOfRangeException.
            if(p == IntPtr.Zero) {
                throw new IndexOutOfRangeException();
            }

            return new ZString(p);
        }

        public ZString[] Split(params char[] args)
        {
            // Splitting is done on a managed copy with String.Split, so empty pieces are kept, and
            // each piece is wrapped in a new native string.
            string[] sl = ToString().Split(args);
            ZString[] zl = new ZString[sl.Length];
            for(int i=0;i<sl.Length;i++) {
                zl[i] = ZString.Create(sl[i]);
            }
            return zl;
        }

        public byte ParseByte()
        {
            // The narrowing parsers cast the 64-bit result; in the default unchecked context high
            // bits are dropped, e.g. 300 parsed as a byte gives 44.
            return (byte)ParseLong(false);
        }

        public int ParseInt()
        {
            return (int)ParseLong(false);
        }

        public uint ParseUInt()
        {
            return (uint)ParseLong(false);
        }

        public long ParseLong()
        {
            return ParseLong(false);
        }

        public long ParseLong(bool wholeWord)
        {
            long result;
            // A zero result code means success; the bool flag goes to the native side as 1 or 0,
            // and any other code throws FormatException carrying the text.
            if(0 == NZString_ParseLong(_obj,out result, (byte)(wholeWord ? 1 : 0)))
            {
                return result;
            }
            throw new FormatException("number format: " + this);
        }

        public byte ParseHexByte()
        {
            // The limits 2, 4, 8 and 16 are two hex digits per byte of the target type, passed to
            // the native parser.
            return (byte)ParseHex(2, false);
        }

        public short ParseHexShort()
        {
            return (short)ParseHex(4, false);
        }

        public ushort ParseHexUShort()
        {
            return (ushort)ParseHex(4, false);
        }

        public int ParseHexInt()
        {
            return (int)ParseHex(8, false);
        }

        public uint ParseHexUInt()
        {
            return (uint)ParseHex(8, false);
        }

        public long ParseHexLong()
        {
            return ParseHex(16, false);
        }

        public long ParseHex(int limit)
        {
            return ParseHex(limit, false);
        }

        public long ParseHex(int limit, bool wholeString)
        {
            long result;
            if(0 == NZString_ParseHex(_obj, limit, out result, (byte)(wholeString ? 1 : 0)))
            {
                return result;
            }
            throw new FormatException("number format: " + this);
        }

        public ZFixed ParseFixed()
        {
            int result;
            if(0 == NZString_ParseFixed(_obj, out result))
            {
                // The native parser yields the raw fixed-point integer, which
                // ZFixed.FromFixedValue wraps without conversion.
                return ZFixed.FromFixedValue(result);
            }
            throw new FormatException("number format: " + this);
        }

        public byte ParseByte(byte defaultValue)
        {
            // These overloads return the given default on any non-zero result code instead of
            // throwing.
            return (byte)ParseLong((long)defaultValue, false);
        }

        public int ParseInt(int defaultValue)
        {
            return (int)ParseLong((long)defaultValue, false);
        }

        /// <summary>
        /// The default is a long here but still goes through the same cast to uint as the result.
        /// </summary>
        public uint ParseUInt(long defaultValue)
        {
            return (uint)ParseLong(defaultValue, false);
        }

        public long ParseLong(long defaultValue)
        {
            return ParseLong(defaultValue, false);
        }

        public long ParseLong(long defaultValue, bool wholeString)
        {
            long result;
            if(0 == NZString_ParseLong(_obj,out result,(byte)(wholeString ? 1 : 0)))
            {
                return result;
            }
            return defaultValue;
        }

        public bool ParseBoolean()
        {
            // True only when this holds the same handle as ZStrings.True, since == compares
            // handles.
            return this == ZStrings.True;
        }

        static public ZString Concat(ZString str1, ZString str2)
        {
            // The native concat takes six slots; the overloads fill the unused ones with
            // IntPtr.Zero.
            return new ZString(NZString_Concat(str1._obj, str2._obj, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
        }

        static public ZString Concat(ZString str1, ZString str2, ZString str3)
        {
            return new ZString(NZString_Concat(str1._obj, str2._obj, str3._obj, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
        }

        static public ZString Concat(ZString str1, ZString str2, ZString str3, ZString str4)
        {
            return new ZString(NZString_Concat(str1._obj, str2._obj, str3._obj, str4._obj, IntPtr.Zero, IntPtr.Zero));
        }

        static public ZString Concat(ZString str1, ZString str2, ZString str3, ZString str4, ZString str5)
        {
            return new ZString(NZString_Concat(str1._obj, str2._obj, str3._obj, str4._obj, str5._obj, IntPtr.Zero));
        }

        static public ZString Concat(ZString str1, ZString str2, ZString str3, ZString str4, ZString str5, ZString str6)
        {
            return new ZString(NZString_Concat(str1._obj, str2._obj, str3._obj, str4._obj, str5._obj, str6._obj));
        }

        public override bool Equals (object other)
        {
            ZString zstr = other as ZString;
            // Object.Equals is used for the null test so the overloaded == is not called from
            // inside Equals.
            return (!Object.Equals(zstr, null) && (_obj == zstr._obj));
        }

        public bool Equals (ZString zstr)
        {
            return (!Object.Equals(zstr, null) && (_obj == zstr._obj));
        }

        public override int GetHashCode ()
        {
            // Hashes the handle, matching Equals, which compares handles.
            return _obj.GetHashCode ();
        }

        public int CompareTo(object obj)
        {
            // obj must be a non-null ZString; the order comes from the native comparison.
            return NZString_CompareTo(_obj, ((ZString)obj)._obj);
        }

        public int CaselessCompareTo(object obj)
        {
            return NZString_CaselessCompareTo(_obj, ((ZString)obj)._obj);
        }

        public ZString ToLower()
        {
            return new ZString(NZString_ToLower(_obj));
        }
        
        public ZString ToUpper()
        {
            return new ZString(NZString_ToUpper(_obj));
        }

        public override string ToString()
        {
            // The native call returns a temporary buffer; the text is copied to managed memory
            // first and only then is the buffer released.
            IntPtr p = NZString_ToString(_obj);
            string str = Marshal.PtrToStringAuto(p);
            NZString_Release(p);
            return str;
        }

        /// <summary>
        /// Ignores format and provider and gives the same text as ToString().
        /// </summary>
        public override string ToString (string format, IFormatProvider provider)
        {
            return ToString();
        }

        static public ZString ToZString(object obj)
        {
            if(null == obj) {
                // Null maps to the shared ZStrings.Null object, not to a null reference.
                return ZStrings.Null;
            }
            else if(obj is ZString) {
                return (ZString)obj;
            }
            return new ZString(obj.ToString());
        }

        static public bool Cleanup()
        {
            // Called from the Cleaner finalizer; its return value tells the Cleaner whether to
            // queue another one.
            if(cleanupEnable) {
                NZString_Cleanup();
            }
            return cleanupEnable;
        }

        static public ZString operator + (ZString str1, ZString str2)
        {
            return ZString.Concat(str1, str2);
        }

        static public bool operator == (ZString str1, ZString str2)
        {
            // If str2 is non-null the result is str2.Equals(str1), false for a null str1;
            // otherwise it is true only when str1 is null too. Object.Equals avoids calling == on
            // itself.
            return !Object.Equals(str2,null) ? str2.Equals(str1) : (Object.Equals(str1,null));
        }

        static public bool operator != (ZString str1, ZString str2)
        {
            return !(str1 == str2);
        }

        static public implicit operator ZString (string str)
        {
            // Lets string literals be used where a ZString is expected, each conversion creating a
            // new native string; null stays null.
            return (null != str) ? new ZString(str) : null;
        }

        static public implicit operator String (ZString zstr)
        {
            // Copies the native text through ToString; a null ZString becomes a null string.
            return !Object.Equals(zstr,null) ? zstr.ToString() : null;
        }

        public class Component: ZComponent
        {
            /// <summary>
            /// ZString needs no other component, so its Init can run without any ordering.
            /// </summary>
            static private readonly Type[] dependencies = new Type[0];
            public override Type[] Dependencies 
            {
                get {
                    return dependencies;
                }
            }
            /// <summary>
            /// Starts the cleanup chain when the component starts; Shutdown disables it so no
            /// further native cleanup runs.
            /// </summary>
            public override void Init()
            {
                ZString.Init();
            }
            public override void Shutdown()
            {
                ZString.Shutdown();
            }
        }
    }
}
