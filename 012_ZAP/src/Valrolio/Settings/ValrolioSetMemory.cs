/*
 * Shows internal-memory usage and library counts for media not stored on the card. The constructor
 * builds the rows and calls UpdateInfo, which snapshots UserMemoryStats for the size rows and for
 * Status. Counting is deferred: activating the node hooks UpdateStatPass to the context's idle
 * event, and each idle call runs one SQL count and advances a pass counter, so the six counts
 * arrive over six idle calls. The handler removes itself after the last count, and deactivation
 * removes it early.
 */
using System;

using ZAP.Core;
using ZAP.Storage;
using ZAP.MediaLibrary;
using ZAP.Utils;
using ZAP.Graphics;

using Products.Settings;
using Valrolio.Toolbox;

namespace Valrolio.Settings
{
	public class ValrolioSetMemory : SettingsNodeInfoWithStatus
	{
        // Library statistics
        SettingsInfo TotalMb;
        SettingsInfo PercentUser;
        SettingsInfo PercentFree;
        SettingsInfo CountSongs;
        SettingsInfo CountPhotos;
        SettingsInfo CountVideos;
        SettingsInfo CountPlaylists;
        SettingsInfo CountArtists;
        SettingsInfo CountAlbums;

        /// <summary>
        /// Each query counts only rows whose implementationName is not 'card'; the playlist query
        /// counts distinct playlist rows that contain at least one audio-visible item.
        /// </summary>
        string qSongCount  = "SELECT COUNT(*) FROM media WHERE visibleAudioPolicy NOT NULL AND implementationName != 'card'";
        string qPhotoCount = "SELECT COUNT(*) FROM media WHERE visibleImagesPolicy NOT NULL AND implementationName != 'card'";
        string qVideoCount = "SELECT COUNT(*) FROM media WHERE videoPolicy NOT NULL AND implementationName != 'card'";
        string qArtistCount = "SELECT COUNT(DISTINCT media.artist) FROM media WHERE visibleAudioPolicy NOT NULL AND implementationName != 'card'";
        string qAlbumCount = "SELECT COUNT(DISTINCT COALESCE(media.albumID, media.album)) FROM media WHERE visibleAudioPolicy NOT NULL AND implementationName != 'card'";
        string qPlaylistCount = "SELECT COUNT(DISTINCT collections.list_rowid) FROM collections JOIN media WHERE media.rowid = collections.item_rowid AND collections.list_rowid IN (SELECT rowid FROM media WHERE implementationName = 'playlist') AND media.rowid IN (SELECT rowid FROM media WHERE visibleAudioPolicy NOT NULL)";

        UserMemoryStats memStats;
        
        ZContext.IdleDelegate idleDelegate;
		int updatePassCount;
		
		// =================================================================

		public ValrolioSetMemory()
		{
            TotalMb       = new SettingsInfoType4(new ZString("Total:"));
            PercentUser   = new SettingsInfoType3(new ZString("Your songs/media:"));
            PercentFree   = new SettingsInfoType3(new ZString("Free:"));
            CountSongs    = new SettingsInfoType3(new ZString("Songs:"));
            CountPhotos   = new SettingsInfoType3(new ZString("Photos:"));
            CountVideos   = new SettingsInfoType3(new ZString("Videos:"));
            CountPlaylists = new SettingsInfoType3(new ZString("Playlists:"));
            CountArtists  = new SettingsInfoType3(new ZString("Artists:"));
            CountAlbums   = new SettingsInfoType3(new ZString("Albums:"));

            // One blank row instance is added twice as a spacer between groups.
            SettingsInfo blank = new SettingsInfoType1();

            Info.Add(TotalMb);
			Info.Add(blank);
            Info.Add(PercentUser);
            Info.Add(PercentFree);
			Info.Add(blank);
            Info.Add(CountSongs);
            Info.Add(CountPhotos);
            Info.Add(CountVideos);
            Info.Add(CountPlaylists);
            Info.Add(CountArtists);
            Info.Add(CountAlbums);

            // Fills the size rows and memStats now, so Status has data before any activation.
            UpdateInfo();
		}

		public override ZString Status
        {
            // Reads the memStats snapshot taken by the last UpdateInfo rather than reading the
            // stats again.
            get
            {
                // compute the gigs of consumed user memory
                if (memStats.UsedMb > 1024 * 1)
                {
                    // Above 1024 MB the size is shown in GB with one truncated decimal: UsedMb
                    // 2560 gives 2560/1024 = 2 and (512*10)/1024 = 5, so "2.5 GB used"; exactly
                    // 1024 still shows as MB.
                    return (ZString)String.Format("{0}.{1} GB used ({2}% free)",
                                                 memStats.UsedMb / 1024,
                                                 (memStats.UsedMb % 1024) * 10 / 1024,
                                                 memStats.PercentFree);
                } 
                else 
                {
                    return (ZString)String.Format("{0} MB used ({1}% free)",
                                                 memStats.UsedMb,
                                                 memStats.PercentFree);
                }
            }
        }
               
        /////////////////////////////////////////////////////////////////////////
        
        public override void NodeActivated() 
        { 
            // Restarting at pass 0 means every activation recounts all six values from songs
            // onward.
            updatePassCount = 0;
            RegisterIdleDelegate();
        }

        public override void NodeDeactivated() 
        {
            // Stops the idle passes if the page is left mid-way; counts not yet reached keep their
            // previous values.
            UnregisterIdleDelegate();
        }
			
		private void RegisterIdleDelegate()
        {
            // The delegate is stored so the same instance can be removed later.
            idleDelegate = new ZContext.IdleDelegate(UpdateStatPass);
            ZContext.Context.OnIdle += idleDelegate;
		}
					
		private void UnregisterIdleDelegate()
        {
            // The guard makes repeated unregistering harmless, since UpdateStatPass and
            // NodeDeactivated can both call it.
            if( idleDelegate != null )
	        {
                ZContext.Context.OnIdle -= idleDelegate;
                idleDelegate = null;
            }
		}
        
        /////////////////////////////////////////////////////////////////////////

        public override void UpdateInfo()
        {
            memStats = new UserMemoryStats();
            TotalMb.Value     = ZString.Format("{0:n0} MB", memStats.TotalMb);
            PercentUser.Value = ZString.Format("{0}%", memStats.PercentUsed);
            PercentFree.Value = ZString.Format("{0}%", memStats.PercentFree);
        }

		bool UpdateStatPass()
		{
			// Passes 0 to 4 each fill one count and return true; any later pass fills albums,
			// unhooks the handler, resets the counter and returns false.
			switch (updatePassCount)
			{
				case 0:
                    CountSongs.Value = ZString.Format("{0:n0}",   LibraryCountQuery(qSongCount));
					break;
				case 1:
                    CountPhotos.Value = ZString.Format("{0:n0}",  LibraryCountQuery(qPhotoCount));
					break;
				case 2:
                    CountVideos.Value = ZString.Format("{0:n0}",  LibraryCountQuery(qVideoCount));
					break;
				case 3:
                    CountPlaylists.Value = ZString.Format("{0:n0}",  LibraryCountQuery(qPlaylistCount));
					break;
				case 4:
                    CountArtists.Value = ZString.Format("{0:n0}", LibraryCountQuery(qArtistCount));
					break;
				default:
                    CountAlbums.Value = ZString.Format("{0:n0}",  LibraryCountQuery(qAlbumCount));
                    UnregisterIdleDelegate();
					updatePassCount = 0;
					return false;
			}
			updatePassCount++;
			return true;
		}

        int LibraryCountQuery(string query)
        {
            SQLiteStatement stmt = ZMediaLibrary.Instance.Select((ZString)query);
            // A query that yields no row is read as 0.
            int result = stmt.Step() ? stmt.ColumnValueInt(0) : 0;
            stmt.Dispose();
            return result;
        }
    }
}
