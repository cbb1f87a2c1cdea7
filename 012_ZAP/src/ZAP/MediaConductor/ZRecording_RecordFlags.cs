using System;

namespace ZAP.MediaConductor {
	/// <summary>
	/// Recording flags for the record function call
	/// </summary>
	[Flags]
	public enum ZRecording_RecordFlags {
		Default                 = 0, // No special recording flags
		/// <summary>
		/// Only bit defined; Default of zero means no flags.
		/// </summary>
		OK2BlockRepeatRecordings= 1, // Block if trying to record the same repeated content in a limited amount of time
	}
}
