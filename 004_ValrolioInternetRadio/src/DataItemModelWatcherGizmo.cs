/*
 * A list item gizmo that subscribes to a data list's update event and reruns HandleModelUpdate on
 * every change, unsubscribing when it is dismissed. The constructor builds the delegate, so
 * WatchModel can only attach it after construction.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;

namespace Valrolio.InternetRadio
{
	/// <summary>
	/// 	Watches a data list and updates the item whenever that list changes.
	/// </summary>
	public class DataItemModelWatcherGizmo : DataItemIdleGizmo
	{
		ZDataListDelegate updateDelegate;
		private IZDataList modelToWatch = null;

		public IZDataList WatchModel
		{
			set
			{
				// A null value is ignored; the stored delegate instance is the one Disapparate
				// later removes.
				if (value != null)
				{
					modelToWatch = value;
					modelToWatch.OnListUpdate += updateDelegate;
				}
			}
		}

		public DataItemModelWatcherGizmo()
		{
			updateDelegate = new ZDataListDelegate(ListUpdateHandler);
		}

		public override void Disapparate()
		{
			if (modelToWatch != null)
				modelToWatch.OnListUpdate -= updateDelegate;
			base.Disapparate();
		}

		public void ListUpdateHandler(IZDataList list, ZDataListUpdate update, int pos, int count)
		{
			HandleModelUpdate();
		}

	}
}
