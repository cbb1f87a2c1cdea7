using System;

namespace ObbeNia
{
	/// <summary>
	/// A request to the ZDMS.
	/// </summary>
	/// <remarks>
	/// <para>This class is a wrapper around a HTTPWebRequest.</para>
	/// </remarks>
	public class ZRequestWebService : ZRequest
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ObbeNia.ZRequestWebService"/> class.
		/// </summary>
        /// <param name="userAgent">The user agent to use in the URI.</param>
        /// <param name="deviceInfo">The device info to encode in the URI.</param>
        /// <param name="access">The access to the web service.</param>
        /// <param name="webServiceURL">The web service URL.</param>
		public ZRequestWebService(ZUserAgent userAgent,ZDeviceInfo deviceInfo,ZAccess access,string webServiceURL) 
			: base (userAgent,deviceInfo,CreateAbsoluteURL(access,webServiceURL),deviceInfo.HeadersKeyedByName)
		{
		}
		
		/// <summary>
		/// Creates the absolute URL from the access URL and the web service URL.
		/// </summary>
		/// <param name="access">The access URL.</param>
		/// <param name="webServiceURL">The Web service URL.  Usually this is something like "Updates/Polling.aspx".</param>
		/// <returns>The base URL and the Web service URL joined by a single slash.</returns>
		private static string CreateAbsoluteURL (ZAccess access,string webServiceURL)
		{
			if (access==null) throw new ArgumentNullException("access");
			if (access.BaseURL==null) throw new ArgumentNullException("access.BaseURL");
			
			// A base URL ending in / gets no extra slash. Example: "svc" and "svc/" both give
			// "svc/Updates/Polling.aspx".
			if (access.BaseURL.EndsWith("/")) return access.BaseURL + webServiceURL;
			return access.BaseURL + "/" + webServiceURL;
		}
	}
}
