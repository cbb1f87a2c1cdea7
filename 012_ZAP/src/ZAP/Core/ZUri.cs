/*
 * Wraps a ZString URI and forwards existence checks, opening and removal to native functions
 * imported from "__Internal", turning non-zero result codes into exceptions. Load and Copy are
 * built on Open plus ZStream reads and writes, closing every stream they open in finally blocks.
 * Equality compares the wrapped ZString with ==, and hashing uses its text. The nested Component
 * is an empty ZComponent with no dependencies.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
    public class ZUri
    {
        private ZString uri;

        public class Component : ZComponent
        {
            private static readonly Type[] dependencies = new Type[] { };

            public Component()
            {
	      // empty
            }

            public override Type[] Dependencies
            {
                get { return dependencies; }
            }

            public override void Init()
            {
                // empty
            }

            public override void Shutdown()
            {
                // empty
            }
        }

        public ZUri(ZString uri)
        {
            this.uri = uri;
        }

        public ZString URI
        {
            get { return uri; }
        }

        private static char[] separator = new char[] {':'};
        /// <summary>
        /// Splits at the first colon only. For example, "file:/a:b" gives "file". Text without a
        /// colon is returned whole.
        /// </summary>
        public string Scheme
        {
            get {
                string[] components = uri.ToString().Split(separator, 2);
                return components[0];
            }
        }

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern byte NZUri_Exists(IntPtr uri);
        public bool Exists()
        {
            return Exists(uri);
        }

        public static bool Exists(ZString uri)
        {
            // Passes the native handle of the ZString. Any non-zero byte means the resource
            // exists.
            return (NZUri_Exists(uri._obj) != 0);
        }

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern ZResultCode NZUri_Open(out IntPtr obj,
                                                     IntPtr uri,
                                                     FileAccess mode);
        /// <summary>
        /// The overloads without an access argument open for reading.
        /// </summary>
        public ZStream Open()
        {
            return Open(uri);
        }

        public static ZStream Open(ZString uri)
        {
            return Open(uri, FileAccess.Read);
        }

        public ZStream Open(FileAccess access)
        {
            return Open(uri, access);
        }

        /// <summary>
        /// ENOENT becomes FileNotFoundException, and any other non-zero code becomes ZException. On
        /// success the native handle is wrapped in a ZStream.
        /// </summary>
        public static ZStream Open(ZString uri, FileAccess access)
        {
            IntPtr obj = IntPtr.Zero;
            ZResultCode result = NZUri_Open(out obj, uri._obj, access);
            if (result != 0) {
                switch (result) {
                case ZResultCode.ENOENT:
                    throw new FileNotFoundException(uri.ToString());
                default:
                    throw new ZException("ZUri.Open({0}, {1})", uri, access);
                }
            }
            return new ZStream(obj);
        }

        public byte[] Load()
        {
            return Load(uri);
        }

        /// <summary>
        /// Allocates Length bytes, cast to int, and loops because Read may return fewer bytes than
        /// asked. A read of zero or less before the buffer is full throws IOException.
        /// </summary>
        public static byte[] Load(ZString uri)
        {
            ZStream stream = Open(uri);
            if (stream == null)
                return null;
            try {
                int size = (int) stream.Length;
                byte[] data = new byte[size];
                int totalRead = 0;
                while (totalRead < size) {
                    int read = stream.Read(data, totalRead, size - totalRead);
                    if (read <= 0)
                        throw new IOException("read error");
                    totalRead += read;
                }
                return data;
            } finally {
                stream.Close();
            }
        }

        /// <summary>
        /// The source is opened for reading and the destination for writing. Each stream is closed
        /// even if the copy throws.
        /// </summary>
        public static void Copy(ZString src, ZString dst)
        {
            ZStream inputStream = Open(src, FileAccess.Read);
            try {
                Copy(inputStream, dst);
            } finally {
                inputStream.Close();
            }
        }

        public static void Copy(ZStream input, ZString dst)
        {
            ZStream outputStream = Open(dst, FileAccess.Write);
            try {
                Copy(input, outputStream);
            } finally {
                outputStream.Close();
            }
        }

        /// <summary>
        /// Copies in 8192-byte blocks until Read returns 0, then checks the total against the
        /// Length read at the start. For example, length 20000 copies 8192, 8192 and 3616 bytes. If
        /// 0 is returned early, the counts differ and IOException is thrown.
        /// </summary>
        public static void Copy(ZStream input, ZStream output)
        {
            long inputLength = input.Length;
            long bytesCopied = 0;
            byte[] block = new byte[8192];
            while (true) {
                int amount = input.Read(block, 0, block.Length);
                if (amount == 0) {
                    if (bytesCopied != inputLength)
                        throw new IOException("copy failed: " + bytesCopied + " != " + inputLength);
                    break;
                }
                if(amount < 0)
                    throw new IOException("copy failed");
                output.Write(block, 0, amount);
                bytesCopied += amount;
            }
        }

        public void Remove()
        {
            Remove(uri);
        }

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern ZResultCode NZUri_Remove(IntPtr uri);
        /// <summary>
        /// ENOENT counts as success, so removing a missing resource is not an error.
        /// </summary>
        public static void Remove(ZString uri)
        {
            ZResultCode result = NZUri_Remove(uri._obj);
            if (result != 0 && 
                result != ZResultCode.ENOENT)
                throw new ZException(result, "ZUri.Remove({0})", uri);
        }

        public override string ToString()
        {
            return uri.ToString();
        }

        public override bool Equals(object other)
        {
            return other is ZUri && uri == ((ZUri) other).uri;
        }
        /// <summary>
        /// A null URI hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return object.ReferenceEquals(uri, null) ? 0 : uri.ToString().GetHashCode();
        }

        /// <summary>
        /// Null-safe: two nulls are equal. Otherwise a non-null left side delegates to Equals.
        /// object.Equals is used so this operator does not call itself.
        /// </summary>
        public static bool operator ==(ZUri obj1, ZUri obj2)
        {
            return !object.Equals(obj1, null) ? obj1.Equals(obj2) : object.Equals(obj2, null);
        }
        public static bool operator !=(ZUri obj1, ZUri obj2)
        {
            return !(obj1 == obj2);
        }
    }
}
