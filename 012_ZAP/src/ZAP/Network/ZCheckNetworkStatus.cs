/*
 * Network check outcomes; Untested is zero, so default values read Untested.
 */
namespace ZAP.Network
{
	public enum ZCheckNetworkStatus
	{
		Unknown = 4,
		Success = 1,
		AuthFailed = 2,
		BadPortal = 3,
		Untested = 0
	};
}
