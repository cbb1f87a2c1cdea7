/*
 * Wi-Fi cipher types numbered 0–3; Clear is the zero default.
 */
namespace ZAP.Network {
	public enum ZWiFiCipher {
		Clear = 0,
		Wep = 1,
		Tkip = 2,
		Aes = 3
	}
}
