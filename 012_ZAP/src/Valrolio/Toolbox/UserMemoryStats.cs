/*
 * Takes a one-time snapshot of user-media storage figures: the constructor reads the user-media
 * and mix-media allocations once and derives whole-number percentages, and the read-only
 * properties return the stored values, with byte counts shown in megabytes.
 */
using ZAP.Core;
using ZAP;
using ZAP.Storage;


namespace Valrolio.Toolbox
{
    /// <summary>
    /// A snapshot of memory stats intended to be sent to xEvent.Data
    /// </summary>
    public class UserMemoryStats
    {

        private static readonly ZString UserMediaAllocationName = (ZString)"userMedia";
        private static readonly ZString MixMediaAllocationName = (ZString)"dynamicMedia";


        private long total;
        private long used;
        private long available;
        private long percentFree;
        private long percentUsed;
        private long percentMixlists;

        //created by user prefs screen
        public UserMemoryStats()
        {
            ZStorageManager manager = ZStorageManager.Instance;
            ZStorageAllocation userAllocation = manager.GetAllocation(UserMediaAllocationName);
            ZStorageAllocation mixAllocation = manager.GetAllocation(MixMediaAllocationName);
            // If either allocation is missing, the constructor returns early and every figure,
            // percentages included, stays at zero.
            if (userAllocation == null || mixAllocation == null)
            {
                return;
            }

            // Total is the mix allocation's maximum size, while used and available come from the
            // user allocation.
            total = mixAllocation.MaxSize;
            used = userAllocation.Used;
            available = userAllocation.Available;
            // Integer division truncates: 300 MB used of 1000 MB gives 30, and with a mixlist
            // share of 20, percentFree comes to 50.
            percentUsed = (used * 100) / total;
            percentMixlists = ValrolioStoragePolicy.Instance.MixListStoragePercent;
            percentFree = 100 - percentUsed - percentMixlists;

        }

        public long AvailableMb
        {
            // Dividing by 1024 twice truncates, so anything under a full megabyte reads as 0.
            get { return available / (1024L * 1024L); }
        }
        public long TotalMb
        {
            get { return total / (1024L * 1024L); }
        }
        public long UsedMb
        {
            get { return used / (1024L * 1024L); }
        }
        public long PercentFree
        {
            get { return percentFree; } 
        }
        public long PercentUsed
        {
            get { return percentUsed; }
        }
        public long PercentMixlists
        {
            get { return percentMixlists; }
        }

    }//Class UserMemoryStats
}//namespace Valrolio.Toolbox
