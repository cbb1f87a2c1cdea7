using System;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using ZAP.Core;

namespace ZAP.AudioIOManager {
	/// <summary>
	/// ZAudioIO facilitates the control of audio output.
	/// It is a Singleton class (there is only one instance of ZAudioIO per host operating context (application)).
	/// It provides the default logical audio output.
	/// </summary>
	public class ZAudioIO : ZObject {

		public class Component : ZComponent {
			public Component() : base() {}
			
			/// <summary>
			/// ZAudioIO must be initialized after the ZAPManager component.
			/// </summary>
			private static readonly Type[] dependencies = new Type[] {
				typeof(ZAP.Core.ZAPManager.Component)
			};
			public override Type[] Dependencies { get { return Component.dependencies; } }
			
			public override void Init() {
				ZAudioIO.Init();
			}
			
			public override void Shutdown() {
				ZAudioIO.Shutdown();
			}
		}
		private ZLogicalAudioOutput defaultLogicalAudioOutput;
		private static ZAudioIO instance;
		
		// private constructor for the Singleton
		private ZAudioIO() {
			// The default output exists for the whole lifetime of the instance; Init is the only
			// place a new one is made.
			defaultLogicalAudioOutput = new ZLogicalAudioOutput();
		}

		public ZLogicalAudioOutput DefaultLogicalAudioOutput {
			get {
				return defaultLogicalAudioOutput;	
			}
		}
		
		/// <summary>
		/// Null before Component.Init runs and after Shutdown.
		/// </summary>
		public static ZAudioIO Instance {
			get {
				return instance;
			}
		}
		
		
		/// <summary>
		/// Initializes the ZAudioIO Manager
		/// </summary>
		private static void Init() {
			instance = new ZAudioIO();
		}
		
		private static void Shutdown() {
			instance = null;
		}
	}
	
	internal class ZAudioIOProxyPresetChangeEvent : ZAP.Core.ZEvent {
		public readonly ZLogicalAudioOutput Output;
		public readonly ZEqualizerPreset Preset;
		
		public ZAudioIOProxyPresetChangeEvent(ZLogicalAudioOutput output, ZEqualizerPreset preset) {
			this.Output = output;
			this.Preset = preset;
		}
	}
	
	internal sealed class ZAudioIOProxy : IZEventHandler {
		public ZAP.Core.ZString Name {
			get {
				return name;
			}
		}
		
		/// <summary>
		/// One proxy per thread: it registers itself in this thread's data slot and with the
		/// current context, so handlers run on the context that subscribed.
		/// </summary>
		internal ZAudioIOProxy() {
			name = ZString.Concat((ZString) "ZAudioIOProxy.", ZContext.Context.Name);
			ZContext.Context.RegisterEventHandler(this, typeof(ZAudioIOProxyPresetChangeEvent));
			Thread.SetData(proxySlot, this);
		}
		
		public bool HandleEvent(ZEvent evt) {
			ZAudioIOProxyPresetChangeEvent ape = evt as ZAudioIOProxyPresetChangeEvent;
			// Returning false leaves the event available to other handlers.
			if (ape != null && equalizerPresetChangeDelegates != null) {
				equalizerPresetChangeDelegates.Invoke(ape.Output, ape.Preset);
			}
			return false;
		}
		
		internal void AddEqualizerPresetChangeDelegateDelegate(ZLogicalAudioOutput.EqualizerPresetChangeDelegate handler) {
			// The event is requested only for the first handler, so the distributor sees one
			// request per proxy, not one per handler.
			if (equalizerPresetChangeDelegates == null) {
				ZEventDistributor.Instance.RequestEvent(typeof(ZAudioIOProxyPresetChangeEvent));
			}
			equalizerPresetChangeDelegates += handler;
		}
		
		internal void RemoveEqualizerPresetChangeDelegateDelegate(ZLogicalAudioOutput.EqualizerPresetChangeDelegate handler) {
			equalizerPresetChangeDelegates -= handler;
			// When the last handler is removed, the request is withdrawn; any failure from the
			// distributor here is ignored.
			if (equalizerPresetChangeDelegates == null) {
				try {
					ZEventDistributor.Instance.UnrequestEvent(typeof(ZAudioIOProxyPresetChangeEvent));
				} catch (Exception) {
				}
			}
		}
		
		private ZString name;
		private ZLogicalAudioOutput.EqualizerPresetChangeDelegate equalizerPresetChangeDelegates;
		
		private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();
		internal static ZAudioIOProxy MyProxy {
			get {
				// Creates the proxy lazily on first use from each thread; the constructor stores
				// it in the slot.
				ZAudioIOProxy proxy = Thread.GetData(proxySlot) as ZAudioIOProxy;
				if (proxy == null)
					proxy = new ZAudioIOProxy();
				return proxy;
			}
		}
	}

	
	/// <summary>
	/// The <c>ZLogicalAudioOutput</c> class exposes the top most level of audio output control over media
	/// playback, such as the equalizer preset in use.  See the <see cref="ZLogicalAudioOutput.AllEqualizerPresets"/> 
	/// property for the presets it supports.
	/// </summary>
  	public class ZLogicalAudioOutput : ZObject  {
		public readonly ZString Name;
		
		// construct happens here
		internal ZLogicalAudioOutput() {
			this.laoLock = new object();
			// Array order is not Id order: Pop has Id 6 but sits at index 4, so look presets up by
			// Id, not by index.
			this.presets = new ZEqualizerPreset[7];
			this.presets[0] = new ZEqualizerPreset(ZString.Create("Normal"), 0);
			this.presets[1] = new ZEqualizerPreset(ZString.Create("Bass Boost"), 1);
			this.presets[2] = new ZEqualizerPreset(ZString.Create("Treble Boost"), 2);			
			this.presets[3] = new ZEqualizerPreset(ZString.Create("Rock"), 3);
			this.presets[4] = new ZEqualizerPreset(ZString.Create("Pop"), 6);
			this.presets[5] = new ZEqualizerPreset(ZString.Create("Jazz"), 4);
			this.presets[6] = new ZEqualizerPreset(ZString.Create("Classical"), 5);
			// Starts on Normal (index 0, Id 0).
			this.preset = presets[0];
		}
		
		/// <summary>
		/// A list of Equalizer Presets that are supported by this object.
		/// </summary>
		/// <value>
		/// An array of ZEqualizerPreset objects.
		/// </value>
		public ZEqualizerPreset[] AllEqualizerPresets {
			get {
				lock (this.laoLock) {
					// Returns the live array itself, so callers can change the presets in place.
					return this.presets;
				}
			}
		}
		
		[DllImport("__Internal", CharSet=CharSet.Ansi, EntryPoint="NZAudioIOManager_SetPreset")]
		private static extern void NZAudioIOManager_SetPreset(int id);

		/// <summary>
		/// The currently set preset
		/// </summary>
		/// <value>
		/// a ZEqualizerPreset object that indicates the state of the Audio Mixer
		/// at the MediaOutput object.
		/// </value>
		public ZEqualizerPreset EqualizerPreset {
			get {
				lock (this.laoLock) {
					return this.preset;
				}
			}
			set {
				lock (this.laoLock) {
					// Null resets to the first preset, Normal.
					if (value == null) {
						this.preset = this.presets[0];
					} else {
						this.preset = value;
					}
					// The native preset is set and the change event is distributed while the lock
					// is held, so concurrent setters apply and announce in the same order.
					ZLogicalAudioOutput.NZAudioIOManager_SetPreset(this.preset.Id);
					ZAudioIOProxyPresetChangeEvent evt =
						new ZAudioIOProxyPresetChangeEvent(this, this.preset);
					// Listeners are reached through the event distributor and each thread's
					// ZAudioIOProxy, not directly from this setter.
					ZEventDistributor.Instance.DistributeEvent(evt);
				}
			}
		}
		/// <summary>
		/// Delegate for handling Audio Equalizer Preset Changes
		/// </summary>
		public delegate void EqualizerPresetChangeDelegate(ZLogicalAudioOutput zlao, ZEqualizerPreset preset);
		
		/// <summary>
		/// <c>OnEqualizerPresetChange</c> is raised when the <see cref="EqualizerPreset"/> of this object changes.
		/// </summary>
		public event EqualizerPresetChangeDelegate OnEqualizerPresetChange {
			add {
				// Handlers are kept by the calling thread's proxy, so removal must happen on the
				// same thread that added the handler.
				ZAudioIOProxy proxy = ZAudioIOProxy.MyProxy;
				proxy.AddEqualizerPresetChangeDelegateDelegate(value);
			}
			remove {
				ZAudioIOProxy proxy = ZAudioIOProxy.MyProxy;
				proxy.RemoveEqualizerPresetChangeDelegateDelegate(value);
			}
		}
		
		private object laoLock;
		private ZEqualizerPreset preset;
		private ZEqualizerPreset[] presets;
	}
	
	
	/// <summary>
	/// <c>ZEqualizerPreset</c> is used to define a single full audio spectrum control configuration
	/// set as defined by the device driver.
	/// </summary>
	public class ZEqualizerPreset : ZObject {
		public readonly ZString Name;
		public readonly int Id;
		
		internal ZEqualizerPreset(ZString name, int id) {
			this.Name = name;
			this.Id = id;
		}
	}
}
