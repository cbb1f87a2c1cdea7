/*
 * Wi-Fi disconnect causes, values 0–6, listed out of numeric order.
 */
namespace ZAP.Network {
	public enum ZWiFiDisconnectCause {
		Unknown = 0,
		BadPassword = 1,
		OutOfRange = 2,
		AccesspointError = 3,
		DHCPFailure = 4,
		SelfDisconnect = 6,
		BadProfile = 5
	}
}
