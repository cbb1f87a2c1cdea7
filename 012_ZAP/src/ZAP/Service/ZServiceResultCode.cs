namespace ZAP.Service {
	/// <summary>
	/// All positive fields are specific to this facility. All
	/// negative fields are inherited from other facilities.
	/// </summary>
	public enum ZServiceResultCode {
		/// <summary>
		/// Members are not in value order; each error is BASE minus an offset, for example
		/// UNKNOWNSTREAM is -3013.
		/// </summary>
		UNKNOWNSTREAM = BASE-13,
		SERVICEERROR = BASE-4,
		UPGRADEREBOOTPENDING = BASE-2,
		BADSOFTWAREVERSION = BASE-6,
		INVALIDACCOUNTPERMISSIONS = BASE-17,

		OK = 0,
		/// <summary>
		/// Codes of this facility lie between BASE (-3000) and LAST (-3999).
		/// </summary>
		LAST = -3999,
		BASE = -3000,
		PARTNERLOGINFAILED		= BASE-12,
		SERVICENOTREACHABLE		= BASE-7,
		CRYPTOFAILURE			= BASE-3,
		FORMATERROR             = BASE-10,
		INVALIDLOGIN            = BASE-11,
		MISSINGAUDIOSTREAM      = BASE-15,
		/// <summary>
		/// The gap in BASE- 9 changes nothing; the value is -3009.
		/// </summary>
		BADZCL                  = BASE- 9,
		/// <summary>
		/// Holds offset 14, that is -3014.
		/// </summary>
		REUSE_THIS_ERROR        = BASE-14,
		SERVICEDISABLED         = BASE-8,
		LOGINSESSIONEXISTS		= BASE-16,
	};
}
