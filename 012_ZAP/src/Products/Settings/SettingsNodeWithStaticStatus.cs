/*
 * Two node variants: one whose Status always reports StaticStatus, and a boolean node that puts
 * false at index 0 and true at index 1 and stays on its page after the action.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Network;

namespace Products.Settings
{
	public class SettingsNodeWithStaticStatus : SettingsNodeWithStatus
	{
		public SettingsNodeWithStaticStatus()
		{
		}

		public override ZString Status
		{
			get
			{
				return StaticStatus;
			}
		}
	}

	public class SettingsNodeBoolCautious : SettingsNodeBool
	{
		public SettingsNodeBoolCautious()
		{
			IndexFalseOffNo = 0;
			IndexTrueOnYes = 1;
			PopAfterAction = false;
		}
	}
}
