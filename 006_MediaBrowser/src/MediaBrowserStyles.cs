/*
 * Holds shared text styles: SlideShowStatus is white, size 10, built with Center|Bottom and Left
 * alignment flags.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;

namespace MediaBrowser
{
	public class MediaBrowserStyles
	{
        public static readonly TextStyle SlideShowStatus = new TextStyle(ZStrings.Default, (uint)ZColors.White, 10, ZAlign.Center | ZAlign.Bottom, ZAlign.Left);


        public MediaBrowserStyles() { }
    }
}
