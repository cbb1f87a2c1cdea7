using System;

namespace ObbeNia
{
	/// <summary>
	/// The access to the ZDMS web services: the base URL every request URL is joined to.
	/// </summary>
	public class ZAccess
	{
		public ZAccess (string baseURL)
		{
			BaseURL = baseURL;
		}

		public string BaseURL { get; set; }
	}
}
