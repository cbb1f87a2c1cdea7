/*
 * Access policy kinds; Generic is the zero default and Denied is negative one.
 */
namespace ZAP.Network
{
	public enum ZNetworkAccessPolicy {
		Denied      = -1,
		Generic     = 0,
		Free        = 1,
		AdsDuring   = 5,
		AdsBefore   = 4,
		DateLimited = 3,
		TimeLimited = 2
	}
}
