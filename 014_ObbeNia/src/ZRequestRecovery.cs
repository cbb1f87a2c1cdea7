namespace ObbeNia
{
	/// <summary>
	/// A request to the recovery web service.
	/// </summary>
	public sealed class ZRequestRecovery : ZRequestWebService
	{
		/// <summary>
		/// Same base URL and device info as polling. Only the relative path differs.
		/// </summary>
		private const string kRecoveryRelativeWebServiceURL="Updates/Recovery.aspx";
		
		/// <remarks>Construction.</remarks>
		public ZRequestRecovery (ZUserAgent userAgent,ZDeviceInfo deviceInfo,ZAccess access) 
			: base (userAgent,deviceInfo,access,kRecoveryRelativeWebServiceURL)
		{
		}
	}
}
