/*
 * Managed wrapper around a native video object received as a handle, letting callers place it and
 * switch it on or off. Each setter changes its field and calls native code only while a handle is
 * present.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Graphics
{
	public class ZVideo : ZResource
	{
		///////////////////////////////////////////////////////////////////////
		// native interface
		//
		[DllImport("__Internal", EntryPoint="NZVideo_SetBounds", CharSet=CharSet.Ansi)]
		private static extern void NZVideo_SetBounds(
			IntPtr nzVid,
			int x, int y,
			int w, int h
			);

		[DllImport("__Internal", EntryPoint="NZVideo_SetEnable", CharSet=CharSet.Ansi)]
		private static extern void NZVideo_SetEnable(
			IntPtr nzVid,
			int enable
			);

	
		///////////////////////////////////////////////////////////////////////
		// data
		//
		private ZRectangle bounds;
		/// <summary>
		/// Starts false and only changes through the Enabled setter.
		/// </summary>
		private bool enabled;

		/// <summary>
		/// Constructor lookup by ZObject's binding flags and IntPtr signature, exposed for creating
		/// ZVideo instances by reflection.
		/// </summary>
		public static readonly ConstructorInfo CtorInfo = typeof(ZVideo).GetConstructor(ZObject.flagsInternal, null, ZObject.signatureIntPtr, null);
		public ZVideo(IntPtr nativeObj) : base(nativeObj)
		{
		}

		
		///////////////////////////////////////////////////////////////////////
		// properties
		//
		public ZRectangle Bounds
		{
			get { return bounds; }
			set
			{
				// Without a handle the new value is dropped and the getter keeps returning the old
				// bounds.
				if (_obj != IntPtr.Zero)
				{
					bounds = value;
					NZVideo_SetBounds(_obj,
						bounds.X,
						bounds.Y,
						bounds.Width,
						bounds.Height);
				}
			}
		}

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				// As with Bounds, a value set before a handle exists is discarded, not stored.
				if (_obj != IntPtr.Zero)
				{
					enabled = value;
					NZVideo_SetEnable(_obj, value? 1 : 0);
				}
			}
		}
	}
}
