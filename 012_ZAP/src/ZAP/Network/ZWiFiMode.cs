/*
 * Wi-Fi network mode: Managed, the zero default, or AdHoc.
 */
namespace ZAP.Network {
	public enum ZWiFiMode {
		Managed = 0,
		AdHoc = 1
	}
}
