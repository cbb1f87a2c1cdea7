/*
 * Manual tests that download one remote file many times into numbered local files in the storage
 * section user, wait a fixed time, and then count how many local files exist. Each test resumes
 * the manager, starts its downloads, sleeps, and asserts through Cleanup that every expected file
 * arrived. Cleanup also deletes the files it finds, so the next test does not count earlier
 * results. The tests carry TestIgnore and depend on network access and timing.
 */
using System.Threading;
using ZAP.Core;
using ZAP.Network;
using ZAP.Storage;
using ZAP.Tests;

namespace ZAP.Download
{
    [TestFixture]
    public class ZDownloadMgrTests
    {
        public ZDownloadMgrTests()
        {
        }

        /// <summary>
        /// numFiles1 sizes GetFilesTest and ResumePauseAllTest. numFiles2 must equal the 30
        /// downloads that PrioTest starts, because it is what Cleanup checks.
        /// </summary>
        static int numFiles1 = 20;
        static int numFiles2 = 30;
        /// <summary>
        /// 40000 ms, so each test waits 40 seconds before counting results.
        /// </summary>
        static int sleepTime = 40000;
        static ZString strRemoteURI = "http://10.15.25.1/Test1.dat"; 

        [Test]

        [TestIgnore]
        public void GetFilesTest()
        {
            ZDownloadManager downloadMgr = ZDownloadManager.GetInstance();
            // Resumes first so downloads started here are not held back by an earlier PauseAll on
            // the shared manager.
            downloadMgr.ResumeAll();

            for (int i = 0; i < numFiles1; ++i)
            {
                ZString name = ZString.Format("Download{0}", i);
                // The zsm:/user/ prefix puts the file in the user section, where Cleanup looks for
                // Test1.dat.local_{i} with the same index.
                ZString localURI = ZString.Format("zsm:/user/Test1.dat.local_{0}", i);
                downloadMgr.StartDownload(name, new ZString("Download"), strRemoteURI, localURI, 0u);
            }

            Thread.Sleep(sleepTime);

            // Passes only if all 20 files exist after the wait.
            Assert.IsTrue(Cleanup(numFiles1) == numFiles1);
        }

        [Test]

        [TestIgnore]
        public void ResumePauseAllTest()
        {
            ZDownloadManager downloadMgr = ZDownloadManager.GetInstance();
            downloadMgr.ResumeAll();

            ZString name, localURI;
            int i = 0;
            for (i = 0; i < numFiles1; ++i)
            {
                name = ZString.Format("Download{0}", i);
                localURI = ZString.Format("zsm:/user/Test1.dat.local_{0}", i);
                downloadMgr.StartDownload(name, new ZString("Download"), strRemoteURI, localURI, 0u);
            }

            // Ten pause and resume cycles at 2 s + 2 s take about 40 s before the final 40 s wait.
            // The loop ends on ResumeAll, so the downloads can finish.
            for (i = 0; i < 10; ++i)
            {
                downloadMgr.PauseAll();
                Thread.Sleep(2000);
                downloadMgr.ResumeAll();
                Thread.Sleep(2000);
            }

            Thread.Sleep(sleepTime);

            Assert.IsTrue(Cleanup(numFiles1) == numFiles1);
        }

        [Test]

        [TestIgnore]
        public void PrioTest()
        {
            ZDownloadManager downloadMgr = ZDownloadManager.GetInstance();
            downloadMgr.ResumeAll();

            // start  downloads - some background, some foreground
            for (int i = 0; i < 30; ++i)
            {
                ZString name = ZString.Format("Download{0}", i);
                ZString localURI = ZString.Format("zsm:/user/Test1.dat.local_{0}", i);
                // The first ten downloads get the priority for order 0, and downloads 10 to 29 use
                // their own index; for example, download 15 uses GetFgPrio(15).
                downloadMgr.StartDownload(name, new ZString("Download"), strRemoteURI, localURI, ZDownload.GetFgPrio((uint)(i < 10 ? 0 : i)));
            }
           
            Thread.Sleep(sleepTime);

            Assert.IsTrue(Cleanup(numFiles2) == numFiles2);
        }

        /// <summary>
        /// Returns how many files were found and removed. Missing files are skipped, so a result
        /// below numFiles means some downloads did not finish within the wait.
        /// </summary>
        public int Cleanup(int numFiles)
        {
            ZStorageManager mgr = ZStorageManager.Instance;

            ZStorageSection sectionUser = mgr.GetSection("user");

            ZString fileName;
            ZStorageFile localFile;

            int count = 0;

            for (int i = 0; i < numFiles; ++i)
            {
                fileName = ZString.Format("Test1.dat.local_{0}", i);
                localFile = sectionUser.GetFile(fileName);

                // Only files that exist are removed and counted.
                if (localFile.URI.Exists())
                {
                    sectionUser.RemoveFile(fileName);
                    ++count;
                }
            }
            return count;
        }
    }
}
