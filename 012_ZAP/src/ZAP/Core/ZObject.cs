/*
 * Wraps a reference-counted native object, held as an IntPtr, and reads and writes its named
 * fields of string, int, long, object and time type through P/Invoke into the host process.
 * Inflate turns a native pointer into the right managed subclass. It asks native code for a type
 * name, resolves a public single-IntPtr constructor by reflection, and caches that constructor per
 * type pointer. For ZCachedObject subclasses it returns an already recalled instance where one
 * exists. Most field kinds offer a bool "try" getter, a throwing getter and a default-value getter
 * built on it, plus a throwing setter. Dispose drops the native reference, and the finalizer calls
 * Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Reflection;

namespace ZAP.Core
{
    public class ZObject : IFormattable, IDisposable
    {
		/// <summary>
		/// Getter imports return a byte that is nonzero when the field was found, while setters
		/// return a ZResultCode. NZObject_Deref's byte is read by Dispose as whether the native
		/// object was destroyed.
		/// </summary>
		[DllImport("__Internal", CharSet = CharSet.Ansi)]		
		private static extern void NZObject_Ref( IntPtr nzObj );
		[DllImport("__Internal", CharSet = CharSet.Ansi)]		
		private static extern byte NZObject_Deref( IntPtr nzObj );
		[DllImport("__Internal", CharSet = CharSet.Ansi)]		
		private static extern IntPtr NZObject_GetManagedType( IntPtr nzObj );

		// String
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern byte NZObject_GetStringField( IntPtr nzObj, IntPtr field, out IntPtr resultPtr );
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZObject_SetStringField( IntPtr nzObj, IntPtr field, IntPtr valuePtr );
		
		// Int
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern byte NZObject_GetLongField( IntPtr nzObj, IntPtr field, out int result );
		/// <summary>
		/// The native "Long" pair carries a 32-bit int and backs the int accessors, while the
		/// "LongLong" pair carries the 64-bit long.
		/// </summary>
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZObject_SetLongField( IntPtr nzObj, IntPtr field, int value );

		// Long
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern byte NZObject_GetLongLongField( IntPtr nzObj, IntPtr field, out long result );
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZObject_SetLongLongField( IntPtr nzObj, IntPtr field, long value );

		// ZObject
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern byte NZObject_GetNZObjectField( IntPtr nzObj, IntPtr field, out IntPtr result );
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZObject_SetNZObjectField( IntPtr nzObj, IntPtr field, IntPtr valuePtr );

		// Time
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern byte NZObject_GetTimeField( IntPtr nzObj, IntPtr field, out uint result );
		/// <summary>
		/// Time fields travel as a uint; the DateTime accessors convert through ZTime in both
		/// directions.
		/// </summary>
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZObject_SetTimeField( IntPtr nzObj, IntPtr field, uint value );

		/// <summary>
		/// Together these define the constructor Inflate looks for: public, instance, declared on
		/// the type itself, taking exactly one IntPtr.
		/// </summary>
		public static readonly Type[] signatureIntPtr = new Type[] { typeof(IntPtr) };
		public static readonly BindingFlags flagsInternal = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public;
		/// <summary>
		/// Maps a native type pointer to its ConstructorInfo. The synchronized wrapper guards
		/// single reads and writes, but lookup and insert are separate steps, so two threads may
		/// both resolve a type and the later store overwrites with the same result.
		/// </summary>
		private static Hashtable constructors = Hashtable.Synchronized(new Hashtable(20));

		//-----------------------------------------
		// Members
		//-----------------------------------------
		public IntPtr					_obj;							// pointer to the wrapped NZObject
		/// <summary>
		/// Set from NZObject_Deref's result in Dispose; cleared again by SetObj.
		/// </summary>
		private bool					dead;
				
		#region .... ctor ....
		//-----------------------------------------
		// NOTE: This is a BAD BAD way to construct
		// managed ZobjectS
		protected ZObject()
		{
			// Leaves _obj zero, so a subclass must call SetObj before any field accessor or Ref is
			// used.
			_obj = IntPtr.Zero;
			dead = false;
		}
		public ZObject( IntPtr nativeObj )
		{
			// A zero pointer is rejected here rather than failing later inside a native call.
			if(nativeObj == IntPtr.Zero)
				throw new System.ArgumentException( string.Format("{0} constructor with IntPtr.Zero", GetType()) );

			_obj = nativeObj;
			dead = false;
		}
		#endregion
		
		#region .... properties ....
		//-----------------------------------------
		public bool Destructed 
		{ 
			get { return dead; } 
		}
		public IntPtr Obj
		{
			get { return _obj; }
		}
		#endregion
        
		#region .... Inflate ....
		//-----------------------------------------
		// NOTE: This is a proper way to construct
		// managed ZobjectS
		protected static ConstructorInfo FindConstructorInfo( IntPtr typePtr )
		{
			// No type pointer means no constructor; callers get null.
			if(typePtr == IntPtr.Zero)
				return null;

			ConstructorInfo constructor = (ConstructorInfo)constructors[typePtr];
			if(constructor == null)
			{
				// The type name comes from native code and is resolved with Type.GetType, which
				// finds it only if it names a loaded type reachable by that lookup.
				ZString fullname = new ZString(typePtr);
				Type reflectionConstructorType = System.Type.GetType(fullname.ToString());
				constructor = reflectionConstructorType.GetConstructor( flagsInternal, null, signatureIntPtr, null );

				// The lookup result is stored even when it is null, so later calls with the same
				// type pointer skip reflection.
				constructors[typePtr] = constructor;
			}
			return constructor;
		}
		public static ZObject Inflate( IntPtr obj )
		{
			if(obj==IntPtr.Zero)
				return null;

			// The managed type is decided by native data, not by the caller, so one pointer can
			// inflate to any registered subclass.
			IntPtr mtypePtr = NZObject_GetManagedType(obj);
			ConstructorInfo constructor = FindConstructorInfo( mtypePtr );

			Type type = constructor.ReflectedType;
			// IsSubclassOf is false for ZCachedObject itself, so only derived cached types take
			// the recall path.
			if(type.IsSubclassOf(typeof(ZCachedObject)))
			{
				ZObject result = ZCachedObject.Recall(obj);
				if(result != null)
				{
					// NZObject is refcounted, but ZObject doesn't care about this. it creates
					// a new instance each time it inflates an NZObject. in the case that
					// recalled != null, Cached objects already have a refcounted instance
					// because their callbacks (like ZStage.About) have already been fired.
					// so we should explicitly deref the obj that was ref'd in preparation 
					// for the ZObject constructor below
					NZObject_Deref(obj);
					return result;
				}
			}
			// Non-cached types get a fresh wrapper on every call; two inflations of one pointer
			// are distinct instances that still compare equal by pointer.
			object[] parms = new object[] { obj };
			return constructor.Invoke(parms) as ZObject;
		}
		/// <summary>
		/// Same as Inflate(IntPtr) but with a caller-chosen constructor, skipping the native type
		/// query and the cache.
		/// </summary>
		public static ZObject Inflate( ConstructorInfo constructor, IntPtr obj )
		{
			if( obj == IntPtr.Zero )
				return null;

			if(constructor.ReflectedType.IsSubclassOf(typeof(ZCachedObject)))
			{
				ZObject result = ZCachedObject.Recall(obj);
				if( result != null )
				{
					// NZObject is refcounted, but ZObject doesn't care about this. it creates
					// a new instance each time it inflates an NZObject. in the case that
					// recalled != null, Cached objects already have a refcounted instance
					// because their callbacks (like ZStage.About) have already been fired.
					// so we should explicitly deref the obj that was ref'd in preparation 
					// for the ZObject constructor below
					NZObject_Deref(obj);
					return result;
				}
			}
			object[] parms = new object[] { obj };
			return constructor.Invoke( parms ) as ZObject;
		}
		/// <summary>
		/// Resolves the same type name as FindConstructorInfo but without caching.
		/// </summary>
		protected static Type GetManagedType( IntPtr obj )
		{
			IntPtr resultPtr = NZObject_GetManagedType( obj );

			ZString fullname = new ZString(resultPtr);
			Type type = Type.GetType(fullname.ToString());
			return type;
		}

		/// <summary>
		/// Replaces the pointer without calling Ref or Deref, so the caller is responsible for the
		/// reference it hands over.
		/// </summary>
		public void SetObj( IntPtr nativeObj )	
		{ 
			if( nativeObj == IntPtr.Zero )
				throw new ZException("{0}.SetObj({1}) invalid", GetType(), nativeObj);

			this._obj = nativeObj;
			this.dead = false;
		}
		#endregion

		#region .... String fields ....
		//-----------------------------------------
		protected bool GetStringField( ZString field, out ZString result )
		{
			IntPtr valuePtr;
			byte success = NZObject_GetStringField( _obj, field._obj, out valuePtr );
			// Success and pointer are checked separately: a found field holding no value yields
			// true with a null result.
			if( valuePtr == IntPtr.Zero )
				result = null;
			else
				result = new ZString(valuePtr);
			return success!=0;
		}
		protected ZString GetStringField( ZString field )
		{
			ZString result;
			bool success = GetStringField( field, out result );
			if(!success)
				throw new ZException("{0}.GetStringField({1}) not found", GetType(), field);

			return result;
		}
		protected ZString GetStringField( ZString field, ZString defaultValue )
		{
			ZString result;
			bool success = GetStringField( field, out result );
			if(!success)
				return defaultValue;

			return result;
		}
		protected void SetStringField( ZString field, ZString value )
		{
			// A null value is sent as a zero pointer.
			IntPtr valuePtr = (value==null?IntPtr.Zero:value._obj);
			ZResultCode result = NZObject_SetStringField( _obj, field._obj, valuePtr );
			if(result!=ZResultCode.OK)
				throw new ZException(result, "{0}.SetStringField({1}, {2})", GetType(), field, value);
		}
		#endregion

		#region .... int fields ....
		//-----------------------------------------
		protected bool GetIntField( ZString field, out int  result )
		{
			byte success = NZObject_GetLongField( _obj, field._obj, out result );
			return success!=0;
		}
		protected int GetIntField( ZString field )
		{
			int result;
			bool success = GetIntField( field, out result );
			if(!success)
				throw new ZException("{0}.GetIntField({1}) not found", GetType(), field);

			return result;
		}
		protected int GetIntField( ZString field, int defaultValue )
		{
			int result;
			bool success = GetIntField( field, out result );
			if(!success)
				return defaultValue;

			return result;
		}
		protected void SetIntField( ZString field, int value )
		{
			ZResultCode result = NZObject_SetLongField( _obj, field._obj, value );
			if(result!=ZResultCode.OK)
				throw new ZException(result, "{0}.SetIntField({1}, {2})", GetType(), field, value);
		}
		#endregion

		#region .... long fields ....
		//-----------------------------------------
		protected bool GetLongField( ZString field, out long  result )
		{
			byte success = NZObject_GetLongLongField( _obj, field._obj, out result );
			return success!=0;
		}
		protected long GetLongField( ZString field )
		{
			long result;
			bool success = GetLongField( field, out result );
			if(!success)
				throw new ZException("{0}.GetLongField({1}) not found", GetType(), field);

			return result;
		}
		protected long GetLongField( ZString field, long defaultValue )
		{
			long result;
			bool success = GetLongField( field, out result );
			if(!success)
				return defaultValue;

			return result;
		}
		protected void SetLongField( ZString field, long value )
		{
			ZResultCode result = NZObject_SetLongLongField( _obj, field._obj, value );
			if(result!=ZResultCode.OK)
				throw new ZException(result, "{0}.SetLongField({1}, {2})", GetType(), field, value);
		}
		#endregion

		#region .... ZObject fields ....
		protected bool GetZObjectField( ZString field, out ZObject result )
		{
			result = null;
			IntPtr resultPtr = IntPtr.Zero;
			
			// Found with a zero pointer yields true and null, because Inflate returns null for
			// zero.
			byte success = NZObject_GetNZObjectField( _obj, field._obj, out resultPtr );
			if(success != 0)
			{
				result = Inflate( resultPtr );
			}
			return success != 0;
		}
		protected ZObject GetZObjectField( ZString field )
		{
			ZObject result;
			bool success = GetZObjectField( field, out result );
			if(!success)
				throw new ZException("{0}.GetZObjectField({1}) not found", GetType(), field);

			return result;
		}
		/// <summary>
		/// Lets the caller fix the wrapper type, using the Inflate overload that bypasses native
		/// type lookup.
		/// </summary>
		protected bool GetZObjectField( ZString field, ConstructorInfo constructor, out ZObject result )
		{
			result = null;
			IntPtr resultPtr = IntPtr.Zero;
			
			byte success = NZObject_GetNZObjectField( _obj, field._obj, out resultPtr );
			if(success != 0)
			{
				result = Inflate( constructor, resultPtr );
			}
			return success!=0;
		}
		protected ZObject GetZObjectField( ZString field, ConstructorInfo constructor )
		{
			ZObject result;
			bool success = GetZObjectField( field, constructor, out result );
			if(!success)
				throw new ZException("{0}.GetZObjectField({1}, {2}) not found", GetType(), field, constructor);

			return result;
		}
		/// <summary>
		/// The default applies only when the field is missing, not when it is present but empty.
		/// </summary>
		protected ZObject GetZObjectField( ZString field, ZObject defaultValue )
		{
			ZObject result;
			bool success = GetZObjectField( field, out result );
			if(!success)
				return defaultValue;

			return result;
		}
		protected void SetZObjectField( ZString field, ZObject value )
		{
			// A disposed wrapper has a zero _obj and is refused, while a null value is sent as
			// zero.
			if(value!=null && value._obj == IntPtr.Zero)
				throw new ZException("{0}.SetZObjectField({1}, <invalid _obj>)", GetType(), field );

			IntPtr valuePtr = (value==null ? IntPtr.Zero : value._obj);
			ZResultCode result = NZObject_SetNZObjectField( _obj, field._obj, valuePtr );
			if(result!=ZResultCode.OK)
				throw new ZException(result, "{0}.SetZObjectField({1}, {2})", GetType(), field, value);
		}
		#endregion

		#region .... Time fields ....
		protected bool GetTimeField( ZString field, out uint  result )
		{
			bool success = 0 != NZObject_GetTimeField( _obj, field._obj, out result );
			return success;
		}
		protected uint GetTimeField( ZString field )
		{
			uint result = 0;
			bool success = GetTimeField( field, out result );
			if(!success)
				throw new ZException("{0}.GetTimeField({1}) not found", GetType(), field);

			return result;
		}
		protected uint GetTimeField( ZString field, uint defaultValue )
		{
			uint result;
			bool success = GetTimeField( field, out result );
			if(!success)
				return defaultValue;

			return result;
		}
		protected void SetTimeField( ZString field, uint value )
		{
			ZResultCode result = NZObject_SetTimeField( _obj, field._obj, value );
			if(result!=ZResultCode.OK)
				throw new ZException(result, "{0}.SetTimeField({1}, {2})", GetType(), field, value);
		}

		/// <summary>
		/// On failure the out value is DateTime.MinValue, and the bool tells the caller to ignore
		/// it.
		/// </summary>
		protected bool GetDateTimeField( ZString field, out System.DateTime  result )
		{
			uint resultUint;
			byte success = NZObject_GetTimeField( _obj, field._obj, out resultUint );
			if(success != 0)
				result = ZAP.Core.ZTime.Managed(resultUint);
			else
				result = System.DateTime.MinValue;
			return (success != 0);
		}
		protected System.DateTime GetDateTimeField( ZString field )
		{
			System.DateTime result;
			bool success = GetDateTimeField( field, out result );
			if(!success)
				throw new ZException("{0}.GetDateTimeField({1}) not found", GetType(), field);

			return result;
		}
		protected System.DateTime GetDateTimeField( ZString field, System.DateTime defaultValue )
		{
			System.DateTime result;
			bool success = GetDateTimeField( field, out result );
			if(!success)
				return defaultValue;

			return result;
		}
		protected void SetDateTimeField( ZString field, System.DateTime value )
		{
			// The DateTime is converted to the native uint form before the call.
			ZResultCode result = NZObject_SetTimeField( _obj, field._obj, ZAP.Core.ZTime.Unix(value) );
			if(result!=ZResultCode.OK)
				throw new ZException(result, "{0}.SetDateTimeField({1}, {2})", GetType(), field, value);
		}
		#endregion
		
		#region .... utils ....
		//-----------------------------------------
		public virtual string ToParamString()
		{
			// Virtual so subclasses can show more than the pointer inside ToString's brackets.
			return string.Format("0x{0:X}",_obj);
		}
		public virtual string ToString(string format, System.IFormatProvider provider)
		{	
			System.Type classType = GetType();
			// Keeps only the last dotted segment: a type named ZAP.Core.ZString gives "ZString",
			// so format "X" returns "<ZString/>" and any other format returns "ZString[" plus
			// ToParamString() plus "]".
			string[] subclassNames = classType.FullName.Split(new char[] {'.'});
			string concreteName = subclassNames[subclassNames.Length-1];
			if(format!=null && format.Equals("X"))
				return "<" + concreteName + "/>";
			return string.Format("{0}[{1}]", concreteName, ToParamString());
		}

//		utiliy
		internal void Ref()
		{
			// Adds one native reference, which a later Dispose releases through NZObject_Deref.
			NZObject_Ref( _obj );
		}
		//-----------------------------------------
		#endregion
		
		#region .... IDisposable ....
		//-----------------------------------------
		public virtual void Dispose()
		{
			// Locking plus the zero check means only the first Dispose dereferences; later calls
			// find _obj zero and do nothing.
			lock(this) {
				if(_obj != IntPtr.Zero)
				{
					try
					{
						// dead becomes true only when native code reports the object destroyed by
						// this release.
						dead = (NZObject_Deref( _obj )!=0);
						_obj = IntPtr.Zero;
						// The reference is already released, so the finalizer must not run Dispose
						// again.
						GC.SuppressFinalize(this);
					}
					catch(Exception ex)
					{
						throw ex;
					}
				}
			}
		}

		public override bool Equals(object other)
		{
			// Equal when both wrap the same nonzero pointer, or when the other's pointer is zero
			// and both default hash codes match, as for one instance compared with itself after
			// disposal.
			return (
				(other is ZObject) &&
				((_obj != IntPtr.Zero && _obj == ((ZObject)other)._obj) ||
				(((ZObject)other)._obj == IntPtr.Zero && GetHashCode() == other.GetHashCode()))
			);
		}
		/// <summary>
		/// Uses the default reference-based hash, not a value derived from _obj.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
		/// <summary>
		/// Calls to Dump are omitted wherever DEBUG is not defined.
		/// </summary>
		[System.Diagnostics.ConditionalAttribute("DEBUG")]
		public virtual void Dump()
		{
		}

		/// <summary>
		/// Releases the native reference for wrappers that were never disposed explicitly.
		/// </summary>
		~ZObject()
		{
			Dispose();
		}
		public static bool operator== ( ZObject obj1, ZObject obj2 )
		{
			// object.Equals with null avoids calling this operator recursively; two nulls compare
			// equal, and null never equals a non-null wrapper.
			return Equals(obj1,null)?Equals(obj2,null):obj1.Equals(obj2);
		}
		public static bool operator!= ( ZObject obj1, ZObject obj2 )
		{
			return !(obj1==obj2);
		}
		//-----------------------------------------
		#endregion

    }
}
