/*
 * Wraps a web response and turns its body into a ZCL the first time the ZCL property is read, then
 * reuses that parse. It also exposes the raw headers, the body stream and the content length, and
 * classifies exceptions.
 */
using System;
using System.Net;
using System.IO;
using System.Text;

namespace ObbeNia
{
	/// <summary>
	/// A response from the ZDMS.
	/// </summary>
	public class ZResponse
	{
		private static readonly string kResponseHeaderContentLength="Content-Length";
		
		private WebResponse _response;
		private ZCL _zcl;

		/// <remarks>Construction.</remarks>
		public ZResponse(WebResponse response)
		{
			_response=response;
		}

		/// <value>The ZCL.</value>
		public ZCL ZCL
		{
			get 
			{
				// Parsing reads the body once, and later reads return the cached object.
				if (_zcl==null) _zcl=CreateZCLFromResponse();
				return _zcl; 
			}
		}
		
		public static bool IsValidExceptionFromServer(Exception e)
		{
			// Only an exact WebException counts, not its subclasses; then any message containing
			// "304" returns true.
			if (e.GetType() != typeof(System.Net.WebException)) return false;
			
			if (e.Message==null) return false;

			int index=e.Message.IndexOf("304");
			
			if (index<0) return false;

			return true;
		}
		
		private ZCL CreateZCLFromResponse()
		{
			string content=ReadResponseStream();
			return new ZCL(content);
		}
		
		private string ReadResponseStream()
		{
			StringBuilder sb=new StringBuilder();
			
			TextReader reader=null;
			
			Stream stream=_response.GetResponseStream();
			if (stream==null) return null;
			
			try
			{
				reader=new StreamReader(stream);
				while(true)
				{
					// Lines are appended without their line breaks, so the content is the body
					// with its newlines removed.
					string line=reader.ReadLine();
					if (line == null) break;
					
					sb.Append(line);
				}
			}
            catch (Exception) 
            {
                // A read failure yields null content rather than an exception.
                sb=null;
            }
            finally 
            {
                reader.Close();
                reader = null;
            }	
            
            if (sb==null) return null;
            return sb.ToString();
		}
		
		/// <returns>Returns the body of the response.</returns>
		public Stream GetResponseStream()
		{
			if (_response==null) return null;
			return _response.GetResponseStream();
		}
		
		/// <value>Gets the headers for the response.</value>
		public WebHeaderCollection Headers
		{
			get
			{
				if (_response==null) return null;
				return _response.Headers;
			}
		}
		
		/// <returns>Returns the content length, -1 if not available.</returns>
		public int GetContentLength()
		{
			try
			{
				string val=Headers[kResponseHeaderContentLength];
				return int.Parse(val);
			} 
			catch
			{
				// A missing header, a non-numeric value or no underlying response all end here as
				// -1.
				return -1;
			}
		}
	}
}
