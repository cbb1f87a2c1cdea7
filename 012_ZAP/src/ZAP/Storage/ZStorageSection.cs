/*
 * Wraps a native storage section. It exposes the section's name, path, media flag, auto-delete
 * hint and priority, and the allocation it belongs to. Files can be listed, looked up, reserved,
 * renamed and removed here, and each call passes native pointers through and inflates what comes
 * back. Failure codes turn into exceptions, except in RemoveFile, where three expected codes
 * return false.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Storage
{
    public class ZStorageSection : ZDataItem
    {
        #region cwrapper

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZStorageSection_ListFiles(IntPtr nzSection, IntPtr nzPath);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZStorageSection_GetAllocation(IntPtr nzSection);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZStorageSection_GetFile(IntPtr nzSection, out IntPtr nzFile, IntPtr nzPath);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZStorageSection_ReserveFile(IntPtr nzSection, out IntPtr nzFile, IntPtr nzPath, long size);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZStorageSection_RenameFile(IntPtr nzSection, out IntPtr nzFile, IntPtr nzPath, IntPtr nzOriginal);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZStorageSection_RemoveFile(IntPtr nzSection, IntPtr nzPath);

        #endregion

        public ZStorageSection(IntPtr obj)
            : base(obj) { }
        #region fields
        static readonly ZString nameField = "name";
        static readonly ZString pathField = "path";
        static readonly ZString containsMediaField = "containsMedia";
        static readonly ZString autoDeleteHintField = "autodeletehint";
        static readonly ZString autoDeletePriorityField = "autodeletepriority";
        #endregion

        public ZString Name
        {
            get { return GetStringField(nameField); }
        }
        public ZString Path
        {
            get { return GetStringField(pathField); }
        }
        public bool ContainsMedia
        {
            get { return GetIntField(containsMediaField) != 0; }
        }
        public ZStorageAllocation Allocation
        {
            get { return (ZStorageAllocation)Inflate(NZStorageSection_GetAllocation(_obj)); }
        }
        public bool IsAutoDelete
        {
            // The string getter returns null when the hint is absent, so a section counts as
            // auto-delete exactly when it has a hint.
            get { return GetStringField(autoDeleteHintField, null) != null; }
        }
        public ZString AutoDeleteHint
        {
            get { return GetStringField(autoDeleteHintField, null); }
        }
        public int AutoDeletePriority
        {
            get { return GetIntField(autoDeletePriorityField); }
        }

        /// <summary>
        /// Each call inflates a new native result and casts it to IEnumerable. A null path throws
        /// before the native call, because its _obj is read.
        /// </summary>
        public IEnumerable ListFiles(ZString path)
        {
            return (IEnumerable)Inflate(NZStorageSection_ListFiles(_obj, path._obj));
        }

        public IEnumerable Files { get { return ListFiles(ZStrings.Empty); } }

        public ZStorageFile GetFile(ZString path)
        {
            IntPtr nzFile;
            ZResultCode result = NZStorageSection_GetFile(_obj, out nzFile, path._obj);
            // A missing file throws FileNotFoundException with the path asked for, and any other
            // nonzero code throws a ZException.
            if (result == ZResultCode.ENOENT)
                throw new FileNotFoundException(path.ToString());
            if(result != 0)
                throw new ZException(result, "{0}.GetFile({1})", this, path);
            return (ZStorageFile)Inflate(nzFile);
        }

        public ZStorageFile ReserveFile(ZString path, long size)
        {
            IntPtr nzFile;
            ZResultCode result = NZStorageSection_ReserveFile(_obj, out nzFile, path._obj, size);
            // Unlike ZStorageFile.AdjustReservation, which returns false on ENOSPC, every failure
            // here throws, lack of space included.
            if (result != 0)
                throw new ZException(result, "{0}.ReserveFile({1}, {2})", this, path, size);
            return (ZStorageFile)Inflate(nzFile);
        }

        public ZStorageFile RenameFile(ZString path, ZStorageFile original)
        {
            IntPtr nzFile;
            // The original file's native handle and the new path go to native code, and the
            // renamed file comes back as a newly inflated ZStorageFile. A null original throws
            // before the call.
            ZResultCode result = NZStorageSection_RenameFile(_obj, out nzFile, path._obj, original._obj);
            if (result != 0)
                throw new ZException(result, "{0}.RenameFile({1}, {2})", this, path, original);
            return (ZStorageFile)Inflate(nzFile);
        }

        public bool RemoveFile(ZString path)
        {
            ZResultCode result = NZStorageSection_RemoveFile(_obj, path._obj);
            // A successful removal returns true. Access denied, not permitted or not found return
            // false, so removing a file that is already gone does not throw, and any other code
            // throws a ZException.
            if(result == 0)
                return true;
            if(result == ZResultCode.EACCES || result == ZResultCode.EPERM || result == ZResultCode.ENOENT)
                return false;
            throw new ZException(result, "{0}.RemoveFile({1})", this, path);
        }

        public override string ToParamString()
        {
            return string.Format("{0}", Name);
        }
    }
}
