/*
 * Alert settings for a PIN challenge, holding a challenge flag that defaults to true and a PIN
 * that starts empty.
 */
using ZAP.Utils;
using ZAP.Core;

namespace Products.Gizmos
{
	public class PasswordChallengeAlertArgs : ZAlertArgs
	{
		public bool Challenge = true;
		public ZString Pin = ZStrings.Empty;

		public PasswordChallengeAlertArgs()
		{
		}
	}
}
