/*
 * Settings node that exposes a status line and an icon through ISettingsStatusProvider. The status
 * text is "ZZ" unless a subclass overrides it, and UpdateStatus only signals a data change so the
 * status is redrawn.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Network;
using ZAP.Service;
using ZAP.Upgrade;

namespace Products.Settings
{

public class SettingsNodeWithStatus : SettingsNode, ISettingsStatusProvider
{
	public SettingsNodeWithStatus() : base()
	{ }

	public virtual ZString Status
	{
		get
		{
			return new ZString("ZZ");
		}
	}

	public void UpdateStatus()
	{
		DataChanged();
	}
	
	ZImage ISettingsStatusProvider.Icon
	{
		get{ return Icon; }
		set{ Icon = value; }
	}
}

}
