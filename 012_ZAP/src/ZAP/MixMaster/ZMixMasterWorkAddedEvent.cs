/*
 * A ZEvent subtype that carries no data, so its type alone is the signal.
 */
using ZAP.Core;

namespace ZAP.MixMaster{
	public sealed class ZMixMasterWorkAddedEvent : ZEvent{
		public ZMixMasterWorkAddedEvent(){}
	}
}
