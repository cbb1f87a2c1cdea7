/*
 * Builds the full-screen recommendations page: one data list wired to a scrollbar and a status
 * text gizmo, with a RecommendationItemGizmo created for every item whatever its type.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaUtils;

using Valrolio.Gizmos;

namespace LibraryBrowser2.PELVAVEL
{
    /// <summary>
    /// Page of recommendations. It derives from the plain ZAP list page, unlike the Valrolio list
    /// pages used elsewhere.
    /// </summary>
    class RecommendationsPage : ZAP.Gizmos.DataListPageGizmo
    {
        internal readonly ValrolioDataListGizmo RecommendationsList;
        internal readonly ValrolioScrollbarGizmo Scroller;
        internal readonly ValrolioDataStatusTextGizmo EmptyText;

        internal RecommendationsPage()
        {
            RecommendationsList = new ValrolioDataListGizmo();
            RecommendationsList.OnCreateItem += CreateItemHandler;
            Scroller = new ValrolioScrollbarGizmo();
            EmptyText = new ValrolioDataStatusTextGizmo();

            // The page is full-screen, like the artist page, and unlike the 320 by 200 mix songs
            // page.
            Bounds = ValrolioStyles.FullScreen;

            List = RecommendationsList;
            RecommendationsList.Scrollbar = Scroller;
            RecommendationsList.StatusGizmo = EmptyText;

            EmptyText.Bounds = LibraryStyles.EmptyTextBounds;
            EmptyText.Size = 15;
            EmptyText.Align = LibraryStyles.PageEmptyTextAlign;
            EmptyText.Ellipsis = LibraryStyles.PageEmptyTextEllipsis;
            // Unlike the artist and mix pages, this page gives the status gizmo its own empty-list
            // message.
            EmptyText.EmptyText = LibraryBrowserStrings.RecommendationsEmptyText;

            RecommendationsList.AttachTo(this);
            Scroller.AttachTo(this);
            EmptyText.AttachTo(this);
        }

        private ZAP.Gizmos.DataItemGizmo CreateItemHandler(IZDataItem item)
        {
            // The item argument is ignored, so every row uses the same gizmo type.
            ZAP.Gizmos.DataItemGizmo g = new RecommendationItemGizmo();
            return g;
        }
    }
}
