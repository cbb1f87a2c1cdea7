/*
 * Decides what happens when the user selects, plays or pauses on a library page stack: open a sub
 * page, start playback through the media conductor, or play the bonk sound. Every operation starts
 * from GetTopPageData, which reads the top data list page (looking inside a page loop if needed)
 * for the parent item, the displayed list, the highlighted index and the highlighted entry as a
 * LibraryDataItem. Raw data items become LibraryDataItem through the CreateLibraryDataItem hook,
 * and those wrappers are kept in a five-entry DataItemCache. Subclasses supply the options, drawer
 * arguments, wrapper factory and now playing launch, and PageStack must be assigned before any
 * page data can be found.
 */
using System;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaUtils;
using ZAP.Sounds;

using ZAP.Utils;

namespace LibraryCommon
{
    public class LibraryPolicy : IDrawerProvider
    {
        /// <summary>
        /// Only the five most recently wrapped data items keep their wrappers; a sixth evicts the
        /// oldest, which is rebuilt on its next lookup.
        /// </summary>
        private const int kDataItemCacheMaxCount = 5;

        private   DataItemCache dataItemCache;
        public PageStackGizmo PageStack;
        public ZMediaConductorModel MediaConductor;

        /// <summary>
        /// Shared by the public constructor, so every instance starts with a ready cache.
        /// </summary>
        private LibraryPolicy()
        {
            this.dataItemCache = new DataItemCache();
            this.dataItemCache.Init(kDataItemCacheMaxCount);
        }

        public LibraryPolicy(ZMediaConductorModel mc) : this()
        {
            MediaConductor = mc;
        }

#region Operation

        /// <summary>
        /// Pauses when the player is in Play mode and otherwise tries to start the highlighted
        /// entry; an exception or a false result ends in the bonk sound.
        /// </summary>
        public void PlayPauseMediaOrBonk()
        {
            bool actionSuccess = false;
            try
            {
                if (IsCurrentlyPlaying())
                {
                    actionSuccess = Pause();
                } else
                {
                    actionSuccess = Play();
                }
            } catch
            {
                actionSuccess = false;
            }
            
            if (!actionSuccess) {
                ZSystemSounds.Play(ZSounds.bonk);
            }
        } 

        // this is clearly the policy:
        // 1. if selected item is a collection, then push
        // 2. if not a collection and playable, then things get interesting
        //    if IsPlayableChildren is true, push the parent COllection onto the MCModel
        //    otherwise, push the containing List onto the MC model
        public void HandleSelectDataItem(IZDataItem item)
        {
            LibraryDataItem parent = null;
            IZDataList list = null;
            LibraryDataItem highlighted = null;
            int highlightedIndex = 0;
            
            bool actionSuccess = false;
            bool foundTopPageData = GetTopPageData(out parent, out list, out highlighted, out highlightedIndex);
            if (foundTopPageData)
            {
                if (highlighted.IsCollection)
                {
                    if (highlighted.PageLooping)
                    {
                        // A looping collection opens the parent's page loop over the whole
                        // displayed list and shows the highlighted entry's page there; otherwise
                        // the entry builds its own page.
                        PageLoopGizmo pageLoop = parent.GetPageLoop(list);
                        PageStack.Push(pageLoop);
                        pageLoop.ShowPage(highlightedIndex);
                    } else
                    {
                        PageGizmo newPage = highlighted.GetPage();
                        PageStack.Push(newPage);
                    }
                    actionSuccess = true;
                } else if (highlighted.IsPlayable)
                {
                    // With IsPlayableChildren, the entry plays its own Model from the start.
                    // Otherwise the displayed list plays from the highlighted position: index 3 of
                    // a ten-track list starts at the fourth track, with options shaped by the
                    // parent.
                    if (highlighted.IsPlayableChildren)
                    {
                       actionSuccess = PlayLibraryDataItem(highlighted, 0);
                    } else
                    {
                        actionSuccess = PlayListAt(list, highlightedIndex, parent);
                    }
                    // Now playing is launched only after playback was handed to the conductor.
                    if (actionSuccess)
                    {
                        LaunchNowPlaying();
                    }
                } else
                {
                    actionSuccess = false;
                }
            }

            if (!actionSuccess) {
                ZSystemSounds.Play(ZSounds.bonk);
            }
        }

        // this is the currently selected library item.
        public DrawerAlertArgs GetDrawerAlertArgs(int whichDrawer)
        {
            LibraryDataItem parent = null;
            IZDataList list = null;
            LibraryDataItem highlighted = null;
            int highlightedIndex = 0;

            bool foundTopPageData = GetTopPageData(out parent, out list, out highlighted, out highlightedIndex);
            if (foundTopPageData)
            {
                DrawerAlertArgs args = CreateEmptyDrawerAlertArgs(whichDrawer);
                highlighted.InitializeDrawerAlertArgs(args, whichDrawer, parent);
                return args;
            }
            return null;
        }

        public bool ShouldShowDrawerTab(int whichDrawer)
        {
            LibraryDataItem parent = null;
            IZDataList list = null;
            LibraryDataItem highlighted = null;
            int highlightedIndex = 0;

            bool foundTopPageData = GetTopPageData(out parent, out list, out highlighted, out highlightedIndex);
            // True only when a highlighted entry exists and that entry agrees to show the tab.
            return foundTopPageData && highlighted.ShouldShowDrawerTab(whichDrawer, parent);
        }
#endregion Operation
        
#region Abstract dependency
        // LaunchNowPlaying must be overridden.
        protected virtual void LaunchNowPlaying()
        {
        }


        /// <summary>
        /// Hooks: the base versions return null or do nothing, so options and drawer arguments stay
        /// null until a subclass supplies them.
        /// </summary>
        protected virtual ZMediaConductorOptions CreateEmptyMediaConductorOptions() {
            return null;
        }

        protected virtual void UpdateMediaConductorOptions(ZMediaConductorOptions option, LibraryDataItem item){
            
        }
        
        protected virtual DrawerAlertArgs CreateEmptyDrawerAlertArgs(int whichDrawer) {
            return null;
        }
#endregion
        
        /// <summary>
        /// Wraps a raw data item; a null result means the item cannot be acted on, and it is not
        /// cached.
        /// </summary>
        protected virtual LibraryDataItem CreateLibraryDataItem(IZDataItem dataItem)
        {
            return null;
        }
#region Private helpers
        private bool IsCurrentlyPlaying()
        {
            // A missing player state counts as not playing.
            ZMediaPlayerState state = MediaConductor.State.PlayerState;
            return state != null && (state.PlayMode == ZMediaPlayer.PlayMode.Play);
        }

        private bool Pause()
        {
            ZMediaPlayerState state = MediaConductor.State.PlayerState;
            // Toggles only from Play mode; any other mode reports failure, so the caller plays the
            // bonk sound.
            if (state != null && (state.PlayMode == ZMediaPlayer.PlayMode.Play)) {
                MediaConductor.PauseToggle();   
                return true;
            }

            return false;
        }

        private bool Play()
        {
            bool actionSuccess = false;

            LibraryDataItem parent = null;
            IZDataList list = null;
            LibraryDataItem highlighted = null;
            int highlightedIndex = 0;

            bool foundTopPageData = GetTopPageData(out parent, out list, out highlighted, out highlightedIndex);
            if (!foundTopPageData) {
                return false;
            }

            // Unlike selection, a collection is played from its first entry instead of opened, and
            // a playable entry always plays the displayed list from its position, whatever
            // IsPlayableChildren says.
            if (highlighted.IsCollection) {
                actionSuccess = PlayLibraryDataItem(highlighted, 0);
            } else if (highlighted.IsPlayable) {
                actionSuccess = PlayListAt(list, highlightedIndex, parent);
            } else {
                // ignore this case.
                actionSuccess = false;
            }
            
            if (actionSuccess) 
            {
                LaunchNowPlaying();
            }
            
            return actionSuccess;
        }

        private bool PlayListAt(IZDataList list, int index, LibraryDataItem item)
        {
            bool success = false;
            
            if (0 <= list.Count)
            {
                ZMediaListIterator iter = ZMediaList.IteratorFor(list, index);
                if (iter != null)
                {
                    // Options come from the subclass and are adjusted for the given item, which
                    // callers pass as the page's parent; null options are still passed on to
                    // PlayMedia.
                    ZMediaConductorOptions options = CreateEmptyMediaConductorOptions();
                    if (options != null)
                    {
                        UpdateMediaConductorOptions(options, item);
                    }
                    this.MediaConductor.PlayMedia(iter, options);
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Lets the item choose its list through PlayAt, with options prepared the same way as in
        /// PlayListAt.
        /// </summary>
        private bool PlayLibraryDataItem(LibraryDataItem item, int startIndex) {
            ZMediaConductorOptions mco = CreateEmptyMediaConductorOptions();

            if (mco != null)
            {
                UpdateMediaConductorOptions(mco, item);
            }

            return item.PlayAt(MediaConductor, mco, startIndex);
        }

        /// <summary>
        /// Returns null when there is no stack, the top is null, or the visible page is not a data
        /// list page; for a page loop, the page it currently shows is used.
        /// </summary>
        private DataListPageGizmo GetTopPage()
        {
            if (PageStack == null) {
                return null;
            }
            
            PageGizmo topPage = PageStack.Peek();
            if (topPage == null) {
                return null;
            }

            PageLoopGizmo pageLoop = topPage as PageLoopGizmo;
            if (pageLoop != null)
            {
                return pageLoop.CurrentPage as DataListPageGizmo;
            } else
            {
                return topPage as DataListPageGizmo;
            }
        }

        private bool GetTopPageData(out LibraryDataItem parent, out IZDataList list, out LibraryDataItem current, out int highlightedIndex)
        {
            // Outputs get defaults first because out parameters must be set on every path; parent,
            // list and index may still be filled when the method returns false.
            parent = null;
            list = null;
            current = null;
            highlightedIndex = -1;
            DataListPageGizmo topPage = GetTopPage();
            if (topPage != null) {
                // get the list of menu items currently displayed and the item highlighted at highlightedIndex
                parent = (LibraryDataItem)topPage.ParentDataItem; // parent
                DataListGizmo listGizmo = topPage.List;
                list = listGizmo.Model;                        // complete list of objects currently displayed
                highlightedIndex = listGizmo.Index;
                IZDataItem currentItem = listGizmo.Current;                          // currently selected entry
                // Success needs a current entry that can be turned into a LibraryDataItem.
                if (currentItem != null)
                {
                    current = GetLibraryDataItem(currentItem);
                    if (current != null)
                    {
                        return true;
                    }
                } 
            }

            return false;
        }
        
        /// <summary>
        /// Maps any displayed data item the same way selection does; returns null for null input or
        /// when the hook gives no wrapper.
        /// </summary>
        public LibraryDataItem GetLibraryDataItem(IZDataItem dataItem)
        {
            if (dataItem == null)
            {
                return null;
            }
            LibraryDataItem item = null;

            // Items that already are LibraryDataItem are used directly and never enter the cache.
            item = dataItem as LibraryDataItem;
            if (item != null)
            {
                return item;
            }
            
            item = this.dataItemCache.Get(dataItem);
            if (item == null)
            {
                item = CreateLibraryDataItem(dataItem);
                if (item != null)
                {
                    this.dataItemCache.Add(dataItem, item);
                }
            }

            return item;
            
        }

#endregion Private helpers
    }
}
