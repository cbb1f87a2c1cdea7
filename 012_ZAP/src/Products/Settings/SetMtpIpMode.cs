/*
 * Presents the network manager's connection mode as a two-way choice, MTP for true and IP for
 * false. It reads and switches the mode live through ZNetworkManager instead of storing it.
 */
using System;
using ZAP.Core;
using ZAP.Network;

namespace Products.Settings
{

    // Descendent of On/Off node
    public class SetMtpIpMode : SettingsNodeBoolWithStatus
    {
        public SetMtpIpMode()
        {
            Choices.Bracket(IndexTrueOnYes).Label = "MTP";
            Choices.Bracket(IndexFalseOffNo).Label = "IP";
        }


        public override bool Enabled
        {
            get
            {
                bool ret = false;
                // If the query throws, the exception is dropped and the node reports IP, the false
                // side.
                try
                {
                    ret = ZNetworkManager.Instance.GetMtpMode();
                }
                catch (Exception)
                {
                }
                return ret;
            }
            set
            {
                // An exception from either mode switch is silently ignored.
                try
                {
                    if (value)
                    {
                        ZNetworkManager.Instance.SetMtpMode();
                    }
                    else
                    {
                        ZNetworkManager.Instance.SetIpMode();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
