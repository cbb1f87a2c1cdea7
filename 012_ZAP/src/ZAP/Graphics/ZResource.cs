using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.Graphics
{
	/// <summary>
	/// Base of everything a view can show (image, colour, text, screen, ...); wraps the native
	/// resource handed to NZView_SetResource.
	/// </summary>
	public class ZResource : ZObject
	{
		public enum ResourceType
		{
			IMAGE_RAW
		}

		protected ZResource()
		{
		}

		public ZResource(IntPtr nativeObj) : base(nativeObj)
		{
		}
	}
}
