/*
 * Builds one fixed 390×70 list row for a recently-added entry: an icon, the fixed RecentSongs
 * title, and a second line that summarizes the song count. The constructor creates and lays out
 * all children once. HandleModelUpdate then rewrites only the second line from the bound model's
 * TrackCount. HandleSelect passes that same model to the app's policy, so the row itself keeps no
 * selection state.
 */
using Valrolio.Gizmos;
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace LibraryBrowser2.PELVAVEL
{
    internal class RecentSongsDataItemGizmo : DataItemGizmo
    {
        /// <summary>
        /// The only child kept in a field, because it is the only one changed after construction
        /// (its Line2Text is set in HandleModelUpdate).
        /// </summary>
        readonly TwoStringGizmo _g00;

        /// <summary>
        /// _z04 and _z06 are the same full-row rectangle, so both color layers cover the whole
        /// 390×70 row.
        /// </summary>
        private static readonly ZRectangle _z04 = new ZRectangle (0, 0, 390, 70);
        private static readonly ZString _z05 = new ZString ("HighlightBackground");
        private static readonly ZRectangle _z06 = new ZRectangle (0, 0, 390, 70);
        private static readonly ZRectangle _z07 = new ZRectangle (14, 18, 40, 35);
        private static readonly ZString _z08 = new ZString ("ValrolioIconRecentlyAdded.xml");
        private static readonly ZRectangle _z09 = new ZRectangle (71, 10, 212, 50);
        private static readonly ZRectangle _z10 = new ZRectangle (71, 19, 212, 16);
        private static readonly ZRectangle _z11 = new ZRectangle (71, 39, 212, 18);

        internal RecentSongsDataItemGizmo()
        {
            ColorGizmo _temp1 = new ColorGizmo ();
            ColorGizmo _temp2 = new ColorGizmo ();
            ImageGizmo _temp3 = new ImageGizmo ();
            _g00 = new TwoStringGizmo ();

            _temp1.Color = ValrolioStyles.White;
            _temp1.Bounds = _z04;

            // This layer gets the same name, color, bounds and Transparency of 0 as the rows in
            // UnableToDownloadPage.
            _temp2.Name = _z05;
            _temp2.Color = (uint) ZColors.White;
            _temp2.Bounds = _z06;
            _temp2.Transparency = 0;

            _temp3.Bounds = _z07;
            _temp3.AssetName = _z08;
            _temp3.Align = ZAlign.Center | ZAlign.Top;

            _g00.Bounds = _z09;
            _g00.Line1Bounds = _z10;
            // The title is fixed at construction, so only the second line varies from one model to
            // the next.
            _g00.Line1Text = LibraryBrowserStrings.RecentSongs;
            _g00.Line1Style = ValrolioStyles.ListItemTitle;
            _g00.Line2Bounds = _z11;
            _g00.Line2Style = ValrolioStyles.ListItemStatus;

            _temp1.AttachTo (this);
            _temp2.AttachTo (this);
            _temp3.AttachTo (this);
            _g00.AttachTo (this);
        }

		public override void HandleModelUpdate() {
            // The cast assumes this row is bound only to ValrolioRecentlyAddedLibraryDataItem
            // models.
            var dataItem = (ValrolioRecentlyAddedLibraryDataItem) model;
            // The wording of the count summary comes entirely from
            // ContentSummary.GetSummaryForSongCount.
            _g00.Line2Text = ContentSummary.GetSummaryForSongCount(dataItem.TrackCount);
        }

        public override void HandleSelect() {
            var dataItem = (ValrolioRecentlyAddedLibraryDataItem) model;
            // Uses the same cast as HandleModelUpdate, so a model of another type fails here as
            // well.
            LibraryBrowserApp.Instance.Policy.HandleSelectDataItem(dataItem);
        }
    }
}
