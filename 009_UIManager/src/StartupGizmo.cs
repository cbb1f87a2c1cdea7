using ZString = ZAP.Core.ZString;
using ZStrings = ZAP.Core.ZStrings;
using Gizmo = ZAP.Gizmos.Gizmo;
using ZView = ZAP.Graphics.ZView;
using IZEventHandler = ZAP.Core.IZEventHandler;
using ZEvent = ZAP.Core.ZEvent;
using ZContext = ZAP.Core.ZContext;
using ZAppletStatusEvent = ZAP.Core.ZAppletStatusEvent;
using ZAppletStatus = ZAP.Core.ZAppletStatus;
using ZAnimation = ZAP.Graphics.ZAnimation;

namespace UIManager
{
	/// <summary>
	/// Useful functionality for gizmos in a startup environment, such as
	/// detachment upon start of an app.
	/// </summary>
	public class StartupGizmo : Gizmo, IZEventHandler
	{
		/// <summary>
		/// The name of the app we are a background for.
		/// </summary>
		public ZString IgnoreApp = null;

		/// <summary>
		/// The constructor for a StartupGizmo 
		/// </summary>
		public StartupGizmo() : base() {}

		/// <summary>
		/// Once we've registered to hear about applet status events
		/// things should "just work."
		/// </summary>
		public override void Apparate()
		{
			// Sized to the whole root view so it serves as a full-screen backdrop.
			base.Apparate();
			Bounds = ZView.RootView.Bounds;
			ZContext.Context.RegisterEventHandler(this, typeof(ZAppletStatusEvent));
		}
		#region IZEventHandler Members

		/// <summary>
		/// Upon an applet status event, detach the gizmo.
		/// </summary>
		public virtual bool HandleEvent(ZEvent evt)
		{
			ZAppletStatusEvent ase = evt as ZAppletStatusEvent;

			// The first app other than IgnoreApp to become active removes the backdrop; a null
			// IgnoreApp excludes no app.
			if ( (ase != null) &&
				(ase.Status == ZAppletStatus.Running) &&
				(ase.Context.Name != IgnoreApp))
			{
				// Stop listening for applet status events.
				ZContext.Context.UnregisterEventHandler(this, typeof(ZAppletStatusEvent));
				
				// Unregistered first so later status events cannot detach it again during the 333
				// fade.
				this.Detach(new ZAnimation(333));
			}

			// This means we AREN'T handling the event, go forth and divvy
			// divvy it up to all the handlers one the list.
			return false;
		}

		ZString IZEventHandler.Name
		{
			get { return Name; }
		}

		#endregion
	}
}
