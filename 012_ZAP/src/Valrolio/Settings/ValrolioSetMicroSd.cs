/*
 * Shows storage and media counts for the removable card, or an alternate view with detail text
 * when no card is present. While the node is active it listens for card scans; a completed scan
 * runs UpdateInfo, which reads SDMemoryStats for the size rows and then starts idle passes that
 * run one SQL count per idle call for songs, photos and videos. Status reads the card and its
 * stats afresh each time it is asked. Deactivation removes both the scan handler and any pending
 * idle handler.
 */
using System;

using ZAP.Core;
using ZAP.Device;
using ZAP.Graphics;
using ZAP.MediaLibrary;
using ZAP.Storage;
using ZAP.Utils;

using Products.Settings;
using Valrolio.Toolbox;
using ZAP.CardMediaImpl;

namespace Valrolio.Settings
{
	public class ValrolioSetMicroSd : SettingsNodeInfoWithStatus
	{
        readonly ZString sNotPresent = new ZString("Not present");
        
        // Media statistics
        SettingsInfo CardNameTitle;
        SettingsInfo CardNameValue;
        SettingsInfo TotalMb;
        SettingsInfo UsedMb;
        SettingsInfo PercentFree;
        SettingsInfo CountSongs;
        SettingsInfo CountPhotos;
        SettingsInfo CountVideos;

        /// <summary>
        /// These counts include only rows whose implementationName is 'card'.
        /// </summary>
        string qSongCount = "SELECT COUNT(*) FROM media WHERE visibleAudioPolicy NOT NULL AND implementationName = 'card'";
        string qPhotoCount = "SELECT COUNT(*) FROM media WHERE visibleImagesPolicy NOT NULL AND implementationName = 'card'";
        string qVideoCount = "SELECT COUNT(*) FROM media WHERE videoPolicy NOT NULL AND implementationName = 'card'";

        ZContext.IdleDelegate idleDelegate;
		int updatePassCount;
		
		ZCardMediaImpl.ScanDelegate cardScanDelegate;
        ZStorageCard card;
        SDMemoryStats memStats;
        
		// =================================================================
		
		public ValrolioSetMicroSd()
		{
            CardNameTitle = new SettingsInfoType3(new ZString("Card Name:"));
            // No label: this row shows the card ID beneath the title row.
            CardNameValue = new SettingsInfoType3();
            
            TotalMb     = new SettingsInfoType4(new ZString("Total:"));
            UsedMb      = new SettingsInfoType3(new ZString("Used:"));
            PercentFree = new SettingsInfoType3(new ZString("Free:"));
            CountSongs  = new SettingsInfoType3(new ZString("Songs:"));
            CountPhotos = new SettingsInfoType3(new ZString("Photos:"));
            CountVideos = new SettingsInfoType3(new ZString("Videos:"));

            cardScanDelegate = new ZCardMediaImpl.ScanDelegate(HandleCardScan);

            // The same blank instance is added three times as a spacer.
            SettingsInfo blank = new SettingsInfoType1();

            Info.Add(CardNameTitle);            
            Info.Add(CardNameValue);
			Info.Add(blank);
			Info.Add(TotalMb);
			Info.Add(UsedMb);
			Info.Add(PercentFree);
			Info.Add(blank);
			Info.Add(CountSongs);
            Info.Add(CountPhotos);
            Info.Add(CountVideos);
			Info.Add(blank);
		}

		public override ZString Status
		{
            get 
            {
				// Queried on each call, so the status follows card insertion or removal without
				// waiting for UpdateInfo.
				card = ZDevice.Device.GetStorageCard();
                if( card != null && card.CardPresent )
                {
                    memStats = new SDMemoryStats();
                    if (memStats.UsedMb > 1024 * 1)
                    {
                        // Above 1024 MB one truncated decimal is shown: 1536 MB gives 1 and
                        // (512*10)/1024 = 5, so "1.5 GB used".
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
				
				return sNotPresent;
			}
		}
		
		/////////////////////////////////////////////////////////////////////////

        public override void NodeActivated() 
        {
            ZCardMediaImpl.Instance.OnScan += cardScanDelegate;
        }

        public override void NodeDeactivated() 
        {
            ZCardMediaImpl.Instance.OnScan -= cardScanDelegate;
            UnregisterIdleDelegate();
        }

        /// <summary>
        /// Only a completed scan triggers a refresh; the card arguments are not used, since
        /// UpdateInfo asks the device again.
        /// </summary>
        private void HandleCardScan(ZStorageCard card, ZString cardID, bool cardPresent, bool complete)
        {
            if (complete) 
            {
                UpdateInfo();
            }
        }
        
		public override void UpdateInfo()
        {
			card = ZDevice.Device.GetStorageCard();
	        if (card != null && card.CardPresent)
	        {
                // Page can be null, in which case page updates are skipped; with a card present
                // the switcher shows its default view holding the statistics rows.
                if (Page != null) { Page.Switcher.SelectDefault(); }
                
	            CardNameValue.Value = card.CardID;

                memStats = new SDMemoryStats();
                TotalMb.Value       = ZString.Format("{0} MB", memStats.TotalMb);
                UsedMb.Value        = ZString.Format("{0} MB", memStats.UsedMb);
                PercentFree.Value   = ZString.Format("{0}%",   memStats.PercentFree);
                
                // Restarts counting from songs each time fresh card data arrives;
                // RegisterIdleDelegate does not add a second handler if one is already hooked.
                updatePassCount = 0;
                RegisterIdleDelegate();
	        } 
	        else
	        {
	            if (Page != null) {
	                Page.Switcher.SelectAlt();
	                Page.Detail.Text = ValrolioSettingsStrings.MicroSdDetail;
	            }
	        }
	        
	        // Signals a data change in both the card and no-card branches.
	        DataChanged();
        }

		private void RegisterIdleDelegate()
        {
			// The guard keeps at most one idle handler hooked, since UpdateInfo can run again
			// while passes are still pending.
			if( idleDelegate == null)
			{
                idleDelegate = new ZContext.IdleDelegate(UpdateStatPass);
                ZContext.Context.OnIdle += idleDelegate;
			}
		}
					
		private void UnregisterIdleDelegate()
        {
            if( idleDelegate != null )
	        {
                ZContext.Context.OnIdle -= idleDelegate;
                idleDelegate = null;
            }
		}
        
		bool UpdateStatPass()
		{
			// Pass 0 fills songs, pass 1 photos, and any later pass fills videos, unhooks the
			// handler, resets the counter and returns false.
			switch (updatePassCount)
			{
				case 0:
                    CountSongs.Value = ZString.Format("{0:n0}",   LibraryCountQuery(qSongCount));
					break;
				case 1:
                    CountPhotos.Value = ZString.Format("{0:n0}",  LibraryCountQuery(qPhotoCount));
					break;
				default:
                    CountVideos.Value = ZString.Format("{0:n0}",  LibraryCountQuery(qVideoCount));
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
