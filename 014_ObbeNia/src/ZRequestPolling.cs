/*
 * Polling request whose URL is the access base URL joined with Updates/Polling.aspx; the polling
 * interval header name is exposed publicly.
 */
namespace ObbeNia
{
	/// <summary>
	/// A request to the polling service.
	/// </summary>
	public sealed class ZRequestPolling : ZRequestWebService
	{
		private const string kPollingRelativeWebServiceURL	= "Updates/Polling.aspx";
		public static readonly string kPollingIntervalHeaderName	= "X-EVRETIX-PollingInterval";
		
		/// <remarks>Construction.</remarks>
		public ZRequestPolling (ZUserAgent userAgent,ZDeviceInfo deviceInfo,ZAccess access) 
			: base (userAgent,deviceInfo,access,kPollingRelativeWebServiceURL)
		{
		}
	}
}
