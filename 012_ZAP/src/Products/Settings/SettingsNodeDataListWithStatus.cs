/*
 * Adds a status line and icon to the data-list node. Subclasses override Status, and UpdateStatus
 * only calls DataChanged.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace Products.Settings
{
	public class SettingsNodeDataListWithStatus : SettingsNodeDataList, ISettingsStatusProvider, IZDataItem
	{
		public SettingsNodeDataListWithStatus()
		{
		}
		
		public virtual ZString Status
		{
			get
			{
				// Placeholder text, returned only when a subclass doesn't override Status.
				return new ZString("please override me");
			}
		}
		
		public virtual void UpdateStatus()
		{
			DataChanged();
		}
		
		ZImage ISettingsStatusProvider.Icon
		{
			get
			{
				return Icon;
			}
			set
			{
				Icon = value;
			}
		}
	}
}
