using System;
using System.Net;
using System.Collections;

namespace ObbeNia
{
	/// <summary>
	/// An HTTP request to a web service.
	/// </summary>
	/// <remarks>
	/// <para>This class is a wrapper around a HTTPWebRequest.</para>
	/// </remarks>
	public class ZRequest
	{
		private static readonly string kAuthenticationType="Digest";
		private static readonly string kUserName="USERNAME_PLACEHOLDER";
		private static readonly string kPassword="PASSWORD_PLACEHOLDER";

		private HttpWebRequest _httpRequest;
		private ZResponse _zresponse;
		private string _uriString;
		
		private ZRequest() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ObbeNia.ZRequest"/> class.
		/// </summary>
		/// <param name="userAgent">The user agent to use in the HTTP request.</param>
		/// <param name="deviceInfo">Device info.</param>
		/// <param name="absoluteWebServiceURL">Absolute Web service URL.</param>
		public ZRequest(ZUserAgent userAgent,ZDeviceInfo deviceInfo,string absoluteWebServiceURL) : this(userAgent,deviceInfo,absoluteWebServiceURL,null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObbeNia.ZRequest"/> class.
		/// </summary>
        /// <param name="userAgent">The user agent to use in the HTTP request.</param>
        /// <param name="deviceInfo">Device info.</param>
        /// <param name="absoluteWebServiceURL">Absolute Web service URL.</param>
		/// <param name="headersKeyedByName">The headers to send in the HTTP request, keyed by name.</param>
		public ZRequest(ZUserAgent userAgent,ZDeviceInfo deviceInfo,string absoluteWebServiceURL,Hashtable headersKeyedByName) : this()
		{
			InitURI(deviceInfo,absoluteWebServiceURL);
			InitHTTPRequest(userAgent,absoluteWebServiceURL,headersKeyedByName);
		}

		/// <summary>
		/// Initializes the URI to use.
		/// </summary>
		/// <param name="deviceInfo">The device info.</param>
		/// <param name="absoluteWebServiceURL">The absolute URL of the web service.</param>
		private void InitURI(ZDeviceInfo deviceInfo,string absoluteWebServiceURL)
		{
			// The device info is the single _zinfo parameter, already URL-encoded by
			// ZDeviceInfo.ToString.
			_uriString=absoluteWebServiceURL + "?_zinfo=" + deviceInfo.ToString();
		}
		
		/// <summary>
		/// Initializes the HTTP request.
		/// </summary>
		/// <param name="userAgent">The user agent to use.</param>
		/// <param name="absoluteWebServiceURL">The URI of the web service.</param>
		/// <param name="headersKeyedByName">The extra headers to send.</param>
		private void InitHTTPRequest(ZUserAgent userAgent,string absoluteWebServiceURL,Hashtable headersKeyedByName)
		{
			// The request goes to the URI that carries _zinfo, but the credentials below are
			// registered for the bare service URL. CredentialCache matches by URI prefix, so they
			// still apply.
			Uri uri=new Uri(_uriString);
			
			_httpRequest=WebRequest.Create(uri) as HttpWebRequest;
			_httpRequest.AllowAutoRedirect=true;
			
			// After the first successful challenge, later requests to the same URI send the
			// Authorization header without waiting for another challenge.
			_httpRequest.PreAuthenticate=true;
			// Authenticated connections may be reused for later requests instead of being
			// reopened.
			_httpRequest.UnsafeAuthenticatedConnectionSharing=true;
			
			CredentialCache creds=new CredentialCache();
			creds.Add(new Uri(absoluteWebServiceURL),kAuthenticationType,new NetworkCredential(kUserName,kPassword));
			_httpRequest.Credentials=creds;

			_httpRequest.UserAgent=userAgent.ToString();
			
			// A null table sends no extra headers. Entries whose value is not a string are
			// skipped.
			if (headersKeyedByName != null)
			{
				foreach(string headerName in headersKeyedByName.Keys)
				{
					string headerValue=headersKeyedByName[headerName] as string;
					if (headerValue != null) _httpRequest.Headers.Add(headerName,headerValue);
				}				
			}
		}
		
		/// <value>Gets the URI of the request.</value>
		public string URI 
		{
			get { return _uriString; }
		}
		
		/// <summary>
		/// Gets the response from the ZDMS.
		/// </summary>
		/// <returns>The response from the ZDMS.</returns>
		/// <remarks>
		/// <para>See <see cref="ObbeNia.ZResponse"/>.</para>
		/// </remarks>
		public ZResponse GetResponse()
		{
			// The response is fetched once and cached, so later calls return the same ZResponse.
			// HttpWebRequest.GetResponse throws WebException for error statuses, and that goes to
			// the caller.
			if (_zresponse==null)
			{
				WebResponse response=_httpRequest.GetResponse();
				if (response!=null) _zresponse=new ZResponse(response);
			}
			return _zresponse;
		}
	}
}
