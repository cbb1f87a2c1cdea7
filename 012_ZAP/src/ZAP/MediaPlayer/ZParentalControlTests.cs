/*
 * Tests that drive ZParentalControl.Instance through enable, lock, unlock and disable sequences
 * and check the state flags and the exception types. SetUp and TearDown both unlock with "testing"
 * and then disable, so each test starts and ends unlocked and disabled. This works because every
 * test that locks first enables with "testing".
 */
using System.Threading;
using System.Collections;

using ZAP.Core;
using ZAP.Network;
using ZAP.MediaUtils;
using ZAP.Tests;

namespace ZAP.MediaPlayer
{
	/// <summary>
	/// Test ParentalControl implementation.
	/// </summary>
	[TestFixture]
	public class ZParentalControlTests
	{
		private ZParentalControl zpc;
		public ArrayList exceptions;

		public ZParentalControlTests ()
		{
		}

		[SetUp]
		public void TestSetUp ()
		{
			zpc = ZParentalControl.Instance;
			if (zpc.Locked)
				zpc.Unlock ("testing");
			if (zpc.Enabled)
				zpc.Disable ();
		}

		[TearDown]
		public void TestTearDown ()
		{
			if (zpc.Locked)
				zpc.Unlock ("testing");
			if (zpc.Enabled)
				zpc.Disable ();
		}

		[Test]
		public void EnableDisable ()
		{
			zpc.Enable ("testing");
			Assert.IsTrue (zpc.Enabled);
			zpc.Disable ();
			Assert.IsFalse (zpc.Enabled);
		}

		[Test, ExpectedException (typeof(ZParentalControl.NotAllowedException))]
		public void Lock ()
		{
			zpc.Enable ("testing");
			zpc.Lock ();
			Assert.IsTrue (zpc.Locked);
			// Lock throws only NotEnabledException or ZException, so the expected
			// NotAllowedException must come from Enable or from this Disable on a locked control.
			zpc.Disable ();
		}

		[Test, ExpectedException (typeof(ZParentalControl.NotEnabledException))]
		public void MoreLocking ()
		{
			zpc.Lock ();
		}

		[Test, ExpectedFailure ("Bug 1968")]
		public void UnlockWOLock ()
		{
			zpc.Enable ("testing");
			Assert.IsTrue (zpc.Enabled);
			zpc.Unlock ("testing");
		}

		[Test]
		public void UnlockWrongCode ()
		{
			Assert.IsFalse (zpc.Enabled);
			zpc.Enable ("testing");
			zpc.Lock ();
			bool success = zpc.Unlock ("othercode");
			Assert.IsFalse (success);
		}

		[Test, ExpectedException (typeof(ZParentalControl.NotAllowedException))]
		public void EnableWhileLocked ()
		{
			zpc.Enable ("testing");
			zpc.Lock ();
			// Enabling while locked is expected to throw NotAllowedException here, so the lines
			// after it don't run.
			zpc.Enable ("othercode");
			bool success = zpc.Unlock ("othercode");
			Assert.IsFalse (success);
			zpc.Enable ("55");
			success = zpc.Unlock ("55");
			Assert.IsFalse (success);
		}

		[Test]
		public void LockWhileLocked ()
		{
			zpc.Enable ("testing");
			zpc.Lock ();
			Assert.IsTrue (zpc.Locked);
			zpc.Lock ();
		}

		[Test, ExpectedException (typeof(ZParentalControl.NotEnabledException))]
		public void DisableWhileDisabled ()
		{
			Assert.IsFalse (zpc.Enabled);
			zpc.Disable ();
		}
	}
}
