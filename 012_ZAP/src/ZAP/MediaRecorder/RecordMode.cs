/*
 * Recorder modes; unlike ZRecording_Mode it has no BeginRecording and adds NotRecordable.
 */
namespace ZAP.MediaRecorder {
	public enum RecordMode {
		Idle                = 0,
		Recording           = 1,
		EndRecordingNormally= 2,
		EndRecordingEarly	= 3,
		NotRecordable		= 4
	}
}
