/*
 * Base arguments for modal community alerts about one buddy, plus the option item type those
 * alerts list. Each CommunityAlertArgs starts with an empty DataList and a fixed linear
 * transition, and subclasses only choose the Presentation. A CommunityAlertItem ties a labelled
 * accept or decline choice back to its alert.
 */
using System;

using ZAP.Core;
using ZAP.Utils;
using ZAP.Graphics;

namespace Community
{
    public class CommunityAlertArgs : ZAlertArgs
    {
        public ZString BuddyName;

        public ZDataListArray DataList;

        public CommunityAlertArgs(ZString buddyName)
        {
            this.BuddyName = buddyName;
            DataList = new ZDataListArray();
            this.Modal = true;
            this.Transition = new ZTransition(255, 300, ZMotion.LINEAR);
        }
    }

    public class CommunityAlertItem : ZDataItem
    {
        public ZAlertArgs Alert;
        public bool AcceptOption;

        /// <param name="alert">Alert.</param>
        /// <param name="label">String for this item.</param>
        /// <param name="accept">Is this an accept item.</param>
        public CommunityAlertItem(CommunityAlertArgs alert, ZString label, bool accept)
        {
            this.Alert = alert;
            this.Label = label;
            this.AcceptOption = accept;
        }

    }
}
