/*
 * Exposes native byte streams to managed code. ZStream forwards length, capability, seek, read and
 * write calls to native functions through its handle and guards Close so the native close runs
 * once. ZStreamStream adapts a ZStream to System.IO.Stream so that .NET readers and writers can
 * use it. Closing the adapter closes the native stream and drops its reference.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
    public class ZStream : ZObject
    {
        public ZStream(IntPtr obj) : base(obj) {}

        /// <summary>
        /// Set by the first Close, so later Close or Dispose calls do not close the native stream a
        /// second time.
        /// </summary>
        private bool _closed;

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static private extern long NZStream_Length(IntPtr obj);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static private extern int NZStream_CanRead(IntPtr obj);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static private extern int NZStream_CanWrite(IntPtr obj);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static private extern int NZStream_CanSeek(IntPtr obj);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static private extern long NZStream_Seek(IntPtr obj, long pos, SeekOrigin origin);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static private extern int NZStream_Read(IntPtr obj, byte[] buf, int off, int len);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static private extern int NZStream_Write(IntPtr obj, byte[] buf, int off, int len);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static private extern void NZStream_Close(IntPtr obj);

        public long Length
        {
            get { return NZStream_Length(_obj); }
        }

        public bool CanRead
        {
            get { return NZStream_CanRead(_obj) != 0; }
        }

        public bool CanWrite
        {
            get { return NZStream_CanWrite(_obj) != 0; }
        }

        public bool CanSeek
        {
            get { return NZStream_CanSeek(_obj) != 0; }
        }

        public long Seek(long pos, SeekOrigin origin)
        {
            return NZStream_Seek(_obj, pos, origin);
        }

        public int Read(byte[] buf, int off, int len)
        {
            // Returns the native byte count unchanged, so callers must handle a short read
            // themselves.
            return NZStream_Read(_obj, buf, off, len);
        }

        public void Write(byte[] buf, int off, int len)
        {
            int result = NZStream_Write(_obj, buf, off, len);
            // A partial write counts as failure; for example, writing 10 bytes when the native
            // side reports 7 throws IOException.
            if (result != len)
            {
                throw new System.IO.IOException("write failed, result=" + result);
            }
        }

        public void Close()
        {
            if (_obj != IntPtr.Zero && !_closed)
            {
                _closed = true;
                NZStream_Close(_obj);
            }
        }

        public override void Dispose()
        {
            try
            {
                Close();
            }
            finally
            {
                // The finally block releases the base object even if Close throws.
                base.Dispose();
            }
        }
    }

    public class ZStreamStream : Stream
    {
        private ZStream stream;

        /// <summary>
        /// Stores the ZStream without taking over its disposal, and Close below closes it but never
        /// disposes it.
        /// </summary>
        public ZStreamStream(ZStream stream)
        {
            this.stream = stream;
        }

        public override bool CanRead
        {
            get { return stream.CanRead; }
        }
        public override bool CanWrite
        {
            get { return stream.CanWrite; }
        }
        public override bool CanSeek
        {
            get { return stream.CanSeek; }
        }
        public override long Length
        {
            get { return stream.Length; }
        }

        public override long Position {
            // Reads the current position by seeking zero bytes from the current point, which
            // requires a seekable stream.
            get { return Seek(0, SeekOrigin.Current); }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override long Seek (long offset, SeekOrigin origin)
        {
            return stream.Seek(offset, origin);
        }

        public override int Read(byte[] buf, int off, int len)
        {
            return stream.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            stream.Write(buf, off, len);
        }

        public override void SetLength(long len)
        {
            // Resizing is not supported, so this always throws IOException.
            throw new IOException("SetLength not supported");
        }

        /// <summary>
        /// Writes go straight to the native stream, so there is nothing buffered here to flush.
        /// </summary>
        public override void Flush()
        {
        }

        public override void Close()
        {
            if (stream != null)
            {
                stream.Close();
            }
            // Clearing the reference makes a repeated Close harmless, but any other member called
            // after Close throws NullReferenceException.
            stream = null;
            base.Close();
        }
    }
}
