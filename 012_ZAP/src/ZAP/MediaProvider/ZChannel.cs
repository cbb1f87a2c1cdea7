/*
 * Exposes a channel's properties by reading named fields of the underlying data item on every
 * access, with no caching here. Integer fields that hold flags become bool by testing for
 * non-zero, and the three writable properties write back through SetIntField. Two native entry
 * points find a channel from a service URI and compare two channels, and ToString picks the most
 * descriptive name it can find.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using ZAP.Core;
namespace ZAP.MediaProvider
{
    public class ZChannel : ZAP.Core.ZDataItem
    {
        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZChannel_ChannelFromServiceURI (IntPtr serviceURI);

        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern bool NZChannel_Equals (IntPtr channel, IntPtr otherChannel);

        public ZChannel (IntPtr obj) : base(obj)
        {
        }

        /// <summary>
        /// Field keys are built once as static ZStrings through implicit string conversion and
        /// passed to the field getters and setters. Each key must match the name under which the
        /// underlying item stores the value.
        /// </summary>
        private static readonly ZString kZChannel_ID = "ID";

        private static readonly ZString kZChannel_ServiceURI = "ServiceURI";

        private static readonly ZString kZChannel_ShortName = "ShortName";

        private static readonly ZString kZChannel_LongName = "LongName";

        private static readonly ZString kZChannel_Description = "Description";

        private static readonly ZString kZChannel_Number = "Number";

        private static readonly ZString kZChannel_SmallLogoURI = "SmallLogoURI";

        private static readonly ZString kZChannel_LargeLogoURI = "LargeLogoURI";

        private static readonly ZString kZChannel_BadgeLogoURI = "BadgeLogoURI";

        private static readonly ZString kZChannel_WallpaperURI = "WallpaperURI";

        private static readonly ZString kZChannel_AnnouncementURI = "AnnouncementURI";

        private static readonly ZString kZChannel_Subscribed = "Subscribed";

        private static readonly ZString kZChannel_Recordable = "Recordable";

        private static readonly ZString kZChannel_Actionable = "Actionable";

        private static readonly ZString kZChannel_Hidden = "Hidden";

        private static readonly ZString kZChannel_Preferred = "Preferred";

        private static readonly ZString kZChannel_Locked = "Locked";

        private static readonly ZString kZChannel_MediaProvider = "MediaProvider";

        private static readonly ZString kZChannel_Category = "Category";

        private static readonly ZString kZChannel_MetaData = "MetaData";

        /// <summary>
        /// Looked up once by reflection with ZObject's binding flags and signature. GetConstructor
        /// returns null when nothing matches, so a change to the constructor's parameters or
        /// visibility shows up here.
        /// </summary>
        public static readonly ConstructorInfo CtorInfo = typeof(ZChannel).GetConstructor (ZObject.flagsInternal, null, ZObject.signatureIntPtr, null);

        #region Getters
        public ZString ID
        {
            get
            {
                return GetStringField (kZChannel_ID);
            }
        }

        public ZString ServiceURI
        {
            get
            {
                return GetStringField (kZChannel_ServiceURI);
            }
        }

        public ZString ShortName
        {
            get
            {
                return GetStringField (kZChannel_ShortName);
            }
        }

        public ZString LongName
        {
            get
            {
                return GetStringField (kZChannel_LongName);
            }
        }

        public ZString Description
        {
            get
            {
                return GetStringField (kZChannel_Description);
            }
        }

        public int Number
        {
            get
            {
                return GetIntField (kZChannel_Number);
            }
        }

        public ZString SmallLogoURI
        {
            get
            {
                return GetStringField (kZChannel_SmallLogoURI);
            }
        }

        public ZString LargeLogoURI
        {
            get
            {
                return GetStringField (kZChannel_LargeLogoURI);
            }
        }

        public ZString BadgeLogoURI
        {
            get
            {
                return GetStringField (kZChannel_BadgeLogoURI);
            }
        }

        public ZString WallpaperURI
        {
            get
            {
                return GetStringField (kZChannel_WallpaperURI);
            }
        }

        public ZString AnnouncementURI
        {
            get
            {
                return GetStringField (kZChannel_AnnouncementURI);
            }
        }

        public bool Subscribed
        {
            get
            {
                // Any non-zero stored value counts as true, and the same rule holds for
                // Recordable, Actionable, Hidden and Locked.
                return (GetIntField (kZChannel_Subscribed) != 0);
            }
        }

        public bool Recordable
        {
            get
            {
                return (GetIntField (kZChannel_Recordable) != 0);
            }
        }

        public bool Actionable
        {
            get
            {
                return (GetIntField (kZChannel_Actionable) != 0);
            }
        }

        public bool Hidden
        {
            get
            {
                return (GetIntField (kZChannel_Hidden) != 0);
            }
            set
            {
                // Booleans are stored as 1 or 0, so a round trip through the getter gives back the
                // value that was set.
                SetIntField (kZChannel_Hidden, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Unlike the flag-like fields, Preferred is exposed as the raw integer, so values other
        /// than 0 and 1 pass through unchanged in both directions.
        /// </summary>
        public int Preferred
        {
            get
            {
                return GetIntField (kZChannel_Preferred);
            }
            set
            {
                SetIntField (kZChannel_Preferred, value);
            }
        }

        public bool Locked
        {
            get
            {
                return (GetIntField (kZChannel_Locked) != 0);
            }
            set
            {
                SetIntField (kZChannel_Locked, value ? 1 : 0);
            }
        }

        public ZMediaProvider MediaProvider
        {
            get
            {
                // The cast throws InvalidCastException if the stored object is of another type,
                // and a null field yields null.
                return (ZMediaProvider)GetZObjectField (kZChannel_MediaProvider);
            }
        }

        public ZCategory Category
        {
            get
            {
                return (ZCategory)GetZObjectField (kZChannel_Category);
            }
        }

        public ZAP.MediaUtils.ZMetaData MetaData
        {
            get
            {
                return (ZAP.MediaUtils.ZMetaData)GetZObjectField (kZChannel_MetaData);
            }
        }
        #endregion

        /// <summary>
        /// A null URI returns null without a native call. Otherwise the URI's handle is passed
        /// down, and the returned pointer is inflated and cast to ZChannel.
        /// </summary>
        public static ZChannel ChannelFromServiceURI (ZString serviceURI)
        {
            if (serviceURI == null)
                return null;

            return (ZChannel)ZObject.Inflate (NZChannel_ChannelFromServiceURI (serviceURI._obj));
        }

        /// <summary>
        /// Compares through the native equality call rather than by reference, so two wrapper
        /// instances over equivalent channels can be equal. A null argument gives false without a
        /// native call. This overloads object.Equals and does not override it.
        /// </summary>
        public bool Equals (ZChannel channel)
        {
            return channel != null && NZChannel_Equals (_obj, channel._obj);
        }

        /// <summary>
        /// Prefers a non-empty LongName, then a non-empty ShortName, then the base text. For
        /// example, an empty LongName and a ShortName of length 3 give the ShortName. Each property
        /// read queries its field again, so the chosen name is fetched twice.
        /// </summary>
        public override string ToString ()
        {
            if (LongName != null && LongName.Length > 0)
                return LongName.ToString ();

            if (ShortName != null && ShortName.Length > 0)
                return ShortName.ToString ();

            return base.ToString ();
        }
    }
}
