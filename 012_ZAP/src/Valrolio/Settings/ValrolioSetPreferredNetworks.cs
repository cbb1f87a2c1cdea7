/*
 * Lists saved Wi-Fi networks. ResolveDataList turns ZWiFi.GetPreferredNetworks into a
 * ZDataListArray of icon items, and Status shows their count. On activation an empty list switches
 * the page to its alternate node. A drawer option removes the selected network from both the
 * network list and the item array, and pops the page once none remain.
 */
using System;
using Valrolio.Gizmos;
using Valrolio.MediaConductor;
using Valrolio.Toolbox;
using Products.Settings;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Network;
using ZAP.Sounds;
using ZAP.MediaUtils;
using ZAP.Utils;

namespace Valrolio.Settings
{
	public class ValrolioSetPreferredNetworks : SettingsNodeDataListWithStatus, IDrawerProvider
	{		
		private ZDataListArray networkArray;
		private ZWiFiNetworkList networkList;
		
		public ValrolioSetPreferredNetworks()
		{
			// Built in the constructor so Status and NodeActivated can read DataList.Count
			// straight away.
			ResolveDataList();
		}
		
		public override ZString Status
		{
			get
			{
				if (DataList.Count == 0) {
					return  ValrolioSettingsStrings.WifiNoNetworks;
				}
				else {
					// Exactly one network takes the singular label; three networks give "3 "
					// followed by the plural label.
					ZString networkCountLabel = (DataList.Count == 1) ? 
						ValrolioSettingsStrings.WifiNetworkSaved : 
						ValrolioSettingsStrings.WifiNetworksSaved;
					return ZString.Format("{0} {1}", DataList.Count, networkCountLabel);
				}
			}
		}
		
		public override void ResolveDataList()
		{	
			// The network list is kept beside the item array because removal indexes both at the
			// same position.
			networkList = ZWiFi.GetPreferredNetworks();
			networkArray = new ZDataListArray();
			for (int i=0; i<networkList.Count; i++) {
				ZWiFiNetwork network = networkList[i];
				SettingsIconDataItem item = new SettingsIconDataItem();
				item.Label = network.Name;
				item.Icon = NetworkIcon(network);
				networkArray.Add(item);
			}
			
			DataList = networkArray;
		}

		private ZImage NetworkIcon( ZWiFiNetwork n )
		{
			// A provider icon wins when GetIconUri returns a URI; otherwise the icon is open or
			// locked depending on whether Auth is None.
			if (n.Provider != null) {
				ZString providerIconUri;
				if ((providerIconUri = ZNetworkProvider.Instance.GetIconUri( n.Provider, true )) != null) {
					return new ZImage(providerIconUri);
				}
			}
			
			if (n.Auth == ZWiFi.EAuthType.None) {
				return ValrolioSettingsStyles.WifiIcon;
			}
			else {
				return ValrolioSettingsStyles.WifiLockedIcon;
			}
		}
		
		public override void NodeActivated()
		{
			if (DataList.Count == 0) {
				Page.Switcher.SelectAlt();
				Page.Title2.Text = AltNode.PageTitle;
				Page.Detail.Text = AltNode.Detail;
			}
			else {
				Page.Switcher.SelectDefault();
				Page.Title2.Text = PageTitle;
			}
		}

		public override void UpdateStatus()
		{
			ResolveDataList();
			DataChanged();
		}
		
		#region IDrawerProvider Members

		public DrawerAlertArgs GetDrawerAlertArgs(int whichDrawer)
		{
			if (DataList.Count > 0) {
				ValrolioDrawerAlertArgs args = new ValrolioDrawerAlertArgs(whichDrawer);
				args.AddOption(new DrawerOption("Remove this network", HandleRemoveNetworkOption, null));
				return args;
			}

			return null;
		}
		
		public bool ShouldShowDrawerTab(int whichDrawer)
		{
			// Only drawer 0 gets a tab, and only while networks exist.
			return (whichDrawer == 0 && DataList.Count > 0);
		}
		
		public void HandleRemoveNetworkOption(object ignore)
		{
			// The row index matches both collections because they were filled in the same loop, in
			// the same order.
			int idx = Page.List.Index;
			
			networkList.RemoveAt(idx);
			networkArray.Remove(networkArray[idx]);
			
			// DataList is networkArray, so the removal above is already counted here.
			if (DataList.Count == 0) {
				ValrolioSettingsNavigation.Instance.PageStack.Pop();
			}
		}


		#endregion
	}
}
