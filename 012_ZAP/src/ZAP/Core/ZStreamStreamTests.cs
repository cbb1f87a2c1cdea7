/*
 * Tests ZStreamStream, a System.IO.Stream wrapped around a ZStream that is opened read-write on a
 * zsm temp file before each test. The tests check the capability flags, length, write and
 * read-back, seeking and position, and that writes through a read-only stream and SetLength both
 * throw IOException. Teardown closes the wrapper, then the ZStream, then removes the file, so each
 * test starts with an empty file. Exceptions thrown during teardown are ignored.
 */
using System;
using System.IO; 
using ZAP.Tests;

namespace ZAP.Core {

    [TestFixture] 
    public class ZStreamStreamTests
    {
        Stream testStream;
        ZStream s;
        ZUri zuri;
        byte[] readWords;
        byte[] fileWords;

        // setUp() - will be run before each test; and tearDown() - after each test.
        [SetUp]
        public void TestSetUp() {
            zuri = new ZUri("zsm:/temp/nonexistent1.tmp");
            s = zuri.Open((FileAccess.ReadWrite));
            testStream = new ZStreamStream(s);
            readWords = new byte[5];
            // These five bytes are the payload that every write test uses; readWords receives the
            // read-back.
            fileWords = new byte[5] {5, 3, 1, 255, 16};
        }

        [TearDown]
        public void TestTearDown() {
            // Close the wrapper before the underlying ZStream, then remove the file. Basic depends
            // on the file being gone so that Length reads 0.
            try {
                testStream.Close();
                s.Close();
                zuri.Remove();
            } catch (Exception) { ; }   // don't worry if this fails.
        }

        [Test]
        public void Basic() {
            // Verify they exist.
            // length == 0;
            Assert.IsTrue(testStream.Length == 0); 
        }

        [Test]
        public void ReadWrite1() {
            // Verify they are readable and writable.
            Assert.IsTrue(testStream.CanRead);
            Assert.IsTrue(testStream.CanSeek);
            Assert.IsTrue(testStream.CanWrite);
        }

        [Test]
        public void ReadWrite2() {
            // Write, then read back.
            testStream.Write(fileWords, 0, 5);
            Assert.IsTrue(testStream.Length == fileWords.Length);
            // The write leaves Position at 5, which is the end of the data, so the seek back to 0
            // is needed to read the bytes again.
            testStream.Seek(0, SeekOrigin.Begin);
            int readLength = testStream.Read(readWords, 0, 5);
            Assert.AreEqual(readLength, 5);
            for (int posn = 0; posn < 5; posn++) {
                Assert.AreEqual(readWords[posn], fileWords[posn]);
            }
        }

        [Test]
        public void Write() {
            testStream.Write(fileWords, 0, 5);
            Assert.IsTrue(testStream.Length == fileWords.Length);
        }

        [Test]
        [ExpectedException(typeof(IOException))]
        public void Read() {
            try {
                // Open a write-only stream and throw an exception.
                s = zuri.Open(FileAccess.Write);
                s.Close();

                s = zuri.Open(FileAccess.Read);
                testStream = new ZStreamStream(s);
                
                // verify it has the right permissions.
                Assert.IsFalse(testStream.CanWrite);

                // end of test.
                testStream.Write(fileWords, 0, 5); 
            }
            catch (IOException ex)
            {
                // Before rethrowing, checks that the message contains this code; the rethrow is
                // what lets ExpectedException(IOException) count the test as passed.
                Assert.IsTrue(ex.Message.IndexOf("-1009") >= 0);
                throw ex;
            }
        }

        [Test]
        public void PositionTest() {
            //         write length
            //         read at indexes

            testStream.Write(fileWords, 0, 5);
            Assert.IsTrue(testStream.Position == fileWords.Length);
            testStream.Seek(0, SeekOrigin.Begin);
            Assert.IsTrue(testStream.Position == 0);
            // Seeking relative to the current position from 0 by 2 gives 2. Seeking to End with
            // offset 0 then gives 5, the written length.
            testStream.Seek(2, SeekOrigin.Current);
            Assert.IsTrue(testStream.Position == 2);
            testStream.Seek(0, SeekOrigin.End);
            Assert.IsTrue(testStream.Position == fileWords.Length);
        }

        [ExpectedException(typeof(IOException))]
        [Test] 
        public void SetPositionTest() {
            testStream.Write(fileWords, 0, 5);
            Assert.IsTrue(testStream.Position == fileWords.Length);
            // Cutting a 5-byte stream down to length 4 is expected to throw IOException.
            testStream.SetLength(4);
        }

    }
}
