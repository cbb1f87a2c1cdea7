using System;

namespace ZAP.Core
{
	public class ZAPExceptionEvent : ZEvent
	{
		/// <summary>
		///	The exception carried by the event.
		///	</summary>
		public readonly Exception Exception;

		/// <summary>
		/// The event time is ZTime.Now at the moment this event is constructed.
		/// </summary>
		public ZAPExceptionEvent(ZContext context, Exception exception) : base(context)
		{
			Exception = exception;
		}
	}
}
