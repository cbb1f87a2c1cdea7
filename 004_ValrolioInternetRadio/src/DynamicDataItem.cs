/*
 * Plain data item holding the string attributes of one configured radio source.
 */
using ZAP.Core;
using ZAP.MediaProvider;

namespace Valrolio.InternetRadio
{
	public class DynamicDataItem : ZDataItem
	{
		public ZString Image, Text, Description, ContentPath, FavoritesPath;
	}

}
