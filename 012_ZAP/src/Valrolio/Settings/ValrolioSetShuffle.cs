/*
 * On/off setting mapped to the media conductor's shuffle flag on its shared instance.
 */
using Valrolio.MediaConductor;

namespace Valrolio.Settings
{

public class ValrolioSetShuffle : ValrolioSettingsNodeOnOffWS
{
	public ValrolioSetShuffle()
	{ }

	public override bool Enabled
	{
		get { return ValrolioMediaConductor.ValrolioInstance.ShuffleMedia; }
		set { ValrolioMediaConductor.ValrolioInstance.ShuffleMedia = value; }
	}
}

}
