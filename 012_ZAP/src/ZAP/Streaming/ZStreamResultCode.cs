namespace ZAP.Streaming {
	/// <summary>
	/// All positive fields are specific to this facility. All
	/// negative fields are inherited from other facilities.
	/// </summary>
	public enum ZStreamResultCode {
		/// <summary>
		/// Members are not in value order; SERVICEFAILED is -4012.
		/// </summary>
		SERVICEFAILED = BASE-12, // failed in a service
		PROTOCOLERROR = BASE-13,
		CANCELLED = BASE-14,  // cancelled by user or system
		CONNECTFAILED = BASE-2, // couldn't connect
		NOTREACHABLE = BASE-11, // network not reachable
		TIMEOUT = BASE-6, // timeout
		UNAUTHORIZED = BASE-5, // not authorized
		UNSUPPORTED = BASE-4, // unsupported reference type
		HOSTNOTFOUND = BASE-1,
		SERVERERROR = BASE-3, // Server error
		FORMATERROR = BASE-7, // service returned page in an unknown format
		/// <summary>
		/// Codes of this facility lie between BASE (-4000) and LAST (-4999).
		/// </summary>
		BASE = -4000,
		SERVICEERROR = BASE-9, // something went wrong
		CONNECTIONLOST = BASE-8, //someone dropped the link
		SIGNALLOST = BASE-10,
		OK = 0,
		LAST = -4999,
	};
}
