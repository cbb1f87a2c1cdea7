/*
 * Drives a now-playing skin for network playback. It shows a channel's large logo or long name,
 * plus the channel number. Artist, track and tuning text are forwarded to a WiFiContentGizmo.
 * Network, stream and service result codes are turned into user-facing error strings. The
 * protected gizmo fields may be null, and most methods check before use.
 */
using System;
using System.Collections;
using Products.NowPlaying;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaProvider;
using ZAP.MediaUtils;
using ZAP.Network;
using ZAP.Service;
using ZAP.Sounds;
using ZAP.Streaming;
using ZAP.Utils;

namespace NowPlaying {

public class WiFiView: PlayerView, IWiFiSkin {
    protected WiFiContentGizmo Content;

    protected TextGizmo ChannelNumber;
    protected ImageCacheGizmo ChannelLogo;
    protected TextGizmo ChannelText;

    public WiFiView() {
        PlayModeDisplayPlayDelay = 1000;
    }

    /// <summary>
    /// Empty hook; a subclass overriding it receives the play mode, ScalingRatioX256 as the speed,
    /// and the arrival time from DisplayPlaymode.
    /// </summary>
    public virtual void UpdatePlaymode (ZMediaPlayer.PlayMode mode,
        int playSpeed, DateTime time) {}

    /// <summary>
    /// Only one of logo and name is visible; the other is set to transparency 0. With no large logo
    /// URI, only the long name can be shown; the small logo is never used here.
    /// </summary>
    public virtual void DisplayChannelInfo(ZChannel c) {
        // The logo branch is taken only when ChannelLogo exists; ChannelText may be missing in
        // either branch. c itself must not be null.
        if (!ZString.IsNullOrEmpty(c.LargeLogoURI) && ChannelLogo != null) {
            ChannelLogo.URL = c.LargeLogoURI;
            ChannelLogo.SetTransparency(255);
            if (ChannelText != null) ChannelText.SetTransparency(0);
        }
        else {
            if (ChannelLogo != null) {
                ChannelLogo.SetTransparency(0);
            }
            if (ChannelText != null) {
                ChannelText.Text = c.LongName;
                ChannelText.SetTransparency(255);
            }
        }
        
        SetChannelNumber(c.Number);
    }

    public virtual void SetChannelNumber(int id) {
        if (ChannelNumber != null) {
            ChannelNumber.Text = new ZString(id);
        }
    }

    /// <summary>
    /// Blanks logo, name and number so no stale channel identity sits next to the tuning message.
    /// ChannelLogo and Content must be set before this is called.
    /// </summary>
    public void DisplayTuningStatus(ZResultCode errorCode) {
        ChannelLogo.Image = null;
        if (ChannelText != null) ChannelText.Text = ZStrings.Empty;
        if (ChannelNumber != null) ChannelNumber.Text = ZStrings.Empty;

        Content.DisplayTuningStatus(errorCode);
    }
    
    /// <summary>
    /// The PlayerView update runs first; Content then rewrites the artist and track lines when
    /// present.
    /// </summary>
    public override void DisplayMediaInfo(ZMediaConductorState state) {
        base.DisplayMediaInfo(state);

        if (Content != null) {
            Content.DisplayMediaInfo(state);
        }
    }
    
    /// <summary>
    /// Casts the same code to the network, stream and service enums in turn. It returns the first
    /// match, and anything unmatched goes to the base mapping. If two enums shared a value, the
    /// earlier switch would win.
    /// </summary>
    public override ZString GetMediaErrorString (ZResultCode error) {
        ZNetworkResultCode neterr = (ZNetworkResultCode)error;
        switch (neterr) {
        case ZNetworkResultCode.NONETWORK:              return NowPlayingStrings.NoNetworkError;
        case ZNetworkResultCode.NOINTERNET:             return NowPlayingStrings.NoInternetError;
        case ZNetworkResultCode.HTTPERROR:              return NowPlayingStrings.HttpError;
        case ZNetworkResultCode.COULDNT_RESOLVE_HOST:   return NowPlayingStrings.CouldntResolveHostError;
        case ZNetworkResultCode.COULDNT_CONNECT:        return NowPlayingStrings.CouldntConnectError;
        case ZNetworkResultCode.OPERATION_TIMEDOUT:     return NowPlayingStrings.OperationTimeoutError;
        case ZNetworkResultCode.SSL_CONNECT_ERROR:      return NowPlayingStrings.SSLConnectError;
        }

        ZStreamResultCode error_map = (ZStreamResultCode)error;
        switch (error_map) {
        case ZStreamResultCode.HOSTNOTFOUND:    return NowPlayingStrings.HostNotFoundError;
        case ZStreamResultCode.CONNECTFAILED:   return NowPlayingStrings.ConnectFailedError;
        case ZStreamResultCode.SERVERERROR:     return NowPlayingStrings.ServerError;
        case ZStreamResultCode.UNSUPPORTED:     return NowPlayingStrings.UnsupportedError;
        case ZStreamResultCode.UNAUTHORIZED:    return NowPlayingStrings.UnauthorizedError;
        case ZStreamResultCode.TIMEOUT:         return NowPlayingStrings.TimeoutError;
        case ZStreamResultCode.FORMATERROR:     return NowPlayingStrings.FormatError;
        case ZStreamResultCode.CONNECTIONLOST:  return NowPlayingStrings.ConnectionLostError;
        case ZStreamResultCode.SERVICEERROR:    return NowPlayingStrings.StreamServiceError;
        case ZStreamResultCode.SIGNALLOST:      return NowPlayingStrings.SignalLostError;
        case ZStreamResultCode.NOTREACHABLE:    return NowPlayingStrings.NotReachableError;
        case ZStreamResultCode.SERVICEFAILED:   return NowPlayingStrings.ServiceFailedError;
        case ZStreamResultCode.PROTOCOLERROR:   return NowPlayingStrings.ProtocolError;
        }
        
        ZServiceResultCode error_serv = (ZServiceResultCode)error;
        switch (error_serv) {
        case ZServiceResultCode.UNKNOWNSTREAM:              return NowPlayingStrings.UnknownStreamError;
        case ZServiceResultCode.LOGINSESSIONEXISTS:         return NowPlayingStrings.LoginSessionExistsError;
        case ZServiceResultCode.SERVICEERROR:               return NowPlayingStrings.ServiceError;
        case ZServiceResultCode.INVALIDACCOUNTPERMISSIONS:  return NowPlayingStrings.InvalidAccountPermissions;
        }
        
        return(base.GetMediaErrorString(error));
    }
    
    /// <summary>
    /// Joins each item's ToString text with commas, e.g. items 1, 2, 3 give "1,2,3".
    /// </summary>
    public void DisplayPlaybackStats(ArrayList stats) {
        ZString t = ZStrings.Empty;
        foreach (Object o in stats)  {
            if (t != ZStrings.Empty) {
                t += (ZString)",";
            }
            t += (ZString)o.ToString();
        }
    }

    public override void DisplayPlaymode(ZMediaPlayerState playerState) {
        UpdatePlaymode (playerState.PlayMode, playerState.ScalingRatioX256, playerState.ArrivalTime);
    }
}

} // namepsace NowPlaying
