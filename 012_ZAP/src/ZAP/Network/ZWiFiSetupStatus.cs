/*
 * Wi-Fi setup progress and outcome codes, explicitly numbered 0–14; Unknown is the zero default.
 */
namespace ZAP.Network {
	public enum ZWiFiSetupStatus {
		Unknown = 0,
		Requesting = 1,
		Looking = 2,
		Connecting = 3,
		Authorizing = 4,
		Checking = 5,
		Listing = 6,
		Connected = 7,
		Failed = 8,
		FlightMode = 9,
		BadPassword = 10,
		AuthNeeded = 11,
		AuthFailed = 12,
		Cancelled = 13,
		Done = 14
	}
}
