/*
 * Media property values: None, the zero default, or NeedWiFi.
 */
namespace ZAP.MediaUtils {
	public enum ZMediaProperties {
		None,
		NeedWiFi
	}
}
