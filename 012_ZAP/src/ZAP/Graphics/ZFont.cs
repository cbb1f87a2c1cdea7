using System;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Graphics
{
	public class ZFont
	{
		///////////////////////////////////////////////////////////////////////
		//
		// native interface
		//
		[DllImport("__Internal", EntryPoint="NZFont_LoadFonts", CharSet=CharSet.Ansi)]
		private static extern ZResultCode NZFont_LoadFonts(
			IntPtr uri
			);

		///////////////////////////////////////////////////////////////////////
		//
		// public interface
		//
		public ZFont()
		{
		}

		/// <summary>
		/// loads font resources from file or a directory and 
		/// register with namespace 'font-family'
		/// </summary>
		/// <param name="uri">file://xxx/font.dat or file://xxx/</param>
		/// <returns>true if succesful, false otherwize</returns>
		public static bool LoadFonts(ZString uri)
		{
			// Any code other than OK is reported as false; the reason is not kept.
			ZResultCode result = NZFont_LoadFonts(uri._obj);
			return (result == ZResultCode.OK);
		}
	}

}
