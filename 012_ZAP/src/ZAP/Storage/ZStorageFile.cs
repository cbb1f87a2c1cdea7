/*
 * Wraps a native storage file, exposing its name, paths, URI, sizes and whether it is a directory.
 * It can change the file's reserved size and open the file as a .NET Stream. Native result codes
 * become a bool, a FileNotFoundException or a ZException, depending on the code.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Storage
{
    public class ZStorageFile : ZDataItem
    {
        #region cwrapper

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern ZResultCode NZStorageFile_AdjustReservation(IntPtr nzFile, long newsize);
        
        [DllImport("__Internal", CharSet=CharSet.Auto)]
        private static extern ZResultCode NZStorageFile_Open(IntPtr nzFile, out IntPtr nzStream, FileAccess access);

       #endregion

        public ZStorageFile(IntPtr obj)
            : base(obj) { }
        #region fields
        static readonly ZString nameField = "name";
        static readonly ZString pathField = "path";
        static readonly ZString fullpathField = "fullpath";
        static readonly ZString uriField = "uri";
        static readonly ZString sizeField = "size";
        static readonly ZString disksizeField = "disksize";
        static readonly ZString directoryField = "directory";
        #endregion

        public ZString Name
        {
            get { return GetStringField(nameField); }
        }
        public ZString Path
        {
            get { return GetStringField(pathField); }
        }
        public ZString FullPath
        {
            get { return GetStringField(fullpathField); }
        }
        public ZUri URI
        {
            // A new ZUri is built from the string field on every read.
            get { return new ZUri(GetStringField(uriField)); }
        }
        public long Size
        {
            get { return GetLongField(sizeField); }
        }
        public long DiskSize
        {
            get { return GetLongField(disksizeField); }
        }
        public bool Directory
        {
            // Any nonzero value means a directory.
            get { return GetLongField(directoryField) != 0; }
        }

        /// <summary>
        /// Lack of space (ENOSPC) returns false so the caller can react. Zero returns true, and any
        /// other code throws a ZException naming this file and the size asked for.
        /// </summary>
        public bool AdjustReservation(long newsize) {
            ZResultCode status = NZStorageFile_AdjustReservation(_obj, newsize);
            if (status == ZResultCode.ENOSPC)
                return false;
            if (status != 0) {
                throw new ZException(status, "{0}.AdjustReservation({1})", this, newsize);
            }
            return true;
        }

        public Stream Open(FileAccess access)
        {
            IntPtr nzStream;
            ZResultCode result = NZStorageFile_Open(_obj, out nzStream, access);
            // A missing file gives the standard FileNotFoundException with the file's Path, so
            // callers can catch it as they would for System.IO. Other failures throw a ZException.
            if (result == ZResultCode.ENOENT)
                throw new FileNotFoundException(Path.ToString());
            if (result != 0)
                throw new ZException(result, "{0}.Open({1})", this, access);
            ZStream zstream = (ZStream)Inflate(nzStream);
            // The native stream is inflated into a ZStream and then wrapped in ZStreamStream, so
            // the caller gets a System.IO.Stream.
            return new ZStreamStream(zstream);
        }

        public override string ToParamString()
        {
            return string.Format("{0}, size={1}/{2}", Path, Size, DiskSize);
        }
    }
}
