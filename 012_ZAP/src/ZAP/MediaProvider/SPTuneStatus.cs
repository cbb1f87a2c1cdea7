/*
 * Tuning connection states numbered 0–4; Connecting is the zero default.
 */
namespace ZAP.MediaProvider {
	public enum SPTuneStatus {
		Connecting     = 0,
		Successful     = 1,
		Failed         = 2,
		ConnectionLost = 3,
		Unknown        = 4,
	}
}
