/*
 * A ZEvent subclass that adds nothing but a parameterless constructor.
 */
namespace ZAP.Utils {
    using ZAP.Core;


    internal class ZMonkeyGoto : ZEvent {
	public ZMonkeyGoto() {}
    }
}
