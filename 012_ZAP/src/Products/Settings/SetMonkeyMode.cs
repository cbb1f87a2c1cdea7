using ZAP.Core;
using ZAP.Utils;

namespace Products.Settings
{
	/// <summary>
	/// On/off node toggling automated UI testing; subclasses name the app to launch.
	/// </summary>
	public abstract class SetMonkeyMode : SettingsNodeOnOffWithStatus
	{
		/// <summary>
		/// The one app the monkey keeps in front (null: none); handed to the monkey when the node
		/// is switched, since every node of the page is built when the page is shown.
		/// </summary>
		protected ZString singleAppName;

		public abstract ZString LibraryAppName
		{
			get;
		}
		
		protected SetMonkeyMode()
		{
		}
		
		public override bool Enabled
		{
			get
			{
				return ZUIMonkey.Instance.Live;
			}
			set
			{
				// The app request is posted before Live changes, for both on and off.
				ZContext.Context.Listener.PostEvent(new ZAppletRequestEvent(LibraryAppName));
				ZUIMonkey.Instance.SingleAppName = singleAppName;
				ZUIMonkey.Instance.Live = value;
			}
		}
	}
}
