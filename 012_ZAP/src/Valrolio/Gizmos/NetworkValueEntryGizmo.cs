/*
 * A text input gizmo that copies its current text into an IValueEntry after each update, and
 * cancels the alert it sits in when Previous is pressed while that entry is still empty.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaPlayer;
using ZAP.MediaUtils;
using ZAP.Utils;
using ZAP.Graphics;
using ZAP.Device;
using Products.Gizmos;


namespace Valrolio.Gizmos
{
	public class NetworkValueEntryGizmo : TextInputGizmo
	{
        public ZAlertArgs EntryArgs = null;
        public IValueEntry ValueEntryInterface = null;

		public NetworkValueEntryGizmo()
		{
		}


        /// <summary>
        /// The base update runs first so Text holds its newest value before it is copied; with no
        /// ValueEntryInterface set, nothing is copied.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            if (ValueEntryInterface != null)
            {
                ValueEntryInterface.Entry = this.Text;
            }
        }

       public override bool HandleUIEvent(ZUIEvent evt)
        {
            ZButtonEvent be = evt as ZButtonEvent;
            if (be != null)
            {
                bool isPerformed = false;
                switch (be.Button)
                {
                    case ZButton.Previous:
                        // Previous only cancels while the copied entry is empty; once text exists
                        // the press falls through to the base handler.
                        if(ValueEntryInterface.Entry == ZStrings.Empty)
                        {
                            isPerformed = true;
                        }
                        break;
                    default:
                        break;
                }

                if (isPerformed)
                {
                    // EntryArgs is dismissed with Cancel and the event is consumed, so the base
                    // class never sees this press.
                    ZAlertManager.Instance.DismissAlert(EntryArgs, ZAlertResult.Cancel);
                    return (true);
                }

            }
            // let base class handle this
            return (base.HandleUIEvent(evt));
        }

    }
}
