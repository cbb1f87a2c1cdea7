/*
 * Two messenger settings: an on/off auto sign-in flag kept in the registry, and a three-way choice
 * of how non-friends see the user, kept in MessengerPolicy.LocalVisibility.
 */
using Valrolio.Toolbox;
using ZAP.Core;
using Products.Settings;

namespace Valrolio.Settings
{
    /// <summary>
    /// On/off setting for messenger auto sign-in, kept in the registry key "OBLAVAN.MsgAutoSignIn" and
    /// read as off when the key is absent.
    /// </summary>
    public class ValrolioSetYMsgAutoSignIn : ValrolioSettingsNodeOnOffWS
    {
        public ValrolioSetYMsgAutoSignIn () 
        {
        }

        public override bool Enabled 
		{
			get 
			{
				// default to false
                return ZRegistry.Instance.GetBoolean((ZString)"OBLAVAN.MsgAutoSignIn", false);
			}

			set 
			{
                // Written on every assignment, even when the value is unchanged.
                ZRegistry.Instance.SetBoolean((ZString)"OBLAVAN.MsgAutoSignIn", value);
			}
		}									
    }

	/// <summary>
	/// Each choice's Value holds a NonFriendVisibility member cast to int, which SyncChoices
	/// compares against the current policy.
	/// </summary>
	public class ValrolioSetYMsgVisibility : ValrolioSettingsNodeChoiceShortWS
    {
        public ValrolioSetYMsgVisibility()
        {
            // Populate our choices list.
            Choices.Add(new SettingsChoice(ValrolioSettingsStrings.ShowMyYId, 
                                           (int)MessengerPolicy.NonFriendVisibility.On));
            Choices.Add(new SettingsChoice(ValrolioSettingsStrings.ShowMyDeviceId,
                                           (int)MessengerPolicy.NonFriendVisibility.Anonymous));
            Choices.Add(new SettingsChoice(ValrolioSettingsStrings.DontAllow,
                                           (int)MessengerPolicy.NonFriendVisibility.Off));

            SyncChoices();
        }
        
		public override int Chosen
		{
            // return the index of the active choice
			get { return Choices.SelectedIndex; }
			set 
			{
				// Index order must match the order choices are added in the constructor: 0 On, 1
				// Anonymous, 2 Off; any other index changes nothing.
				switch (value)
				{
						case 0: MessengerPolicy.Instance.LocalVisibility = MessengerPolicy.NonFriendVisibility.On; break;
						case 1: MessengerPolicy.Instance.LocalVisibility = MessengerPolicy.NonFriendVisibility.Anonymous; break;
						case 2: MessengerPolicy.Instance.LocalVisibility = MessengerPolicy.NonFriendVisibility.Off; break;
				}
			}
		}

        public override void SyncChoices()
        {
			// Selects the choice whose stored value equals the current policy and signals a data
			// change; if none matches, the selection is left as it was.
			for (int c= 0; c < Choices.Count; c++)
			{
                SettingsChoice choice = (SettingsChoice)Choices[c];
                int visibility = (int)MessengerPolicy.Instance.LocalVisibility;
                if (visibility == choice.Value) 
				{
					Choices.Select(c);
					Choices.DataChanged();
					return;
				} 
			}
        }
    }
}
