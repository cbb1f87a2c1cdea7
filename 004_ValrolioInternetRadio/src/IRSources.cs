/*
 * Reads the list of radio sources from an XML config asset, preferring the goodies config when it
 * exists, and turns each child node of the root into a DynamicDataItem. A source whose registry
 * flag is false is left out, which is how the app's hide-source option removes it.
 */
using ZAP.Core;

namespace Valrolio.InternetRadio
{
	public class IRSources
	{
		private static readonly ZString Name = new ZString("name");
		private static readonly ZString Description = new ZString("description");
		private static readonly ZString Image = new ZString("image");
		private static readonly ZString ContentPath = new ZString("contentpath");
		private static readonly ZString FavoritesPath = new ZString("favoritespath");
		private static readonly ZString GoodiesConfigXml = new ZString("asset:/System/InternetRadio.config-goodies.xml");
		private static readonly ZString ConfigXml = new ZString("asset:/System/InternetRadio.config.xml");
        private static readonly ZString regPrefix = (ZString)"Valrolio.InternetRadio.";

		public static System.Collections.ArrayList Get()
		{
			System.Collections.ArrayList workingList = new System.Collections.ArrayList();

			// Load File
			ZXML xml = new ZXML();
			ZXMLNode firstSysNode = null;
			ZXMLNode firstSource = null;

			if (ZUri.Exists(GoodiesConfigXml))
			{
                firstSysNode = xml.Parse(GoodiesConfigXml);
			}
			else
			{
                firstSysNode = xml.Parse(ConfigXml);
			}

            firstSource = firstSysNode.Child;

			// Load Dynamic Sources
			for(ZXMLNode source = firstSource;source != null;source=source.Next)
			{
				DynamicDataItem di=new DynamicDataItem();
				di.ContentPath = source.GetAttributeValue(ContentPath);
				di.Image = source.GetAttributeValue(Image);
				di.Text = source.GetAttributeValue(Name);
				di.Description = source.GetAttributeValue(Description);
				di.FavoritesPath = source.GetAttributeValue(FavoritesPath);

                // A missing registry entry defaults to true, so sources show until hidden; for a
                // source named Jazz the key is Valrolio.InternetRadio.Jazz.
                if (ZRegistry.Instance.GetBoolean(regPrefix + di.Text, true))
				    workingList.Add(di);
			}

			return workingList;
		}

    }
}
