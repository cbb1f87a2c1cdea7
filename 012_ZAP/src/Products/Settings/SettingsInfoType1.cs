/*
 * Subclasses SettingsInfo with no added members, passing each constructor's arguments unchanged to
 * the matching base constructor.
 */
namespace Products.Settings {
	using ZAP.Core;

	public class SettingsInfoType1 : SettingsInfo {
		public SettingsInfoType1() : base() {}

		public SettingsInfoType1(ZString l) : base(l) {}

		public SettingsInfoType1(ZString l, ZString v) : base(l, v) {}
	}
}
