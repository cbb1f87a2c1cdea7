/*
 * Adds a settable ZString value to a DrawerOption. The value starts as ZStrings.Empty, and both
 * constructors pass their arguments straight to the base class and leave it at that start.
 */
using ZAP.Core;

namespace ZAP.Gizmos
{
    public class ValueDrawerOption : DrawerOption
    {
        private ZString optionValue = ZStrings.Empty;

        public ValueDrawerOption(ZString optionLabel, ActionDelegate action, object data)
            : base(optionLabel, action, data)
        {
        }

        public ValueDrawerOption(ZString optionLabel)
            : base(optionLabel)
        {
        }

        public ZString Value
        {
            get { return optionValue; }
            set { optionValue = value; }
        }
    }
}
