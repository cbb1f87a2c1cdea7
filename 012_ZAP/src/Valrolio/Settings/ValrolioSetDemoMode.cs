/*
 * On/off setting that reads and writes the demonstration manager's enable flag, and relabels the
 * false choice to mark it as recommended.
 */
namespace Valrolio.Settings
{

public class ValrolioSetDemoMode : ValrolioSettingsNodeOnOffWS
{
	public ValrolioSetDemoMode()
	{
		Choices.Bracket(IndexFalseOffNo).Label = "OFF (Recommended)";
	}

	public override bool Enabled
	{
		get { return Toolbox.DemonstrationManager.Instance.Enable; }
		set { Toolbox.DemonstrationManager.Instance.Enable = value; }
	}
}

}
