/*
 * Copies the native event's "state" field into a ConnectionState, then calls Dispose inside the
 * constructor, so the object keeps only that copied value, which GetState returns.
 */
using System;
using ZAP.Core;

namespace ZAP.MediaTransfer
{
    public class ZMtpConnectionEvent : ZEvent
    {
        public static readonly ZString zState = "state";
        public ConnectionState GetState()
        {
            return state;
        }
        readonly ConnectionState state;

        public enum ConnectionState
        {
            UnknownState,
            Started,
            LoadingSongs,
            LoadingAlbums,
            LoadingFolders,
            LoadingPlaylists,
            /// <summary>
            /// The value 100 leaves a gap after the loading stages; a raw value that matches no
            /// member is kept as its number by the cast.
            /// </summary>
            DoneConnecting = 100
        };

        public ZMtpConnectionEvent(IntPtr obj)
            : base(obj)
        {
            state = (ConnectionState)GetLongField(zState);

            Dispose();
        }
    }
}
