/*
 * Lists the contents of one folder or album. Nested collections drill down into another photos
 * page, and single photos open a slideshow at the current row. PlayPause release and row selection
 * both go through PushSlideShowPage, which reads List.Current rather than the selected item.
 * Drawer tab 0 can offer removal of items whose URI or image begins with "zsm", and Refresh All
 * when ParentItem is a ZPhotoAlbum. Refresh All waits for a connection with the same one-shot
 * delegate pattern as the albums page.
 */
using System;

using ZAP.Gizmos;
using ZAP.Utils;
using ZAP.Core;
using ZAP.Storage;

using Valrolio;
using Valrolio.Gizmos;

using ZAP.MediaUtils;
using ZAP.Network;

using MediaBrowser.PELVAVEL;

namespace MediaBrowser
{
    public class MediaBrowserPhotosPageGizmo : MediaBrowserPageGizmo, IDrawerProvider
    {
        /// <summary>
        /// Set by the albums page before the push, while pages drilled into from this one leave it
        /// null; only whether it is a ZPhotoAlbum is checked here.
        /// </summary>
        public ZDataItem ParentItem;

        ZNetworkManager.NetworkConnectedDelegate networkConnectedDelegate;

        public MediaBrowserPhotosPageGizmo()
        {
        }


        /// <summary>
        /// Prefix that decides which rows the drawer offers to remove.
        /// </summary>
        static ZString sZsm = new ZString("zsm");


        public override void Disapparate()
        {
            // Drops a waiting refresh so that the static network event stops holding this page
            // once it is hidden.
            if (networkConnectedDelegate != null)
            {
                ZNetworkManager.OnNetworkConnected -= networkConnectedDelegate;
                networkConnectedDelegate = null;
            }

            base.Disapparate();
        }


        #region ZGizmo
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
                        // The press only requests button details, and the slideshow opens on
                        // release; PlayPause never reaches the base handler.
                        if (be.State == ZButtonState.Pressed)
                            RequestButtonDetails(be, 0, 0);
                        if (be.State == ZButtonState.Released)
                        {
                            PushSlideShowPage();
                        }

                        return true;
                }
            }

            return base.HandleUIEvent (evt);
        }
        #endregion


        protected override void HandleSelect(BaseDataListGizmo list, IZDataItem item)
        {
            ZMediaObject mediaObj = item as ZMediaObject;
            if(mediaObj != null)
            {
                // A collection drills down into another photos page built from its own model,
                // while a single item opens the slideshow.
                if(mediaObj.IsCollection == true)
                {
                    DataListPageGizmo page = (DataListPageGizmo)PageGizmo.CreatePage(typeof(MediaBrowserPhotosPage));
                    page.Model = mediaObj.Model;
                    PageStack.Push(page);
                }
                else
                {
                    PushSlideShowPage();
                }
    
                return;
            }
            else if(item is ZPhoto)
            {
                // PushSlideShowPage reads List.Current, not the item argument.
                PushSlideShowPage();
                return;
            }

            // Albums drill down without setting ParentItem, so their page shows no Refresh All
            // entry.
            ZPhotoAlbum album = item as ZPhotoAlbum;
            if(album != null)
            {
                DataListPageGizmo page = (DataListPageGizmo)PageGizmo.CreatePage(typeof(MediaBrowserPhotosPage));
                page.Title = album.Label;
                page.Model = album.Model;
                PageStack.Push(page);
            }
        }


        /// <summary>
        /// Returns true when a slideshow page was pushed, and false when List is null or the
        /// current row is none of the three handled types. Collections and albums give the
        /// slideshow their own model, while single media objects and photos pass the whole list
        /// model plus List.Index, for example 3 when the fourth row is current.
        /// </summary>
        bool PushSlideShowPage()
        {
            if(List != null)
            {
                ZMediaObject mediaObj = List.Current as ZMediaObject;
                if(mediaObj != null)
                {
                    if(mediaObj.IsCollection)
                    {
                        DataListPageGizmo page = (DataListPageGizmo)PageGizmo.CreatePage(typeof(MediaBrowserPhotoSlideShowPage));
                        PageStack.Push(page);
                        page.Model = mediaObj.Model;
                    }
                    else
                    {
                        DataListPageGizmo page = (DataListPageGizmo)PageGizmo.CreatePage(typeof(MediaBrowserPhotoSlideShowPage));
                        PageStack.Push(page);
                        page.SetModel(List.Model, List.Index);
                    }
                    return true;
                }
                else
                {
                    ZPhoto photo = List.Current as ZPhoto;
                    if(photo != null)
                    {
                        DataListPageGizmo page = (DataListPageGizmo)PageGizmo.CreatePage(typeof(MediaBrowserPhotoSlideShowPage));
                        PageStack.Push(page);
                        page.SetModel(List.Model, List.Index);
                        return true;
                    }
                    else
                    {
                        ZPhotoAlbum album = List.Current as ZPhotoAlbum;
                        if(album != null)
                        {
                            DataListPageGizmo page = (DataListPageGizmo)PageGizmo.CreatePage(typeof(MediaBrowserPhotoSlideShowPage));
                            PageStack.Push(page);
                            page.Model = album.Model;
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        #region IDrawerProvider

        public ZAP.Gizmos.DrawerAlertArgs GetDrawerAlertArgs(int i)
        {
            ValrolioDrawerAlertArgs args = new ValrolioDrawerAlertArgs(i);
            // Only tab 0 is filled; each matching branch adds its option to FirstDrawerOption in
            // turn.
            if(i == 0)
            {
                if(List != null)
                {
                    ZMediaObject mediaObj = List.Current as ZMediaObject;
                    // Removal needs a non-collection item whose URI is non-null and starts with
                    // "zsm". The option carries List.Current as captured now, which RemovePhoto
                    // later receives.
                    if(mediaObj != null && !mediaObj.IsCollection && mediaObj.URI != null && mediaObj.URI.StartsWith(sZsm))
                    {
                        args.FirstDrawerOption.AddOption(new DrawerOption(MediaBrowserStrings.RemovePhoto, new DrawerOption.ActionDelegate(RemovePhoto), List.Current));
                        args.OnResponse += HandleDrawerResponse;
                    }
 
                    ZPhoto photo = List.Current as ZPhoto;
                    // ZPhoto rows qualify by their Image string instead of a URI.
                    if(photo != null && photo.Image.StartsWith(sZsm))
                    {
                        args.FirstDrawerOption.AddOption(new DrawerOption(MediaBrowserStrings.RemovePhoto, new DrawerOption.ActionDelegate(RemovePhoto), List.Current));
                        args.OnResponse += HandleDrawerResponse;
                    }
                }


                // True only for pages opened from an album row on the albums page, which sets
                // ParentItem.
                if(ParentItem is ZPhotoAlbum)
                {
                    args.FirstDrawerOption.AddOption(new DrawerOption(MediaBrowserStrings.RefreshAll, new DrawerOption.ActionDelegate(RefreshAll), null));
                    args.OnResponse += HandleDrawerResponse;
                }
            }

            return args;
        }


        /// <summary>
        /// Decides tab visibility from the current row and ParentItem, tested in the same order as
        /// GetDrawerAlertArgs.
        /// </summary>
        public bool ShouldShowDrawerTab(int i)
        {
            if(i == 0)
            {
                if(List != null)
                {
                    ZMediaObject mediaObj = List.Current as ZMediaObject;
                    if(mediaObj != null && !mediaObj.IsCollection && mediaObj.URI != null && mediaObj.URI.StartsWith(sZsm))
                        return true;

                    ZPhoto photo = List.Current as ZPhoto;
                    if(photo != null)
                        return true;
                }

                if(ParentItem is ZPhotoAlbum)
                    return true;
            }
            return false;
        }


        private void HandleDrawerResponse(ZAlertArgs args, ZAlertResult result)
        {
        }


        void RemovePhoto(object data)
        {
            // The data is the row captured when the drawer was built, so the deletion targets that
            // row even if the selection has since moved; anything that is not a ZMediaObject is
            // ignored.
            ZMediaObject mediaObj = data as ZMediaObject;
            if(mediaObj != null)
            {
                mediaObj.Delete();
            }
        }


        #region Refresh

        void RefreshAll(object data)
        {
            // With no State nothing happens. When Setup succeeds the list refreshes at once;
            // otherwise one waiting handler replaces any earlier one.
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
            // One-shot: the refresh runs only on a successful connection, and the handler
            // unsubscribes in either case.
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
