using System;

namespace ZAP.MediaConductor {
	/// <summary>
	/// Recording flags for the Cancel recording function call
	/// </summary>
	[Flags]
	public enum ZRecording_CancelFlags {
		/// <summary>
		/// Zero means no flags, so testing it with HasFlag is always true; compare for equality
		/// instead.
		/// </summary>
		Default                 = 0, // Reset recording,  Cancel any buffered records

		CancelOnlyNextRecording = 1, // Only cancel the current recording, any buffered records will attempt to record
		KeepPartialRecording    = 2, // Call Cancel to mark the file as closed and usable.
		/// <summary>
		/// Flags combine, for example CancelOnlyNextRecording | DoNotBlock is 5.
		/// </summary>
		DoNotBlock              = 4, // Call function and do not block if possible
	}
}
