/*
 * Describes a song in the library and the drawer options it offers. Only drawer 0 is shown, and it
 * always gets a rating option. It also gets a "keep" option when the song's implementation name is
 * "mixlist", and exactly one "remove" option. Removal goes through the playlist-removal handler
 * when the parent item holds a ZPlaylistMediaObject, and through DeleteMediaObject otherwise.
 */
namespace LibraryBrowser2
{
    using ZAP.Core;
    using LibraryCommon;
    using ZAP.MediaUtils;
    using ZAP.MixMaster;
    using ZAP.Gizmos;
    using Valrolio.Gizmos;

    public class ValrolioSongLibraryDataItem : ValrolioMediaObjectLibraryDataItem
    {
        /// <summary>
        /// Compared against ImplementationName in both InitializeDrawerAlertArgs and
        /// HandleOptionKeepSong to recognise mix-list songs.
        /// </summary>
        public static readonly ZString sMixlist;

        public ValrolioSongLibraryDataItem(ZMediaObject mo)
            : base(mo)
        {
        }

        static ValrolioSongLibraryDataItem() {
            sMixlist = new ZString("mixlist");
        }

        public override void InitializeDrawerAlertArgs(ZAP.Gizmos.DrawerAlertArgs args, int whichDrawer, LibraryCommon.LibraryDataItem parent)
        {
            if (whichDrawer == 0)
            {
                // The rating option reads MediaObject.MetaData before the null check on the next
                // condition, so a null MediaObject fails here.
                DrawerOptionHelper.Instance.AddRatingDrawerOption(args, this.MediaObject.MetaData);

                if (this.MediaObject != null && this.MediaObject.ImplementationName == sMixlist)
                {
                    DrawerOption opt = null;
                    // The option's argument is the MediaObject, which HandleOptionKeepSong later
                    // checks again with a type test.
                    opt = new DrawerOption(LibraryBrowserStrings.KeepThisSong, new DrawerOption.ActionDelegate(this.HandleOptionKeepSong), this.MediaObject);
                    args.AddOption(opt);
                }

                // The flag ensures exactly one RemoveSong option is added, whether from the
                // playlist branch or from the fallback below.
                bool removeOptionAdded = false;
                // A null parent, or a parent that is not a ValrolioMediaObjectLibraryDataItem,
                // gives null here and leads to the fallback remove option.
                ValrolioMediaObjectLibraryDataItem library_data_item = parent as ValrolioMediaObjectLibraryDataItem;
                {
                    if (library_data_item != null)
                    {
                        if (library_data_item.MediaObject is ZPlaylistMediaObject)
                        {
                            DrawerOption opt = null;
                            opt = new DrawerOption(LibraryBrowserStrings.RemoveSong, new DrawerOption.ActionDelegate(this.HandleOptionRemoveSongFromPlaylist), this.MediaObject);
                            args.AddOption(opt);
                            removeOptionAdded = true;
                        }
                    }
                }

                if (!removeOptionAdded)
                {
                    DrawerOption opt3 = null;
                    opt3 = new DrawerOption(LibraryBrowserStrings.RemoveSong, new DrawerOption.ActionDelegate(this.DeleteMediaObject), this.MediaObject);
                    args.AddOption(opt3);
                    removeOptionAdded = true;
                }
            }
        }

        /// <summary>
        /// Only drawer index 0 is shown, matching InitializeDrawerAlertArgs, which adds options
        /// only for that index.
        /// </summary>
        public override bool ShouldShowDrawerTab(int whichDrawer, LibraryCommon.LibraryDataItem parent)
        {
            return whichDrawer == 0;
        }

        private void HandleOptionKeepSong(object args)
        {
            // Promote runs only when the argument is a ZMixMediaObject whose implementation name
            // is "mixlist". Any other argument returns without doing anything.
            ZMixMediaObject mix_object = args as ZMixMediaObject;
            if ((mix_object == null) || (mix_object.ImplementationName != sMixlist))
            {
                return;
            }

            mix_object.Promote();
        }

        private void HandleOptionRemoveSongFromPlaylist(object arg)
        {
            // The direct cast relies on the argument being the MediaObject passed when the
            // playlist remove option was created.
            ZMediaObject mobj = (ZMediaObject)arg;
            DeleteMediaObject(mobj);
        }
    }

}
