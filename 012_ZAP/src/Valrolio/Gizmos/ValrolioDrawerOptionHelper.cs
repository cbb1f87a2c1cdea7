/*
 * Menu options for a drawer alert that act on a track or a list, plus a helper singleton they
 * share. Each option computes its label in the constructor and has a static CanPresentOption
 * check, which Perform repeats before asking another applet or ZMixMaster to do the work.
 * DrawerOptionHelper supplies the license test behind the album label, the memory check that the
 * mix options call before any mix request, and a conditional category refresh.
 */
using ZAP.Core;
using ZAP.Utils;
using ZAP.Gizmos;
using ZAP.MediaProvider;
using ZAP.MediaUtils;
using ZAP.MixMaster;
using ZAP.Sounds;
using Valrolio.Toolbox;

namespace Valrolio.Gizmos
{
    /// <summary>
    /// Opens the applet named in zGMMAppName with an artist search. It is built either from a media
    /// object, whose artist is read again when Perform runs, or from a fixed artist name.
    /// </summary>
    public class ArtistSearchDrawerOption : DrawerOption
    {
        ZMediaObject mediaObject;
        ZString artistName;
        /// <summary>
        /// Name of the applet that receives the artist-search request.
        /// </summary>
        readonly ZString zGMMAppName = "Valrolio.GetMoreMusic";

		// This constructor is for finding more from the artist based on the currently playing track
        public ArtistSearchDrawerOption(ZMediaObject mediaObject) : base(GetOptionLabel(mediaObject))
        {
            this.mediaObject = mediaObject;
        }
        
		// This constructor is for finding more from the artist based on the currently selected track
        public ArtistSearchDrawerOption(ZString artistName) : base(FormatOptionLabel(artistName))
        {
            this.artistName = artistName;
        }

        /// <summary>
        /// With a media object that has an artist, the stored name is replaced by that artist. When
        /// the option was built from a name, mediaObject is null and the given name is kept.
        /// </summary>
        public override void Perform()
        {
            if (CanPresentOption(this.mediaObject))
            {
                this.artistName = this.mediaObject.MetaData.Artist;
            }
            PerformInternal();
        }
        
        private void PerformInternal()
        {
            // Nothing is posted when there is no artist name.
            if (ZString.NotNullAndNotEmpty(this.artistName))
            {
                // The artist "Alpha" gives the single argument "--ArtistSearch=Alpha".
                string appArgs = string.Format("--ArtistSearch={0}", this.artistName);
                ZContext.Context.Listener.PostEvent(new ZAppletRequestEvent(this.zGMMAppName, new object[] { appArgs}));
            }
        }        
        
        /// <summary>
        /// Falls back to the generic label when the object, its metadata or its artist is missing.
        /// </summary>
        private static ZString GetOptionLabel(ZMediaObject mediaObject)
        {
            ZString artistName = null;
            if (mediaObject != null && mediaObject.MetaData != null)
            {
                artistName = mediaObject.MetaData.Artist;
            }

            return FormatOptionLabel(artistName);
        }
        
        /// <summary>
        /// A non-empty name is formatted into FindMoreFromArtistWithName; a null or empty name
        /// gives FindMoreFromArtist.
        /// </summary>
        private static ZString FormatOptionLabel(ZString artistName)
        {
            if (ZString.NotNullAndNotEmpty(artistName))
            {
                return ZString.Format(DrawerOptionStrings.FindMoreFromArtistWithName, artistName);
            }

            return DrawerOptionStrings.FindMoreFromArtist;
        }

        public static bool CanPresentOption(ZMediaObject mediaObject)
        {
            return (mediaObject != null 
                    && mediaObject.MetaData != null
                    && ZString.NotNullAndNotEmpty(mediaObject.MetaData.Artist));
        }
    }

    /// <summary>
    /// A single shared instance, created on first access through Instance; the constructor has no
    /// access modifier and is therefore private.
    /// </summary>
    public class DrawerOptionHelper
    {
        static DrawerOptionHelper instance;
        
        DrawerOptionHelper()
        {
        }
        
        public static DrawerOptionHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DrawerOptionHelper();
                }

                return instance;
            }
        }
    
        public void FillOptionsForOBLAVANDrawer(DrawerAlertArgs drawerArgs, ZMediaObject mediaObject, ZString sourceAppPrefix)
        {
            // Forwards with no category and no page stack.
            FillOptionsForOBLAVANDrawer(drawerArgs, mediaObject, null, sourceAppPrefix, null);
        }


        public void FillOptionsForOBLAVANDrawer(DrawerAlertArgs drawerArgs, ZMediaObject mediaObject, ZCategory category, ZString sourceAppPrefix, PageStackGizmo pageStack)
        {
            // do nothing
        }
        
        public void AddRatingDrawerOption(DrawerAlertArgs args, ZMetaData metaData)
        {
            // do nothing
        }
        
        public bool EnsureMixMemoryAllocated(PageStackGizmo pageStack)
        {
            // No-op, returns true to let the process continue
            return true;
        }
        
        public void HandleNoMixMemoryResponse(ZAlertArgs args, ZAlertResult result)
        {
            // no-op
        }

        /// <summary>
        /// EMetaData is judged by MediaLicenseID only, even when LicenseID is set; other metadata
        /// is judged by LicenseID, and null metadata yields false.
        /// </summary>
        public bool MetaDataHasGetableLicense(ZMetaData metaData)
        {
            // this prefers the music license ID on an EMetaData object if it exists
            // otherwise it checks the generic license ID field

            Editorial.MediaProvider.EMetaData emeta = metaData as Editorial.MediaProvider.EMetaData;

            if (emeta != null)
            {
                return ZString.NotNullAndNotEmpty(emeta.MediaLicenseID);
            }
            else
            {
                return (metaData != null && ZString.NotNullAndNotEmpty(metaData.LicenseID));
            }
        }

        public void ConditionallyRefreshCategoryModel(ZCategory category)
        {
            if (category!=null)
            {
                IZDataState dataState =  category.Model as IZDataState;
                if (dataState!= null)
                {
                    // Refresh is requested only when the model is neither Ready nor Loading, so a
                    // loaded or loading model is not refreshed again; a null category or a model
                    // without IZDataState is ignored.
                    if (dataState.Status != ZDataStatus.Ready && dataState.Status != ZDataStatus.Loading)
                    {
                        dataState.Refresh();
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Builds a mix from the items in a category's list and names it after the category.
    /// </summary>
    public class GetMixFromPlaylistDrawerOption : DrawerOption
    {
        /// <summary>
        /// CanPresentOption needs strictly more items than this, so at least 16.
        /// </summary>
        const int zMinItemsForMixFromList = 15;
        ZCategory category;
        ZString sourceAppCode = ZStrings.Empty;
        PageStackGizmo pageStack;

        public GetMixFromPlaylistDrawerOption(ZCategory category, ZString sourceAppCode, PageStackGizmo pageStack) 
            : base (DrawerOptionStrings.GetMixFromPlaylist)
        {
            this.category = category;
            this.sourceAppCode = sourceAppCode;
            this.pageStack = pageStack;
        }

        public override void Perform()
        {
            // EnsureMixMemoryAllocated runs only after the category check passes, and a false
            // result skips the request.
            if (CanPresentOption(this.category) && DrawerOptionHelper.Instance.EnsureMixMemoryAllocated(pageStack))
            {
                // A category labelled "Road Trip" gives the mix title "Like Road Trip Mix".
                ZString mixTitle = "Like " + this.category.Label + " Mix";

                // Only ZMixMasterException is caught; any other exception propagates out of
                // Perform.
                try
                {
                    ZMixMaster.Instance.CreateMixlistFromDataList(mixTitle, this.category.ID, this.category.Model, this.sourceAppCode, null);
                }
                // The error will be logged in ZMixMaster, so just play the error sound here.
                catch (ZMixMasterException)
                {
                    ZSystemSounds.Play(ZSounds.bonk);
                }
            }
        }
        
        /// <summary>
        /// Albums are refused first. Otherwise, the category needs a model with more than 15 items
        /// and a non-empty label and ID, so 15 items fails and 16 passes.
        /// </summary>
        public static bool CanPresentOption(ZCategory category)
        {
            Editorial.MediaProvider.ECategory ecategory = category as Editorial.MediaProvider.ECategory;
            
            if (ecategory != null && ecategory.IsAlbum)
            {
                return false;
            }
            
            if (category != null && category.Model != null && category.Model.Count > zMinItemsForMixFromList)
            {
                return ZString.NotNullAndNotEmpty(category.Label) && ZString.NotNullAndNotEmpty(category.ID);
            }
            return false;
        }
    }        

    /// <summary>
    /// Requests tracks similar to the given track, keyed by its TrackID.
    /// </summary>
    public class GetMixFromTrackDrawerOption : DrawerOption
    {
        ZMediaObject mediaObject;
        ZString sourceAppCode = ZStrings.Empty;
        PageStackGizmo pageStack;

        public GetMixFromTrackDrawerOption(ZMediaObject mediaObject, ZString sourceAppCode, PageStackGizmo pageStack) 
            : base (DrawerOptionStrings.GetMixFromTrack)
        {
            this.mediaObject = mediaObject;
            this.sourceAppCode = sourceAppCode;
            this.pageStack = pageStack;
        }

        public override void Perform()
        {
            if (CanPresentOption(this.mediaObject) && DrawerOptionHelper.Instance.EnsureMixMemoryAllocated(pageStack))
            {
                try
                {
                    ZMetaData data = this.mediaObject.MetaData;
                    ZMixMaster.Instance.RequestSimilarTracksFromTrack(data.TrackID, data, true, this.sourceAppCode, null);
                }
                // The error will be logged in ZMixMaster, so just play the error sound here.
                catch (ZMixMasterException)
                {
                    ZSystemSounds.Play(ZSounds.bonk);
                }
            }
        }

        /// <summary>
        /// Needs metadata with a non-empty TrackID, the key passed to
        /// RequestSimilarTracksFromTrack.
        /// </summary>
        public static bool CanPresentOption(ZMediaObject mediaObject)
        {
            return (mediaObject != null 
                && mediaObject.MetaData != null
                && ZString.NotNullAndNotEmpty(mediaObject.MetaData.TrackID));
        }
    }

    /// <summary>
    /// Requests the album of the given track from ZMixMaster.
    /// </summary>
    public class GetAlbumDrawerOption : DrawerOption
    {
        ZMediaObject mediaObject;
        ZString sourceAppCode = ZStrings.Empty;
        
        public GetAlbumDrawerOption(ZMediaObject mediaObject, ZString sourceAppCode) 
            : base (GetOptionLabel(mediaObject))
        {
            this.mediaObject = mediaObject;
            this.sourceAppCode = sourceAppCode;
        }
        
        public override void Perform()
        {
            if (CanPresentOption(this.mediaObject))
            {
                ZMetaData data = this.mediaObject.MetaData;
                ZMixMaster.Instance.RequestAlbum(data.AlbumID, data.TrackID, data, this.sourceAppCode, null);
            }
        }
        
        /// <summary>
        /// The plain GetAlbum label needs a license that MetaDataHasGetableLicense accepts;
        /// otherwise the label is GetAlbumIfAvailable.
        /// </summary>
        private static ZString GetOptionLabel(ZMediaObject mediaObject)
        {
            if ((mediaObject != null && mediaObject.MetaData != null && DrawerOptionHelper.Instance.MetaDataHasGetableLicense(mediaObject.MetaData)))
            {
                return DrawerOptionStrings.GetAlbum;

            }
                
            return DrawerOptionStrings.GetAlbumIfAvailable;
        }
        
        /// <summary>
        /// Either a non-empty AlbumID or a non-empty LicenseID is enough. This is a separate test
        /// from the license check that picks the label.
        /// </summary>
        public static bool CanPresentOption(ZMediaObject mediaObject)
        {
            if (mediaObject != null && mediaObject.MetaData != null)
            {

                return (ZString.NotNullAndNotEmpty(mediaObject.MetaData.AlbumID) || ZString.NotNullAndNotEmpty(mediaObject.MetaData.LicenseID));
            }

            return false;
        }
    }
}
