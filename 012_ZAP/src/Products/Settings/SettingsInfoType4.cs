/*
 * Another empty SettingsInfo subclass whose three constructors only delegate to the corresponding
 * base constructors.
 */
namespace Products.Settings {
	using ZAP.Core;

	public class SettingsInfoType4 : SettingsInfo {
		public SettingsInfoType4() : base() {}

		public SettingsInfoType4(ZString l) : base(l) {}

		public SettingsInfoType4(ZString l, ZString v) : base(l, v) {}
	}
}
