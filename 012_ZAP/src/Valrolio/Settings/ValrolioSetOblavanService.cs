/*
 * Service status page that extends SetServiceInfo with labeled rows for last connection, upgrade
 * status, service name, pack, version and both servers. UpdateInfo is driven by the base class's
 * upgrade and network events. It refreshes every row from the formatted properties, maps the
 * stored upgrade state to a status string, then signals a data change. Status gives a one-line
 * summary of the last connection for list display.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Lua; 
using ZAP.Network;
using ZAP.Service;
using ZAP.Upgrade;
using Products.Settings;

namespace Valrolio.Settings
{

public class ValrolioSetOblavanService : SetServiceInfo, ISettingsStatusProvider
{
	ZString		sDownloading = new ZString("Downloading");
	ZString		sUnpacking = new ZString("Unpacking");
	ZString		sVerifying = new ZString("Verifying"); 
	ZString		sDecrypting = new ZString("Decrypting");
	ZString		sFailed = new ZString("Upgrade Failed");
	ZString		sSuccessful = new ZString("Upgrade Complete");
	ZString		sConnected = new ZString("Connected");
	ZString		sNotConnected = new ZString("Not Connected");
	ZString		sNeverConnected = new ZString("Never connected");
	ZString		sUnknown = new ZString("Unknown");
				
	ZString		sOK = new ZString("OK");
	
	SettingsInfo LastConnectedOne = new SettingsInfoType3(new ZString("Connected:"));
	SettingsInfo LastConnectedTwo = new SettingsInfoType3();
	
	SettingsInfo	ServiceStatus = new SettingsInfoType3(new ZString("Status:"));
	SettingsInfo	ServiceName = new SettingsInfoType3(new ZString("Service:"));
	SettingsInfo	ServiceVersion = new SettingsInfoType3(new ZString("Version:"));
	SettingsInfo	PackName = new SettingsInfoType3(new ZString("Pack Name:"));
	SettingsInfo	PriServer = new SettingsInfoType3(new ZString("Pri Server:"));
	SettingsInfo	SecServer = new SettingsInfoType3(new ZString("Sec Server:"));

	public ValrolioSetOblavanService()
	{
		// One separator instance is added at three positions in the row list.
		SettingsInfo dotted = new SettingsInfoType1();

		Info.Add(LastConnectedOne);
		Info.Add(LastConnectedTwo);
		Info.Add(ServiceStatus);
		Info.Add(dotted);
		Info.Add(ServiceName);
		Info.Add(PackName);
		Info.Add(ServiceVersion);
		Info.Add(dotted);
		Info.Add(PriServer);
		Info.Add(SecServer);
		Info.Add(dotted);
	}

	public ZString Status
	{
		get
		{
			ZString retString;

			System.DateTime time = LastConnectedTime;

			// new DateTime() equals the default value LastConnectedTime returns when no connection
			// is known or reading failed.
			if (time != new System.DateTime())
			{	
				string formatString;
				// A connection earlier today shows only the time, such as "Connected 3:05 PM". An
				// older one shows only the date, in M/d/yy form.
				if (time.Date == System.DateTime.Now.Date)
					formatString = "h:mm tt";
				else 
					formatString = "M/d/yy";
				retString = ("Connected " + time.ToString(formatString));
			} 
			else
			{
				retString = sNeverConnected;
			}

			return retString;
		}
	}

	/// <summary>
	/// A progress of 0 shows the bare label, while 42 gives "Downloading 42%"-style text.
	/// </summary>
	static ZString GetProgressString(ZString baseString, int progress)
	{
		if (progress == 0) return baseString;
		return ZString.Format("{0} {1}%", baseString, progress);
	}

	public override void UpdateInfo()
	{
		SetLastConnectedTime(ref LastConnectedOne, ref LastConnectedTwo);

		ServiceName.Value = FormattedServiceName;
		ServiceVersion.Value = FormattedServiceVersion;
		PriServer.Value = FormattedPriServerName;
		SecServer.Value = FormattedSecServerName;
		PackName.Value = FormattedPackName;
		
		switch (upgradeState)
		{
			case ZUpgradeEvent.UpgradeState.Downloading:
				// While downloading with no network present, the progress text is replaced by the
				// not-connected text.
				if ( ZNetworkManager.Instance.IsNetworkPresent(true) )	
					ServiceStatus.Value = GetProgressString(sDownloading, upgradeProgress);
				else	
					ServiceStatus.Value = sNotConnected;
					
				break;
			case ZUpgradeEvent.UpgradeState.Extracting:
				ServiceStatus.Value = GetProgressString(sUnpacking, upgradeProgress);
				break;
			case ZUpgradeEvent.UpgradeState.Verifying:
				ServiceStatus.Value = GetProgressString(sVerifying, upgradeProgress);
				break;
			case ZUpgradeEvent.UpgradeState.Decrypting:
				ServiceStatus.Value = GetProgressString(sDecrypting, upgradeProgress);
				break;
			case ZUpgradeEvent.UpgradeState.Failed:
				ServiceStatus.Value = sFailed;
				break;
			case ZUpgradeEvent.UpgradeState.Successful:
				ServiceStatus.Value = sSuccessful;
				break;
			// These idle or in-between states all show OK. A state not listed leaves the previous
			// status text in place.
			case ZUpgradeEvent.UpgradeState.None:
			case ZUpgradeEvent.UpgradeState.Pending:
			case ZUpgradeEvent.UpgradeState.Waiting:
			case ZUpgradeEvent.UpgradeState.Transferring:
				ServiceStatus.Value = sOK;
				break;
		}

		DataChanged();
	}

	public void UpdateStatus()
	{
	}

	/// <summary>
	/// Splits the last connection over two rows, time on the first and date on the second. With no
	/// known connection, the first row says never connected and the second is cleared.
	/// </summary>
	void SetLastConnectedTime(ref SettingsInfo s1, ref SettingsInfo s2)
	{
		System.DateTime dt = LastConnectedTime;
		
		if (dt != new System.DateTime())
		{	
			s1.Value = dt.ToString("h:mm tt");
			s2.Value = dt.ToString("M/d/yy");
		} 
		else
		{
			s1.Value = sNeverConnected;
			s2.Value = ZStrings.Empty;
		}
	}
	
	ZImage ISettingsStatusProvider.Icon
	{
		get{ return Icon; }
		set{ Icon = value; }
	}
}

}
