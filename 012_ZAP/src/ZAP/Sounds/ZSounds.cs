/*
 * Sound identifiers; soundCount is 15, the number of members before it, none included.
 */
namespace ZAP.Sounds
{
	public enum ZSounds {
		none = 0,
		alert,
		startup,
		start,
		stop,
		up,
		down,
		left,
		right,
		end,
		select,
		whoosh,
		cowbell,
		bonk,
		replay,
		soundCount
	}
}
