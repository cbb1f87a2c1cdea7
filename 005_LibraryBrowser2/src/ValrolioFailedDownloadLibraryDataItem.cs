/*
 * Represents one failed MixMaster request as a library row. Drawer 0 offers three actions: retry,
 * remove this failure, and remove all failures. The static helpers turn a failure into display
 * text and an icon. Both first check that the item has a FailedRequest, then branch on the item's
 * exact failed-item class (track, album or mix list) and on the request's ErrorType. A combination
 * they do not recognise gives an empty reason or the generic icon.
 */
using ZAP.Core;
using ZAP.Download;
using LibraryCommon;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MixMaster;

namespace LibraryBrowser2
{
	public class ValrolioFailedDownloadLibraryDataItem : ValrolioLibraryDataItem
	{
		public ZMixMasterFailedItem Failure;

		public ValrolioFailedDownloadLibraryDataItem(ZMixMasterFailedItem failure)
		{
			Failure = failure;
			this.IsCollection = false;
		}

		public override void InitializeDrawerAlertArgs(DrawerAlertArgs args, int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{

			if (whichDrawer == 0)
			{
				DrawerOption option = null;
				option = new DrawerOption(LibraryBrowserStrings.RetryFailedDownload, HandleOptionRetryFailedDownload, Failure);
				args.AddOption(option);

				DrawerOption option2 = null;
				option2 = new DrawerOption(LibraryBrowserStrings.RemoveFailedDownloadFromList, HandleOptionRemoveFailedDownloadFromList, Failure);
				args.AddOption(option2);

				DrawerOption option3 = null;
				option3 = new DrawerOption(LibraryBrowserStrings.RemoveAllFailedDownloadsFromList, HandleOptionRemoveAllFailedDownloadsFromList, Failure);
				args.AddOption(option3);
			}
		}

		public override bool ShouldShowDrawerTab(int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			return whichDrawer == 0;
		}

		private void HandleOptionRetryFailedDownload(object args)
		{
			// This assumes the argument is the failure given when the option was built; only its
			// request is null-checked.
			ZMixMasterFailedItem item = (ZMixMasterFailedItem)args;
			if (item.FailedRequest != null)
			{
				item.FailedRequest.RetryRequest();
			}
		}

		private void HandleOptionRemoveFailedDownloadFromList(object args)
		{
			ZMixMasterFailedItem item = (ZMixMasterFailedItem)args;
			if (item.FailedRequest != null)
			{
				ZMixMasterFailedRequest req = item.FailedRequest;
				// This repeats the null check on the request already done above.
				if (req != null)
				{
					req.Delete();
				}
			}
		}

		private void HandleOptionRemoveAllFailedDownloadsFromList(object args)
		{
			// The passed item is ignored, and every failed download is removed.
			ZMixMaster.Instance.RemoveFailedDownloads();
		}
		/// <summary>
		/// NotAvailable and DownloadError give text; any other error gives an empty string.
		/// </summary>
		private static ZString GetReasonForDownloadFailureTrack(ZMixMasterFailedRequest.Error errorType)
		{
			var reason = ZStrings.Empty;

			if (errorType == ZMixMasterFailedRequest.Error.NotAvailable)
			{
				reason = LibraryBrowserStrings.DownloadErrorSongNotAvailable;
			}
			else if (errorType == ZMixMasterFailedRequest.Error.DownloadError)
			{
				reason = LibraryBrowserStrings.DownloadErrorSong;
			}
			return reason;
		}
		
		private static ZString GetReasonForDownloadFailureAlbum(ZMixMasterFailedRequest.Error errorType)
		{
			var reason = ZStrings.Empty;
			
			if (errorType == ZMixMasterFailedRequest.Error.NotAvailable)
			{
				reason = LibraryBrowserStrings.DownloadErrorAlbumNotAvailable;
			}
			else if (errorType == ZMixMasterFailedRequest.Error.DownloadError)
			{
				reason = LibraryBrowserStrings.DownloadErrorAlbum;
			}
			return reason;
		}
		
		/// <summary>
		/// Unlike the track and album helpers, mix lists also map EmptyContainer to the empty-list
		/// message.
		/// </summary>
		private static ZString GetReasonForDownloadFailureMixList(ZMixMasterFailedRequest.Error errorType)
		{
			var reason = ZStrings.Empty;

			if (errorType == ZMixMasterFailedRequest.Error.NotAvailable)
			{
				reason = LibraryBrowserStrings.DownloadErrorMixNotAvailable;
			}
			else if (errorType == ZMixMasterFailedRequest.Error.DownloadError) {
				reason = LibraryBrowserStrings.DownloadErrorMix;
			}
			else if (errorType == ZMixMasterFailedRequest.Error.EmptyContainer) {
				reason = LibraryBrowserStrings.DownloadErrorEmptyList;
			}
			return reason;
		}

		/// <summary>
		/// Returns an empty string for a null item, for an item with no request, or when no helper
		/// matches.
		/// </summary>
		public static ZString GetReasonForDownloadFailure(ZMixMasterFailedItem item)
		{
			var reason = ZStrings.Empty;
			
			if (item == null)
			{
				return reason;
			}
			if(item.FailedRequest == null)
			{
				return reason;
			}
			// A result code of -1028 is reported with the device-full message, and this check wins
			// over any ErrorType.
			if ((int)item.FailedRequest.ResultCode == -1028)
			{
				reason = LibraryBrowserStrings.DownloadErrorDeviceWasFull;
			}
			else
			{
				var errorType = item.FailedRequest.ErrorType;
				var type = item.GetType();
				
				// These are exact type tests, so a subclass of the three failed-item classes gets
				// no reason.
				if (type == typeof(ZMixMasterFailedTrackItem))
				{
					reason = GetReasonForDownloadFailureTrack(errorType);
				}
				else if (type == typeof(ZMixMasterFailedAlbumItem))
				{
					reason = GetReasonForDownloadFailureAlbum(errorType);
				}
				else if (type == typeof(ZMixMasterFailedMixListItem))
				{
					reason = GetReasonForDownloadFailureMixList(errorType);
				}
			}
			return reason;
		}

		/// <summary>
		/// The item must be non-null, because FailedRequest is read without a check.
		/// </summary>
		public static ZImage GetImage(ZMixMasterFailedItem item)
		{
			var icon = LibraryStyles.UnableToDownloadIcon;
			// A failed item without a request keeps the generic icon.
			if (item.FailedRequest == null)
			{
				return icon;
			}
			var errorType = item.FailedRequest.ErrorType;

			// Only NotAvailable failures get a type-specific icon; every other error keeps the
			// generic unable-to-download icon.
			if (errorType == ZMixMasterFailedRequest.Error.NotAvailable)
			{
				var type = item.GetType();
				if (type == typeof(ZMixMasterFailedTrackItem))
				{
					icon = LibraryStyles.UnableToDownloadSongIcon;
				}
				else if (type == typeof(ZMixMasterFailedAlbumItem))
				{
					icon = LibraryStyles.UnableToDownloadAlbumIcon;
				}
				else if (type == typeof(ZMixMasterFailedMixListItem))
				{
					icon = LibraryStyles.UnableToDownloadMixIcon;
				}
			}
			return icon;
		}
	}

}
