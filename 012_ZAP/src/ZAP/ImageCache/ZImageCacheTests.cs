/*
 * Runs a fixture of tests against the image cache named "transient", which is fetched once before
 * the fixture and again before each test. Before each test the empty ZImageCacheChangeDelegate is
 * subscribed to the cache's OnImageCacheEvent, and it is unsubscribed after the test. Most tests
 * call Get or GetSize with either a bad URI string or an asset URI. A wrong outcome is reported by
 * posting a FailedEvent to ZContext.Context rather than by throwing, so the test carries on past
 * it. The result, width and height fields are shared by every test and overwritten by each call.
 */
using System;
using ZAP.Core;
using ZAP.Tests;
using ZAP.ImageCache;

namespace ZAP.ImageCache
{


[TestFixture]
public class ZImageCacheTests
{
	/// <summary>
	/// Static, so the fixture-level setup and the per-test setup share one cache reference;
	/// GetCaches declares a local of the same name and never touches this field.
	/// </summary>
	private static ZImageCache zic;
	/// <summary>
	/// Holds the handler added in SetUp so that TearDown removes that same subscription.
	/// </summary>
	public static ZImageCache.ImageCacheDelegate icDel;
	public static ZString badURI = new ZString("BadURI");
	public static ZString goodURI = new ZString ("asset:/PlatformTestsCommon/icons/piggy.png");
	/// <summary>
	/// Written by each Get test, so after a test it holds only that test's last result.
	/// </summary>
	ZString result;
	/// <summary>
	/// Filled by GetSize through an out parameter; the bad-URI test expects -1 here and the
	/// good-URI test expects at least 0.
	/// </summary>
	int width;
	int height;
	
	[TestFixtureSetUp]
	public void OneTimeSetUp()
	{
		zic = ZImageCache.GetByName(new ZString("transient"));
	}
	
	[TestFixtureTearDown]
	public void OneTimeTearDown()
	{
		zic = null;
	}
	
	[SetUp]
	public void ZImageCacheEventSetUp()
	{
		icDel = new ZImageCache.ImageCacheDelegate(ZImageCacheChangeDelegate);
		zic = ZImageCache.GetByName(new ZString("transient"));
		// Adding here and removing in TearDown keeps handlers from piling up on the shared cache
		// across tests.
		zic.OnImageCacheEvent += icDel;
	}
	
	[TearDown]
	public void ZImageCacheEventTearDown()
	{
		// Guards against zic being null so that teardown itself does not throw.
		if (zic!=null)
		{
			zic.OnImageCacheEvent -= icDel;
		}
    }
	
	[Test]
	public void GetCaches ()
	{
		ZImageCache zic;
		// Reassigned before each lookup, so a failure message names the cache that was being
		// looked up.
		String cache = "unknown";
		try
		{
			cache = "albumart";
			zic = ZImageCache.GetByName(new ZString(cache));
			if (zic==null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Could not find cache "+cache));
			}
			cache = "thumbnails";
			zic = ZImageCache.GetByName(new ZString(cache));
			if (zic==null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Could not find cache "+cache));
			}
			cache = "photos";
			zic = ZImageCache.GetByName(new ZString(cache));
			if (zic==null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Could not find cache "+cache));
			}
			cache = "logos";
			zic = ZImageCache.GetByName(new ZString(cache));
			if (zic==null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Could not find cache "+cache));
			}
			cache = "avatars";
			zic = ZImageCache.GetByName(new ZString(cache));
			if (zic==null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Could not find cache "+cache));
			}
		}
		catch (Exception e)
		{
			throw e;
		}
		finally
		{
			// Only the local is cleared here; the static cache field keeps its value for the other
			// tests.
			zic = null;
		}
		
		// post a passing event
		ZContext.Context.PostEvent(new PassedEvent());
	}
	
	
	/// <summary>
	/// Empty handler, present only to give the per-test subscription something to attach.
	/// </summary>
	public void ZImageCacheChangeDelegate(ZImageCacheEvent evt)
	{
				
	}
	
	[Test]
	[ExpectedFailure("Bug 12260")]
	public void GetBadImage ()
	{
		
		try
		{
			// badURI is not an asset path, and any non-null result counts as a failure.
			result = zic.Get(badURI);
			if (result!=null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Result not null for ZImageCache.Get with bad URI"));
			}
		}
		catch (InvalidOperationException e)
		{
			throw e;
		}
	}
	
	[Test]
	public void GetGoodImage ()
	{
		
		try
		{
			result = zic.Get(goodURI);
			if (result==null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Result null for ZImageCache.Get with good URI"));
			}
		}
		catch (InvalidOperationException e)
		{
			throw e;
		}
	}
	
	[Test]
	[TestIgnore("Bug 12259")]
	public void GetGoodImageBadHeight ()
	{
		try
		{
			// Negative height with a valid URI; here a non-null result counts as failure, the
			// reverse of the good-URI tests.
			result = zic.Get(goodURI, 4, -15);
			if (result!=null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Result null for ZImageCache.Get with good URI"));
			}
		}
		catch (InvalidOperationException e)
		{
			throw e;
		}
	}
	
	[Test]
	[TestIgnore("Bug 12259")]
	public void GetGoodImageBadWidth ()
	{
		try
		{
			result = zic.Get(goodURI, -4, 15);
			if (result!=null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Result null for ZImageCache.Get with good URI"));
			}
		}
		catch (InvalidOperationException e)
		{
			throw e;
		}
	}
	
	[Test]
	public void GetGoodImageDefaultWidthHeight ()
	{
		try
		{
			// Zero width and height are passed as the default-size case, and a null result fails
			// the test.
			result = zic.Get(goodURI, 0, 0);
			if (result==null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Result null for ZImageCache.Get with good URI and 0's (set to normal) height"));
			}
		}
		catch (InvalidOperationException e)
		{
			throw e;
		}
	}

	[Test]
	public void GetGoodImagePosRotate ()
	{
		try
		{
			result = zic.Get(goodURI, 0, 0, 135);
			if (result==null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Result null for ZImageCache.Get with good URI and 0's (set to normal) height"));
			}
		}
		catch (InvalidOperationException e)
		{
			throw e;
		}
	}

	[Test]
	public void GetGoodImageNegRotate ()
	{
		try
		{
			result = zic.Get(goodURI, 0, 0, -135);
			if (result==null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Result null for ZImageCache.Get with good URI and 0's (set to normal) height"));
			}
		}
		catch (InvalidOperationException e)
		{
			throw e;
		}
	}

	[Test]
	public void GetGoodImageLargeRotate ()
	{
		try
		{
			// Only a non-null result is required for a rotation many full turns past 360, since
			// 23533 = 65 × 360 + 133.
			result = zic.Get(goodURI, 0, 0, 23533);
			if (result==null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Result null for ZImageCache.Get with good URI and huge rotation."));
			}
		}
		catch (InvalidOperationException e)
		{
			throw e;
		}
	}

	[Test]
	public void GetGoodImageAllDefaults ()
	{
		try
		{
			result = zic.Get(goodURI, 0, 0, 0);
			if (result==null)
			{
				ZContext.Context.PostEvent(new FailedEvent("Result null for ZImageCache.Get with good URI and 0's (set to normal) height"));
			}
		}
		catch (InvalidOperationException e)
		{
			throw e;
		}
	}
	
	[Test]
	public void GetGoodImageSize ()
	{
		int mime;
		try
		{
			// GetSize reports success through its bool return and writes width, height and mime
			// through out parameters; mime is never checked.
			if (!zic.GetSize(goodURI, out width, out height, out mime))
			{
				ZContext.Context.PostEvent(new FailedEvent("Result false for ZImageCache.GetSize with good URI"));
			}
			Assert.IsTrue(width>=0, "ZImageCacheTests : Assert width >= 0 failed.");
			Assert.IsTrue(height>=0, "ZImageCacheTests : Assert width >= 0 failed.");
 		}
		catch (InvalidOperationException e)
		{
			throw e;
		}
	}		
	
	[Test]
	public void GetBadImageSize ()
	{
		int mime;
		try
		{
			if (zic.GetSize(badURI, out width, out height, out mime))
			{
				ZContext.Context.PostEvent(new FailedEvent("Result true for ZImageCache.GetSize with bad URI"));
			}
			// After a failed size lookup, both dimensions are expected to be -1.
			Assert.IsTrue(width==-1, "ZImageCacheTests : Assert width >= 0 failed.");
			Assert.IsTrue(height==-1, "ZImageCacheTests : Assert width >= 0 failed.");
 
		}
		catch (InvalidOperationException e)
		{
			throw e;
		}
	}
}
}
