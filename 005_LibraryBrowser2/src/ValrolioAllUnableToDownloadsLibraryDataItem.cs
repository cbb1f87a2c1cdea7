/*
 * Main-page entry for the MixMaster failure list, which opens an UnableToDownloadPage and takes
 * its count from the failures item.
 */
using ZAP.Core;
using LibraryCommon;
using ZAP.Gizmos;
using ZAP.MixMaster;

namespace LibraryBrowser2
{
	public class ValrolioAllUnableToDownloadsLibraryDataItem : ValrolioMainPageLibraryDataItem
	{
		public ValrolioAllUnableToDownloadsLibraryDataItem() : base()
		{
			this.Label = LibraryBrowserStrings.UnableToDownload;
			this.EmptyText = LibraryBrowserStrings.UnableToDownloadEmptyText;
			this.IsCollection = true;
			// Setting the path makes the base setter look up the item and fire DataChanged, so it
			// is done last.
			this.ContentPath = "MixMaster/Failures";
		}

		public override int Count
		{
			get
			{
				// This assumes the item at the failures path is a ZMixMasterFailuresItem; the base
				// Count would otherwise return 0 for anything that is not a playlist.
				return ((ZMixMasterFailuresItem)dataItem).Count;
			}
		}

		public override PageGizmo GetPage()
		{
			DataListPageGizmo page = new LibraryBrowser2.PELVAVEL.UnableToDownloadPage();
			InitializePage(page);
			return page;
		}
	}
}
