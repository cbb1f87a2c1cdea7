/*
 * Shows one mix list as a collection that opens a MixSongsPage. Drawer 0 offers "save as playlist"
 * and "remove mix". Saving shows a please-wait overlay, creates a playlist named after the mix,
 * and, if that works, deletes the mix and registers the playlist with MixMaster. The overlay is
 * then dismissed.
 */
using ZAP.Core;
using LibraryCommon;
using ZAP.Gizmos;
using ZAP.MediaUtils;
using ZAP.MixMaster;
using LibraryBrowser2;
using ZAP.Utils;

namespace LibraryBrowser2
{
	public class ValrolioMixlistLibraryDataItem : ValrolioMediaObjectLibraryDataItem
	{
        /// <summary>
        /// 30 * 1000 = 30000, passed as the overlay timeout.
        /// </summary>
        const int kDurationToWaitForSave = (30 * 1000); // How long to wait for a save as playlist
        public ZMixlistMediaObject Mixlist;
		public ValrolioMixlistLibraryDataItem(ZMixlistMediaObject mixlist) : base(mixlist)
		{
			Mixlist = mixlist;
			IsCollection = true;
			this.EmptyText = LibraryBrowserStrings.NoSongsForMixlist;
			// Marks the media list content as a mix list for the media conductor.
			this.ContentType = Valrolio.MediaConductor.ValrolioMediaConductor.MedialistContentType.Mixlist;
			this.MediaListName = this.Label;
		}
		
		public override PageGizmo GetPage()
		{
			DataListPageGizmo page = new LibraryBrowser2.PELVAVEL.MixSongsPage();
			InitializePage(page);
			return page;
		}

		public override void InitializeDrawerAlertArgs(DrawerAlertArgs args, int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			if (whichDrawer == 0)
			{
				DrawerOption option = null;
				option = new DrawerOption(LibraryBrowserStrings.SaveAsPlaylist, HandleOptionSaveAsPlaylist, Mixlist);
				args.AddOption(option);
				
				DrawerOption option2 = null;
				option2 = new DrawerOption(LibraryBrowserStrings.RemoveMix, base.DeleteMediaObject, Mixlist);
				args.AddOption(option2);
			}
		}

		public override bool ShouldShowDrawerTab(int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			return whichDrawer == 0;
		}

        private void HandleOptionSaveAsPlaylist(object args)
        {
			// The argument is the mix list given when the option was built.
			ZMixlistMediaObject mixlist = (ZMixlistMediaObject)args;
			if (mixlist != null)
			{
				var pleaseWait = new Valrolio.Gizmos.ValrolioPleaseWaitOverlayArgs();
				pleaseWait.Message = LibraryBrowserStrings.SavingAsPlaylist;
				pleaseWait.Timeout = kDurationToWaitForSave;
				ZAlertManager.Instance.ShowAlert(pleaseWait);

				ZString playlistName = mixlist.MetaData.Title;
				// The playlist takes the mix title as its name, and the same name is later passed
				// to MixMaster.
				ZPlaylistMediaObject playlist = mixlist.CreatePlaylist(playlistName);
				if (playlist != null)
				{
					// The mix is deleted only after a playlist was created; a null result leaves
					// the mix in place.
					ZAP.MediaLibrary.ZMediaLibrary.Instance.DeleteMediaObjectAsync(mixlist);
					ZMixMaster.Instance.AddPlaylist(playlistName, "lcp", null);
				}

				// The overlay is dismissed with OK whether or not the playlist was created.
				ZAlertManager.Instance.DismissAlert(pleaseWait, ZAlertResult.OK);
			}
        }
	}
}
