/*
 * Handles the top-level menu page. Selecting a row pushes the page stored on that menu item, and
 * releasing PlayPause on the photo library row starts a slideshow over the library's model. Other
 * events go on to the shared page base.
 */
using System.Collections.Generic;

using ZAP.Gizmos;
using ZAP.Core;

using Valrolio;
using Valrolio.Gizmos;

using MediaBrowser.PELVAVEL;

namespace MediaBrowser
{
    public class MediaBrowserMainPageGizmo : MediaBrowserPageGizmo
    {
        public MediaBrowserMainPageGizmo()
            : base()
        {}

        #region ZGizmo
        public override bool HandleUIEvent(ZUIEvent evt)
        {
            if(!Activated)
                return false;

            ZButtonEvent be = evt as ZButtonEvent;
            if (be != null)
            {
                switch (be.Button)
                {
                    case ZButton.PlayPause:
                        // Only the release acts, and only for the photo library row when it holds
                        // at least one photo; PlayPause is consumed either way and never reaches
                        // the base handler.
                        if (be.State == ZButtonState.Released)
                        {
                            MediaBrowserPlaylistItem item = List.Current as MediaBrowserPlaylistItem;
                            if(item != null && item.Name == MediaBrowserStrings.PhotoLibrary && item.Count > 0)
                            {
                                DataListPageGizmo page = (DataListPageGizmo)PageGizmo.CreatePage(typeof(MediaBrowserPhotoSlideShowPage));
                                PageStack.Push(page);
                                page.Model = item.Model;
                            }
                        }
                        return true;
                }
            }


            return base.HandleUIEvent (evt);
        }
        #endregion


        protected override void HandleSelect(BaseDataListGizmo list, IZDataItem item)
        {
            // This is a direct cast, so a row of any other type throws InvalidCastException here.
            MediaBrowserMenuItem mediaitem = (MediaBrowserMenuItem)item;
            PageStack.Push(mediaitem.NextPage);
        }


    }
}
