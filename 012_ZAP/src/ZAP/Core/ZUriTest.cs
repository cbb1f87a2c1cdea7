/*
 * Tests ZUri on scheme parsing, existence checks, opening streams for reading and writing, removal
 * and equality. Several tests reuse the same zsm:/temp paths. Tests that create a file remove it
 * at the end, so that a later test expecting the file to be missing still holds.
 */
using System;
using System.IO;
using ZAP.Core;
using ZAP.Tests;

namespace ZAP.Core
{
	[TestFixture]
	public class ZUriTest
	{
		[Test]
		public void BasicConstruction()
		{
			ZString str = "File:///blah";
			ZUri uri = new ZUri(str);
			// URI keeps the text exactly as given, and Scheme is the part before the colon with
			// its case kept ("File").
			Assert.IsTrue(uri.URI == str);
			Assert.IsTrue(!uri.Exists());
			Assert.IsTrue(uri.Scheme == "File");
		}

		[Test]
		public void UriScheme2()
		{
			ZString str = "zsm://temp/foo.txt";
			ZUri uri = new ZUri(str);
			Assert.IsTrue(uri.URI == str);
			Assert.IsTrue(uri.Scheme == "zsm");
			Assert.IsTrue(!uri.Exists());
		}

		[Test]
		[ExpectedException(typeof(ArgumentException))]
		[ExpectedFailure("Bug 1857")]
		public void UriBadScheme()
		{
			ZString str = "%&$#://nonexistent";
			ZUri uri = new ZUri(str);
			Assert.IsTrue(uri.URI == str);
			Assert.IsTrue(uri.Scheme == "%&$#");
		}

		[Test]
		[ExpectedException(typeof(FileNotFoundException))]
		public void UriOpenShouldFail()
		{
			// Opening a missing file with the default access is expected to throw
			// FileNotFoundException, so the lines after Open are not reached.
			ZString str = "zsm:/temp/bah.txt";
			ZUri uri = new ZUri(str);
			Assert.IsFalse(uri.Exists());
			ZStream stream = uri.Open();
			stream.Close();
			uri.Remove();
		}

		[Test]
		public void UriOpen()
		{
			// This test depends on this file already existing in the state area.
			ZString str = "zsm:/state/Ratings.db";
			ZUri uri = new ZUri(str);
			ZStream stream = uri.Open();
			stream.Close();
		}

		[Test]
		public void UriOpenWrite()
		{
			ZString str = "zsm:/temp/bah.txt";
			ZUri uri = new ZUri(str);
			// Opening with write access creates the file, as UriCreateAndRemove confirms through
			// Exists.
			ZStream stream = uri.Open(FileAccess.ReadWrite);
			stream.Close();
			uri.Remove();
		}

		[Test]
		public void UriOpenTwice()
		{
			ZString str = "zsm:/temp/bah.txt";
			ZUri uri = new ZUri(str);
			ZStream first = uri.Open(FileAccess.ReadWrite);
			// Two streams on the same path must be able to be open at the same time.
			ZStream second = uri.Open(FileAccess.Write);
			first.Close();
			second.Close();
			uri.Remove();
		}

		[Test]
		public void UriCreateAndRemove()
		{
			ZString str = "zsm:/temp/foo.txt";
			ZUri uri = new ZUri(str);
			ZStream stream = uri.Open(FileAccess.Write);
			Assert.IsTrue(uri.Exists());
			stream.Close();
			stream.Dispose();
			uri.Remove();
			Assert.IsFalse(uri.Exists());
		}

		[Test]
		[ExpectedFailure("Bug 14019")]
		public void UriLoad()
		{
			ZString str = "zsm:/temp/foo.txt";
			ZUri uri = new ZUri(str);
			ZStream stream = uri.Open(FileAccess.Write);
			Assert.IsTrue(uri.Exists());
			byte[] written = new byte[] { 1, 2, 3, 4 };
			stream.Write(written, 0, 4);
			// Load runs while the writing stream is still open, so the four bytes must be visible
			// before Close.
			byte[] loaded = uri.Load();
			for (int i = 0; i < 4; i++)
			{
				Assert.AreEqual(written[i], loaded[i]);
			}
			stream.Close();
			stream.Dispose();
			// Errors from Remove are ignored so that the final assertion reports whether the file
			// is gone.
			try
			{
				uri.Remove();
			}
			catch (Exception)
			{}
			Assert.IsFalse(uri.Exists(), "zuri didn't remove");
		}

		[Test]
		public void UriRemoveNoFile()
		{
			ZString str = "zsm:/temp/nofile";
			ZUri uri = new ZUri(str);
			// Removing a file that does not exist must not throw, even when done twice.
			uri.Remove();
			uri.Remove();
		}

		[Test]
		public void UriEquals()
		{
			ZString str1 = "zsm:/temp/nofile";
			ZString str2 = "zsm:/temp/nofile2";
			ZUri uri1 = new ZUri(str1);
			ZUri uri1Copy = new ZUri(str1);
			ZUri uri2 = new ZUri(str2);
			// Equality goes by URI text, and it must agree across Equals, ==, != and the object
			// overload of Equals.
			Assert.AreEqual(uri1, uri1Copy);
			Assert.AreNotEqual(uri1, uri2);
			Assert.IsTrue(uri1 == uri1Copy);
			Assert.IsTrue(uri1 != uri2);
			Assert.IsTrue(uri1.Equals((object)uri1Copy));
			Assert.IsFalse(uri1.Equals((object)uri2));
		}
	}
}
