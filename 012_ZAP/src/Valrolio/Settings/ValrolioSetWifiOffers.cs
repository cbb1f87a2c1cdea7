/*
 * Lists the WiFi offers available when the node is built. Each offer becomes a child node that
 * opens a text page showing its label and detail. The status line joins all offer blurbs, and the
 * node is hidden when no offers were found.
 */
using ZAP.Core;
using ZAP.Network;
using ZAP.Utils;
using ZAP.Graphics;
using Products.Settings;

namespace Valrolio.Settings
{

public class ValrolioSetWifiOffers : SettingsNodeWithStatus, ISettingsConditionallyVisible
{
	IZDataList offersList;

	public ValrolioSetWifiOffers()
	{
		// Extract the network strings for the menu
		//
		ZDataListArray model = new ZDataListArray();

		// The list reference is kept so Status can read the blurbs later. The child model is built
		// only once, here.
		offersList = ZWiFiOffers.Instance.Offers;
		for(int i = 0; i < offersList.Count; ++i )
		{	// Wrap the string values for display
			ZWiFiOffer offer = (ZWiFiOffer)(offersList[i]);
			
			SettingsNode node = new SettingsNode();
			node.Label = offer.Label;
			node.Detail = offer.Offer;
			node.Icon = ValrolioSettingsStyles.WifiIcon;
			node.PageType = typeof(ValrolioSettingsTextPage);
			model.Add( node );
		}
		
		Model = model;
	}

	public override ZString Status
	{
		get
		{
			// Join the offer blurbs
			//
			ZString blurbs = ZStrings.Empty;
			
			for (int i=0; i<offersList.Count; ++i)
			{
				ZWiFiOffer offer = (ZWiFiOffer)(offersList[i]);
				// Blurbs "A", "B" and "C" join as "A, B, C"; with no offers the status is empty.
				if (i < (offersList.Count-1))
				{	blurbs +=  offer.Blurb + ", ";
				} else {
					blurbs +=  offer.Blurb;
				}
			}
		
			return blurbs;
		}
	}

	#region ISettingsConditionallyVisible Members

	public bool	NodeCanBeShown 
	{
		// Counts the model built in the constructor, so visibility reflects the offers present at
		// construction.
		get { return (Model.Count > 0); }
	}

	#endregion
}

}
