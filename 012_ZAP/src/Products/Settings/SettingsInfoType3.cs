/*
 * Extends SettingsInfo without new state; every constructor hands its ZString arguments straight
 * to the base.
 */
namespace Products.Settings {
	using ZAP.Core;

	public class SettingsInfoType3 : SettingsInfo {
		public SettingsInfoType3() : base() {}

		public SettingsInfoType3(ZString l) : base(l) {}

		public SettingsInfoType3(ZString l, ZString v) : base(l, v) {}
	}
}
