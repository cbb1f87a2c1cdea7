/*
 * Status passed to IZRecordableStatusDelegate: recording, or a normal or early end.
 */
namespace ZAP.MediaUtils {
	public enum ZRecordable_Status {
		Recording,
		EndRecordingNormally,
		EndRecordingEarly,
	}
}
