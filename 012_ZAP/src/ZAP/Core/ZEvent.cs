using System;

namespace ZAP.Core
{
	/// <summary>
	///	Event signal sent by ZManager when context events occur.
	///	</summary>
	public abstract class ZEvent : ZObject
	{
		private static readonly ZString timeField = (ZString)"time";
		private static readonly ZString contextField = (ZString)"context";

		/// <summary>
		///	The time at which the event occurred/was raised.
		///	</summary>
		public readonly long Time;
		/// <summary>
		/// The context of the event.
		/// </summary>
		public readonly ZContext Context;

		/// <summary>
		/// Reads time and context from the native event. The null default leaves Context null when
		/// the context field is not there.
		/// </summary>
		public ZEvent(IntPtr obj) : base(obj)
		{
		   Time = GetLongField(timeField);
		   Context = GetZObjectField(contextField, (ZObject)null) as ZContext;
		}

		public ZEvent() : this(ZTime.Now, null)
		{
		}

		public ZEvent(long time) : this(time, null)
		{
		}

		public ZEvent(ZContext context) : this(ZTime.Now, context)
		{
		}
		
		/// <summary>
		/// Events built in managed code have no native object and take their time from the caller.
		/// </summary>
		public ZEvent(long time, ZContext context)
		{
            Time = time;
            Context = context;
		}
		
		/// <summary>
		/// A string containing the values of the properties of the event
		/// This can be useful for debugging and test scripts.
		/// </summary>
		public override string ToParamString()
		{
			return string.Format("{0}: Time={1}", GetType(), Time);
		}
		
		#region Protected methods
		/// <summary>
		/// Method called by ZContext when the event is posted to all the handlers.
		/// </summary>
		protected virtual void Posted(ZContext context)
		{
		}
		/// <summary>
		/// Forwards to the protected Posted override, so ZContext can reach it without it being
		/// public.
		/// </summary>
		internal void CallPosted(ZContext context)
		{
			Posted(context);
		}
		/// <summary>
		/// Method called by ZContext when the event has been processed.
		/// </summary>
		protected virtual void Handled(ZContext context, bool handled)
		{
		}
		internal void CallHandled(ZContext context, bool handled)
		{
			Handled(context, handled);
		}
		/// <summary>
		/// Method called by ZContext when the event has been cancelled.
		/// </summary>
		protected virtual void Cancelled(ZContext context)
		{
		}
		internal void CallCancelled(ZContext context)
		{
			Cancelled(context);
		}
		#endregion
	}
}
