/*
 * Exposes a recording's state as read-only values (time, counter, mode, error and recording), plus
 * changed-field flags and a HasModifiedField test against them.
 */
using System;

namespace ZAP.MediaConductor {
	public interface IZRecordingState {
		DateTime StateTime { get; }
		int StateCounter { get; }
		ZRecordingState_ChangedFlags StateChanged { get; }
		ZRecording_Mode RecordingMode { get; }
		ZRecordingResultCode RecordingError { get; }
		IZRecording Recording { get; }

		bool HasModifiedField(ZRecordingState_ChangedFlags flags);
	}
}
