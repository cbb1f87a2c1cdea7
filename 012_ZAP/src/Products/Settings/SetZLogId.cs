/*
 * Edits the set of destinations for one log ID as a multi-select list, with one choice per
 * ZLog.Destination value in enum order. The Chosen setter turns a toggled choice into a new
 * destination mask and stores it with ZLog.SetDestination. SyncChoices does the reverse and ticks
 * the choices from the stored mask.
 */
using System;
using ZAP.Core;

namespace Products.Settings
{
    public class SetZLogId : SettingsNodeChoiceWithStatus
    {
        public SetZLogId()
        {
            AutoSizeChoices = true;
            PopAfterAction = false;

            Choices.SingleSelect = false;
            foreach(object o in Enum.GetValues(typeof(ZLog.Destination)))
            {
                SettingsChoice c = new SettingsChoice();
                c.Label = new ZString(o.ToString());
                Choices.Add(c);
            }
        }

        private ZLog.ID logId;

        public ZLog.ID LogId
        {
            get { return logId; }
            set { logId = value; }
        }

        public override int Chosen
        {
            // Returns the stored mask as an integer, not a list index; Status shows this same
            // number.
            get { return (int)ZLog.GetDestination(LogId); }
            set
            {
                SettingsChoice c = Choices.Bracket(value);
                // The label is parsed back to its enum value case-insensitively, so labels must
                // stay equal to the enum names.
                ZLog.Destination choice = (ZLog.Destination)Enum.Parse(typeof(ZLog.Destination), (string)c.Label, true);
                ZLog.Destination ll = ZLog.GetDestination(logId);

                if (choice == ZLog.Destination.None)
                {
                    ll = ZLog.Destination.None;
                }
                else if (choice == ZLog.Destination.All)
                {
                    ll = ZLog.Destination.All;
                }
                else if (c.Selected && ll != ZLog.Destination.All)
                {
                    ll |= choice;
                }
                else
                {
                    choice = (ZLog.Destination)(~((int)choice));
                    ll &= choice;
                }

                ZLog.SetDestination(logId, ll);
            }
        }

        public override ZString Status
        {
            get { return new ZString(Chosen.ToString()); }
        }

        public override void SyncChoices()
        {
            ZLog.Destination ll = ZLog.GetDestination(logId);
            ZLog.Destination[] vals = (ZLog.Destination[])Enum.GetValues(typeof(ZLog.Destination));
            // Index i matches the choice index only because the constructor added the choices in
            // this same Enum.GetValues order.
            for (int i = 0; i < vals.Length; ++i)
            {
                ZLog.Destination dest = vals[i];
                if (dest == ZLog.Destination.None)
                {
                    Choices.Bracket(i).Selected = (ll == ZLog.Destination.None);
                }
                else if (dest == ZLog.Destination.All)
                {
                    Choices.Bracket(i).Selected = (ll == ZLog.Destination.All);
                }
                else
                {
                    // While the mask is All, only the All choice is ticked and none of the
                    // individual destinations are.
                    Choices.Bracket(i).Selected = (ll != ZLog.Destination.All) && ((ll & dest) == dest);
                }
            }

            Choices.DataChanged();
        }
    }
}
