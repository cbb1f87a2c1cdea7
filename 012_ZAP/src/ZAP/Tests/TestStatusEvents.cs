/*
 * Defines the events a test posts: failed, passed and skipped statuses built on TestStatusEvent,
 * and plain start and finish markers built on ZEvent.
 */
using ZAP.Core;

namespace ZAP.Tests
{
	// test framework specific status events
	public class FailedEvent : TestStatusEvent
	{
		public FailedEvent(ZTestFailedReason reason) : base(reason){}

		public FailedEvent(ZString reason, ZTestFailedReason testFailedReason) : base((string)reason, testFailedReason){}
		
		/// <summary>
		/// A message given alone is reported as a failed assertion.
		/// </summary>
		public FailedEvent(string failureReason) : base(failureReason, ZTestFailedReason.AssertionFailed) {}
	}

	public class PassedEvent : TestStatusEvent
	{
		public PassedEvent() : base() {}
	}

	public class SkippedEvent : TestStatusEvent
	{
		public SkippedEvent(ZTestSkippedReason whySkipped) : base(whySkipped){}

		/// <summary>
		/// A skip given only a message is recorded as a setup failure, with the text kept in the
		/// inherited reason field.
		/// </summary>
		public SkippedEvent(string reason) : base(ZTestSkippedReason.SetupFailed)
		{
			this.reason = reason;
		}
	}

	public class StartEvent : ZEvent
	{
		public StartEvent() : base() {}
	}

	public class FinishedEvent : ZEvent
	{
		public FinishedEvent() : base(){}
	}
}
