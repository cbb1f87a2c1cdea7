using System;
using System.IO;

using ZAP.Core;
using ZAP.MediaUtils;
using ZAP.Service;
using ZAP.Network;

namespace WELROFEN.MediaProvider
{
    /// <summary>
    /// The PartnerMusicLogger class records partner music events (play requests, play ends and license fetches)
    /// into the partner log, which is uploaded to the partner service.
    /// </summary>
    public class PartnerMusicLogger
    {
        /// <summary>
        /// "The type of event that the LicenseManager can record/log."
        /// </summary>
        public enum EventTypeID
        {
            /// <summary>
            /// The numbers here are the enum's own values and are not what goes into the log;
            /// etid_code maps them to the log codes.
            /// </summary>
            Play_Requested = 0,
            Play_Completed_Successfully = 1,
            Play_Interrupted_Skip = 2,
            Play_Interrupted_PreferenceChange = 3,
            Play_Interrupted_StationChange = 4,
            Play_Incomplete_Error = 5,
            Fetch_Root_License = 6,
            Fetch_Track_License = 7,
            Fetch_Stream_License = 8
        }

        /// <summary>
        /// The default Partner Rights Information
        /// </summary>
        private static readonly ZString DefaultRpid = new ZString( "8" );

        /// <summary>
        /// The time that this logger was started at.
        /// </summary>
        private DateTime _sid;

        /// <summary>
        /// The current time, used as the time of the event.
        /// </summary>
        private DateTime et
        {
            // Each read returns a fresh UTC time, so two reads in one line could differ.
            get
            {
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Synchronization object.
        /// </summary>
        private static object logLock = new object();

        /// <summary>
        /// The time when this logger was created.
        /// </summary>
        public DateTime sid
        {
            get { return _sid; }
        }

        /// <summary>
        /// The event that this logger is describing.
        /// </summary>
        private EventTypeID _etid;

        public EventTypeID etid
        {
            get { return _etid; }
            set { _etid = value; }
        }

        /// <summary>
        /// The EventTypeID converted into the code to use in the log.
        /// </summary>
        private int etid_code
        {
            // The log codes are fixed here and do not follow the enum numbers. For example,
            // Play_Interrupted_PreferenceChange is 3 in the enum but is logged as 4, and no event
            // is logged as 3. Renumbering the enum leaves the log unchanged.
            get
            {
                switch ( etid )
                {
                    case EventTypeID.Play_Requested:
                        return 0;

                    case EventTypeID.Play_Completed_Successfully:
                        return 1;

                    case EventTypeID.Play_Interrupted_Skip:
                        return 2;

                    case EventTypeID.Play_Interrupted_PreferenceChange:
                        return 4;

                    case EventTypeID.Play_Interrupted_StationChange:
                        return 5;

                    case EventTypeID.Play_Incomplete_Error:
                        return 6;

                    case EventTypeID.Fetch_Root_License:
                        return 83;

                    case EventTypeID.Fetch_Track_License:
                        return 84;

                    case EventTypeID.Fetch_Stream_License:
                        return 85;

                    // An out-of-range etid is logged as 0, the same code as a play request.
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// The uid is the User ID (email address) of the user playing the music.
        /// </summary>
        private ZString uid
        {
            get
            {
                // When no name is saved, the empty string is returned, never null.
                ZString username;
                bool auto_login;
                ZLoginManager.Instance.GetSavedUsername( "Yahoo", out username, out auto_login );
                if ( username == null )
                    username = ZStrings.Empty;

                return username;
            }
        }

        /// <summary>
        /// The IP address of the device that "uid" is using.
        /// </summary>
        private ZString cip
        {
            get
            {
                ZWiFi wifi = ZWiFi.Instance;
                // Only the wireless access point is consulted; without one the address field is
                // empty.
                if ( wifi != null && wifi.AccessPoint != null ) // Wireless
                    return wifi.AccessPoint.IPAddress;

                return ZStrings.Empty;
            }
        }

        /// <summary>
        /// The type of media, server-unique string id.
        /// For Yahoo! Music, these are alphanumeric strings, 
        /// and are assigned by and returned to the PartnerMusic object, 
        /// so no need to concatenate or convert into anything. Read into 
        /// the log file as is.
        /// 
        /// SAMPLE VALUE: "AMK26I","AMK26J"
        /// 
        /// </summary>
        private ZString _mid;

        /// <summary>
        /// The media id to log.
        /// </summary>
        public ZString mid
        {
            get { return _mid; }
            set { _mid = value; }
        }

        /// <summary>
        /// The media this logger describes.
        /// </summary>
        public ZMediaObject Media;

        /// <summary>
        /// The content ID of the media, if the MetaData is available.
        /// </summary>
        private ZString ContentID
        {
            get
            {
                // The service content ID takes precedence, and the generic TrackID is the
                // fallback. The result is ZStrings.Null, not null, so the UrlEncode call in
                // WritePlayRequested always has an object.
                if ( Media != null && Media.MetaData != null )
                {
                    ZServiceMetaData smd = Media.MetaData as ZServiceMetaData;
                    if ( smd != null && smd.MediaContentID != null )
                    {
                        return smd.MediaContentID;
                    }
                    else if ( Media.MetaData.TrackID != null )
                    {
                        return Media.MetaData.TrackID;
                    }
                }

                return ZStrings.Null;
            }
        }

        /// <summary>
        /// The artist ID from the ArtistID, if the MetaData is available.
        /// </summary>
        private ZString ArtistID
        {
            get
            {
                if ( Media != null && Media.MetaData != null && Media.MetaData.ArtistID != null )
                {
                    return Media.MetaData.ArtistID;
                }
                return ZStrings.Null;
            }
        }

        /// <summary>
        /// The album ID from the AlbumID, if the MetaData is available.
        /// </summary>
        private ZString AlbumID
        {
            get
            {
                if ( Media != null && Media.MetaData != null && Media.MetaData.AlbumID != null )
                {
                    return Media.MetaData.AlbumID;
                }
                return ZStrings.Null;
            }
        }

        /// <summary>
        /// The Station ID from the Service Id, if the MetaData is available.
        /// </summary>
        private ZString StationID
        {
            get
            {
                if ( Media != null && Media.MetaData != null )
                {
                    ZServiceMetaData smd = Media.MetaData as ZServiceMetaData;
                    if ( smd != null && smd.ServiceID != null )
                    {
                        return smd.ServiceID;
                    }

                }
                return ZStrings.Null;
            }
        }

        /// <summary>
        /// Rights information for Partner
        /// </summary>
        private ZString rpid
        {
            get
            {
                // Only ZServiceMetaData carries partner info; any other metadata gets DefaultRpid.
                if ( Media != null && Media.MetaData != null )
                {
                    ZServiceMetaData smd = Media.MetaData as ZServiceMetaData;
                    if ( smd != null && smd.PartnerLogInfo != null )
                    {
                        return smd.PartnerLogInfo;
                    }
                }
                return DefaultRpid;
            }
        }

        /// <summary>
        /// The exit code to log.
        /// </summary>
        public int ec
        {
            get { return _ec; }
            set { _ec = value; }
        }
        private int _ec;

        /// <summary>
        /// The message associated with the exit code.
        /// </summary>
        public ZString msg
        {
            get
            {
                // The getter substitutes ZStrings.Null when unset, so WritePlayEnded can UrlEncode
                // it without a null check.
                if ( _msg == null )
                {
                    return ZStrings.Null;
                }
                else
                {
                    return _msg;
                }
            }
            set { _msg = value; }
        }
        private ZString _msg;

        /// <summary>
        /// The number of buffers played when it reached its end state.
        /// </summary>
        public int em = 0;


        /// <summary>
        /// Constructs the PartnerMusicLogger with the start time.
        /// </summary>
        public PartnerMusicLogger()
        {
            // Ticks here are 100 ns units since 0001-01-01 UTC, so a value such as
            // 633851982173243750 is a UTC instant written as a plain integer.
            _sid = DateTime.UtcNow;
            etid = EventTypeID.Play_Requested;
            // em counts buffers and starts at zero for every new event.
            em = 0;
        }

        /// <summary>
        /// Constructs the PartnerMusicLogger with a specific event type and media type.
        /// </summary>
        public PartnerMusicLogger( EventTypeID eventType, ZMediaObject media )
        {
            _sid = DateTime.UtcNow;
            etid = eventType;
            Media = media;
            em = 0;
        }

        /// <summary>
        /// PMLogger Debug item.
        /// </summary>
        public static ZDebugString pmlDebug = new ZDebugString( "Yahoo Music Log" );

        /// <summary>
        /// Writes a line to the log of the info stored in the object 
        /// </summary>
        public void WriteToLog()
        {
            // Each event group writes a different column layout. An etid outside these cases
            // writes nothing.
            switch ( etid )
            {
                case EventTypeID.Play_Requested: // log the play request when the track first requests to play
                    WritePlayRequested();
                    break;
                case EventTypeID.Play_Completed_Successfully: // log the play end when the track ends - based on exit code passed to us
                case EventTypeID.Play_Interrupted_Skip:
                case EventTypeID.Play_Interrupted_PreferenceChange:
                case EventTypeID.Play_Interrupted_StationChange:
                case EventTypeID.Play_Incomplete_Error:
                    WritePlayEnded();
                    break;
                case EventTypeID.Fetch_Root_License: // log rev
                case EventTypeID.Fetch_Track_License:// log track rev
                case EventTypeID.Fetch_Stream_License:// log stream rev
                    WriteMusicNet();
                    break;

            }
        }

        /// <summary>
        /// Used for playback requests
        /// </summary>
        private void WritePlayRequested()
        {
            // Eight fields: code, event ticks, session ticks, rights, then four URL-encoded IDs.
            // Encoding keeps commas inside an ID from splitting the field.
            ZString toLog = ZString.Format( "{0},{1},{2},{3},{4},{5},{6},{7}",
                                                      etid_code.ToString(), //play requested
                                                      et.Ticks.ToString(),
                                                      sid.Ticks.ToString(),
                                                      rpid.ToString(),
                                                      ContentID.UrlEncode().ToString(),
                                                      ArtistID.UrlEncode().ToString(),
                                                      AlbumID.UrlEncode().ToString(),
                                                      StationID.UrlEncode().ToString() );
            WriteEntryToLogFile( toLog );
        }

        /// <summary>
        /// Used for when a track ends. 
        /// </summary>
        private void WritePlayEnded()
        {
            // Six fields: code, event ticks, session ticks, buffers, exit code, and the
            // URL-encoded message.
            ZString toLog = ZString.Format( "{0},{1},{2},{3},{4},{5}",
                                                      etid_code.ToString(), //play ended
                                                      et.Ticks.ToString(),
                                                      sid.Ticks.ToString(),
                                                      em.ToString(), //buffers
                                                      ec.ToString(), //exit code
                                                      msg.UrlEncode().ToString() //exit code message
                                                    );
            WriteEntryToLogFile( toLog );
        }

        /// <summary>
        /// Used for license fetch requests.
        /// 
        /// "83 -- root license"
        /// "84 -- track license"
        /// "85 -- stream license"
        /// 
        /// Examples: 
        /// "83,633863055368078348,633851982173243750,AAAAAAAA"
        /// "84,633862632685000000,633851982453593750,AMK5GK"
        /// "85,633862632685000000,633851982453593750,AMK5GJ"
        /// </summary>
        private void WriteMusicNet()
        {
            // A null mid becomes an empty fourth field, so the line still has four fields.
            ZString toLog = ZString.Format( "{0},{1},{2},{3}",
                                                      etid_code.ToString(), //license event
                                                      et.Ticks.ToString(),
                                                      sid.Ticks.ToString(),
                                                      (mid != null) ? mid.ToString() : ""
                                                      );
            WriteEntryToLogFile( toLog );
        }

        /// <summary> 
        /// Used for when the device writes out the ip address and log version 
        /// 
        /// Example:
        /// "D,,10.36.23.6,2"
        /// </summary>
        private void WriteDeviceInfo()
        {

            // The device line starts with "D" and has an empty second field, so it is not confused
            // with event lines, whose first field is a numeric code.
            ZString toLog = ZString.Format( "D,,{0},{1}",
                                                    cip.ToString(),
                                                    LogVersionNumber.ToString()
                                                    );
            WriteEntryToLogFile( toLog );
        }

        /// <summary>
        /// Write out an entry to the log file.
        /// </summary>
        private void WriteEntryToLogFile( ZString e )
        {
            if ( e != null )
            {
                // theLog must be assigned before WriteDeviceInfo runs. That call re-enters this
                // method, and the lock is re-entrant on the same thread; if theLog were still
                // null, it would recurse without end.
                lock ( logLock ) // Only one thread can run this code at a time - all threads share the same syncronization object logLock
                {

                    if ( theLog == null )
                    {
                        // The log is created lazily, once per process, and the device info line is
                        // always the first entry written to it.
                        theLog = ZLog.Create( "Yahoo", true, "svc://Yahoo/Logging/UploadLog?type=Partner&partner=Yahoo" );
                        WriteDeviceInfo();
                    }
                    theLog.Post( ZLog.ID.GenericDebug, e ); // log it

                }
            }
        }

        /// <summary>
        /// Static, and shared by every PartnerMusicLogger instance.
        /// </summary>
        private static ZLog theLog;
        protected readonly int LogVersionNumber = 2;
    }
}
