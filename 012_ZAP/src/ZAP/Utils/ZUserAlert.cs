/*
 * Managed wrapper over a native user alert: each property queries the native object through an
 * internal P/Invoke call and maps a non-OK result code to false or null. The static PostAlert
 * sends a new alert built from a ZString.
 */
using System;
using ZAP.Core;

namespace ZAP.Utils
{
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// API class for NZZUserAlert 
	/// </summary>
	public class ZUserAlert : ZResponseEvent
	{
		#region PInvoke
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		static extern ZResultCode
		NZUserAlert_GetName ( IntPtr node, ref IntPtr name );

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		static extern ZResultCode
		NZUserAlert_GetText ( IntPtr node, ref IntPtr name );
		
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		static extern ZResultCode
		NZUserAlert_GetTitle ( IntPtr node, ref IntPtr name );
		
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		static extern ZResultCode NZUserAlert_GetModal ( IntPtr node, ref int val );
		
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		static extern ZResultCode NZUserAlert_PostAlert( IntPtr nzStr, int modal );
		#endregion

		public ZUserAlert (IntPtr nativeObj) : base (nativeObj)
		{}
	
	
		/// <summary>
		/// A non-zero native value means modal, and a failed query reads as not modal.
		/// </summary>
		public bool Modal
		{
			get
			{
				int val = 0;
				ZResultCode rc = NZUserAlert_GetModal(_obj, ref val);
				if (rc != ZResultCode.OK)
						return false;
				else
					return val == 0 ? false : true;
			}
		}
	
		/// <summary>
		/// The returned pointer is wrapped through ZObject.Inflate and cast to ZString; the result
		/// is null when the native call fails.
		/// </summary>
		public ZString Name
		{
			get
			{
				IntPtr strPtr = IntPtr.Zero;
				ZResultCode rc = NZUserAlert_GetName (_obj, ref strPtr);
				if (rc != ZResultCode.OK)
					return null;
				else
					return (ZString) ZObject.Inflate(strPtr);
			}
		}
		
		public ZString Text
		{
			get
			{
				IntPtr strPtr = IntPtr.Zero;
				ZResultCode rc = NZUserAlert_GetText (_obj, ref strPtr);
				if (rc != ZResultCode.OK)
					return null;
				else
					return (ZString) ZObject.Inflate(strPtr);
			}
		}
		
		public ZString Title
		{
			get
			{
				IntPtr strPtr = IntPtr.Zero;
				ZResultCode rc = NZUserAlert_GetTitle (_obj, ref strPtr);
				if (rc != ZResultCode.OK)
					return null;
				else
					return (ZString) ZObject.Inflate(strPtr);
			}
		}
		
		/// <summary>
		/// Confirming completes the response event through the base class's Complete.
		/// </summary>
		public void Confirm()
		{
			Complete();
		}
		
		/// <summary>
		/// modal is passed as 1 or 0, and the native result code is not checked.
		/// </summary>
		public static void PostAlert( ZString text, bool modal )
		{
			NZUserAlert_PostAlert( text._obj, modal?1:0 );
		}
	}
}
