/*
 * Adds a ServiceError property to the HTTP response wrapper. Each read asks native code for the
 * error code and does not cache it.
 */
using ZAP.Network;

using System;
using System.Runtime.InteropServices;

namespace ZAP.Service
{
	public class ZServiceResponse : ZHTTPResponse
	{
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		static extern ErrorCode NZServiceResponse_GetServiceError (
			IntPtr response);
		
		public ZServiceResponse (IntPtr nativeObj) : base (nativeObj)
		{
		}
		
		public ErrorCode ServiceError {
			get {
				return NZServiceResponse_GetServiceError (_obj);
			}
		}
	}
}
