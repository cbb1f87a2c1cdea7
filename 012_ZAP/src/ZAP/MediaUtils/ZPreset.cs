/*
 * Read-only view of a native preset item. Each getter reads one field by key, and Added turns the
 * native time value into a DateTime through ZTime.Managed.
 */
using System;
using ZAP.Core;

namespace ZAP.MediaUtils
{
    public class ZPreset : ZDataItem
    {
        public ZPreset( nint obj ) : base( obj ) {}
        
        public int Slot
        {
            get { return GetIntField( slotField ); }
        }
        public ZString MediaProviderName
        {
            get { return GetStringField( mediaProviderNameField ); }
        }
        public ZString ServiceURI
        {
            get { return GetStringField( serviceURIField ); }
        }
        public DateTime Added
        {
            get { return ZTime.Managed( GetTimeField( addedField ) ); }
        }

        /// <summary>
        /// The keys are set when the class is initialized, before any getter runs. They are not
        /// readonly, so reassigning one changes the field every ZPreset reads.
        /// </summary>
        private static ZString slotField              = new ZString( "slot" );
        private static ZString mediaProviderNameField = new ZString( "mediaProviderName" );
        private static ZString serviceURIField        = new ZString( "serviceURI" );
        private static ZString addedField             = new ZString( "added" );
    }
}
