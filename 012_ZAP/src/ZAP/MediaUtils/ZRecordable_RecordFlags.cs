/*
 * Combinable record flags: None is zero and UserVisible is bit 0.
 */
using System;

namespace ZAP.MediaUtils {
	[Flags]
	public enum ZRecordable_RecordFlags {
		None	= 0,
		UserVisible = 1,
	}
}
