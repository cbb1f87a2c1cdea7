/*
 * On/off setting mapped to the media conductor's repeat flag, read and written on the shared
 * instance each time.
 */
using Valrolio.MediaConductor;

namespace Valrolio.Settings
{

public class ValrolioSetRepeat : ValrolioSettingsNodeOnOffWS
{
	public ValrolioSetRepeat()
	{ }

	public override bool Enabled
	{
		get { return Valrolio.MediaConductor.ValrolioMediaConductor.ValrolioInstance.RepeatMedia; }
		set { Valrolio.MediaConductor.ValrolioMediaConductor.ValrolioInstance.RepeatMedia = value; }
	}
}

}
