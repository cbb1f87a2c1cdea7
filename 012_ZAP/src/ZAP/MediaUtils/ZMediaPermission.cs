using System;

namespace ZAP.MediaUtils {
	[Flags]
	public enum ZMediaPermission {
		/// <summary>
		/// MutedPause is bit 0 and NormalPause bit 1, and CanFastForward comes before CanRewind;
		/// members are not listed in bit order.
		/// </summary>
		Nothing			= 0, //All flags OFF
		NormalPause		= (1<<1), //When possible, pause element itself
		MutedPause		= (1<<0), //Mute when pause is pushed
		CanRewind		= (1<<3),
		CanFastForward	= (1<<2),
		CanSkipForward	= (1<<4),
		CanSkipBack		= (1<<5),
		CanSkipTo		= (1<<6),
		CanShuffle		= (1<<7),
		CanPersist		= (1<<8),
		CanDelete		= (1<<9),
		/// <summary>
		/// Sets every positive bit except bit 0, so MutedPause is left out of Everything.
		/// </summary>
		Everything		= 0x7ffffffe,
	}
}
