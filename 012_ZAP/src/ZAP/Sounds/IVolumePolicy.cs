/*
 * Volume contract: set or get a level with result codes, plus minimum and maximum bounds.
 */
using ZAP.Core;

namespace ZAP.Sounds {
	public interface IVolumePolicy {
		ZResultCode SetLevel(int level);
		ZResultCode GetLevel(out int level);

		int MinLevel();
		int MaxLevel();
	}
}
