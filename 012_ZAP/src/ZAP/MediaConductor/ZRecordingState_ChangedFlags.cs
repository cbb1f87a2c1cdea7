/*
 * Bit flags for changed recording-state fields; AllFields sets every non-sign bit.
 */
using System;

namespace ZAP.MediaConductor {
	[Flags]
	public enum ZRecordingState_ChangedFlags {
		AllFields     = 0x7FFFFFFF,
		RecordingMode = 0x1,

		Recording      = 0x2,

		RecordingError = 0x4
	}
}
