/*
 * Exception for rating manager failures, built from a message alone or with a ZResultCode, both
 * forwarded to ZException.
 */
using ZAP.Core;

namespace ZAP.Ratings
{
	public class ZRatingManagerException : ZException
	{
		public ZRatingManagerException(string errorMessage) : base(errorMessage)
		{
		}

		public ZRatingManagerException(ZResultCode err, string errorMessage)
			: base(err, errorMessage)
		{
		}
	}
}
