/*
 * Builds one 390×70 list row for a recommended ZMixMediaObject: album art, title, artist, a
 * recommender line, and a "new" icon. The constructor creates and places every child once, with
 * fixed bounds and text sizes. HandleModelUpdate copies metadata from the bound object into those
 * children each time the model changes. HandleSelect passes the object to the app policy. Both
 * handlers cast model to ZMixMediaObject, so a row bound to any other type throws
 * InvalidCastException.
 */
using Valrolio.Gizmos;
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaUtils;
using ZAP.MixMaster;

namespace LibraryBrowser2.PELVAVEL
{
    internal class RecommendationItemGizmo : DataItemGizmo
    {
        /// <summary>
        /// These five children are kept as fields because HandleModelUpdate rewrites each of them;
        /// the two color layers are never touched again.
        /// </summary>
        readonly ImageCacheGizmo _g00;
        readonly TextGizmo _g01;
        readonly TextGizmo _g02;
        readonly TextGizmo _g03;
        readonly ImageGizmo _g04;

        private static readonly ZString _z10 = new ZString ("ValrolioAlbumnArt.xml");
        private static readonly ZString _z14 = new ZString ("ValrolioIconNewGreen.xml");
        private static readonly ZRectangle _z07 = new ZRectangle (0, 0, 390, 70);
        private static readonly ZRectangle _z08 = new ZRectangle (0, 0, 390, 70);
        /// <summary>
        /// The 59×59 art square starts at (5,5), so it ends at y 64 and fits inside the 70-pixel
        /// row height.
        /// </summary>
        private static readonly ZRectangle _z09 = new ZRectangle (5, 5, 59, 59);
        /// <summary>
        /// The three text bands stack down the row: title at y 5 to 29, artist at y 29 to 46,
        /// recommender at y 52 to 66.
        /// </summary>
        private static readonly ZRectangle _z11 = new ZRectangle (73, 5, 179, 24);
        private static readonly ZRectangle _z12 = new ZRectangle (71, 29, 180, 17);
        private static readonly ZRectangle _z13 = new ZRectangle (71, 52, 180, 14);
        /// <summary>
        /// The 48×48 icon starts at x 300, to the right of the text columns, which end by x 252,
        /// and it finishes at x 348, inside the 390 row width.
        /// </summary>
        private static readonly ZRectangle _z15 = new ZRectangle (300, 5, 48, 48);

        internal RecommendationItemGizmo()
        {
            ColorGizmo _temp1 = new ColorGizmo ();
            ColorGizmo _temp2 = new ColorGizmo ();
            _g00 = new ImageCacheGizmo ();
            _g01 = new TextGizmo ();
            _g02 = new TextGizmo ();
            _g03 = new TextGizmo ();
            _g04 = new ImageGizmo ();

            _temp1.Color = ValrolioStyles.White;
            _temp1.Bounds = _z07;

            _temp2.Color = (uint) ZColors.White;
            _temp2.Bounds = _z08;
            _temp2.Transparency = 0;

            _g00.Bounds = _z09;
            _g00.Cache = ValrolioStyles.AlbumArt;
            // Cache and AssetName are set once here; the URL is supplied per object in
            // HandleModelUpdate.
            _g00.AssetName = _z10;

            _g01.Bounds = _z11;
            // Only the title sets Align explicitly; the other two text gizmos keep TextGizmo's
            // default.
            _g01.Align = ZAlign.Left | ZAlign.Top;
            _g01.Size = 15;

            _g02.Bounds = _z12;
            _g02.Size = 12;

            _g03.Bounds = _z13;
            _g03.Size = 12;

            _g04.AssetName = _z14;
            _g04.Bounds = _z15;

            _temp1.AttachTo (this);
            _temp2.AttachTo (this);
            _g00.AttachTo (this);
            _g01.AttachTo (this);
            _g02.AttachTo (this);
            _g03.AttachTo (this);
            _g04.AttachTo (this);
        }

		public override void HandleModelUpdate() {
            var mediaObject = (ZMixMediaObject) model;
            // The URL is replaced on every model update, so a row bound to a new object does not
            // keep the previous object's art.
            _g00.URL = mediaObject.MetaData.AlbumArtURI;
            _g01.Text = mediaObject.MetaData.Title;
            _g02.Text = mediaObject.MetaData.Artist;
            _g03.Text = ContentSummary.GetRecommenderForMedia(mediaObject);
            // Visible is assigned on every update in both directions: a PlayCount of 0 shows the
            // icon and a PlayCount of 3 hides it, so a row never keeps the state from an earlier
            // object.
            _g04.Visible = (mediaObject.PlayCount == 0);
        }

        public override void HandleSelect() {
            var mediaObject = (ZMixMediaObject) model;
            LibraryBrowserApp.Instance.Policy.HandleSelectDataItem(mediaObject);
        }
    }
}
