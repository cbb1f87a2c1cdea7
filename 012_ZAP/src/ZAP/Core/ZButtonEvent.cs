/*
 * Decodes button events from the native queue and turns one press into a timed series of Held and
 * Repeat events that ends in a single Released event. A ZButtonWatcher keeps the first event's
 * native object alive and schedules its own CheckEvent timers in the current ZContext. On each
 * timer or native check it re-reads Down to choose between the next repeat and the release. Only
 * one timer is pending at a time, kept in pendingButtonEvent.
 */
using System;
using System.Runtime.CompilerServices;
using ZAP.Core;

namespace ZAP.Core {
	public class ZButtonEvent : ZUIEvent {
		private static readonly ZString downField = (ZString)"down";
		private static readonly ZString rawField = (ZString)"raw";

		public readonly int Raw;
		public readonly ZButton Button;
		public readonly ZButtonState State;
		public readonly int Count;
		/// <summary>
		/// For Pressed, the answer is read live from the native object's down field, so it can
		/// change while the object is kept alive. Held and Repeat count as down and any other state
		/// as up.
		/// </summary>
		public bool Down {
			get {
				switch (this.State) {
					case ZButtonState.Pressed:
						return GetIntField(downField) != 0;
					case ZButtonState.Held:
					case ZButtonState.Repeat:
						return true;
					default:
						return false;
				}
			}
		}

		public override string ToParamString() {
			return String.Format("{0}, Raw={1:x8}, Button={2}, State={3}, Count={4}", base.ToParamString(), this.Raw, this.Button, this.State, this.Count);
		}

		public ZButtonEvent(IntPtr obj) : base(obj) {
			Raw = GetIntField(rawField);
			// Bits 12–15 of data hold the state and the low 12 bits the button. For example, data
			// 0x0003200A gives device 3 (taken from the top 16 bits by ZUIEvent), state value 2
			// and button 0x00A, PlayPause; Count stays 0 on this path.
			State = (ZButtonState)((this.data & 0xf000) >> 12);
			Button = (ZButton)(this.data & 0x0fff);
		}

		internal ZButtonEvent(int deviceID, int raw, ZButton button, ZButtonState state, int count, long time) : base(deviceID, time) {
			Raw = raw;
			Button = button;
			State = state;
			Count = count;
		}

		internal ZButtonEvent(int deviceID, int raw, ZButton button, ZButtonState state, int count) : this(deviceID, raw, button, state, count, ZTime.Now) {
		}
	}

	public class ZButtonWatcher : IZEventHandler {
		/// <summary>
		/// A watcher-built CheckEvent names its owner and the state to emit next. One built from a
		/// native object has no Watcher and only prompts watchers to re-check Down.
		/// </summary>
		private class CheckEvent : ZEvent {
			public readonly ZButtonWatcher Watcher;
			public readonly ZButtonState State;

			public CheckEvent(ZButtonWatcher watcher, ZButtonState state, long time) : base(time) {
				Watcher = watcher;
				State = state;
			}

			public CheckEvent(IntPtr obj) : base (obj) {
				Watcher = null;
				State = ZButtonState.Released;
			}
		};

		private IZEventHandler handler;
		private ZButtonEvent buttonEvent;
		private int count;
		private int holdDelay;
		private int repeatDelay;

		private CheckEvent pendingButtonEvent;
		private ZContext myContext;

		public ZString Name { get { return null; } }
		public ZButtonWatcher(ZButtonEvent b, IZEventHandler handler, int holdDelay, int repeatDelay) {
			this.handler = handler;
			this.buttonEvent = b;
			this.holdDelay = holdDelay;
			this.repeatDelay = repeatDelay;
			ZEventDistributor.Instance.RequestEvent(typeof(CheckEvent));
			myContext = ZContext.Context;
			myContext.RegisterEventHandler(this, typeof(CheckEvent));
			myContext.DontDisposeThisUIEvent(b);
			PostMyEvents(b.Time);
			// A press that is already up gets an immediate Released check at its own time, which
			// replaces the timer just posted.
			if (b.Down == false) {
				//We'll never see the [proper] release event, so pretend we got one
				CancelMyEvents();
				pendingButtonEvent = new CheckEvent(this, ZButtonState.Released, b.Time);
				ZContext.Context.PostEvent(pendingButtonEvent);
			}
		}

		/// <summary>
		/// Swaps the pending timer for a Released check stamped now, which HandleEvent turns into
		/// the final event. It does nothing once no timer is pending.
		/// </summary>
		public void Release() {
			if (pendingButtonEvent != null) {
				myContext.CancelEvent(pendingButtonEvent);
				pendingButtonEvent = new CheckEvent(this, ZButtonState.Released, ZTime.Now);
				myContext.PostEvent(pendingButtonEvent);
			}
		}
		public void Cancel() {
			if (pendingButtonEvent != null) {
				myContext.CancelEvent(pendingButtonEvent);
				pendingButtonEvent = null;
			}
		}

		public bool HandleEvent(ZEvent evt) {
			CheckEvent e = evt as CheckEvent;
			if (e != null) {
				// Returning false lets the same native check reach every other watcher in the
				// context.
				if (e.Watcher == null) {
					if (buttonEvent.Down == false) {
						CancelMyEvents();
						ZEventDistributor.Instance.UnrequestEvent(typeof(CheckEvent));
						myContext.UnregisterEventHandler(this);
						myContext.LogAndHandleEvent(handler, new ZButtonEvent(buttonEvent.DeviceID, buttonEvent.Raw, buttonEvent.Button, ZButtonState.Released, count, evt.Time));
					}
					return false;
				} else if (e.Watcher == this) {
					if (e == pendingButtonEvent)
						pendingButtonEvent = null;
					if (buttonEvent.Down == false) {
						CancelMyEvents();
						ZEventDistributor.Instance.UnrequestEvent(typeof(CheckEvent));
						myContext.UnregisterEventHandler(this);
						myContext.LogAndHandleEvent(handler, new ZButtonEvent(buttonEvent.DeviceID, buttonEvent.Raw, buttonEvent.Button, ZButtonState.Released, count, evt.Time));
					} else {
						// With holdDelay 500 and repeatDelay 100 and a press at 1000, Held fires
						// at 1500 with count 1, then Repeat at 1600 with count 2, at 1700 with
						// count 3, and so on.
						if (e.State != ZButtonState.Released) {
							count += 1;
							CancelMyEvents();
							myContext.LogAndHandleEvent(handler, new ZButtonEvent(buttonEvent.DeviceID, buttonEvent.Raw, buttonEvent.Button, e.State, count, evt.Time));
							// The next timer is based on the scheduled e.Time rather than the
							// current time, so repeats stay evenly spaced.
							PostMyEvents(e.Time);
						} else {	//Timed out, so release
							ZEventDistributor.Instance.UnrequestEvent(typeof(CheckEvent));
							myContext.UnregisterEventHandler(this);
							myContext.LogAndHandleEvent(handler, new ZButtonEvent(buttonEvent.DeviceID, buttonEvent.Raw, buttonEvent.Button, ZButtonState.Released, count, evt.Time));
						}
					}
					return true;
				}
			}
			return false;
		}

		private void PostMyEvents(long lastTime) {
			if (holdDelay > 0) {
				pendingButtonEvent = new CheckEvent(this, ZButtonState.Held, lastTime + holdDelay);
				myContext.PostEvent(pendingButtonEvent);
				// Zeroing holdDelay makes the hold stage one-shot, so later calls post Repeat
				// timers. With repeatDelay 0 nothing more is posted until a release or a native
				// check arrives.
				holdDelay = 0;
			} else if (repeatDelay > 0) {
				pendingButtonEvent = new CheckEvent(this, ZButtonState.Repeat, lastTime + repeatDelay);
				myContext.PostEvent(pendingButtonEvent);
			}
		}
		private void CancelMyEvents() {
			if (pendingButtonEvent != null) {
				myContext.CancelEvent(pendingButtonEvent);
				pendingButtonEvent = null;
			}
		}
	}
}
