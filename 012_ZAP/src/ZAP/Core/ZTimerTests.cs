/*
 * Tests ZTimer firing, cancellation and reset through the event-driven test harness. Each test
 * method only creates timers and attaches handlers. The handlers run later and decide the outcome
 * by posting PassedEvent or FailedEvent to ZContext.Context. The timers and the expected firing
 * time are fields so that a test and its handlers can share them. Setup and teardown cancel any
 * leftover timers so that a timer from one test cannot fire into the next.
 */
using System;
using ZAP.Core;
using ZAP.Tests;

namespace ZAP.Core
{
	[TestFixture]
	public class ZTimerTests
	{
		public ZTimer testTimer1;
		public ZTimer testTimer2;
		public DateTime then;

		[TestFixtureSetUp]
		public void OneTimeSetUp()
		{}

		[TestFixtureTearDown]
		public void OneTimeTearDown()
		{
			CleanUpTimer(testTimer1);
			CleanUpTimer(testTimer2);
		}

		[SetUp]
		public void ZTimerEventSetUp()
		{
			CleanUpTimer(testTimer1);
			CleanUpTimer(testTimer2);
		}

		[TearDown]
		public void ZTimerEventTearDown()
		{
			CleanUpTimer(testTimer1);
			CleanUpTimer(testTimer2);
		}

		/// <summary>
		/// An InvalidOperationException from Cancel is ignored, because cleanup runs on timers in
		/// whatever state an earlier test left them.
		/// </summary>
		public void CleanUpTimer(ZTimer toClean)
		{
			if (toClean != null)
			{
				try
				{
					toClean.Cancel();
				}
				catch (InvalidOperationException)
				{}
			}
		}

		[Test]
		[Timeout(3000)]
		[HandlesEvents]
		public void ZTimerTest()
		{
			int duration = 2000;
			// The expected firing time is fixed before the timer is created, and the handler
			// compares against it with a one-second tolerance.
			then = DateTime.UtcNow + new TimeSpan(0, 0, 0, 0, duration);

			testTimer1 = new ZTimer(duration);
			testTimer1.OnTimerExpire += TestTimerFiredDelegate;
		}

		public void TestTimerFiredDelegate(ZTimer timer, long time)
		{
			DateTime now = DateTime.UtcNow;
			if (object.ReferenceEquals(timer, testTimer1))
			{
				TimeSpan tolerance = new TimeSpan(0, 0, 1);
				// With a 2000 ms duration, a firing between 1 and 3 seconds after then was
				// computed passes. The 3000 ms Timeout also bounds how late it can be.
				if (now <= then - tolerance || now >= then + tolerance)
					ZContext.Context.PostEvent(new FailedEvent("Timer fired off more that a second off from set time in TestTimerFiredDelegate."));
				else
					ZContext.Context.PostEvent(new PassedEvent());
			}
			else
			{
				ZContext.Context.PostEvent(new FailedEvent("Wrong timer gotten in TestTimerFiredDelegate."));
			}
		}

		[Test]
		[PassOnTimeout]
		[HandlesEvents]
		[Timeout(3000)]
		public void ZTimerCanceledTest()
		{
			int duration = 1500;

			testTimer1 = new ZTimer(duration);
			testTimer1.OnTimerExpire += TestCanceledTimerFiredDelegate;

			// The timer is cancelled straight after creation. Because of PassOnTimeout, reaching
			// the 3000 ms timeout with no event counts as a pass. Any call to the handler posts a
			// failure.
			testTimer1.Cancel();
		}

		public void TestCanceledTimerFiredDelegate(ZTimer timer, long time)
		{
			if (object.ReferenceEquals(timer, testTimer1))
				ZContext.Context.PostEvent(new FailedEvent("Timer failed to Cancel."));
			else
				ZContext.Context.PostEvent(new FailedEvent("Wrong timer gotten in TestTimerFiredDelegate."));
		}

		[HandlesEvents]
		[Test]
		[Timeout(6000)]
		public void ZTimerResetTest()
		{
			int firstDuration = 1500;
			int secondDuration = 2500;
			// timer2 is expected at 1500 + 2500 = 4000 ms, because timer1's handler resets timer2
			// at about 1500 ms and restarts its 2500 ms duration. The 6000 ms Timeout leaves room
			// for this.
			then = DateTime.UtcNow + new TimeSpan(0, 0, 0, 0, firstDuration + secondDuration);

			testTimer1 = new ZTimer(firstDuration);
			testTimer1.OnTimerExpire += TestResetTimerFiredDelegate;
			testTimer2 = new ZTimer(secondDuration);
			testTimer2.OnTimerExpire += TestTimerToBeResetFiredDelegate;
		}

		public void TestTimerToBeResetFiredDelegate(ZTimer timer, long time)
		{
			DateTime now = DateTime.UtcNow;
			if (object.ReferenceEquals(timer, testTimer2))
			{
				TimeSpan tolerance = new TimeSpan(0, 0, 1);
				if (now <= then - tolerance || now >= then + tolerance)
					ZContext.Context.PostEvent(new FailedEvent("Timer fired off more that a second off from set time in TestTimerToBeResetFiredDelegate."));
				else
					ZContext.Context.PostEvent(new PassedEvent());
			}
			else
			{
				ZContext.Context.PostEvent(new FailedEvent("Wrong timer gotten in TestTimerFiredDelegate."));
			}
		}

		/// <summary>
		/// This handler posts no pass. The outcome is left to timer2's handler after the reset.
		/// </summary>
		public void TestResetTimerFiredDelegate(ZTimer timer, long time)
		{
			if (object.ReferenceEquals(timer, testTimer1))
				testTimer2.Reset();
			else
				ZContext.Context.PostEvent(new FailedEvent("Wrong timer gotten in TestResetTimerFiredDelegate."));
		}
	}
}
