/*
 * Wi-Fi regulatory regions FCC, Japan and ETSI; FCC is the zero default.
 */
namespace ZAP.Network {
	public enum ZWiFiRegion {
		FCC = 0,
		Japan = 1,
		ETSI = 2,
	}
}
