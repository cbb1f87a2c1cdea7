/*
 * Shows a modal please-wait overlay while an MTP connection is set up, and dismisses it when the
 * connection is done. The constructor calls Start, which subscribes to ZMtpConnectionEvent.
 * HandleEvent passes each such event to HandleMtpStatus, which creates, updates or dismisses the
 * overlay held in one field. That field is cleared both on dismissal and on the alert's own
 * response, so the next Started state builds a new overlay.
 */
using System;

using ZAP.Core;
using ZAP.Device;
using ZAP.Utils;
using Valrolio.Toolbox;
using Valrolio.Gizmos;
using Products.Gizmos;
using ZAP.MediaTransfer;

namespace UIManager
{
	using ZString = ZAP.Core.ZString;

	public class MTPListener : IZEventHandler, IDisposable
	{
		private ValrolioPleaseWaitOverlayArgs mtpStatusOverlay = null;
		/// <summary>
		/// True until Start runs. HandleEvent ignores events while it is set, and Start and Stop
		/// check it so repeated calls register or unregister only once.
		/// </summary>
		bool stopped = true;

		public MTPListener()
		{
			Start();
		}

		public ZString Name 
		{ 
			get { return null; }
		}

		~MTPListener()
		{
			Dispose();
		}

		public void Start()
		{
			if ( stopped ) 
			{
				stopped = false;
				ZContext.Context.RegisterEventHandler( this, typeof(ZMtpConnectionEvent) );
				ZEventDistributor.Instance.RequestEvent( typeof( ZMtpConnectionEvent ) );
			}
		}

		public void Stop()
		{
			if ( !stopped ) 
			{
				stopped = true;
				ZEventDistributor.Instance.UnrequestEvent( typeof( ZMtpConnectionEvent ) );
				ZContext.Context.UnregisterEventHandler( this, typeof(ZMtpConnectionEvent) );
			}
		}

		public virtual bool HandleEvent( ZEvent evt )
		{
			if ( !stopped )
			{
				ZMtpConnectionEvent mtpConnectEvt = evt as ZMtpConnectionEvent;
				if ( mtpConnectEvt != null )
				{
					HandleMtpStatus(mtpConnectEvt);
					return true;
				}
			}
			return false;
		}

		public void HandleMtpStatus(ZMtpConnectionEvent zmce)
		{
			if ( zmce.GetState() == ZMtpConnectionEvent.ConnectionState.DoneConnecting)
			{
				if ( mtpStatusOverlay != null)
				{
					ZAlertManager.Instance.DismissAlert( mtpStatusOverlay, ZAlertResult.Timeout );
					mtpStatusOverlay = null;
				}
			}
			else
			{
				// An overlay is created only on Started. Any other state that arrives while no
				// overlay exists is ignored, and a repeated Started reuses the existing overlay.
				if ( zmce.GetState() == ZMtpConnectionEvent.ConnectionState.Started &&
					 mtpStatusOverlay == null )
				{
					mtpStatusOverlay = new ValrolioPleaseWaitOverlayArgs();
					mtpStatusOverlay.Layer = ValrolioStyles.OverlayLayer;
					mtpStatusOverlay.System = true;
					mtpStatusOverlay.Modal = true;
					mtpStatusOverlay.Timeout = 60000;
					mtpStatusOverlay.OnResponse += new ZAlertArgs.ResponseDelegate(HandleMTPResponse);
				}
				if ( mtpStatusOverlay != null)
				{
					// The state's integer value indexes the string table, so the table needs an
					// entry for each state that reaches this line.
					mtpStatusOverlay.Message = MtpListenerStrings.ConnectionState[(int)zmce.GetState()];
					ZAlertManager.Instance.ShowAlert(mtpStatusOverlay);
				}
			}
		}

		public void HandleMTPResponse( ZAlertArgs args, ZAlertResult result)
		{
			//correct for user dismissal by pressing left button
			mtpStatusOverlay = null;
		}

		public void Dispose()
		{
			Stop();
		}
	}
}
