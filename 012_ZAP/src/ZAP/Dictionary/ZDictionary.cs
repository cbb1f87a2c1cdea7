/*
 * Managed wrappers over native dictionary objects, called through P/Invoke into "__Internal".
 * ZDictionary creates and loads a native dictionary, and Match returns a ZDictionaryList for a
 * pattern. Narrow refines that list with a longer pattern that starts with the current one.
 * ZDictionaryEntry reads start and end indexes from an item. Each wrapper passes its native
 * handle, _obj, from its base class to these calls.
 */
using System;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Dictionary
{
	public class ZDictionary : ZObject
	{
		public readonly ZString Name, URI;

		/// <summary>
		/// The native object is created in the base constructor before Name and URI are set. A load
		/// result other than OK throws ArgumentException with the result code, even though the
		/// native object already exists.
		/// </summary>
		public ZDictionary(ZString name, ZString uri)
			: base(NZDictionary_Create(name._obj, uri._obj))
		{
			this.Name = name;
			this.URI = uri;
			ZResultCode res = NZDictionary_Load(_obj);
			if (res != ZResultCode.OK)
				throw new ArgumentException(uri.ToString() + ": could not load: " + res);
		}

		/// <summary>
		/// Declares no dependencies and does nothing on Init or Shutdown.
		/// </summary>
		public class Component : ZComponent
	    {
	        private static readonly System.Type[] dependencies = new System.Type[] { };
	        public override Type[] Dependencies { get { return dependencies; } }
	        
	        public override void Init()
	        {}
	
	        public override void Shutdown()
	        {}
	    }

		#region internal utilities

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern IntPtr NZDictionary_Create(IntPtr nzname, IntPtr nzuri);
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZDictionary_Load(IntPtr nzname);

		#endregion

		public ZDictionaryList Match(ZString str)
		{
			IntPtr obj = NZDictionary_Match(_obj, str._obj);
			// IntPtr.Zero from the native call means the match failed.
			if (obj == IntPtr.Zero)
				throw new ArgumentException((string)("ZDictionary.Match failed: " + str));
			return new ZDictionaryList(this, str, obj);
		}

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern IntPtr NZDictionary_Match(IntPtr nzdict, IntPtr nzstr);
	}

	public class ZDictionaryList : ZDataListProxy
	{
		public readonly ZDictionary Dictionary;
		public readonly ZString Pattern;

		internal ZDictionaryList(ZDictionary dict, ZString pattern, IntPtr obj)
			: base(obj)
		{
			this.Dictionary = dict;
			this.Pattern = pattern;
		}

		public ZDictionaryList Narrow(ZString str)
		{
			// The new pattern must extend the current one. After Match("ab"), Narrow("abc") is
			// allowed, but Narrow("b") throws before any native call.
			if (!str.StartsWith(Pattern))
				throw new ArgumentException((string)(str + " must start with " + Pattern));
			IntPtr obj = NZDictionaryList_Narrow(_obj, str._obj);
			if (obj == IntPtr.Zero)
				throw new ArgumentException((string)("Narrow failed: " + str));
			// The new list keeps the same dictionary and records str as its pattern, so any
			// further Narrow call must extend str.
			return new ZDictionaryList(Dictionary, str, obj);
		}

		#region internal utilities

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern IntPtr NZDictionaryList_Narrow(IntPtr nzmatch, IntPtr str);

		#endregion
	}

	public class ZDictionaryEntry : ZDataItem
	{
		public ZDictionaryEntry(IntPtr obj)
			: base(obj)
		{}

		/// <summary>
		/// Field names are built once as static ZStrings and reused on every property read.
		/// </summary>
		private static readonly ZString kStartIndex = "startindex";
		private static readonly ZString kEndIndex = "endindex";

		public int StartIndex { get { return GetIntField(kStartIndex); } }
		public int EndIndex { get { return GetIntField(kEndIndex); } }
	}
}
