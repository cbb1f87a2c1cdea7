/*
 * Last-resort handler for user input that no other handler took. It registers for
 * ZUnhandledUIEvent in its constructor and unwraps the inner event. It then maps idle, button and
 * volume-wheel events to actions: returning home, opening Now Playing, toggling play and pause, or
 * changing volume and mute. HandleEvent returns true for every event, so nothing passes beyond it.
 */
namespace UIManager
{
    using ZAP.Core;
    using ZAP.Sounds;
    using Valrolio.MediaConductor;
    using ZAP.MediaPlayer;
    using ZAP.Device;
    using ZAP.Gizmos;

    using HardwareControls  = Valrolio.Gizmos.BronxStyles;

    internal class ValrolioDefaultUIHandler : IZEventHandler
    {
        private ZString     name = new ZString("Default UI Handler");

        /// <summary>
        /// Read once when the handler is built, so later changes to the style's button are not
        /// seen.
        /// </summary>
        private ZButton     altBack = ZAP.Gizmos.Styles.Instance.AltBackButton;

        public ValrolioDefaultUIHandler()
        {
            ZEventDistributor.Instance.RequestEvent( typeof(ZUnhandledUIEvent) );
            ZContext.Context.RegisterEventHandler( this,    typeof(ZUnhandledUIEvent) );
        }

        private static readonly ZString sHome = new ZString("HOME");
        private static readonly ZString sNowPlaying = new ZString( "Valrolio.NowPlaying" );

        public ZString Name
        {
            get
            {
                return  name;
            }
        }

        public bool HandleEvent( ZEvent evt )
        {
            ZUnhandledUIEvent ue = evt as ZUnhandledUIEvent;
            if ( ue != null )
            {
                // Everything below works on the wrapped event, so an event passed in directly
                // without a wrapper is handled the same way.
                evt = ue.Event;
            }

            // An idle event does not return here. It falls through the button and wheel checks and
            // ends at the final return true.
            if ( evt is ZIdleEvent )
            {
                LaunchNowPlaying();
            }

            ZButtonEvent    be = evt as ZButtonEvent;
            if ( be != null )
            {
                switch ( be.Button )
                {
                case ZButton.Home:
                    ZContext.Context.PostEvent( new ZAppletRequestEvent( sHome ));
                    break;

                case ZButton.PlayPause:
                    {
                        // Starts true so the select sound plays when nothing is loaded. It is
                        // cleared only after PauseToggle succeeds, and a ZMediaPlayerException
                        // plays the sound instead.
                        bool    soundPlayed   =   true;

                        var     mc      =   ValrolioMediaConductor.ValrolioInstance;
                        var     player  =   mc.State.PlayerState;
                        if ( player.MediaIter != null )
                        {
                            try
                            {
                                mc.PauseToggle();
                                soundPlayed = false;
                            }
                            catch ( ZMediaPlayerException )
                            {
                                soundPlayed = true;
                            }
                        }

                        if ( soundPlayed )
                        {
                            ZSystemSounds.Play( ZSounds.select );
                        }
                    }
                    break;
                default:

                    // Reached for every button other than Home and PlayPause. The volume buttons
                    // are checked first, then Mute, then the alternate back button.
                    if (( be.Button == HardwareControls.VolUp )   ||
                        ( be.Button == HardwareControls.VolDown ))
                    {
                        // When the lineout reports a dock, both volume buttons set the level to
                        // its maximum on every button state, including release.
                        if ( ZDevice.Device.Lineout.DockDetect )
                        {
                            //	if we are connected to a dock with an airport,
                            //	slam volume to max
                            ZVolume.SetLevel( ZVolume.MaxLevel,
                                              false,
                                              false );
                        }
                        else
                        {
                            // VolUp gives +1 and VolDown gives -1; the same delta is added by the
                            // Pressed and Held cases below.
                            int     delta   = be.Button == HardwareControls.VolUp ? 1 : -1;

                            switch ( be.State )
                            {
                            case ZButtonState.Pressed:
                                new ZButtonWatcher(
                                    be,
                                    this,
                                    400,
                                    50 );

                                ZVolume.Level += delta;
                                break;
                            // The Held step moves the volume again; the release does not, so one
                            // tap that gets Pressed and then Up moves it by 1.
                            case ZButtonState.Held:
                                //	Buttons handled elsewhere
                                ZVolume.Level += delta;
                                break;
                            case ZButtonState.Released:
                            case ZButtonState.Repeat:
                            default:
                                //	Do nothing
                                break;
                            }
                        }
                    }
                    else if ( be.Button == HardwareControls.Mute )
                    {
                        // Only Pressed toggles mute, so one press and release flips it once.
                        if ( be.State == ZButtonState.Pressed )
                        {
                            ZVolume.Muted = !ZVolume.Muted;
                        }
                    }
                    else
                    {
                        // The alternate back button acts like Home; any other button that reaches
                        // here is swallowed with no action.
                        if ( be.Button == altBack )
                        {
                            ZContext.Context.PostEvent( new ZAppletRequestEvent( sHome ));
                        }
                    }
                    break;
                }

                // Every button event is consumed here, whether or not it caused an action.
                return true;
            }

            ZVolumeWheelEvent vwe = evt as ZVolumeWheelEvent;
            if ( vwe != null )
            {
                // The wheel delta is added directly, so a delta of -3 lowers the level by three in
                // one event.
                ZVolume.Level += vwe.Delta;
                return true;
            }

            //	It is the mission of this event handler to SWALLOW any event that got this far.
            return true;
        }

        /// <summary>
        /// Posts a request for the Now Playing applet only when the player has a media iterator and
        /// has not reached its end; otherwise it does nothing.
        /// </summary>
        public void LaunchNowPlaying()
        {
            ValrolioMediaConductor           mc  =  ValrolioMediaConductor.ValrolioInstance;
            ZMediaPlayerState               state   =   mc.State.PlayerState;

            if ( state.MediaIter != null && ! state.AtEnd )
            {
                ZContext.Context.PostEvent( new ZAppletRequestEvent( sNowPlaying ));
            }
        }
    }
}
