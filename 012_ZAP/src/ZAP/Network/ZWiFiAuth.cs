/*
 * Wi-Fi authentication types numbered 0–6, Open through Unknown; Open is the default.
 */
namespace ZAP.Network {
	public enum ZWiFiAuth {
		Open = 0,
		Shared = 1,
		WPA_PSK = 2,
		WPA = 3,
		WPA2_PSK = 4,
		WPA2 = 5,
		Unknown = 6
	}
}
