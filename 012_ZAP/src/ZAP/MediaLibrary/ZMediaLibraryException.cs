/*
 * Exception for media library failures, passing a result code and message to ZException.
 */
using ZAP.Core;
using ZAP.MediaLibrary;

namespace ZAP.MediaLibrary
{
	public class ZMediaLibraryException : ZException
	{
		public ZMediaLibraryException(ZResultCode resultCode, string errorMessage) : base(resultCode, errorMessage)
		{
		}
	}
}
