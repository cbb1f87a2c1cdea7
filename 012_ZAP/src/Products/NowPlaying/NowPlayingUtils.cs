/*
 * Provides a lazily created shared helper that leaves the now playing screen by posting applet
 * requests. It goes back to the applet named in the current conductor options, or to HOME. An
 * assembly attribute also names the component type for a now playing skin.
 */
using System;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaUtils;
using ZAP.MediaPlayer;


namespace Products.NowPlaying {
    public class NowPlayingUtils {
        private static NowPlayingUtils instance;
        private static readonly ZString sHome = "HOME";

        private ZMediaConductorModel conductorModel;

        private NowPlayingUtils() {
            conductorModel = ZMediaConductorModel.Instance;
        }

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public static NowPlayingUtils Instance {
            get {
                if (instance == null) {
                    instance = new NowPlayingUtils();
                }
                return instance;
            }
        }

        /// <summary>
        /// Defaults to the shared conductor and can be replaced, which changes where GoBack reads
        /// its options.
        /// </summary>
        public ZMediaConductorModel ConductorModel {
            get {
                return conductorModel;
            }
            set {
                conductorModel = value;
            }
        }

        /// <summary>
        /// True only when the conductor's current options implement INowPlayingConductorOptions.
        /// </summary>
        private bool GetNowPlayingConductorOptions(out INowPlayingConductorOptions o)
        {
            INowPlayingConductorOptions nowPlayingConductorOptions = ConductorModel.State.Options as INowPlayingConductorOptions;
            if (nowPlayingConductorOptions != null) {
                o = nowPlayingConductorOptions;
                return true;
            }
            o = null;
            return false;
        }

        public void GoHome() {
            Go(sHome);
        }


        /// <summary>
        /// Falls back to HOME when those options are absent or GoBackTo is null or empty.
        /// </summary>
        public void GoBack() {
            INowPlayingConductorOptions o;
            if (GetNowPlayingConductorOptions(out o) && ZString.NotNullAndNotEmpty(o.GoBackTo)) {
                Go(o.GoBackTo);
            } 
            else {
                GoHome();
            }
        }

        private void Go(ZString where) {
            // Requests made while the context is suspended are dropped, not queued.
            if (!ZContext.Context.Suspended) {
                ZContext.Context.Listener.PostEvent(new ZAppletRequestEvent(where, new object[0]));
            }
        }
    }

    /// <summary>
    /// At most one per assembly; the given type is passed on to ZComponentAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public class NowPlayingSkinAttribute : ZComponentAttribute {
        public NowPlayingSkinAttribute(Type component)
            : base(component) {
        }
    }


}
