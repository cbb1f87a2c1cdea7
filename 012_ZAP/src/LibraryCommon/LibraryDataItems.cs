/*
 * Defines library list entries that carry display text, an image and flags that decide whether
 * selecting them opens a page or starts playback, plus a subclass that wraps one media object.
 * Playback builds a media list iterator over the item's Model, starting at an index, and hands it
 * to the media conductor. The base Model is resolved from ContentPath. The page and drawer members
 * are hooks whose base versions return null or false or do nothing, for subclasses to fill in.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaConductor;
using ZAP.MediaUtils;

namespace LibraryCommon {
    /// <summary>
    /// Property bag whose setters store values as given; subclasses may override any property to
    /// derive its value instead.
    /// </summary>
    public class LibraryDataItem : ZDataItem{
        private ZString title;
        private ZString emptyText;
        private ZImage image;
        private ZString mediaListName;
        private bool isCollection;
        private bool isPlayable;
        private bool isPlayableChildren;
        // use pageloop for this item?
        private bool pageLooping;
        private bool shuffled;
        private ZString contentPath;

        public LibraryDataItem() {
        }

        public virtual ZString Title {
            get {
                return this.title;
            }
            set {
                this.title = value;
            }
        }

        public virtual ZString EmptyText {
            get {
                return this.emptyText;
            }
            set {
                this.emptyText = value;
            }
        }

        public virtual ZImage Image {
            get {
                return this.image;
            }
            set {
                this.image = value;
            }
        }

        public virtual ZString MediaListName {
            get {
                return this.mediaListName;
            }
            set {
                this.mediaListName = value;
            }
        }

        public virtual bool IsCollection {
            get {
                return this.isCollection;
            }
            set {
                this.isCollection = value;
            }
        }

        public virtual bool IsPlayable {
            get {
                return this.isPlayable;
            }
            set {
                this.isPlayable = value;
            }
        }

        public virtual bool IsPlayableChildren {
            get {
                return this.isPlayableChildren;
            }
            set {
                this.isPlayableChildren = value;
            }
        }

        public virtual bool PageLooping {
            get {
                return this.pageLooping;
            }
            set {
                this.pageLooping = value;
            }
        }

        public virtual bool Shuffled {
            get {
                return this.shuffled;
            }
            set {
                this.shuffled = value;
            }
        }

        public virtual  ZString ContentPath{
            get {
                return this.contentPath;
            }
            set {
                this.contentPath = value;
            }
        }
        
        
        /// <summary>
        /// Resolved through ZData on every read, so a changed ContentPath takes effect on the next
        /// access.
        /// </summary>
        public override IZDataList Model {
            get {
                return ZData.Resolve(this.ContentPath);
            }
        }

        public virtual PageGizmo GetPage() {
            return null;
        }

        protected virtual void InitializePage(DataListPageGizmo page) {
        }

        public virtual PageLoopGizmo GetPageLoop(IZDataList list) {
            return null;
        }

        /// <summary>
        /// Starts at the first entry of Model.
        /// </summary>
        public bool Play(ZMediaConductorModel mc, ZMediaConductorOptions mco) {
            return this.PlayAt(mc, mco, 0);
        }

        /// <summary>
        /// Returns false and plays nothing when no iterator can be built for Model at the index.
        /// </summary>
        public virtual bool PlayAt(ZMediaConductorModel mc, ZMediaConductorOptions mco, int index) {
            ZMediaListIterator iter = ZMediaList.IteratorFor(this.Model, index);
            return PlayListIterator(mc, mco, iter);            
        }

        /// <summary>
        /// Plays a list supplied by the caller instead of this item's Model, but still applies this
        /// item's Shuffled setting.
        /// </summary>
        public bool PlayListAt(ZMediaConductorModel mc, ZMediaConductorOptions mco, IZDataList list, int index) {
            ZMediaListIterator iter = ZMediaList.IteratorFor(list, index);
            return PlayListIterator(mc, mco, iter);
        }

        /// <summary>
        /// When Shuffled is set, this turns shuffling on in the options and stops it from being
        /// toggled, so mco must not be null in that case. It returns true once the iterator is
        /// handed to the conductor.
        /// </summary>
        private bool PlayListIterator(ZMediaConductorModel mc, ZMediaConductorOptions mco, ZMediaListIterator iter) {
            if (iter != null) {
                if (this.Shuffled) {
                    mco.Shuffle = true;
                    mco.AllowShuffling = false;
                }
                
                mc.PlayMedia(iter, mco);
                return true;
            }

            return false;
        }
        
        public virtual void InitializeDrawerAlertArgs(DrawerAlertArgs args, int whichDrawer, LibraryDataItem parent) {
        }

        public virtual bool ShouldShowDrawerTab(int whichDrawer, LibraryDataItem parent) {
            return false;
        }
    }

    /// <summary>
    /// Entry backed by one media object; Label is set once, from the object, in the constructor.
    /// </summary>
    public class MediaObjectLibraryDataItem : LibraryDataItem {
        private ZMediaObject mediaObject;

        public MediaObjectLibraryDataItem(ZMediaObject mo) {
            this.mediaObject = mo;
            Label = this.mediaObject.Label;
        }

        public ZMediaObject MediaObject {
            get {
                return this.mediaObject;
            }
        }

        /// <summary>
        /// Read from the media object; assignments are ignored.
        /// </summary>
        public override bool IsCollection {
            get {
                return this.mediaObject.IsCollection;
            }
            set {
            }
        }
        
        // assume this
        public override bool IsPlayable {
            get {
                return true;
            }
            set {
            }
        }

        /// <summary>
        /// Browsing and playback both use the media object's own list instead of ContentPath.
        /// </summary>
        public override IZDataList Model {
            get {
                return this.mediaObject.Model;
            }
        }

        /// <summary>
        /// Unlike the base version, this passes the options through untouched, so Shuffled has no
        /// effect. IsPlayable is always true, so only a null iterator gives false.
        /// </summary>
        public override bool PlayAt(ZMediaConductorModel mc, ZMediaConductorOptions mco, int index) {
            if (this.IsPlayable) {
                ZMediaListIterator iter = ZMediaList.IteratorFor(this.mediaObject.Model, index);
                if (iter != null) {
                    mc.PlayMedia(iter, mco);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Takes an object so it can serve as a callback argument. It skips null or already deleted
        /// objects, so a second call does nothing.
        /// </summary>
        protected void DeleteMediaObject (object arg) {
            ZMediaObject mo = (ZMediaObject) arg;

            if (mo != null && !mo.Deleted) {
                mo.Delete();
            }
        }
    }
}
