/*
 * Builds a full-screen page that lists failed downloads. The constructor wires a
 * ValrolioDataListGizmo to a scrollbar and to a status text that shows UnableToDownloadEmptyText.
 * It also registers CreateItemHandler_0, which picks a row class for each data item by its runtime
 * type: failed tracks, failed albums, or anything else. The three nested row classes reuse the
 * page's static layout rectangles. Each fills an icon and its text lines from the item's
 * FailedRequest metadata and from the helpers on ValrolioFailedDownloadLibraryDataItem.
 */
using Valrolio.Gizmos;
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MixMaster;

namespace LibraryBrowser2.PELVAVEL
{
    internal class UnableToDownloadPage : DataListPageGizmo
    {
        /// <summary>
        /// The same list object is also assigned to the base page's List property in the
        /// constructor.
        /// </summary>
        internal readonly ValrolioDataListGizmo DataList;
        internal readonly ValrolioScrollbarGizmo Scroller;
        internal readonly ValrolioDataStatusTextGizmo EmptyText;

        /// <summary>
        /// These static rectangles and the layer name are shared by all three nested row classes.
        /// Each row is the same 390×70 size as the other list rows, with a 40×35 icon at (14,18).
        /// </summary>
        private static readonly ZString _z13 = new ZString ("HighlightBackground");
        private static readonly ZRectangle _z12 = new ZRectangle (0, 0, 390, 70);
        private static readonly ZRectangle _z14 = new ZRectangle (0, 0, 390, 70);
        private static readonly ZRectangle _z15 = new ZRectangle (14, 18, 40, 35);
        /// <summary>
        /// The text bands stack at y 8 to 30 (15-point line), y 32 to 47 and y 49 to 65 (12-point
        /// lines).
        /// </summary>
        private static readonly ZRectangle _z16 = new ZRectangle (71, 8, 212, 22);
        private static readonly ZRectangle _z17 = new ZRectangle (71, 32, 212, 15);
        private static readonly ZRectangle _z18 = new ZRectangle (71, 49, 212, 16);

        internal UnableToDownloadPage () {
            DataList = new ValrolioDataListGizmo ();
            // This handler is the only place rows are created, so every item in this list goes
            // through its type tests.
            DataList.OnCreateItem += CreateItemHandler_0;
            Scroller = new ValrolioScrollbarGizmo ();
            EmptyText = new ValrolioDataStatusTextGizmo ();

            Bounds = ValrolioStyles.FullScreen;

            // Hands the list to the base DataListPageGizmo and connects the scrollbar and status
            // text to the list itself.
            List = DataList;
            DataList.Scrollbar = Scroller;
            DataList.StatusGizmo = EmptyText;

            EmptyText.Bounds = LibraryStyles.EmptyTextBounds;
            EmptyText.EmptyText = LibraryBrowserStrings.UnableToDownloadEmptyText;
            EmptyText.Size = 15;
            EmptyText.Align = ZAlign.Center;
            EmptyText.Ellipsis = ZAlign.Right;

            DataList.AttachTo (this);
            Scroller.AttachTo (this);
            EmptyText.AttachTo (this);
        }

        /// <summary>
        /// The tests run in order, and any other type falls through to DataItemGizmo_2. For
        /// example, a ZMixMasterFailedAlbumItem fails the first test, matches the second, and gets
        /// a DataItemGizmo_1. DataItemGizmo_2 casts its model to ZMixMasterFailedMixListItem, so an
        /// item of any other type reaching it throws when its model is updated.
        /// </summary>
        private DataItemGizmo CreateItemHandler_0 (IZDataItem item) {
            if (item is ZMixMasterFailedTrackItem) {
                return new DataItemGizmo_0 ();
            }

            if (item is ZMixMasterFailedAlbumItem) {
                return new DataItemGizmo_1 ();
            }

            return new DataItemGizmo_2 ();
        }

        /// <summary>
        /// Row for a failed track: a status image, the title, the artist, and the failure reason on
        /// three text lines.
        /// </summary>
        internal sealed class DataItemGizmo_0 : DataItemGizmo
        {
            readonly ImageGizmo _g06;
            readonly TextGizmo _g07;
            readonly TextGizmo _g08;
            readonly TextGizmo _g09;

            internal DataItemGizmo_0 () {
                ColorGizmo _temp1 = new ColorGizmo ();
                ColorGizmo _temp2 = new ColorGizmo ();
                _g06 = new ImageGizmo ();
                _g07 = new TextGizmo ();
                _g08 = new TextGizmo ();
                _g09 = new TextGizmo ();

                _temp1.Color = ValrolioStyles.White;
                _temp1.Bounds = _z12;

                _temp2.Name = _z13;
                _temp2.Color = (uint) ZColors.White;
                _temp2.Bounds = _z14;
                _temp2.Transparency = 0;

                // No AssetName is set; the image is assigned for each item in HandleModelUpdate.
                _g06.Bounds = _z15;
                _g06.Align = ZAlign.Center | ZAlign.Top;

                _g07.Bounds = _z16;
                _g07.Align = ZAlign.Left | ZAlign.Top;
                _g07.Size = 15;

                _g08.Bounds = _z17;
                _g08.Size = 12;

                _g09.Bounds = _z18;
                _g09.Size = 12;

                _temp1.AttachTo (this);
                _temp2.AttachTo (this);
                _g06.AttachTo (this);
                _g07.AttachTo (this);
                _g08.AttachTo (this);
                _g09.AttachTo (this);
            }

            public override void HandleModelUpdate() {
                var item = (ZMixMasterFailedTrackItem) model;
                // The image and the reason text come from static helpers on
                // ValrolioFailedDownloadLibraryDataItem, which take the failed item itself.
                _g06.Image = ValrolioFailedDownloadLibraryDataItem.GetImage(item);
                _g07.Text = item.FailedRequest.MetaData.Title;
                _g08.Text = item.FailedRequest.MetaData.Artist;
                _g09.Text = ValrolioFailedDownloadLibraryDataItem.GetReasonForDownloadFailure(item);
            }
        }


        /// <summary>
        /// Same layout as DataItemGizmo_0, field for field. It differs only in the model cast and
        /// in showing the album name on the first line.
        /// </summary>
        internal sealed class DataItemGizmo_1 : DataItemGizmo
        {
            readonly ImageGizmo _g19;
            readonly TextGizmo _g20;
            readonly TextGizmo _g21;
            readonly TextGizmo _g22;

            internal DataItemGizmo_1 () {
                ColorGizmo _temp1 = new ColorGizmo ();
                ColorGizmo _temp2 = new ColorGizmo ();
                _g19 = new ImageGizmo ();
                _g20 = new TextGizmo ();
                _g21 = new TextGizmo ();
                _g22 = new TextGizmo ();

                _temp1.Color = ValrolioStyles.White;
                _temp1.Bounds = _z12;

                _temp2.Name = _z13;
                _temp2.Color = (uint) ZColors.White;
                _temp2.Bounds = _z14;
                _temp2.Transparency = 0;

                _g19.Bounds = _z15;
                _g19.Align = ZAlign.Center | ZAlign.Top;

                _g20.Bounds = _z16;
                _g20.Align = ZAlign.Left | ZAlign.Top;
                _g20.Size = 15;

                _g21.Bounds = _z17;
                _g21.Size = 12;

                _g22.Bounds = _z18;
                _g22.Size = 12;

                _temp1.AttachTo (this);
                _temp2.AttachTo (this);
                _g19.AttachTo (this);
                _g20.AttachTo (this);
                _g21.AttachTo (this);
                _g22.AttachTo (this);
            }

			public override void HandleModelUpdate() {
                var item = (ZMixMasterFailedAlbumItem) model;
                _g19.Image = ValrolioFailedDownloadLibraryDataItem.GetImage(item);
                // Album rows put MetaData.Album on the first line, where track rows put the Title.
                _g20.Text = item.FailedRequest.MetaData.Album;
                _g21.Text = item.FailedRequest.MetaData.Artist;
                _g22.Text = ValrolioFailedDownloadLibraryDataItem.GetReasonForDownloadFailure(item);
            }
        }

        /// <summary>
        /// Has only two text lines, so _z18 is not used. The failure reason moves up into the _z17
        /// band that the other rows use for the artist.
        /// </summary>
        internal sealed class DataItemGizmo_2 : DataItemGizmo
        {
            readonly ImageGizmo _g25;
            readonly TextGizmo _g26;
            readonly TextGizmo _g27;

            internal DataItemGizmo_2 () {
                ColorGizmo _temp1 = new ColorGizmo ();
                ColorGizmo _temp2 = new ColorGizmo ();
                _g25 = new ImageGizmo ();
                _g26 = new TextGizmo ();
                _g27 = new TextGizmo ();

                _temp1.Color = ValrolioStyles.White;
                _temp1.Bounds = _z12;

                _temp2.Name = _z13;
                _temp2.Color = (uint) ZColors.White;
                _temp2.Bounds = _z14;
                _temp2.Transparency = 0;

                _g25.Bounds = _z15;
                _g25.Align = ZAlign.Center | ZAlign.Top;

                _g26.Bounds = _z16;
                _g26.Align = ZAlign.Left | ZAlign.Top;
                _g26.Size = 15;

                _g27.Bounds = _z17;
                _g27.Size = 12;

                _temp1.AttachTo (this);
                _temp2.AttachTo (this);
                _g25.AttachTo (this);
                _g26.AttachTo (this);
                _g27.AttachTo (this);
            }

			public override void HandleModelUpdate() {
                var item = (ZMixMasterFailedMixListItem) model;
                _g25.Image = ValrolioFailedDownloadLibraryDataItem.GetImage(item);
                // The first line is made by concatenating LibraryBrowserStrings.Like, then
                // LikeSep, then the mix title, with nothing added between them.
                _g26.Text = LibraryBrowserStrings.Like + LibraryBrowserStrings.LikeSep + item.FailedRequest.MetaData.Title;
                // The reason appears on the second line here, instead of the third line used by
                // the track and album rows.
                _g27.Text = ValrolioFailedDownloadLibraryDataItem.GetReasonForDownloadFailure(item);
            }
        }
    }
}
