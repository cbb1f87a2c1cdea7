/*
 * Runs an attract mode. While it is enabled, an idle timer starts an XML script after a period
 * without user input, and the script replays button presses, wheel turns, sounds, media and image
 * overlays. The enabled flag and timeout are kept in the registry and read back at construction,
 * so the mode survives restarts. Enable and Timeout do not act directly; they post
 * DemonstrationManagerEvent subclasses to the saved context, and HandleEvent routes those to
 * Begin, End or a timer reset. UI input arriving while the mode is enabled cancels the script and
 * restarts the idle wait.
 */
using System;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Utils;
using System.Runtime.InteropServices;
using ZAP.MediaConductor;
using ZAP.MediaUtils;
using ZAP.FileMediaImpl;
using ZAP.Sounds;
using ZAP.Graphics;

namespace Valrolio.Toolbox {
	public class ActionBlockedDemoModeEvent:ZEvent {
	}
	/// <summary>
	/// Base type the manager registers for, so one registration covers enable, disable and timer
	/// events.
	/// </summary>
	class DemonstrationManagerEvent:ZEvent {
	}

	sealed class DemonstrationEnableEvent:DemonstrationManagerEvent {
	}

	sealed class DemonstrationDisableEvent:DemonstrationManagerEvent {
	}

	sealed class DemonstrationTimerEvent:DemonstrationManagerEvent {
	}

	public class DemonstrationManager:IZEventHandler {
		private bool enabled;
        
        private static readonly ZString enabledRegistryKey = "DemonstrationManager.Enabled";
        private static readonly ZString timeoutRegistryKey = "DemonstrationManager.Timeout";

		private static readonly ZString name = "DemonstrationManager";

		/// <summary>
		/// Idle wait as passed to ZTimer: 10000 unless the registry holds another value.
		/// </summary>
		private int timeout = defaultTimeout;
		private ZTimer timer;

		#region Demo 
		private static readonly ZString demo = "asset:/Valrolio.Toolbox/Demo/demo.xml";
		private static readonly ZString scriptTimerName = "scriptTimer";
		private ZString scriptName = ZStrings.Empty;
		private ZTimer scriptTimer;
		private ZXMLNode scriptNode;
		
		
		[DllImport("__Internal",EntryPoint="NZEventQueue_PostButton")]
		private static extern void NZEventQueue_PostButton(int source, int button, int state);

		[DllImport("__Internal",EntryPoint="NZEventQueue_PostWheel")]
		private static extern void NZEventQueue_PostWheel(int source, int delta);

        private static readonly ZString ButtonNode = "Button";
        private static readonly ZString WheelNode = "Wheel";
        private static readonly ZString SoundNode = "Sound";
        private static readonly ZString ImageNode = "Image";
        private static readonly ZString PlayNode = "Play";

		private static readonly ZString DelayAttribute = "Delay";
		private static readonly ZString WhichAttribute = "Which";
		private static readonly ZString DirectionAttribute = "Direction";
		private static readonly ZString DeltaAttribute = "Delta";
		private static readonly ZString UriAttribute = new ZString("Uri");
		private static readonly ZString DurationAttribute = "Duration";
		private static readonly ZString TransparencyAttribute = "Transparency";

		/// <summary>
		/// Context captured at construction; the property setters post their events here.
		/// </summary>
		private ZContext saved;

		#endregion

		private static DemonstrationManager instance = null;
		ZView root;

		public DemonstrationManager(ZView v) {
			// Only a stored 1 enables the mode; any other value leaves it off.
			this.enabled = ZRegistry.Instance.GetInt(enabledRegistryKey, 0) == 1;
			this.timeout = ZRegistry.Instance.GetInt(timeoutRegistryKey, defaultTimeout);
			saved = ZContext.Context;
			ZContext.Context.RegisterEventHandler(this, typeof (DemonstrationManagerEvent));
			root = v;

			if (enabled) {
				this.Begin();
			}
		}

		public ZString Name {
			get {
				return name;
			}
		}

		public static DemonstrationManager Instance {
			get {
				return instance;
			}
		}

		public bool Enable {
			get {
				return enabled;
			}
			set {
				if (value != this.enabled) {
					// Persists the value and plays a sound only when it changes, so setting the
					// same value twice does nothing.
					ZRegistry.Instance.SetInt(enabledRegistryKey, (!value) ? 0 : 1);

					enabled = value;

					ZSystemSounds.Play(ZSounds.cowbell);

					if (value) {
						this.saved.PostEvent(new DemonstrationEnableEvent());
					} else {
						this.saved.PostEvent(new DemonstrationDisableEvent());
					}
				}
			}
		}

		/// <summary>
		/// Mirrors Enable and cannot be set.
		/// </summary>
		public bool SafetyMode {
			get {
				return enabled;
			}
		}

		public int Timeout {
			get {
				return timeout;
			}
			set {
				this.timeout = value;
				ZRegistry.Instance.SetInt(timeoutRegistryKey, value);
				// The posted event resets a running idle timer to the new value; with the mode
				// off, only the stored value changes.
				this.saved.PostEvent(new DemonstrationTimerEvent());
			}
		}

		/// <summary>
		/// Calls are compiled only in DEBUG builds, and the bodies are empty either way.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private void WriteLine(string fmt, params object[] args) {
		}

		[System.Diagnostics.Conditional("DEBUG")]
		private void WriteLine(string fmt) {
		}

		private bool OnDemonstrationManagerEvent(DemonstrationManagerEvent evt) {
			if ((object) evt is DemonstrationEnableEvent) {
				Begin();
				return true;
			} else if ((object) evt is DemonstrationDisableEvent) {
				End();
				return true;
			} else if ((object) evt is DemonstrationTimerEvent) {
				if (this.timer != null) {
					timer.Reset(this.timeout);
				}
				return true;
			}
			return false;
		}

		private const int defaultTimeout = 10000;

		/// <summary>
		/// Reuses an existing idle timer by resetting it. Listening to UI events from here on lets
		/// input postpone the demo, and power management is started and disabled so the device
		/// stays on.
		/// </summary>
		private void Begin() {
			if (this.timer == null) {
				this.timer = new ZTimer(name, timeout);
				this.timer.OnTimerExpire += new ZTimer.TimerFiredDelegate(StartDemo);
			} else {
				this.timer.Reset(timeout);
			}

			ZContext.Context.RegisterEventHandler(this, typeof (ZUIEvent));

			// At boot with demo mode on this runs before ZenraNix starts power management.
			PowerManagement.Start();
			PowerManagement.Instance.DisablePowerManagement = true;
		}

		/// <summary>
		/// Cancels and drops both timers, so the next Begin builds a fresh idle timer; then stops
		/// listening to input and restores power management.
		/// </summary>
		private void End() {
			if (this.timer != null) {
				this.timer.Cancel();
			}

			if (this.scriptTimer != null) {
				this.scriptTimer.Cancel();
			}

			this.timer = null;
			this.scriptTimer = null;

			ZContext.Context.UnregisterEventHandler(this, typeof (ZUIEvent));

			PowerManagement.Instance.DisablePowerManagement = false;
		}
        
        public static void Start(ZView v) {
            if (instance == null) {
                instance = new DemonstrationManager(v);
            }
        }

		#region Demo
		/// <summary>
		/// The idle timer stays stopped while the script runs; user input resets it again.
		/// </summary>
		private void StartDemo(ZTimer timer, long time) {
			timer.Cancel();
			scriptName = DemonstrationManager.demo;
			PlayScript(null, 0);
		}

		private void PlayScript(ZTimer timer, long time) {
			// With no script loaded, this parses the script and arms a script timer that calls
			// back here. Each later expiry runs one node and waits for the next node's Delay, or
			// 1000 if it has none. After the last node, scriptNode is null, so the next expiry
			// parses the script again and the demo loops; a missing file leaves nothing running.
			if (this.scriptNode == null || this.scriptTimer == null) {
				try {
					ZXML xml = new ZXML();
					if (this.scriptName == null) {
						return;
					}
					ZXMLNode node = xml.Parse(this.scriptName);
					this.scriptTimer = new ZTimer(scriptTimerName, 1);
					this.scriptTimer.OnTimerExpire += new ZTimer.TimerFiredDelegate(PlayScript);
					this.scriptNode = node.Child;
				} catch (System.IO.FileNotFoundException) {
				}
			} else {
				DoNode(this.scriptNode);
				this.scriptNode = this.scriptNode.Next;

				// For example, a next node with Delay="500" runs 500 after this one.
				int delay = 1000;
				if (this.scriptNode != null) {
					ZString d;
					if ((d = scriptNode.GetAttributeValue(DelayAttribute)) != null) {
						delay = d.ParseInt();
					}
				}
				this.scriptTimer.Reset(delay);
			}
		}

		/// <summary>
		/// Element names other than the five known ones are skipped.
		/// </summary>
		private void DoNode(ZXMLNode node) {
			if (node.Name == ButtonNode) {
				DoButton(node);
			} else if (node.Name == WheelNode) {
				DoWheel(node);
			} else if (node.Name == SoundNode) {
				DoSound(node);
			} else if (node.Name == PlayNode) {
				DoPlay(node);
			} else if (node.Name == ImageNode) {
				DoImage(node);
			}
		}

		private void DoButton(ZXMLNode node) {
			ZString w;

			ZButton button = ZButton.Select;
			if ((w = node.GetAttributeValue(WhichAttribute)) != null) {
				// Which is matched without regard to case against ZButton names; Select is used
				// when the attribute is absent.
				button = (ZButton) Enum.Parse(typeof (ZButton), w.ToString(), true);
			}

            // A press with state 1 followed by a release with state 0, posted with source 0.
            NZEventQueue_PostButton(0, (int)button, 1);
            NZEventQueue_PostButton(0, (int)button, 0);
		}

		private void DoWheel(ZXMLNode node) {
			ZString d;

			int delta = 1;
			if ((d = node.GetAttributeValue(DeltaAttribute)) != null) {
				delta = d.ParseInt();
			}

			if ((d = node.GetAttributeValue(DirectionAttribute)) != null) {
				ZSpinDirection direction = (ZSpinDirection) Enum.Parse(typeof (ZSpinDirection), d.ToString(), true);
				// Counterclockwise turns a positive delta negative, so Delta="3" becomes -3; a
				// delta that is already negative is kept.
				if (direction.Equals(ZSpinDirection.Counterclockwise)) {
					if (delta > 0) {
						delta *= -1;
					}
				}
			}
            
            NZEventQueue_PostWheel(0, delta);
        }

		private void DoSound(ZXMLNode node) {
			ZString p;

			// Plays nothing when the node has no Uri.
			if ((p = node.GetAttributeValue(UriAttribute)) != null) {
				ZSound sound = new ZSound(p);
				sound.Play();
			}
		}

		private void DoPlay(ZXMLNode node) {
			ZString path = ZStrings.Empty;
			if ((path = node.GetAttributeValue(UriAttribute)) != null) {
				try {
					ZMediaList list = new ZMediaList();
					// Plays a one-entry list; any failure to load or play is swallowed so the
					// script goes on.
					ZMediaObject mo = ZFileMediaObject.FromUri(path);
					list.Add(mo);
					ZMediaListIterator iter = list.NewIterator();
					ZMediaConductorModel.Instance.PlayMedia(iter);
				} catch {
				}
			}
		}

		private void DoImage(ZXMLNode node) {
			ZString d;

			ZString uri = ZStrings.Empty;
			int duration = 1000;
			// Without attributes the image is fully opaque at 255 and stays for 1000.
			byte trans = 255;

			if ((d = node.GetAttributeValue(UriAttribute)) != null) {
				uri = d;
			}
			if ((d = node.GetAttributeValue(DurationAttribute)) != null) {
				duration = d.ParseInt();
			}
			if ((d = node.GetAttributeValue(TransparencyAttribute)) != null) {
				trans = d.ParseByte();
			}

			ImageGizmo image = new ImageGizmo();
			ZImage zimage = new ZImage(uri);
			image.Image = zimage;
			image.Bounds = root.Bounds;
			// Starts invisible, fades in to trans over 250, then from now plus duration fades out
			// over 250 and is detached with that same animation.
			image.Transparency = 0;
			image.Align = ZAlign.Center;
			image.AttachTo(root);

			ZAnimation fade = new ZAnimation(ZAnimation.Now, 250);
			ZAnimation vanish = new ZAnimation(ZAnimation.Now + duration, 250);

			image.SetTransparency(trans, fade);
			image.SetTransparency(0, vanish);

			image.Detach(vanish);
		}

		private bool OnZUIEvent(ZUIEvent evt) {
			// Idle events are not user activity.
			if (evt is ZIdleEvent) {
				return false;
			}
			// Events with a nonzero device id stop the script and restart the idle wait; every UI
			// event returns false, so other handlers still receive it.
			if (evt.DeviceID != 0) {
				if (this.scriptTimer != null) {
					this.scriptTimer.Cancel();
					this.scriptTimer = null;
				}
				this.scriptNode = null;

				this.timer.Reset(this.timeout);
			}
			return false;
		}


		#endregion
		/// <summary>
		/// Single entry point for both registrations: UI events and the manager's own events.
		/// </summary>
		public bool HandleEvent(ZEvent evt) {
			if (evt is ZUIEvent) {
				return OnZUIEvent(evt as ZUIEvent);
			} else if (evt is DemonstrationManagerEvent) {
				return OnDemonstrationManagerEvent(evt as DemonstrationManagerEvent);
			}
			return false;
		}

		public void SetDefaults() {
		}
	}
}
