/*
 * Derives from SettingsInfo, adding nothing; all three constructors forward their arguments
 * directly to the base constructors.
 */
namespace Products.Settings {
	using ZAP.Core;

	public class SettingsInfoType2 : SettingsInfo {
		public SettingsInfoType2() : base() {}

		public SettingsInfoType2(ZString l) : base(l) {}

		public SettingsInfoType2(ZString l, ZString v) : base(l, v) {}
	}
}
