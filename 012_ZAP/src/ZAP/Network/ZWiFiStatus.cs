/*
 * Wi-Fi states numbered 0–9; Scanned is 8 even though it is listed after Disabling.
 */
namespace ZAP.Network {
	public enum ZWiFiStatus {
		Unknown = 0,
		Disabled = 1,
		Enabling = 2,
		Enabled = 3,
		Connecting = 4,
		Connected = 5,
		Reconnecting = 6,
		Failed = 7,
		Disabling = 9,
		Scanned = 8
	}
}
