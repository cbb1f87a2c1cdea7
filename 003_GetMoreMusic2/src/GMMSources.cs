/*
 * Builds the list of content sources from an XML config asset. Model parses the goodies config
 * when that asset exists and the base config otherwise. It then turns each child of the root node
 * into a GMMSourceDataItem holding that node's name, description, image and content path
 * attributes.
 */
namespace GetMoreMusic2
{
	using ZAP.Core;
	
	public class GMMSources
	{
		private static readonly ZString Name = new ZString("name");
		private static readonly ZString Description = new ZString("description");
		private static readonly ZString Image = new ZString("image");
		private static readonly ZString ContentPath = new ZString("contentpath");
		private static readonly ZString GoodiesConfigXml = new ZString("asset:/System/Valrolio.GetMoreMusic.config-goodies.xml");
		private static readonly ZString ConfigXml = new ZString("asset:/System/Valrolio.GetMoreMusic.config.xml");

		public static ZDataListArray Model()
		{
			ZDataListArray model = new ZDataListArray();
			ZXML xml = new ZXML();
			ZXMLNode doc = null;
	
			if ( ZUri.Exists( GoodiesConfigXml ) )
			{
                doc = xml.Parse( GoodiesConfigXml );
			}
			else
			{
				doc = xml.Parse( ConfigXml );
			}

			// Walks the siblings starting at the root's first child, so deeper nesting is ignored
			// and the list keeps document order.
			for ( ZXMLNode node = doc.Child; node != null; node = node.Next )
			{
				GMMSourceDataItem homeSource = new GMMSourceDataItem();

				homeSource.ContentPath = node.GetAttributeValue( ContentPath );
				homeSource.Image = node.GetAttributeValue( Image );
				homeSource.Text = node.GetAttributeValue( Name );
				homeSource.Description = node.GetAttributeValue( Description );

				model.Add( homeSource );
			}
	
			return model;
		}

		public class GMMSourceDataItem : ZDataItem
		{
			public ZString Image;
			public ZString Text;
			public ZString Description;
			public ZString ContentPath;
		}

	}
}
