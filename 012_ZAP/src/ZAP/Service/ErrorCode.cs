/*
 * Service error codes as 32-bit unsigned values, grouped in blocks. Each block starts with a Base…
 * member whose low byte is 00, and its codes count up from 01 in that low byte. The next byte
 * selects the block, so AuthFailedError 0xBEAD0304 masked with 0xFFFFFF00 gives 0xBEAD0300, which
 * is BaseAuthenticationError. NoError and LastError sit outside the blocks.
 */
namespace ZAP.Service {
	/// <summary>
	/// The uint base type lets codes above 0x7FFFFFFF be declared. Casting such a code to int
	/// overflows: it throws in a checked context and turns negative otherwise.
	/// </summary>
	public enum ErrorCode : uint {
		/// <summary>
		/// Zero, so an unassigned ErrorCode field or default(ErrorCode) reads as NoError.
		/// </summary>
		NoError							= 0,
		/// <summary>
		/// Block for uncategorised codes; its only member is UnspecifiedError, 0xBEAD0001.
		/// </summary>
		BaseError						= 0xBEAD0000,
		UnspecifiedError				= 0xBEAD0001,

		/// <summary>
		/// General block with low bytes 01 through 17 hex. StateUpdateRequiredInterrupt and
		/// SoftwareRequiredInterrupt share this range with the errors.
		/// </summary>
		BaseGeneralError				= 0xBEAD0100,
		UnknownDeviceError				= 0xBEAD0101,
		InvalidDeviceError				= 0xBEAD0102,
		MissingDeviceError				= 0xBEAD0103,
		ServiceNotFoundError			= 0xBEAD0104,
		StateUpdateRequiredInterrupt	= 0xBEAD0105,
		StateUpdateRequiredError		= 0xBEAD0106,
		SecureAccessRequiredError		= 0xBEAD0107,
		InvalidStateError				= 0xBEAD0108,
		DeviceLockTimeoutError			= 0xBEAD0109,
		NoContextDefinedError			= 0xBEAD010A,
		MissingParameterError			= 0xBEAD010B,
		SoftwareRequiredInterrupt		= 0xBEAD010C,
		BulletinNotFoundError			= 0xBEAD010D,
		MissingSoftwareUpdate			= 0xBEAD010E,
		ServiceUnavailableError         = 0xBEAD010F,
		FileNotFoundError				= 0xBEAD0110,
		MaxContentDownloadsExceededError     = 0xBEAD0111,
		UpgradeRequiredError            = 0xBEAD0112,
		ContentAuthTokenExpiredError    = 0xBEAD0113,
		ContentAuthTokenInvalidError    = 0xBEAD0114,
		ProviderRequiredError           = 0xBEAD0115,
		MethodUnavailableError			= 0xBEAD0116,
		ZsiSchemaValidationError        = 0xBEAD0117,

		/// <summary>
		/// Config block 0xBEAD02xx, which also holds the application and topology codes, low bytes
		/// 01 through 0A.
		/// </summary>
		BaseConfigError                 = 0xBEAD0200,
		ConfigFileNotFoundError         = 0xBEAD0201,
		ConfigFileLoadError             = 0xBEAD0202,
		ConfigRequiredValueNotFoundError = 0xBEAD0203,
		ConfigValueTypeError            = 0xBEAD0204,
		ConfigFileFormatError           = 0xBEAD0205,
		ApplicationDisabledError        = 0xBEAD0206,
		ApplicationInvocationError      = 0xBEAD0207,
		ApplicationMissingError         = 0xBEAD0208,
		TopologyNoServiceError          = 0xBEAD0209,
		TopologyServerNotFound          = 0xBEAD020A,

		/// <summary>
		/// Authentication block 0xBEAD03xx; it uses low byte 01 and then 03 through 14 hex.
		/// </summary>
		BaseAuthenticationError         = 0xBEAD0300,
		AuthRequiredError               = 0xBEAD0301,
		AuthValidationError             = 0xBEAD0303,
		AuthFailedError                 = 0xBEAD0304,
		AuthExpiredError                = 0xBEAD0305,
		InvalidAuthResponseError        = 0xBEAD0306,
		MissingChallengeKeyError        = 0xBEAD0307,
		InvalidNonceError               = 0xBEAD0308,
		AuthInvalidSequenceError        = 0xBEAD0309,
		AuthBadSessionError             = 0xBEAD030A,
		PasswordExpiredError            = 0xBEAD030B,
		PasswordSessionError            = 0xBEAD030C,
		PasswordChallengeResponseError  = 0xBEAD030D,
		PasswordChangeError             = 0xBEAD030E,
		DeviceTypeRequiresCryptoError   = 0xBEAD030F,
		BadCryptoSecretError            = 0xBEAD0310,
		BadCryptoMemoryKeyIndexError    = 0xBEAD0311,
		InvalidClientCertificateError	= 0xBEAD0312,
		InsufficientAuthLevelError		= 0xBEAD0313,
		DeviceTypeUnknownError			= 0xBEAD0314,

		/// <summary>
		/// Registration block 0xBEAD04xx, including the routing ticket codes, low bytes 01 through
		/// 09.
		/// </summary>
		BaseRegistrationError           = 0xBEAD0400,
		RoutingTicketExpiredError       = 0xBEAD0401,
		RoutingTicketBadFormatError     = 0xBEAD0402,
		RoutingTicketBadDeviceError     = 0xBEAD0403,
		RegFailedError                  = 0xBEAD0404,
		RegRecordCreationFailedError    = 0xBEAD0405,
		RoutingTicketBadPackError       = 0xBEAD0406,
		RoutingTicketDeviceMismatchError = 0xBEAD0407,
		InvalidReceiptError             = 0xBEAD0408,
		RegDisabledError				= 0xBEAD0409,

		/// <summary>
		/// Block 0xBEAD05xx, low bytes 01 through 04; RegistrationRequiredError sits here rather
		/// than in the registration block.
		/// </summary>
		BaseGrsError                    = 0xBEAD0500,
		GrsLookupFailedError            = 0xBEAD0501,
		GrsRecordCreationFailedError    = 0xBEAD0502,
		RegistrationRequiredError       = 0xBEAD0503,
		GrsUnknownPackError             = 0xBEAD0504,

		/// <summary>
		/// Cookie and token-list signature block 0xBEAD06xx, low bytes 01 through 04.
		/// </summary>
		BaseCookieError                 = 0xBEAD0600,
		MissingCookieSignatureError     = 0xBEAD0601,
		InvalidCookieSignatureError     = 0xBEAD0602,
		MissingTokenListSignatureError  = 0xBEAD0603,
		InvalidTokenListSignatureError  = 0xBEAD0604,

		/// <summary>
		/// Encryption key block 0xBEAD07xx with three codes.
		/// </summary>
		BaseEncryptionError             = 0xBEAD0700,
		InvalidEncryptionKeyError       = 0xBEAD0701,
		MissingDecryptionKeyError       = 0xBEAD0702,
		EncryptionKeyValidationError    = 0xBEAD0703,

		/// <summary>
		/// String utility block 0xBEAD08xx, holding a single code.
		/// </summary>
		BaseStringUtilError             = 0xBEAD0800,
		UnexpectedSplitSegmentCountError = 0xBEAD0801,

		/// <summary>
		/// Expiring hash table block 0xBEAD09xx, holding a single code.
		/// </summary>
		BaseExpiringHashTableError      = 0xBEAD0900,
		InvalidTableEntryError          = 0xBEAD0901,

		/// <summary>
		/// Store block 0xBEAD0Axx, low bytes 01 through 08, covering device and service mismatches
		/// and read/write failures.
		/// </summary>
		BaseStoreError                  = 0xBEAD0A00,
		InvalidDeviceIDError            = 0xBEAD0A01,
		StoreObjectUnuseableError       = 0xBEAD0A02,
		DeviceMismatchError             = 0xBEAD0A03,
		StoreWriteError                 = 0xBEAD0A04,
		StoreReadError                  = 0xBEAD0A05,
		DeviceTemporarilyUnavailableError   = 0xBEAD0A06,
		ServiceMismatchError            = 0xBEAD0A07,
		DeviceDisabledError             = 0xBEAD0A08,

		/// <summary>
		/// Process utility block 0xBEAD0Bxx, holding a single code.
		/// </summary>
		BaseProcessUtilsError           = 0xBEAD0B00,
		ProcessExecError                = 0xBEAD0B01,

		/// <summary>
		/// Block 0xBEAD0Cxx, low bytes 01 through 03.
		/// </summary>
		BaseGpgError                    = 0xBEAD0C00,
		GpgUnknownError                 = 0xBEAD0C01,
		GpgKeyNotFoundError             = 0xBEAD0C02,
		GpgDuplicateKeyError            = 0xBEAD0C03,

		/// <summary>
		/// Radio and channel lineup block 0xBEAD0Dxx, low bytes 01 through 0F.
		/// </summary>
		BaseRadioError                  = 0xBEAD0D00,
		RadioStreamNotFoundError    	= 0xBEAD0D01,
		ChannelLineupNotFoundError      = 0xBEAD0D02,
		RadioStreamClosedError          = 0xBEAD0D03,
		RadioStreamExpiredError     	= 0xBEAD0D04,
		UnknownRadioServiceError	    = 0xBEAD0D05,
		RadioServiceNotFoundError   	= 0xBEAD0D06,
		RadioStreamAccessError      	= 0xBEAD0D07,
		RadioServiceDisabledError		= 0xBEAD0D08,
		RadioAuthenticationFailure		= 0xBEAD0D09,
		RadioPartnerServiceFailure	    = 0xBEAD0D0A,
		RadioLoginRequired		        = 0xBEAD0D0B,
		ChannelLineupOutOfDate          = 0xBEAD0D0C,
		RadioAuthFailed		            = 0xBEAD0D0D,
		RadioPremiumContent             = 0xBEAD0D0E,
		FreeTrialAlreadyEnded           = 0xBEAD0D0F,

		/// <summary>
		/// Partner account block 0xBEAD0Exx, low bytes 01 through 0A.
		/// </summary>
		BasePartnerError                = 0xBEAD0E00,
		PartnerServiceError             = 0xBEAD0E01,
		PartnerAccountNotFoundError     = 0xBEAD0E02,
		PartnerAccountExpiredError      = 0xBEAD0E03,
		PartnerAccountInactiveError     = 0xBEAD0E04,
		PartnerAccountClosedError       = 0xBEAD0E05,
		PartnerMaxLoginsExceededError   = 0xBEAD0E06,
		PartnerSessionExpiredError      = 0xBEAD0E07,
		PartnerAuthenticationError      = 0xBEAD0E08,
		PartnerIgnoredError             = 0xBEAD0E09,
		PartnerMaxDevicesError          = 0xBEAD0E0A,

		/// <summary>
		/// Health monitor block 0xBEAD0Fxx, holding a single code.
		/// </summary>
		BaseHealthMonitorError          = 0xBEAD0F00,
		HealthMonitorGeneralError       = 0xBEAD0F01,

		/// <summary>
		/// Services block starting at 0xBEAD1100, the next declared block after 0xBEAD0F00, with
		/// low bytes 01 through 14 hex.
		/// </summary>
		BaseServicesError				= 0xBEAD1100,
		ServicesLoginRequired			= 0xBEAD1101,
		InvalidXmlFieldError            = 0xBEAD1102,
		ApplicationFailedLogin          = 0xBEAD1103,
		GlobalServiceFailedLogin        = 0xBEAD1104,
		DrmBlobRequiredError            = 0xBEAD1105,
		ExternalAuthorizationRequired	= 0xBEAD1106,
		LoginSessionExists				= 0xBEAD1107,
		UnknownServicesError			= 0xBEAD1108,
		InvalidParameterError           = 0xBEAD1109,
		LoginSessionExpired				= 0xBEAD110A,
		InvalidAccountPermissions		= 0xBEAD110B,
		ServicesUserNotFound			= 0xBEAD110C,
		ServiceResponseUnexpected       = 0xBEAD110D,
		ServiceResponseFailed           = 0xBEAD110E,
		DeviceTrialUnavailable			= 0xBEAD110F,
		UserTrialUnavailable			= 0xBEAD1110,
		ApplicationTrialUnavailable		= 0xBEAD1111,
		AccountLevelDowngraded			= 0xBEAD1112,
		TrialUpgradeFailed				= 0xBEAD1113,
		RequestedVersionNotSupported    = 0xBEAD1114,

		/// <summary>
		/// XML block 0xBEAD12xx, holding a single schema validation code.
		/// </summary>
		BaseXmlError                    = 0xBEAD1200,
		XmlSchemaValidationFailed       = 0xBEAD1201,

		/// <summary>
		/// Login block 0xBEAD13xx, low bytes 01 through 06.
		/// </summary>
		BaseLoginError                  = 0xBEAD1300,
		UnspecifiedLoginError           = 0xBEAD1301,
		LoginMissingSignatureError      = 0xBEAD1302,
		LoginInvalidSignatureError      = 0xBEAD1303,
		LoginMissingUser                = 0xBEAD1304,
		LoginIncorrectPasswordError     = 0xBEAD1305,
		TooManyLoginFailures            = 0xBEAD1306,

		/// <summary>
		/// 0xFFFFFFFF is the largest uint, so LastError compares greater than every other member.
		/// </summary>
		LastError                       = 0xFFFFFFFF
	};
}
