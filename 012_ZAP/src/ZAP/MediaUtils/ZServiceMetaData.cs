/*
 * Adds service-related fields to ZMetaData using the same pattern. Each property reads or writes
 * one native field through the base helpers with a static key, and nothing is cached. Bitrate and
 * HighBitrate have getters only, and HighBitrate turns an integer field into a bool.
 */
using System;
using System.Reflection;
using ZAP.Core;

namespace ZAP.MediaUtils
{
    public class ZServiceMetaData : ZMetaData
    {
        /// <summary>
        /// Static fields belong to the declaring type. ZServiceMetaData.CtorInfo therefore names
        /// this class's handle constructor, while ZMetaData.CtorInfo still names the base one.
        /// </summary>
        public static readonly ConstructorInfo CtorInfo = typeof( ZServiceMetaData ).GetConstructor( flagsInternal,
                                                                                                      null,
                                                                                                    signatureIntPtr,
                                                                                                      null );
        public ZServiceMetaData( nint obj ) : base( obj ) {} 
        
        /// <summary>
        /// These keys start with a capital letter, unlike base keys such as title. The spelling is
        /// what the field helpers look up, and because the keys are protected, subclasses can use
        /// them.
        /// </summary>
        protected static readonly ZString ExpectedDurationField = ( ZString ) "ExpectedDuration";
        protected static readonly ZString MediaContentIDField = ( ZString ) "MediaContentID";
        protected static readonly ZString RightsField = ( ZString ) "Rights";
        protected static readonly ZString ServiceIDField = ( ZString ) "ServiceID";
        protected static readonly ZString StreamLicenseInfoField = ( ZString ) "StreamLicenseInfo";
        protected static readonly ZString PartnerLogInfoField = ( ZString ) "PartnerLogInfo";
        protected static readonly ZString ProviderIDField = ( ZString ) "ProviderID";
        protected static readonly ZString BitrateField = ( ZString ) "Bitrate";
        protected static readonly ZString HighBitrateField = ( ZString ) "HighBitrate";
        
        public virtual Int32 ExpectedDuration
        {
            get { return GetIntField( ExpectedDurationField ); }
            set { SetIntField( ExpectedDurationField, value ); }
        }
        public virtual ZString MediaContentID
        {
            get { return GetStringField( MediaContentIDField ); }
            set { SetStringField( MediaContentIDField, value ); }
        }
        public virtual ZString Rights
        {
            get { return GetStringField( RightsField ); }
            set { SetStringField( RightsField, value ); }
        }
        public virtual ZString ServiceID
        {
            get { return GetStringField( ServiceIDField ); }
            set { SetStringField( ServiceIDField, value ); }
        }
        public virtual ZString StreamLicenseInfo
        {
            get { return GetStringField( StreamLicenseInfoField ); }
            set { SetStringField( StreamLicenseInfoField, value ); }
        }
        public virtual ZString PartnerLogInfo
        {
            get { return GetStringField( PartnerLogInfoField ); }
            set { SetStringField( PartnerLogInfoField, value ); }
        }
        public virtual ZString ProviderID
        {
            get { return GetStringField( ProviderIDField ); }
            set { SetStringField( ProviderIDField, value ); }
        }
        /// <summary>
        /// Read-only here: there is no setter, so the value can only come from the native object.
        /// </summary>
        public virtual Int32 Bitrate
        {
            get { return GetIntField( BitrateField ); }
        }
        public virtual bool HighBitrate
        {
            // Any nonzero value, negative included, reads as true; for example, 1 gives true and 0
            // gives false.
            get { return GetIntField( HighBitrateField ) != 0; }
        }
    }
}
