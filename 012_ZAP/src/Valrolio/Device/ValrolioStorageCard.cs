using System;
using System.Runtime.InteropServices;
using ZAP.Core;
using ZAP.Device;

namespace Valrolio.Device
{
	// *********************************************************************

	/// <summary>
	///  ValrolioStorageCard is a subclass of ZStorageCard that provides watching methods.
	/// </summary>
	internal sealed class ValrolioStorageCard : ZStorageCard, IZEventHandler
	{
		/// <summary>
		/// Resolved from the host executable ("__Internal") rather than a separate library.
		/// </summary>
		[DllImport( "__Internal", CharSet = CharSet.Ansi )]
		private static extern void ValrolioStorageCard_KernelCardDetect( IntPtr card, IntPtr cardPath, int mounted );

		/// <summary>
		/// Object to monitor the kernel storage card status
		/// </summary>
		private static ValrolioStorageCard watcher;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="obj"> The native pointer. </param>
		public ValrolioStorageCard( IntPtr obj ) : base( obj )
		{
		}

		/// <summary>
		/// Name -- IZEventHandler Interface -- name of this object.
		/// </summary>
		/// <value> Always null. </value>
		public ZString Name
		{
			get { return null; }
		}

		/// <summary>
		/// Invoked on the kernel card detect event fired from the unmanaged code when the MediaFs drva detects the mount or remove event
		/// </summary>
		/// <param name="evt"> A matching ZEvent. </param>
		/// <returns> False. </returns>
		public bool HandleEvent( ZEvent evt )
		{
			// Events of any other type are ignored.
			KernelCardDetectEvent kevt = evt as KernelCardDetectEvent;
			if ( kevt != null )
			{
				if ( kevt.Mounted || kevt.Removed ) // new filesystem mounted, remved, or more precisely the filesystem card path is announced
				{
					// Only mount and remove events are passed on, as 1 for mounted and 0 for
					// removed.
					ValrolioStorageCard_KernelCardDetect( _obj, kevt.CardPath._obj, kevt.Mounted ? 1 : 0 );
				}
			}
			// Returns false so the event is not reported as handled and other handlers can still
			// receive it.
			return false;
		}

		private static void Init()
		{
			// The cast throws if card 0 is not an ValrolioStorageCard.
			watcher = ( ValrolioStorageCard )ZDevice.Device.GetStorageCard( 0 );

			// Setup kernel card watcher
			ZContext.Context.RegisterEventHandler( watcher, typeof( KernelCardDetectEvent ) );

			//Tell ZEvent distributor that we need the Kernel card detect events since we have subscribed
			ZEventDistributor.Instance.RequestEvent( typeof( KernelCardDetectEvent ) );
		}

		private static void Shutdown()
		{
			// This undoes Init in reverse order: the event request is dropped first, then the
			// handler is unregistered.
			ZEventDistributor.Instance.UnrequestEvent( typeof( KernelCardDetectEvent ) );
			ZContext.Context.UnregisterEventHandler( watcher, typeof( KernelCardDetectEvent ) );
			watcher = null;
		}

		/// <summary>
		/// Component that initializes the storage card watcher.
		/// </summary>
		public class Component : ZComponent
		{
			private static readonly Type[] dependencies;
			static Component()
			{
				// The ZDevice and ZAPManager components must be started before this one, because
				// Init uses ZDevice.Device and the event distributor.
				dependencies = new Type[] { typeof( ZDevice.Component ), typeof( ZAPManager.Component ) };
			}

			/// <summary>
			/// See ZComponent.Dependencies
			/// </summary>
			public override Type[] Dependencies
			{
				get { return dependencies; }
			}

			/// <summary>
			/// Starts watching the storage card.
			/// </summary>
			public override void Init()
			{
				ValrolioStorageCard.Init();
			}

			/// <summary>
			/// Stops watching the storage card.
			/// </summary>
			public override void Shutdown()
			{
				ValrolioStorageCard.Shutdown();
			}
		}
	}
}
