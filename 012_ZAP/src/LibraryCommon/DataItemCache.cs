/*
 * Keeps a bounded map from raw data items to their library wrappers, dropping the oldest entry
 * once a fixed-size ring buffer is full. Init must run with a positive size before Add, and Get
 * only reads the hashtable, returning null for a key it does not hold.
 */
using ZAP.Core;
using System.Collections;

namespace LibraryCommon
{
    public class DataItemCache
    {
        /// <summary>
        /// Ring of keys in insertion order: the slot at currentObjectIndex holds the newest key,
        /// and the slot after it holds the oldest.
        /// </summary>
        private IZDataItem[] dataItemsBuffer;
        private int currentObjectIndex = -1;
        private Hashtable libraryItemsKeyedByDataItem = new Hashtable();

        public DataItemCache()
        {
        }

        public void Init(int numberOfItemsToCache)
        {
            // A zero or negative size leaves any earlier buffer and index as they were.
            if (numberOfItemsToCache > 0)
            {
                this.dataItemsBuffer = new IZDataItem[numberOfItemsToCache];
                this.currentObjectIndex = -1;
            }
        }

        public void Destroy()
        {
            this.libraryItemsKeyedByDataItem = null;
            this.dataItemsBuffer = null;
        }

        public LibraryDataItem Get(IZDataItem item)
        {
            return (LibraryDataItem)this.libraryItemsKeyedByDataItem[item];
        }

        public void Add(IZDataItem item, LibraryDataItem libItem)
        {
            // A null wrapper is never stored, so a null from Get always means the item is absent.
            if (libItem == null)
            {
                return;
            }

            // With size 5, Adds one to five fill slots 0 to 4; the sixth wraps to slot 0 and drops
            // the first key's mapping.
            this.currentObjectIndex++;
            if (this.currentObjectIndex >= this.dataItemsBuffer.Length)
            {
                this.currentObjectIndex = 0;
            }

            IZDataItem oldItem = this.dataItemsBuffer[this.currentObjectIndex];
            if (oldItem != null)
            {
                this.libraryItemsKeyedByDataItem.Remove(oldItem);
            }

            dataItemsBuffer[currentObjectIndex] = item;
            this.libraryItemsKeyedByDataItem[item] = libItem;
        }       
    }
}
