using System;
using System.IO; 
using ZAP.Tests;

namespace ZAP.Core
{

    [TestFixture] 
    public class ZStreamTests
    {
        ZUri zuri;
        ZStream stream1;

        /// <summary>
        /// The file must be empty when opened. A non-empty length means an earlier test's tear-down
        /// did not remove it.
        /// </summary>
        [SetUp]
        public void TestSetUp()
        {
            // make sure we always start testing from a clean slate.
            zuri = new ZUri("zsm:/temp/nonexistent.tmp");
	          stream1 = zuri.Open((FileAccess.ReadWrite));
            Assert.IsTrue(stream1.Length == 0, "file already had data in it");
        }

        [TearDown]
        public void TestTearDown()
        {
            // Closing, disposing and removing the file is skipped if the file no longer exists.
            // Failures are swallowed so a test that already disposed stream1 does not turn
            // tear-down into an error.
            if (zuri.Exists()) {
                try {
                    stream1.Close();
                    stream1.Dispose();
                    zuri.Remove();
                } catch (Exception) { 
                    ; // don't worry if this fails
                }
            }
        }


        [Test]
        public void OpenEmptyFile()
        {
            try
            {
                string s = string.Format("Length is {0}, not 0", stream1.Length);
                Assert.IsTrue(stream1.Length == 0, s);
            }
            finally
            {
                ; // dispose does all of the closing we need.
            }
        }

        /// <summary>
        /// Read on a closed stream should report EBADF as its return code. The test is marked as an
        /// expected failure.
        /// </summary>
        [Test]
        [ExpectedFailure("Bug 13897")]
        public void ReadFromClosedFile()
        {
            byte[] inData = new byte[200];

            try
            {
                Assert.IsTrue(stream1.Length == 0);

                // OpenRead a new copy, and close stream1 so we can make sure
                // you can't read from now-closed stream.
                stream1.Close();

                // Read back about some bytes -- should get EBADF.
                int code = stream1.Read(inData, 0, 5);
                Assert.AreEqual((ZResultCode) code, ZResultCode.EBADF);
            }
            finally
            {
                ; // let the stream close during dispose.
            }
        }

        [ExpectedFailure("Bug 13898")]
        [Test]
        public void WriteToClosedFile()
        {
            // These five bytes are reused by the stream tests. Including 255 makes sure a
            // full-range byte survives the round trip.
            byte[] buf = new byte[5] {5, 3, 1, 255, 16};
            
            try
            {
                // OpenRead a new copy, and close stream1 so we can make sure
                // you can't write from now-closed stream.
                stream1.Close();

                // Write some bytes to the closed stream.
                stream1.Write(buf, 0, 5);

                // Shouldn't get here -- throw an exception -- indicate that write to a closed handle doesn't throw an exception?
                stream1.Dispose();
            }
            finally
            {
                ; // let the stream close during dispose.
            }
        }


        [Test]
        public void WriteStream()
        {
            byte[] buf = new byte[5] {5, 3, 1, 255, 16};

            try
            {
                stream1.Write(buf, 0, 5);

                // Verify it was added correctly.
                Assert.IsTrue(stream1.Length == buf.Length);
            }
            finally
            {
	              stream1.Dispose();
            }
        }

        [Test]
        public void WriteThenReadStream()
        {
            byte[] inData = new byte[5] ;
            byte[] buf = new byte[5] {5, 3, 1, 255, 16}; ;
            
            try
            {
                // Writing leaves the position at 5. Without the seek back to the start, the read
                // would return 0 bytes.
                stream1.Write(buf,0,5);

                // Verify it was added correctly.
                Assert.IsTrue(stream1.Length == 5);

                // Seek back to beginning so we can read back what we wrote.
                stream1.Seek(0, SeekOrigin.Begin);

                // Read back about some bytes -- a bad zopen flags mistake might result in
                //    FCNTL eversion: F_SETFL (flags 0000)
                // inside of the code since you write the file with "any" access,
                // but you can't read it without "readable"
                int n = stream1.Read(inData, 0, 5);

                // Verify we read what we wrote.
                Assert.AreEqual(n, 5);
                for (int i=0; i<n; i++)
                {
                    Assert.AreEqual(inData[i], buf[i]);
                }
            }
            finally
            {
	              stream1.Dispose();
            }
        }

        [Test]
        public void SeekFromCurrentStream()
        {
            byte[] inData = new byte[5] ;
            byte[] buf = new byte[5] {5, 3, 1, 255, 16}; ;
            
            try
            {
                stream1.Write(buf,0,5);

                // Verify it was added correctly.
                Assert.IsTrue(stream1.Length == 5);

                // Seek back to beginning so we can read back what we wrote.
                stream1.Seek(0, SeekOrigin.Begin);

                // Read back one char
                int n = stream1.Read(inData, 0, 1);

                Assert.AreEqual(n, 1);
                for (int i=0; i<n; i++)
                {
                    Assert.AreEqual(inData[i], buf[i]);
                }

                // Skip 1 character forward from the current position
                stream1.Seek(1, SeekOrigin.Current);

                // Verify data
                n = stream1.Read(inData, 0, 5);
                Assert.AreEqual(n, 3); 
                for (int i = 0; i < n; i++)
                {
                    Assert.AreEqual(inData[i], buf[i + 2]);
                }
            }
            finally
            {
	              stream1.Dispose();
            }
        }

        [Test]
        public void SeekFromEndStream()
        {
            byte[] inData = new byte[10] ;
            byte[] buf = new byte[5] {5, 3, 1, 255, 16}; ;
            
            try
            {
                stream1.Write(buf,0,5);

                // Verify it was added correctly.
                Assert.IsTrue(stream1.Length == 5);

                // Seek back to beginning so we can read back what we wrote.
                stream1.Seek(0, SeekOrigin.Begin);

                // Read back one char
                int n = stream1.Read(inData, 0, 1);

                Assert.AreEqual(n, 1);
                for (int i=0; i<n; i++)
                {
                    Assert.AreEqual(inData[i], buf[i]);
                }

                // verify seek to end reads 0 bytes
                stream1.Seek(0, SeekOrigin.End);
                n = stream1.Read(inData, 0, 5);
                Assert.AreEqual(n, 0);   // reads at end should be 0

                // verify write from end does what it should
                stream1.Write(buf, 0, 3);

                // verify new length is correct
                Assert.IsTrue(stream1.Length == 8);

                // Read back from 5th char
                stream1.Seek(5, SeekOrigin.Begin);
                n = stream1.Read(inData, 0, 3);

                // Verify data is correct where it should be.
                for (int i=0; i<n; i++)
                {
                    Assert.AreEqual(inData[i], buf[i]);
                }
            }
            finally
            {
	              stream1.Dispose();
            }
        }

        /// <summary>
        /// The same path is reopened in each access mode. Every stream is disposed before the next
        /// open and before Remove, so no handle is left on the file.
        /// </summary>
        [Test]
        public void VerifyStreamPermissions()
        {
            // open a ZStream.

            // verify CanRead, CanWrite, CanSeek are right
            //   WriteOnly can't read, can write, and can seek
            //   ReadWrite can read, can write, and can seek
            //   ReadOnly can read, cant write, and can seek

            ZString name = "zsm:/temp/unittest_verify_stream_permissions.txt";
            ZUri zuri = new ZUri(name);
            ZStream s = null;

            try
            {
                // Write only stream can write and seek, but not read
                s = zuri.Open(FileAccess.Write);

                Assert.IsFalse(s.CanRead, "can read write-only stream");
                Assert.IsTrue(s.CanWrite, "can write write-only stream");
                Assert.IsTrue(s.CanSeek, "can seek write-only stream");

                s.Dispose();
                s = null;

                // ReadWrite Stream can read, write, and seek.
                s = zuri.Open(FileAccess.ReadWrite);

                Assert.IsTrue(s.CanRead, "can read read-write stream");
                Assert.IsTrue(s.CanWrite, "can write read-write stream");
                Assert.IsTrue(s.CanSeek, "can seek read-write stream");

                s.Dispose();
                s = null;

                // OpenRead Stream can read and seek, but not write
                s = zuri.Open(FileAccess.Read);

                Assert.IsTrue(s.CanRead, "can read read-only stream");
                Assert.IsFalse(s.CanWrite, "can write read-only stream");
                Assert.IsTrue(s.CanSeek, "can seek read-only stream");

                // Make sure this file is closed, or remove will be broken.
                s.Dispose();
                s = null;
            }
            finally
            {
                // This only runs on the exception path. In the normal path s is already null after
                // each dispose.
                if (s != null)
                {
                    s.Dispose();
                    s = null;
                }

                zuri.Remove();
            }
        }

    }
}
