/*
 * Base for data items whose subclasses attach and detach their own event handlers.
 */
using ZAP.Core;

namespace Community {
    public abstract class DelegateDataItem : ZDataItem {
        public abstract void RegisterDelegates();
        public abstract void UnregisterDelegates();

        public DelegateDataItem() {
        }
    }
}
