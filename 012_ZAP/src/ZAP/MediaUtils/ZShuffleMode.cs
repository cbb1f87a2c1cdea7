/*
 * Shuffle strategies; Unshuffle is zero and the others count upward from one.
 */
namespace ZAP.MediaUtils {
	public enum ZShuffleMode {
		Unshuffle = 0,
		ShuffleAfter,
		ShuffleBeforeAndAfter,
		ShuffleAllAndCurrentToStart,
		ShuffleAndRewind,
	};
}
