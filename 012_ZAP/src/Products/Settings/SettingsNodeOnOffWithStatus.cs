/*
 * Boolean status node whose true and false choices are relabelled On and Off.
 */
using ZAP.Core;

namespace Products.Settings
{
	public class SettingsNodeOnOffWithStatus : SettingsNodeBoolWithStatus
	{
		public SettingsNodeOnOffWithStatus()
		{
			Choices.Bracket( IndexTrueOnYes ).Label = "On";
			Choices.Bracket( IndexFalseOffNo ).Label = "Off";
		}
	}
}
