using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Download;
using ZAP.Device;
using ZAP.MediaConductor;
using ZAP.MediaUtils;
using ZAP.MixMaster;
using ZAP.Network;
using LibraryBrowser2.PELVAVEL;
using Valrolio.ZAPlet.Utils;

namespace LibraryBrowser2
{
	public class LibraryBrowserApp : ValrolioZAPlet, IDrawerProvider
	{
        private static LibraryBrowserApp instance;
        public ValrolioLibraryPolicy Policy;
        public IZDataList DownloadQueue;
        public IZDataList UnableToDownloadList;

        public LibraryBrowserApp() : base(new LibraryBrowserMainPage())
        {
            ShouldHandleSDCard = true;
            // The download queue is all six explicit, recommendation and mix-list download and
            // pending lists, merged so that Count and list updates cover them as one.
            ZDataListCollection lists = new ZDataListCollection();

            lists.Add(ZData.Resolve(new ZString("MixMaster/Download/Explicit")));
            lists.Add(ZData.Resolve(new ZString("MixMaster/Pending/Explicit")));
            lists.Add(ZData.Resolve(new ZString("MixMaster/Download/Recommendation")));
            lists.Add(ZData.Resolve(new ZString("MixMaster/Pending/Recommendation")));
            lists.Add(ZData.Resolve(new ZString("MixMaster/Download/MixList")));
            lists.Add(ZData.Resolve(new ZString("MixMaster/Pending/MixList")));
            this.DownloadQueue = lists;
            // Failed downloads are kept apart from the queue and are not counted in it.
            this.UnableToDownloadList = ZData.Resolve(new ZString("MixMaster/Failures"));
            Policy = new ValrolioLibraryPolicy();
        }

        public static LibraryBrowserApp Instance
        {
            get
            {
                return instance;
            }
        }

        public override void Start(params object[] args)
        {
            base.Start(args);
            // The page stack exists only after base.Start, so this must follow it; the drawer
            // methods return early while it is still null.
            Policy.PageStack = pageStack;
            Context.RegisterEventHandler(this, typeof(ZButtonEvent));            
			// Instance is set only after Start and cleared in Stop, so anything reading it outside
			// that window gets null.
			instance = this;
			ZPerfLog.Log("LibraryBrowserApp.Start()");
        }
        public override void Stop()
        {
            base.Stop();
            Context.UnregisterEventHandler(this, typeof(ZButtonEvent));
            // Cleared after unregistering so that no further button events reach a stopped app.
            instance = null;
		}

        public override bool HandleEvent(ZEvent evt)
        {
            bool ret = false;
            
            ZButtonEvent btn = evt as ZButtonEvent;
            
            if (btn != null)
            {
                ZButton b = btn.Button;

                // the play button toggles play/pause
                if (b == ZButton.PlayPause)
                {
                    // Only the press toggles; the release falls through to base handling.
                    if (btn.State == ZButtonState.Pressed)
                    {
                        // Play Pause when the button is pressed.  Don't handle handled when up.
                        // This blocks the Main Page from handling the event, which hangs him
                        // in Play mode.
                        Policy.PlayPauseMediaOrBonk();
                        ret = true;
                    }
                }
            }

            // Events not consumed here go to the base class.
            if (ret == false)
                ret = base.HandleEvent(evt);

            return ret;
        }

		#region IDrawerProvider Members

		/// <summary>
        /// Called when a drawer is opening and needs to be filled in with
        /// options and alerts.May be null if no drawer args are provided.
        /// </summary>
        /// <param name="whichDrawer">Which drawer we are opening.</param>
        /// <returns>Drawer Args, null if none.</returns>
        public DrawerAlertArgs GetDrawerAlertArgs( int whichDrawer)
        {
            // Drawers may ask before Start has set the page stack; no arguments are given then.
            if (Policy.PageStack == null)
                return null;

            return Policy.GetDrawerAlertArgs(whichDrawer);
        }

        /// <summary>
        /// Called before a drawer options is shown to determine whether it
        /// should be shown.
        /// </summary>
        /// <param name="whichDrawer">Which drawer we are opening.</param>        
        /// <returns>Whether to show the drawer or not</returns>
        public bool ShouldShowDrawerTab( int whichDrawer)
        {
            if (Policy.PageStack == null)
                return false;

            return Policy.ShouldShowDrawerTab(whichDrawer);
        }

        #endregion
    }

}
