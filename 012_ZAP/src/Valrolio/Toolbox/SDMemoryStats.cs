using System.Linq;
using ZAP.Core;
using ZAP;
using ZAP.Storage;


namespace Valrolio.Toolbox
{
    public class SDMemoryStats
    {
        /// <summary>
        /// A snapshot of memory stats for the SD card stored in the allocation.  Intended to be sent  
        /// to xEvent.Data
        /// </summary>
        private long total = 0;
        private long used = 0;
        private long percentFree = 0;

        private static readonly ZString MediaAllocationName = (ZString)"card0";

        public SDMemoryStats()
        {
            ZStorageManager manager = ZStorageManager.Instance;
            ZStorageAllocation allocation = manager.GetAllocation(MediaAllocationName);
            if(allocation != null )
            {
                //TOTAL = MAX CAPACITY OF SD CARD -- USING FREE + USED + RESERVED 
                //USED = USED + RESERVED
                used = allocation.Used + allocation.Reserved;
                // Total is derived as used + reserved + available. For example, 6 GB used, 1 GB
                // reserved and 3 GB free give a total of 10 GB and 30% free.
                total = used + allocation.Available;                
                //humans cant actually check how much is be consumed from SD CARD NOT manager.
                if (total > 0)
                {
                    percentFree = 100 - (used * 100 / total);
                }
            }
        }

        /// <summary>
        /// Where total is returned in Mb.
        /// </summary>
        public long TotalMb
        {
            // Integer division truncates: 1.9 MB reports as 1.
            get { return total / 1024 / 1024; }
        }

        /// <summary>
        /// Where used is returned in Mb.
        /// </summary>
        public long UsedMb
        {
            get { return used / 1024 / 1024; }
        }
        public long PercentFree
        {
            get { return percentFree; }
        }
    }
}
