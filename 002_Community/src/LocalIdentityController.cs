/*
 * Keeps the local network's self-description in line with one of two identities: an anonymous name
 * built from the device ID, or the global account's id, name and avatar. The self-description is
 * its first and last name, the foreign id pointing at the global account, and the photo. The
 * global values live in fields and are written to ZRegistry by the private property setters, then
 * read back from it in the constructor. Start subscribes to both connections and to image cache
 * events, and Stop removes the same subscriptions. Those events drive UpdateIdentity,
 * SetDisplayName and SetDisplayImage, and waitForPhoto links an avatar not yet cached to the later
 * cache event that completes it.
 */
using System;

using ZAP.Core;
using ZAP.Community;
using ZAP.Device;
using ZAP.MediaPlayer;
using ZAP.MediaProvider;
using ZAP.MediaUtils;
using ZAP.MediaConductor;
using ZAP.Utils;
using ZAP.ImageCache;

namespace Community
{
    class LocalIdentityController : IZEventHandler
    {
        private ZCommunityNetwork localNetwork;
        private ZCommunityNetwork globalNetwork;
        private bool useGlobalIdentity;
        /// <summary>
        /// True while the local photo is a placeholder for a global avatar missing from the avatars
        /// cache; HandleEvent replaces it and clears the flag.
        /// </summary>
        private bool waitForPhoto;

        // delegates
        private ZCommunityConnection.CommunityStatusUpdateDelegate localStateDelegate;
        private ZCommunityConnection.CommunityStatusUpdateDelegate globalStateDelegate;
        private ZCommunityConnection.AccountInfoDelegate globalAccountInfoDelegate;

        // keys
        private static ZString sAvatars = ZString.Create("avatars");

        /// <summary>
        /// Registry keys under which the global account values are stored.
        /// </summary>
        private static ZString sKeyGlobalId = ZString.Create("OBLAVAN.LocalDiscovery.GlobalId");
        private static ZString sKeyGlobalFirstName = ZString.Create("OBLAVAN.LocalDiscovery.FirstName");
        private static ZString sKeyGlobalLastName = ZString.Create("OBLAVAN.LocalDiscovery.LastName");
        private static ZString sKeyGlobalAvatar = ZString.Create("OBLAVAN.LocalDiscovery.Avatar");

        // account info
        private ZString globalId;
        private ZString globalFirst;
        private ZString globalLast;
        private ZString globalPhoto;
        /// <summary>
        /// Static, so every construction overwrites both placeholders for all instances.
        /// </summary>
        private static ZString defaultDisplayImage;
        private static ZString defaultGlobalImage;

        public LocalIdentityController(ZCommunityNetwork global, ZCommunityNetwork local, ZString defaultImage, ZString globalImage)
        {
            this.globalNetwork = global;
            this.localNetwork = local;

            defaultDisplayImage = defaultImage;
            defaultGlobalImage = globalImage;

            // delegates
            localStateDelegate = new ZCommunityConnection.CommunityStatusUpdateDelegate(OnLocalCommunityStatus);
            globalStateDelegate = new ZCommunityConnection.CommunityStatusUpdateDelegate(OnGlobalCommunityStatus);
            globalAccountInfoDelegate = new ZCommunityConnection.AccountInfoDelegate(OnGlobalAccountInfo);

            // registry
            globalId = ZRegistry.Instance.Get(sKeyGlobalId);
            globalFirst = ZRegistry.Instance.Get(sKeyGlobalFirstName);
            globalLast = ZRegistry.Instance.Get(sKeyGlobalLastName);
            globalPhoto = ZRegistry.Instance.Get(sKeyGlobalAvatar);

            waitForPhoto = false;
        }

        public ZString Name
        {
            get
            {
                return ZString.Create("Community Local Identity Controller");
            }
        }


        /// <summary>
        /// Only a real change calls UpdateIdentity, so assigning the current value republishes
        /// nothing; the initial value is false, meaning anonymous.
        /// </summary>
        public bool UseGlobalIdentity
        {
            get { return useGlobalIdentity; }
            set
            {
                bool oldValue = useGlobalIdentity;
                useGlobalIdentity = value;
                if (useGlobalIdentity != oldValue)
                {
                    UpdateIdentity();
                }
            }
        }

        /// <summary>
        /// The setters write through to ZRegistry, so one assignment updates both the field and the
        /// stored value.
        /// </summary>
        private ZString GlobalId
        {
            get { return globalId; }
            set
            {
                globalId = value;
                ZRegistry.Instance.Set(sKeyGlobalId, globalId);
            }
        }

        private ZString GlobalFirstName
        {
            get { return globalFirst; }
            set
            {
                globalFirst = value;
                ZRegistry.Instance.Set(sKeyGlobalFirstName, globalFirst);
            }
        }

        private ZString GlobalLastName
        {
            get { return globalLast; }
            set
            {
                globalLast = value;
                ZRegistry.Instance.Set(sKeyGlobalLastName, globalLast);
            }
        }

        private ZString GlobalAvatar
        {
            get
            {
                return globalPhoto;
            }
            set
            {
                globalPhoto = value;
                ZRegistry.Instance.Set(sKeyGlobalAvatar, globalPhoto);
            }
        }

        /// <summary>
        /// Builds the name from a fixed prefix and a substring starting three characters before the
        /// end of the device ID, or the bare prefix when the ID is null.
        /// </summary>
        private ZString AnonymousDeviceName
        {
            get
            {
                ZString id = ZDevice.Device.ID;
                ZString anonName = id != null ? ZString.Format("Dortelin {0}", id.Substring(id.Length - 3, id.Length)) : ZString.Create("Dortelin");
                return anonName;
            }
        }

        /// <summary>
        /// Pair with Stop, which removes the subscriptions added here.
        /// </summary>
        public void Start()
        {
            localNetwork.Connection.OnCommunityStatusUpdate += localStateDelegate;
            globalNetwork.Connection.OnCommunityStatusUpdate += globalStateDelegate;
            globalNetwork.Connection.OnAccountInfo += globalAccountInfoDelegate;
            ZContext.Context.RegisterEventHandler(this, typeof(ZImageCacheEvent));
            ZEventDistributor.Instance.RequestEvent(typeof(ZImageCacheEvent));
        }

        public void Stop()
        {
            localNetwork.Connection.OnCommunityStatusUpdate -= localStateDelegate;
            globalNetwork.Connection.OnCommunityStatusUpdate -= globalStateDelegate;
            globalNetwork.Connection.OnAccountInfo -= globalAccountInfoDelegate;
            ZContext.Context.UnregisterEventHandler(this, typeof(ZImageCacheEvent));
            ZEventDistributor.Instance.UnrequestEvent(typeof(ZImageCacheEvent));
        }

        /// <summary>
        /// Re-applies the chosen identity each time the local connection authenticates, so the
        /// values are set again after every sign-in; other states are ignored.
        /// </summary>
        private void OnLocalCommunityStatus(CommunityState state)
        {
            switch (state)
            {
                case CommunityState.Authenticated:
                    UpdateIdentity();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Global path: the foreign id becomes GlobalId, and the name and photo go through the
        /// fallbacks below. Anonymous path: device-based first name, empty last name, foreign id
        /// cleared with null, and the default display image.
        /// </summary>
        private void UpdateIdentity()
        {
            if (UseGlobalIdentity)
            {
                localNetwork.Connection.SetForeignId(globalNetwork.Protocol, GlobalId);
                SetDisplayName(GlobalFirstName, GlobalLastName);
                SetDisplayImage(GlobalAvatar);
            }
            else
            {
                localNetwork.Connection.SetFirstName(AnonymousDeviceName);
                localNetwork.Connection.SetLastName(ZStrings.Empty);
                localNetwork.Connection.SetForeignId(globalNetwork.Protocol, null);
                localNetwork.Connection.SetPhoto(defaultDisplayImage);
            }
        }

        /// <summary>
        /// When both names are null, the first name falls back to GlobalId, or to the anonymous
        /// device name if there is no id, with an empty last name. If only one is null it is passed
        /// through as is, e.g. "Ann" and null set first "Ann" and last null.
        /// </summary>
        private void SetDisplayName(ZString first, ZString last)
        {
            if (first == null && last == null)
            {
                if (GlobalId == null)
                {
                    localNetwork.Connection.SetFirstName(AnonymousDeviceName);
                    localNetwork.Connection.SetLastName(ZStrings.Empty);
                }
                else
                {
                    localNetwork.Connection.SetFirstName(GlobalId);
                    localNetwork.Connection.SetLastName(ZStrings.Empty);
                }
            }
            else
            {
                localNetwork.Connection.SetFirstName(first);
                localNetwork.Connection.SetLastName(last);
            }
        }

        /// <summary>
        /// Load returns a local URI when the avatar is already in the avatars cache. Null means it
        /// is not there yet, so the global placeholder is shown and waitForPhoto tells HandleEvent
        /// to swap it.
        /// </summary>
        private void SetDisplayImage(ZString photoUri)
        {
            if (photoUri != null)
            {
                ZImageCache cache = ZImageCache.GetByName(sAvatars);
                ZString localURI = cache.Load(photoUri);
                if (localURI != null)
                {
                    localNetwork.Connection.SetPhoto(localURI);
                    waitForPhoto = false;
                }
                else
                {
                    localNetwork.Connection.SetPhoto(defaultGlobalImage);
                    waitForPhoto = true;
                }
            }
            else
            {
                // With no avatar, an account with a known id gets the global placeholder,
                // otherwise the plain default, and nothing is pending.
                if (GlobalId != null)
                {
                    localNetwork.Connection.SetPhoto(defaultGlobalImage);
                }
                else
                {
                    localNetwork.Connection.SetPhoto(defaultDisplayImage);
                }
                waitForPhoto = false;
            }
        }

        /// <summary>
        /// Stores the user ID on each authentication, but pushes it as foreign id only while the
        /// global identity is active; names and avatar come through OnGlobalAccountInfo instead.
        /// </summary>
        private void OnGlobalCommunityStatus(CommunityState state)
        {
            switch (state)
            {
                case CommunityState.Authenticated:
                    GlobalId = globalNetwork.Connection.UserID;
                    if (UseGlobalIdentity)
                    {
                        localNetwork.Connection.SetForeignId(globalNetwork.Protocol, GlobalId);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each value is compared null-aware with the stored one and stored only when it differs.
        /// For example, "Ann" against stored "Ann" is no change, but null against stored "Ann" is a
        /// change that stores null.
        /// </summary>
        private void OnGlobalAccountInfo(ZString first, ZString last, ZString avatar)
        {
            bool updated = false;

            if ((first != null && !first.Equals(GlobalFirstName)) || (first == null && GlobalFirstName != null))
            {
                GlobalFirstName = first;
                updated = true;
            }

            if ((last != null && !last.Equals(GlobalLastName)) || (last == null && GlobalLastName != null))
            {
                GlobalLastName = last;
                updated = true;
            }

            if (updated && UseGlobalIdentity)
            {
                // Passes the raw arguments, so when both are now null SetDisplayName applies its
                // GlobalId or device-name fallback.
                SetDisplayName(first, last);
            }

            // Checked apart from the names, so an avatar change updates the photo even when the
            // names are unchanged.
            if ((avatar != null && !avatar.Equals(GlobalAvatar)) || (avatar == null && GlobalAvatar != null))
            {
                GlobalAvatar = avatar;

                // a profile picture was removed or added
                if (UseGlobalIdentity)
                {
                    SetDisplayImage(avatar);
                }
            }
        }

        #region IZEventHandler Members

        /// <summary>
        /// Acts only on the cache event for the awaited avatar while the global identity is active.
        /// waitForPhoto is cleared whatever the result, so a failed download keeps the placeholder
        /// until the avatar changes again. Returns false for every event.
        /// </summary>
        public bool HandleEvent(ZEvent evt)
        {
            if (evt is ZImageCacheEvent)
            {
                ZImageCacheEvent imgEvent = (ZImageCacheEvent)evt;
                if (UseGlobalIdentity && waitForPhoto && imgEvent.RemoteURI == GlobalAvatar)
                {
                	waitForPhoto = false;
                    if (imgEvent.ResultCode == ZResultCode.OK)
                    {
                        ZImageCache cache = ZImageCache.GetByName(sAvatars);
                        ZString localURI = cache.Get(GlobalAvatar);
                        if (localURI != null)
                        {
                            localNetwork.Connection.SetPhoto(localURI);
                        }
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
