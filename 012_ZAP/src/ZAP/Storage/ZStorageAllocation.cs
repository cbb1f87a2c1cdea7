/*
 * Wraps a native storage allocation as a data item with read-only fields for its name, size
 * limits, usage, file counts and the list of sections it holds. The size values are read as longs,
 * while the counts are read as longs and cast to int. Sections are inflated from a native list
 * each time the property is read.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Storage
{
    public class ZStorageAllocation : ZDataItem
    {
        #region cwrapper

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern IntPtr NZStorageAllocation_GetSections(IntPtr nzAllocation);

       #endregion

        public ZStorageAllocation(IntPtr obj)
            : base(obj) { }
        #region fields
        static readonly ZString nameField = "name";
        static readonly ZString minsizeField = "minsize";
        static readonly ZString maxsizeField = "maxsize";
        static readonly ZString maxfilesField = "maxfiles";
        static readonly ZString usedField = "used";
        static readonly ZString emptyField = "empty";
        static readonly ZString availableField = "available";
        static readonly ZString reservedField = "reserved";
        static readonly ZString filecountField = "filecount";
        static readonly ZString opencountField = "opencount";
        #endregion

        public ZString Name
        {
            get { return GetStringField(nameField); }
        }
        public long MinSize
        {
            get { return GetLongField(minsizeField); }
        }
        public long MaxSize
        {
            get { return GetLongField(maxsizeField); }
        }
        public int MaxFiles
        {
            // The long field is cast to int without a check, so a value above int.MaxValue wraps
            // around. The same cast is used for FileCount and OpenCount.
            get { return (int)GetLongField(maxfilesField); }
        }
        public long Used
        {
            get { return GetLongField(usedField); }
        }
        public long Empty
        {
            get { return GetLongField(emptyField); }
        }
        public long Available
        {
            get { return GetLongField(availableField); }
        }
        public long Reserved
        {
            get { return GetLongField(reservedField); }
        }
        public int FileCount
        {
            get { return (int)GetLongField(filecountField); }
        }
        public int OpenCount
        {
            get { return (int)GetLongField(opencountField); }
        }
        public IList Sections
        {
            // Each read makes a new native call and inflates the result again. The cast to IList
            // throws if the inflated object is not a list.
            get { return (IList)Inflate(NZStorageAllocation_GetSections(_obj)); }
        }

        public override string ToParamString()
        {
            const long kMB = 1024 * 1024;
            // The division is integer division, so parts of a megabyte are dropped. For example,
            // Used of 5,767,168 bytes (5.5 MB) shows as 5MB.
            return string.Format("{0}, size={1}MB/{2}MB, count={3}", Name, Used / kMB, MaxSize / kMB, FileCount);
        }
    }
}
