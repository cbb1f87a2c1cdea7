/*
 * Lays out library video playback as a full-screen VideoGizmo with two ColorGizmo overlays. The
 * top bar holds the playlist title and a dividing line. The bottom bar holds the progress panel, a
 * battery gizmo and the drawer tabs. The constructor builds both overlays first, then reads their
 * inner title and progress gizmos to fill the base view's Playlist and Progress. It also passes
 * the overlays themselves as SkinTop and SkinBottom. The video is attached before the overlays.
 */
namespace PELVAVEL
{
    using ZAP.Gizmos;
    using ZAP.Graphics;
    using Valrolio.Gizmos;
    using Valrolio.NowPlaying;

    /// <summary>
    /// Skin implementation for ValrolioLibraryVideoView.
    /// </summary>
    internal class ValrolioLibraryVideoSkin : ValrolioLibraryVideoView
    {
        /// <summary> Skin content. </summary>
        internal readonly VideoGizmo ValrolioLibraryVideoSkinContent;
        /// <summary> Skin top. </summary>
        internal readonly ValrolioLibraryVideoSkin.ColorGizmo_0 ValrolioLibraryVideoSkinTop;
        /// <summary> Skin bottom. </summary>
        internal readonly ValrolioLibraryVideoSkin.ColorGizmo_1 ValrolioLibraryVideoSkinBottom;

        /// <summary>
        /// Rectangles for the top and bottom overlays. The first is the top bar, just below the
        /// title line (_z05) and its dividing line (_z06), so the video shows under it.
        /// </summary>
        private static readonly ZRectangle _z03 = new ZRectangle(0,0,480,70);
        private static readonly ZRectangle _z05 = new ZRectangle(10,30,460,20);
        private static readonly ZRectangle _z06 = new ZRectangle(10,60,460,1);
        /// <summary>
        /// _z10 is the bottom bar. _z12 and _z13 place the progress panel and battery inside it,
        /// and _z14 and _z16 size the drawer-tabs wrapper and its tabs.
        /// </summary>
        private static readonly ZRectangle _z10 = new ZRectangle(0,670,480,130);
        private static readonly ZRectangle _z12 = new ZRectangle(0,0,480,480);
        private static readonly ZRectangle _z13 = new ZRectangle(10,10,70,32);
        private static readonly ZRectangle _z14 = new ZRectangle(0,480,480,180);
        private static readonly ZRectangle _z16 = new ZRectangle(80,0,400,180);
        
        /// <summary>
        /// Initializes a new instance of the ValrolioLibraryVideoSkin class.
        /// </summary>
        internal ValrolioLibraryVideoSkin()
        {
            // Both overlays must exist before the Playlist and Progress assignments read their
            // nested fields. Reading a field through a null overlay would throw a
            // NullReferenceException.
            this.ValrolioLibraryVideoSkinContent = new VideoGizmo();
            this.ValrolioLibraryVideoSkinTop = new ValrolioLibraryVideoSkin.ColorGizmo_0();
            this.ValrolioLibraryVideoSkinBottom = new ValrolioLibraryVideoSkin.ColorGizmo_1();

            this.Bounds = ValrolioStyles.FullScreen;
            // The base view gets the overlays' inner gizmos here, not overlays of its own.
            // Playlist is the top bar's title text and Progress is the bottom bar's panel.
            this.Playlist = this.ValrolioLibraryVideoSkinTop.ValrolioLibraryVideoSkinPlaylist;
            this.Progress = this.ValrolioLibraryVideoSkinBottom.ValrolioLibraryVideoSkinProgress;
            this.SkinTop = this.ValrolioLibraryVideoSkinTop;
            this.SkinBottom = this.ValrolioLibraryVideoSkinBottom;
            // The video fills the whole screen. The overlays attached after it cover its top and
            // bottom parts.
            this.ValrolioLibraryVideoSkinContent.Bounds = ValrolioStyles.FullScreen;

            this.ValrolioLibraryVideoSkinContent.AttachTo(this);
            this.ValrolioLibraryVideoSkinTop.AttachTo(this);
            this.ValrolioLibraryVideoSkinBottom.AttachTo(this);
        }

        /// <summary>
        /// Top overlay: an AlmostBlack bar holding the playlist title and a dividing line. Its
        /// title gizmo is kept in a field so the outer skin can pass it to the base view as
        /// Playlist.
        /// </summary>
        internal sealed class ColorGizmo_0 : ColorGizmo
        {
            internal readonly CrossFadeTextGizmo ValrolioLibraryVideoSkinPlaylist;
            
            internal ColorGizmo_0()
            {
                this.ValrolioLibraryVideoSkinPlaylist = new CrossFadeTextGizmo();
                // The dividing line is a local, so it is reachable only as a child of this bar.
                DividingLineGizmo thePlaylistLine = new DividingLineGizmo();
                this.Color = ValrolioNowPlayingStyles.AlmostBlack;
                this.Bounds = ValrolioLibraryVideoSkin._z03;
                this.ValrolioLibraryVideoSkinPlaylist.Bounds = ValrolioLibraryVideoSkin._z05;
                this.ValrolioLibraryVideoSkinPlaylist.Style = ValrolioNowPlayingStyles.VideoTitle;
                thePlaylistLine.Bounds = ValrolioLibraryVideoSkin._z06;
                this.ValrolioLibraryVideoSkinPlaylist.AttachTo(this);
                thePlaylistLine.AttachTo(this);
            }
        }

        /// <summary>
        /// Bottom overlay: a filled bar holding the progress panel, the battery and the drawer
        /// tabs. Only the progress panel is kept in a field, because the outer skin reads it to set
        /// Progress.
        /// </summary>
        internal sealed class ColorGizmo_1 : ColorGizmo
        {
            internal readonly ValrolioProgress ValrolioLibraryVideoSkinProgress;
            
            internal ColorGizmo_1()
            {
                this.ValrolioLibraryVideoSkinProgress = new ValrolioProgress();
                ValrolioBattery theBattery = new ValrolioBattery();
                ValrolioLibraryVideoSkin.ValrolioLibraryVideoDrawerTabsGizmo_2 DrawerTabsView = new ValrolioLibraryVideoSkin.ValrolioLibraryVideoDrawerTabsGizmo_2();
                this.Color = (uint)(4279308561/*MAGIC NUMBER*/);
                this.Bounds = ValrolioLibraryVideoSkin._z10;
                // This sets the bounds after ValrolioProgress's own constructor, so it replaces the
                // panel's default _z02 bounds.
                this.ValrolioLibraryVideoSkinProgress.Bounds = ValrolioLibraryVideoSkin._z12;
                theBattery.Bounds = ValrolioLibraryVideoSkin._z13;
                // The progress panel is attached first, then the battery, and the drawer tabs
                // last.
                this.ValrolioLibraryVideoSkinProgress.AttachTo(this);
                theBattery.AttachTo(this);
                DrawerTabsView.AttachTo(this);
            }
        }

        /// <summary>
        /// Wraps a ValrolioDrawerTabsGizmo like the LaunchCast version. Here, though, both the
        /// wrapper (_z14) and the tabs (_z16) get explicit rectangles instead of the full screen.
        /// </summary>
        internal sealed class ValrolioLibraryVideoDrawerTabsGizmo_2 : ValrolioLibraryVideoDrawerTabsGizmo
        {
            internal readonly ValrolioDrawerTabsGizmo theTabs;
            
            internal ValrolioLibraryVideoDrawerTabsGizmo_2()
            {
                this.theTabs = new ValrolioDrawerTabsGizmo();
                this.DrawerTabs = this.theTabs;
                this.Bounds = ValrolioLibraryVideoSkin._z14;
                this.theTabs.Bounds = ValrolioLibraryVideoSkin._z16;
                this.theTabs.AttachTo(this);
            }
        }
    }
}
