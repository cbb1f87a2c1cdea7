/*
 * Runs as the applet's entry object. It starts on MediaBrowserMainPage, turns on SD card handling,
 * and exposes the running instance through a static property that is set only between Start and
 * Stop. Drawer queries from the shell are passed to whichever page is on top of the page stack.
 * Static helpers build count labels and asset names for the pages.
 */
using System;
using Valrolio.ZAPlet.Utils;
using ZAP.Gizmos;
using ZAP.Core;

using MediaBrowser.PELVAVEL;
using Valrolio.Gizmos;

using ZAP.Utils;


namespace MediaBrowser
{
    public class MediaBrowserApp : ValrolioZAPlet, IDrawerProvider
    {
        public MediaBrowserApp() : base(new MediaBrowserMainPage())
        {
            ShouldHandleSDCard = true;
        }


        /// <summary>
        /// Assigned after base.Start returns and cleared after base.Stop, so code running inside
        /// base.Start still sees the old value here.
        /// </summary>
        static MediaBrowserApp instance = null;
        public static MediaBrowserApp Instance { get { return instance; } }

        public static int SavedScreenDimTime = 10000; //10 seconds
        public static readonly ZString mediaBrowserString = new ZString("MediaBrowser");


        /// <summary>
        /// Calls to this method are dropped at compile time unless DEBUG is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void DebugWriteLine(string format, params System.Object[] args)
        {
        }


        public override void Start(params object[] args)
        {
            base.Start(args);
            instance = this;
        }


        public override void Stop()
        {
            base.Stop();
            instance = null;
        }


        public ZAP.Gizmos.DrawerAlertArgs GetDrawerAlertArgs(int i)
        {
            // Only the top page is asked. If it does not implement IDrawerProvider, the drawer
            // gets null args, and ShouldShowDrawerTab shows no tab.
            IDrawerProvider provider = PageStack.Peek() as IDrawerProvider;
            if (provider != null) return provider.GetDrawerAlertArgs(i);
            return null;
        }


        public bool ShouldShowDrawerTab(int i)
        {
            IDrawerProvider provider = PageStack.Peek() as IDrawerProvider;
            return provider != null && provider.ShouldShowDrawerTab(i);
        }


        /// <summary>
        /// A negative count gives an empty string. Exactly 1 takes the singular and anything else,
        /// including 0, takes the plural: with "photo" and "photos", 1 yields "1 photo" and 0
        /// yields "0 photos".
        /// </summary>
        public static ZString GetCountBasedString(int count, ZString singular, ZString plural)
        {
            if (count < 0)
                return ZStrings.Empty;

            if (count == 1)
                return new ZString(count.ToString() + ' ' + singular);
            else
                return new ZString(count.ToString() + ' ' + plural);
        }


        /// <summary>
        /// Asset name of this applet's art image of the given name, such as "allphotos".
        /// </summary>
        public static ZString AlbumArt(string name)
        {
            return new ZString("asset:/Valrolio.MediaBrowser/" + name + ".png");
        }
    }
}
