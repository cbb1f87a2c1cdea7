/*
 * Turns a URI into a media object: FromUri hands the ZString's native handle to the native lookup
 * and inflates the returned pointer into a managed ZMediaObject.
 */
using System;
using System.Runtime.InteropServices;

using ZAP;
using ZAP.Core;
using ZAP.MediaUtils;

namespace ZAP.FileMediaImpl {
	public class ZFileMediaObject {
		[DllImport("__Internal", CharSet=CharSet.Ansi)]		
		static extern IntPtr NZFileMediaObject_FromUri(IntPtr uri);

		public ZFileMediaObject() {}
	
		static public ZMediaObject FromMediaLibrary(ZString uri) {
			throw new ZException("NOT IMPLEMENTED");
		}

		static public ZMediaObject FromUri(ZString uri) {
			return (ZMediaObject)ZObject.Inflate(NZFileMediaObject_FromUri(uri._obj));
		}
	}
}
