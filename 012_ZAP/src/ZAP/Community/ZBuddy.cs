/*
 * Wraps a native buddy handle held in _obj for managed code. Id, First, Last and WifiChannel read
 * keyed string fields through GetStringField, with ZStrings.Empty as the second argument. The
 * other members call exported NZBuddy_ functions through P/Invoke. Getters that receive a handle
 * through a ref parameter return null when the result code is not OK, and otherwise wrap the
 * handle with Inflate, so each read of Group, Photo or Media makes a fresh native call. The send
 * methods and BadPhoto pass the argument's _obj handle and discard the returned code.
 */
using System;
using System.Reflection;
using ZAP.Core;
using ZAP.MediaUtils;

namespace ZAP.Community
{
    public class ZBuddy : ZDataItem, IComparable
    {
        public ZBuddy(IntPtr obj)
            : base(obj)
        {
        }

        /// <summary>
        /// The constructor lookup runs once, when the type is loaded, using the base class's
        /// flagsInternal and signatureIntPtr. Group and Media pass the matching fields of ZGroup
        /// and ZMetaData to Inflate in the same way.
        /// </summary>
        public static readonly ConstructorInfo CtorInfo = typeof(ZBuddy).GetConstructor(flagsInternal, null, signatureIntPtr, null);

        /// <summary>
        /// Native ordering used by CompareTo; its int result is returned unchanged, so its sign
        /// carries the order.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZBuddy_Compare")]
        private static extern int NZBuddy_Compare(IntPtr first, IntPtr second);

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZBuddy_Available")]
        private static extern int NZBuddy_Available(IntPtr buddy);

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZBuddy_GetGroup")]
        private static extern ZResultCode NZBuddy_GetGroup(IntPtr buddy, ref IntPtr group);

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZBuddy_HasMedia")]
        private static extern int NZBuddy_HasMedia(IntPtr buddy);

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZBuddy_GetMedia")]
        private static extern ZResultCode NZBuddy_GetMedia(IntPtr buddy, ref IntPtr media);

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZBuddy_GetPhoto")]
        private static extern ZResultCode NZBuddy_GetPhoto(IntPtr buddy, ref IntPtr uri);

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZBuddy_BadPhoto")]
        private static extern ZResultCode NZBuddy_BadPhoto(IntPtr buddy, IntPtr uri);

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZBuddy_GetForeignId")]
        private static extern ZResultCode NZBuddy_GetForeignId(IntPtr buddy, IntPtr network, ref IntPtr id);

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZBuddy_SendRecommendation")]
        private static extern ZResultCode NZBuddy_SendRecommendation(IntPtr buddy, IntPtr media, bool allowDelay);

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZBuddy_SendTextMessage")]
        private static extern ZResultCode NZBuddy_SendTextMessage(IntPtr buddy, IntPtr msg);

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZBuddy_SendAudioMessage")]
        private static extern ZResultCode NZBuddy_SendAudioMessage(IntPtr buddy, IntPtr media);

        /// Fields
        private static readonly ZString idField = "id";
        /// <summary>
        /// Keys for the named fields read by Id, First, Last and WifiChannel. They are held as
        /// static ZString values, so each read reuses one instance instead of converting a string
        /// literal on every call.
        /// </summary>
        private static readonly ZString firstField = "first";
        private static readonly ZString lastField = "last";
        private static readonly ZString channelField = "channel";

        public ZString Id
        {
            get { return GetStringField(idField, ZStrings.Empty); }
        }

        public ZString First
        {
            get { return GetStringField(firstField, ZStrings.Empty); }
        }

        public ZString Last
        {
            get { return GetStringField(lastField, ZStrings.Empty); }
        }

        public ZString DisplayName
        {
            get
            {
                // The parts are joined with ZStrings.Space only when both are non-null. First
                // "Ann" and Last "Lee" give "Ann Lee"; a null First with Last "Lee" gives "Lee";
                // both null give ZStrings.Empty.
                ZString first = First;
                ZString last = Last;

                if (first != null)
                {
                    return (last != null) ? ZString.Concat(first, ZStrings.Space, last) : first;
                }

                return (last != null) ? last : ZStrings.Empty;
            }
        }

        public ZGroup Group
        {
            get
            {
                IntPtr obj = IntPtr.Zero;
                // The native call writes the group handle into obj; any result other than OK is
                // reported as null, not as an exception.
                ZResultCode result = NZBuddy_GetGroup(_obj, ref obj);

                if (result != ZResultCode.OK)
                {
                    return null;
                }

                return (ZGroup)Inflate(ZGroup.CtorInfo, obj);
            }
        }

        public bool Available
        {
            get { return (NZBuddy_Available(_obj) != 0); }
        }

        public ZString Status
        {
            get
            {
                // Derived from Available on each read, and each read creates a new ZString.
                if (Available)
                {
                    return ZString.Create("Online");
                }
                else
                {
                    return ZString.Create("Offline");
                }
            }
        }

        public ZString Photo
        {
            get
            {
                IntPtr value = IntPtr.Zero;
                ZResultCode result = NZBuddy_GetPhoto(_obj, ref value);

                if (result != ZResultCode.OK)
                {
                    return null;
                }

                return (ZString)Inflate(value);
            }
        }

        public bool HasMedia
        {
            get { return (NZBuddy_HasMedia(_obj) != 0); }
        }

        public ZMetaData Media
        {
            get
            {
                IntPtr obj = IntPtr.Zero;
                ZResultCode result = NZBuddy_GetMedia(_obj, ref obj);

                if (result != ZResultCode.OK)
                {
                    return null;
                }

                return (ZMetaData)Inflate(ZMetaData.CtorInfo, obj);
            }
        }

        public ZString Title
        {
            // Evaluates Media up to three times per read when a title exists, each one a separate
            // NZBuddy_GetMedia call and a new wrapper. A failed lookup or a null title yields
            // ZStrings.Empty; Artist follows the same pattern.
            get { return (Media != null && Media.Title != null) ? Media.Title : ZStrings.Empty; }
        }

        public ZString Artist
        {
            get { return (Media != null && Media.Artist != null) ? Media.Artist : ZStrings.Empty; }
        }


        public ZString WifiChannel
        {
            get { return GetStringField(channelField, ZStrings.Empty); }
        }

        public ZString ChannelLogo
        {
            get { return ZStrings.Empty; }
        }

        public void BadPhoto(ZString url)
        {
            NZBuddy_BadPhoto(_obj, url._obj);
        }

        /// <summary>
        /// Passes allowDelay as false; SendDelayableRecommendation makes the same call with true.
        /// The returned ZResultCode is ignored here, as in the other send methods and BadPhoto.
        /// </summary>
        public void SendRecommendation(ZMediaObject media)
        {
            NZBuddy_SendRecommendation(_obj, media._obj, false);
        }

        public void SendDelayableRecommendation(ZMediaObject media)
        {
            NZBuddy_SendRecommendation(_obj, media._obj, true);
        }

        public void SendTextMessage(ZString text)
        {
            NZBuddy_SendTextMessage(_obj, text._obj);
        }

        public void SendAudioMessage(ZMediaObject media)
        {
            NZBuddy_SendAudioMessage(_obj, media._obj);
        }

        /// <summary>
        /// Wraps the returned handle with new ZString directly instead of going through Inflate; a
        /// non-OK result gives null. The method is virtual, so subclasses can replace the lookup.
        /// </summary>
        public virtual ZString GetForeignId(ZString network)
        {
            IntPtr value = IntPtr.Zero;
            ZResultCode result = NZBuddy_GetForeignId(_obj, network._obj, ref value);

            if (result != ZResultCode.OK)
            {
                return null;
            }

            return new ZString(value);
        }

        public override string ToString()
        {
            return First.ToString();
        }

        public int CompareTo(object obj)
        {
            // A null argument fails the is test and throws ZException, as any non-ZBuddy object
            // does.
            if (obj is ZBuddy)
            {
                return NZBuddy_Compare(_obj, ((ZBuddy)obj)._obj);
            }
            else
            {
                throw new ZException("Object is not a ZBuddy");
            }
        }

    }
}
