namespace ZAP.Network
{
	/// <summary>
	/// All positive fields are specific to this facility. All
	/// negative fields are inherited from other facilities.
	/// </summary>
	public enum ZNetworkResultCode {
		OK = 	0,
		/// <summary>
		/// These low codes sit at -2500 minus a small offset, for example COULDNT_CONNECT is -2507.
		/// </summary>
		GOT_NOTHING = -2552,
		COULDNT_CONNECT = -2507,
		OPERATION_TIMEDOUT = -2528,
		SSL_CONNECT_ERROR = -2535,
		COULDNT_RESOLVE_HOST = -2506,
		/// <summary>
		/// HTTPERROR is BASE - 5, that is -2005.
		/// </summary>
		HTTPERROR		     =  BASE-5,
		SOCKETERROR          = BASE-6,
		NOINTERNET		     =  BASE-2,
		NONETWORK		     =  BASE-1,

		/// <summary>
		/// Codes of this facility lie between BASE (-2000) and LAST (-2999); CURL_BASE divides them
		/// at -2500.
		/// </summary>
		LAST		= -2999,
		BASE		= -2000,
		CURL_BASE	= -2500,
		/// <summary>
		/// UNSUPPORTED_PROTOCOL is -2501.
		/// </summary>
		UNSUPPORTED_PROTOCOL = CURL_BASE-1,
	}
}
