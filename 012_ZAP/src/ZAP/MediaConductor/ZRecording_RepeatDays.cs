/*
 * Day-of-week bit flags with Sunday as bit 0. Weekdays, Weekends and Everyday combine them, so
 * Everyday is 0x7F, and Once is zero.
 */
using System;

namespace ZAP.MediaConductor {
	[Flags]
	public enum ZRecording_RepeatDays {
		Sunday    = (1 << 0),
		Monday    = (1 << 1),
		Tuesday   = (1 << 2),
		Wednesday = (1 << 3),
		Thursday  = (1 << 4),
		Friday    = (1 << 5),
		Saturday  = (1 << 6),
		Weekdays  = (Monday | Tuesday | Wednesday | Thursday | Friday),
		Weekends  = (Sunday | Saturday),
		Everyday  = (Weekdays | Weekends),
		Once      = 0,
	}
}
