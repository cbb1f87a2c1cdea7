/*
 * Data item that adds an icon image to its inherited label; network list rows read both.
 */
using ZAP.Core;
using ZAP.Graphics;
namespace Products.Settings
{
	public class SettingsIconDataItem : ZDataItem
	{
		public SettingsIconDataItem()
		{

		}

		public ZImage Icon
		{
			set
			{
				icon = value;
			}
			get
			{
				return icon;
			}
		}

		private ZImage icon;
	}
}
