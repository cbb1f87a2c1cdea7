/*
 * Lists photo album rows, which are either MediaBrowserPlaylistItem folders or ZPhotoAlbum
 * entries. Selecting a row pushes a MediaBrowserPhotosPage for it with ParentItem set, while
 * releasing PlayPause opens a slideshow of the current row instead. Drawer tab 0 offers the
 * current folder's options and, on MediaBrowserFlickrAlbumsPage subclasses, a Refresh All action.
 * When the network is not ready, Refresh All parks a one-shot network-connected handler in
 * networkConnectedDelegate, which is removed after it fires or when the page disappears.
 */
using ZAP.Gizmos;
using ZAP.Utils;
using ZAP.Core;

using Valrolio;
using Valrolio.Gizmos;

using ZAP.MediaUtils;
using ZAP.Network;

using MediaBrowser.PELVAVEL;


namespace MediaBrowser
{
    public class MediaBrowserPhotoAlbumsPageGizmo : MediaBrowserPageGizmo, IDrawerProvider
    {
        /// <summary>
        /// Non-null only while a refresh waits for a connection; RefreshAll, OnNetworkConnected and
        /// Disapparate together keep at most one subscription alive.
        /// </summary>
        ZNetworkManager.NetworkConnectedDelegate networkConnectedDelegate;

        public MediaBrowserPhotoAlbumsPageGizmo()
        {
        }


        public static ZString sPhotosPath   = new ZString("photos.png");


        #region ZGizmo
        public override void Disapparate()
        {
            // Cancels any waiting refresh so that the static network event no longer references
            // this page after it leaves the screen.
            if (networkConnectedDelegate != null)
            {
                ZNetworkManager.OnNetworkConnected -= networkConnectedDelegate;
                networkConnectedDelegate = null;
            }

            base.Disapparate();
        }

        public override bool HandleUIEvent(ZUIEvent evt)
        {
            if (!Activated)
                return false;

            ZButtonEvent be = evt as ZButtonEvent;
            if (be != null)
            {
                switch (be.Button)
                {
                    case ZButton.PlayPause:
                        // The press only requests button details; the slideshow is opened on
                        // release.
                        if (be.State == ZButtonState.Pressed)
                            RequestButtonDetails(be, 0, 0);
                        if (be.State == ZButtonState.Released)
                        {
                            MediaBrowserMenuItem item = List.Current as MediaBrowserMenuItem;
                            if(item != null)
                            {
                                MediaBrowserPlaylistItem folder = item as MediaBrowserPlaylistItem;
                                // An empty folder swallows the button without opening a slideshow.
                                if(folder != null && folder.Count == 0)
                                    return true;

								// The page is pushed before its model is assigned, the same order
								// the main page uses.
								DataListPageGizmo page = (DataListPageGizmo)PageGizmo.CreatePage(typeof(MediaBrowserPhotoSlideShowPage));
                                PageStack.Push(page);
                                page.Model = item.Model;
                                return true;
                            }

                            // Reached only when the current row is not a MediaBrowserMenuItem.
                            ZPhotoAlbum photoItem = List.Current as ZPhotoAlbum;
                            if(photoItem != null)
                            {
                                DataListPageGizmo page = (DataListPageGizmo)PageGizmo.CreatePage(typeof(MediaBrowserPhotoSlideShowPage));
                                PageStack.Push(page);
                                page.Model = photoItem.Model;
                                return true;
                            }

                        }

                        // PlayPause is consumed even when the current row matches neither type.
                        return true;
                }
            }

            return base.HandleUIEvent (evt);
        }
        #endregion


        protected override void HandleSelect(BaseDataListGizmo list, IZDataItem item)
        {
            // Folders are checked before albums. A folder titles the page with its Name and an
            // album with its Label. Either one becomes ParentItem, which the photos page tests to
            // offer Refresh All for albums.
            MediaBrowserPlaylistItem folder = item as MediaBrowserPlaylistItem;
            if(folder != null)
            {
                MediaBrowserPhotosPage page = (MediaBrowserPhotosPage)PageGizmo.CreatePage(typeof(MediaBrowserPhotosPage));
                page.Title = folder.Name;
                page.ParentItem = folder;
                page.Model = folder.Model;
                PageStack.Push(page);

                return;
            }

            ZPhotoAlbum album = item as ZPhotoAlbum;
            if(album != null)
            {
                MediaBrowserPhotosPage page = (MediaBrowserPhotosPage)PageGizmo.CreatePage(typeof(MediaBrowserPhotosPage));
                page.ParentItem = album;
                page.Model = album.Model;
                page.Title = album.Label;
                PageStack.Push(page);
            }
        }


        public static ZString GetAssetName(ZString name)
        {
            if(name == MediaBrowserStrings.TodaysInteresting)
                return sPhotosPath;

            if(name == MediaBrowserStrings.YourPhotos)
                return sPhotosPath;

            return sPhotosPath;
        }
        #region IDrawerProvider

        public ZAP.Gizmos.DrawerAlertArgs GetDrawerAlertArgs(int i)
        {
            ValrolioDrawerAlertArgs args = new ValrolioDrawerAlertArgs(i);
            // Only drawer index 0 gets content; any other index returns args with nothing added.
            if(i == 0)
            {
                if(List != null)
                {
                    MediaBrowserPlaylistItem item = List.Current as MediaBrowserPlaylistItem;
                    if(item != null && item.optionsArray != null && item.Count > 0)
                    {
                        // The first drawer option's model becomes the folder's optionsArray, and
                        // the Flickr branch below may then add Refresh All to that same option.
                        args.FirstDrawerOption.Model = ((MediaBrowserMenuItem)List.Current).optionsArray;
                        args.OnResponse += HandleDrawerResponse;
                    }
                }

                // Checked apart from List, so a Flickr albums page offers Refresh All even with no
                // current row.
                if(this is MediaBrowserFlickrAlbumsPage)
                {
                    args.FirstDrawerOption.AddOption(new DrawerOption(MediaBrowserStrings.RefreshAll, new DrawerOption.ActionDelegate(RefreshAll), null));
                    args.OnResponse += HandleDrawerResponse;
                }
            }

            return args;
        }


        public bool ShouldShowDrawerTab(int i)
        {
            // Returns true in the cases where GetDrawerAlertArgs fills tab 0, except that a null
            // List hides the tab even on a Flickr page.
            if(i == 0 && List != null)
            {
                MediaBrowserPlaylistItem item = List.Current as MediaBrowserPlaylistItem;
                if(item != null && item.optionsArray != null && item.Count > 0)
                    return true;

                if(this is MediaBrowserFlickrAlbumsPage)
                    return true;
            }

            return false;
        }


        public void HandleDrawerResponse(ZAlertArgs args, ZAlertResult result)
        {
        }


        #region Refresh

        /// <summary>
        /// Refreshes now if the network can be set up; otherwise it waits for the next connection
        /// event. Calling again while waiting replaces the tracked delegate.
        /// </summary>
        void RefreshAll(object data)
        {
            // A null State makes the action do nothing, and a successful Setup refreshes at once
            // without touching any handler already waiting.
            if(State != null)
            {
                if(ZNetworkManager.Instance.Setup())
                {
                    State.Refresh();
                }
                else
                {
                    if (networkConnectedDelegate != null)
                        ZNetworkManager.OnNetworkConnected -= networkConnectedDelegate;
                    networkConnectedDelegate = new ZNetworkManager.NetworkConnectedDelegate(OnNetworkConnected);
                    ZNetworkManager.OnNetworkConnected += networkConnectedDelegate;
                }
            }
        }


        void OnNetworkConnected(bool connected)
        {
            // Runs once per wait: a failed connection skips the refresh but still unsubscribes, so
            // Refresh All has to be picked again.
            if(connected)
            {
                State.Refresh();
            }

            ZNetworkManager.OnNetworkConnected -= networkConnectedDelegate;
            networkConnectedDelegate = null;
        }
        #endregion


        #endregion

    }
}
