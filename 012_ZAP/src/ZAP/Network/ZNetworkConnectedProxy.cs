/*
 * Gives each thread its own proxy, kept in a thread-local slot and created on first access, which
 * registers with the current context for network-connected, USB power and USB events. HandleEvent
 * turns those events into calls on the two delegate fields, which ZNetworkManager's static event
 * accessors add to and remove from.
 */
using System;
using System.Threading;

using ZAP;
using ZAP.Core;

namespace ZAP.Network
{
	/// <summary>
	/// This proxy class allows each thread to listen to the ZNetworkConnectedEvent.
	/// </summary>
	sealed class ZNetworkConnectedProxy : IZEventHandler
	{

		#region Singleton implementation

		private static readonly LocalDataStoreSlot proxySlot	= Thread.AllocateDataSlot();

		internal static ZNetworkConnectedProxy MyZNetworkConnectedProxy
		{
			get
			{
				ZNetworkConnectedProxy proxy = Thread.GetData(proxySlot) as ZNetworkConnectedProxy;

				if (proxy == null)
				{
					// The constructor stores the new proxy in the slot, so later reads on this
					// thread return the same instance instead of registering again.
					proxy = new ZNetworkConnectedProxy();
				}
				return proxy;
			}
		}

		#endregion


		#region IZEventHandler implementation

		private static readonly ZString sZNetworkConnectedProxy	= "ZNetworkConnected.Proxy";

		public ZString				Name
		{ 
			get { return sZNetworkConnectedProxy; }
		}

		public bool HandleEvent(ZEvent evt)
		{
			ZContext.Context.WriteLine("PROXY EVENT {0}", evt);

			ZNetworkConnectedEvent networkEvent = evt as ZNetworkConnectedEvent;
			if (networkEvent != null && networkConnectedDelegates != null)
			{
				networkConnectedDelegates(networkEvent.Connected);
			}

			ZUSBPowerEvent powerEvent = evt as ZUSBPowerEvent;
			if (powerEvent != null && usbPowerDelegates != null)
			{
				usbPowerDelegates(powerEvent.State);
			}

			ZUSBEvent usbEvent = evt as ZUSBEvent;
			// A USB disconnect is passed to power listeners as Off, so they see power drop even
			// without a separate power event.
			if (usbEvent != null && !usbEvent.Connected && usbPowerDelegates != null)
			{
				usbPowerDelegates(ZNetworkManager.USBPowerState.Off);
			}

			return false;
		}

		#endregion


		#region Constructor

		internal ZNetworkConnectedProxy()
		{
			// Register for event types so we can call event delegates
			ZContext.Context.RegisterEventHandler(this, typeof(ZNetworkConnectedEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(ZUSBPowerEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(ZUSBEvent));

			// Save the "static instance" of this proxy in the thread-local data store.  
			Thread.SetData(proxySlot, this);
		}

		#endregion


		#region Delegates and delegate variables

		/// <summary>
		/// Null while nothing is subscribed; HandleEvent checks for null before invoking.
		/// </summary>
		internal ZNetworkManager.NetworkConnectedDelegate networkConnectedDelegates;
		internal ZNetworkManager.USBPowerDelegate usbPowerDelegates;

		#endregion

	}
}
