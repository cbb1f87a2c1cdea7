/*
 * Settings node that carries a data list. It keeps its action from popping the page, stores an
 * overridable initial index, and passes the inherited DataList through ISettingsDataListProvider.
 */
using ZAP.Core;

namespace Products.Settings
{
	public class SettingsNodeDataList : SettingsNodeWithAction, ISettingsDataListProvider
	{
		private int initialIndex;
		
		public SettingsNodeDataList()
		{
			// Without this, the inherited action would pop the page once the node's action runs.
			PopAfterAction = false;
		}
		
		public virtual int InitialIndex
		{
			get
			{
				return initialIndex;
			}
			set
			{
				initialIndex = value;
			}
		}
		
		/// <summary>
		/// An empty hook; subclasses rebuild DataList here.
		/// </summary>
		public virtual void ResolveDataList()
		{
		}
		
		IZDataList ISettingsDataListProvider.DataList
		{
			get
			{
				return DataList;
			}
			set
			{
				DataList = value;
			}
		}
	}
}
