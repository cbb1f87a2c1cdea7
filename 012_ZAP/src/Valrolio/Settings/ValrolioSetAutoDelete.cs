/*
 * On/off setting bound directly to the storage policy's user-partition auto-delete flag. Reads and
 * writes go straight to the shared policy instance, with no local copy.
 */
namespace Valrolio.Settings
{

public class ValrolioSetAutoDelete : ValrolioSettingsNodeOnOffWS
{
	public ValrolioSetAutoDelete()
	{ }

	public override bool Enabled
	{
		get { return Toolbox.ValrolioStoragePolicy.Instance.UserPartitionAutoDelete; }
		set { Toolbox.ValrolioStoragePolicy.Instance.UserPartitionAutoDelete = value; }
	}
}

}
