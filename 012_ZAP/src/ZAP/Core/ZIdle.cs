/*
 * Gives managed code the native event queue's idle timer: static calls set, cancel or reset the
 * idle delay, and two event types copy their one field out of the native object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Core {
	internal sealed class ZSetIdleDelayEvent : ZEvent {
		private static readonly ZString delayField = (ZString)"delay";

		public readonly int Delay;
		public ZSetIdleDelayEvent(IntPtr obj) : base(obj) {
			this.Delay = GetIntField(delayField);
		}
	}
	public sealed class ZIdleEvent : ZUIEvent {
		private static readonly ZString idleField = (ZString)"idle";
		public readonly long Idle;

		public static long LastReset {
			get {
				return NZEventQueue_LastReset();
			}
		}

		#region Primitive native functions
		[DllImport("__Internal", EntryPoint = "NZEventQueue_SetIdleDelay", CharSet = CharSet.Ansi)]
		public extern static IntPtr NZEventQueue_SetIdleDelay(int delay);
		[DllImport("__Internal", EntryPoint = "NZEventQueue_ResetIdle", CharSet = CharSet.Ansi)]
		public extern static void NZEventQueue_ResetIdle();
		[DllImport("__Internal", EntryPoint = "NZEventQueue_LastReset", CharSet = CharSet.Ansi)]
		public extern static long NZEventQueue_LastReset();
		#endregion

		public static void SetDelay(int delay) {
			NZEventQueue_SetIdleDelay(delay);
		}

		/// <summary>
		/// A delay of 0 switches the idle timer off.
		/// </summary>
		public static void CancelDelay() {
			NZEventQueue_SetIdleDelay(0);
		}

		public static void Reset() {
			NZEventQueue_ResetIdle();
		}

		/// <summary>
		/// The idle value is copied and the native object disposed at once, so the event keeps no
		/// native reference.
		/// </summary>
		public ZIdleEvent(IntPtr obj) : base (obj) {
			Idle = GetLongField(idleField);
			Dispose();
		}
	}
}
