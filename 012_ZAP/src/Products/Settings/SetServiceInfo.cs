/*
 * Fills a settings info page with service and network details and keeps it current while the page
 * is shown. The properties read the default service, registry entries and network addresses on
 * each access, and trim server URLs to short host names. Activation subscribes to upgrade and
 * network-connected events and seeds the upgrade state from the last upgrade event. Each relevant
 * event stores its state and calls UpdateInfo, which copies the formatted values into rows.
 * Deactivation undoes both subscriptions, so the two calls must be paired.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Lua; 
using ZAP.Upgrade;
using ZAP.Network;
using ZAP.Service; 

namespace Products.Settings
{

public class SetServiceInfo : SettingsNodeInfo
{
	/// <summary>
	/// Upgrade state and percentage from the most recent upgrade event, read later by UpdateInfo.
	/// </summary>
	protected ZUpgradeEvent.UpgradeState	upgradeState;
	protected int							upgradeProgress;
	
	/// <summary>
	/// Registry keys read by the properties below.
	/// </summary>
	ZString	sServicePackName = new ZString("Service.PackName");
	ZString	sServiceVersion = new ZString("Service.Version");
	ZString	sServicePrimary = new ZString("Service.Primary");
	ZString	sServiceBackup = new ZString("Service.Backup");
	
	protected ZString FormattedServiceName
	{
		get { return NameFromUrl(ZServiceManager.Instance.DefaultService); }
	}  

	protected ZString FormattedServiceVersion
	{
		get { return ZRegistry.Instance.Get(sServiceVersion, ZStrings.Empty); }
	}

	protected ZString FormattedPackName
	{
		get { return ZRegistry.Instance.Get(sServicePackName, ZStrings.Empty); }
	}

 	protected ZString FormattedPriServerName
	{
		get { return NameFromUrl(ZRegistry.Instance.Get(sServicePrimary, ZStrings.Empty)); }
	}
	
	protected ZString FormattedSecServerName
	{
		get { return NameFromUrl(ZRegistry.Instance.Get(sServiceBackup, ZStrings.Empty)); }
	}
	
	protected ZString FormattedIpAddress1
	{
		get{ return IpAddress(0); }
	}
	
	protected ZString FormattedIpAddress2
	{
		get{ return IpAddress(1); }
	}

	/// <summary>
	/// Last service connection in local time. Any exception while reading yields default(DateTime),
	/// which callers compare against new DateTime() to show a never-connected state.
	/// </summary>
	protected System.DateTime LastConnectedTime
	{
		get 
		{
			System.DateTime time;
			try 
			{
				time = ZServiceManager.Instance.LastConnection;
				time = time.ToLocalTime();
			}
			catch (System.Exception) 
			{
				time = default(System.DateTime);
			}
			return time;  
		}
	}
	
//
// COMMON HANDLING OF UPGRADE AND NETWORK STATUS
//

#region IZEventHandler Members

	public override void NodeActivated()
	{
		ZEventDistributor.Instance.RequestEvent(typeof(ZUpgradeEvent));
		ZContext.Context.RegisterEventHandler(this, typeof(ZUpgradeEvent));

		ZEventDistributor.Instance.RequestEvent(typeof(ZNetworkConnectedEvent));
		ZContext.Context.RegisterEventHandler(this, typeof(ZNetworkConnectedEvent));

		// Without this seed the page would show no upgrade state until the next event arrived.
		// When no upgrade event has occurred yet, UpdateInfo is not called here.
		ZUpgradeEvent last = ZUpgradeEvent.Last;
		if (last != null)
		{
			upgradeState = last.State;
			upgradeProgress = last.Progress;
			UpdateInfo();
		}
	}

	public override void NodeDeactivated()
	{
		ZEventDistributor.Instance.UnrequestEvent(typeof(ZUpgradeEvent));
		ZContext.Context.UnregisterEventHandler(this, typeof(ZUpgradeEvent));
		
		ZEventDistributor.Instance.UnrequestEvent(typeof(ZNetworkConnectedEvent));
		ZContext.Context.UnregisterEventHandler(this, typeof(ZNetworkConnectedEvent));
	}

	public override bool HandleEvent(ZEvent evt) 
	{
		ZUpgradeEvent upgrade = evt as ZUpgradeEvent;
		if (upgrade != null)
		{	
			upgradeState = upgrade.State;
			upgradeProgress = upgrade.Progress;
			UpdateInfo();
		}
		else
		{
			// Network connection changes can alter addresses and server reachability, but they
			// leave the stored upgrade state untouched.
			ZNetworkConnectedEvent network = evt as ZNetworkConnectedEvent;
			if (network != null)
			{	
				UpdateInfo();
			}
		}
		// Every event, handled here or not, is still passed to the base handler.
		return base.HandleEvent(evt);
	}

#endregion

	#region private methods

	/// <summary>
	/// Returns the address of the entry at position index in the network manager's address table.
	/// It returns empty when the table is null or too short, or when that entry has no address.
	/// Hashtable enumeration order is not insertion order, so indexes 0 and 1 pick whichever
	/// entries enumerate first.
	/// </summary>
	ZString IpAddress(int index)
	{
		System.Collections.Hashtable addrs = ZNetworkManager.Instance.Addresses;
		if (addrs != null && addrs.Count>index)
		{	
			int a = 0;
			foreach(ZNetworkEvent evt in addrs.Values)
			{
				if (a == index && evt != null && evt.Address != null)
				{	
					return evt.Address;
				}
				a++;
			}
		}
		return ZStrings.Empty;
	}

	ZString NameFromUrl(ZString url) // private because "from url" implies too much
	{
		if (url == null || url == ZStrings.Empty) return ZStrings.Empty;
		
		ZString[] parsedUrl = url.Split(@":/".ToCharArray());
		if (parsedUrl.Length > 3 && parsedUrl[3] != null && parsedUrl[3]!=ZStrings.Empty)
		{	
			if( ZNetworkManager.Instance.IsIPAddress(parsedUrl[3]) )
			{	// Must be IP address, leave as is
				return parsedUrl[3];
			}
			else
			{	// Must be URL, strip to first part
				// A host name such as "alpha.beta" becomes "alpha".
				return parsedUrl[3].Split('.')[0];
			}
		}
		return ZStrings.Empty;
	}

	#endregion
}

}
