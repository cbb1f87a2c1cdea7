/*
 * Recording stages numbered 0–4, from Idle through beginning, recording and two endings.
 */
namespace ZAP.MediaConductor {
	public enum ZRecording_Mode {
		Idle                = 0,
		BeginRecording      = 1,
		Recording           = 2,
		EndRecordingNormally= 3,
		EndRecordingEarly	= 4
	}
}
