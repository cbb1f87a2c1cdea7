using ZObject = ZAP.Core.ZObject;
using ZAlertArgs = ZAP.Utils.ZAlertArgs;
using ZAlertManager = ZAP.Utils.ZAlertManager;
using ZAnimation = ZAP.Graphics.ZAnimation;
using ZColor = ZAP.Graphics.ZColor;
using ZColors = ZAP.Graphics.ZColors;
using ZView = ZAP.Graphics.ZView;
using ZString = ZAP.Core.ZString;
using MessageAlertArgs = Products.Gizmos.MessageAlertArgs;
using ZUIEvent = ZAP.Core.ZUIEvent;
using ZContext = ZAP.Core.ZContext;
using ZMotion = ZAP.Graphics.ZMotion;
using ValrolioStyles = Valrolio.Gizmos.ValrolioStyles;


namespace UIManager
{
	/// <summary>
	/// Holds HoldLayer child views, one per alert layer, as its first children; layer N lives at
	/// Children[N-1].
	/// </summary>
	public class SysAlertsView : ZView
	{
		ZAlertManager.ZAlertRequestSystemAlertContainerDelegate alertRequestContainer = null;
		ZAlertManager.ZAlertLayerChangeDelegate alertLayerChange = null;
		ZView dim;

		/// <summary>
		/// Both loops index Children from layerCount-1 down, relying on the layer views being the
		/// first children and in layer order.
		/// </summary>
		private int layerCount = ValrolioStyles.HoldLayer;

		/// <summary>
		/// Constructor, see also <see cref="ZView" />'s empty constructor.
		/// </summary>
		public SysAlertsView() : base() {}

		#region ZView API Overrides
		
		/// <summary>
		/// Listen for requests for alert containers to manage.
		/// </summary>
		public override void Apparate()
		{
			base.Apparate();
			// Create dim layer
			dim = new ZView();
			// The dim view is created but not attached; HandleZAlertLayerChange moves it into
			// whichever layer has the top visible alert.
			dim.Bounds = this.Bounds;
			dim.Resource = new ZColor((uint)ZColors.Black);
			dim.Transparency = 0;

			// Create layers, starting with bottom layer.
			for (int i=1; i <= layerCount; i++)
			{
				ZView container = new ZView();
				container.Bounds = ZView.RootView.Bounds;
				container.Name = ZString.Format("Sys Alerts Layer {0}", i);
				container.AttachTo(this);
			}

			alertRequestContainer = new ZAlertManager.ZAlertRequestSystemAlertContainerDelegate(HandleZAlertRequestSystemAlertContainer);
			ZAlertManager.Instance.OnZAlertRequestSystemAlertContainer += alertRequestContainer;

			alertLayerChange = new ZAlertManager.ZAlertLayerChangeDelegate(HandleZAlertLayerChange);
			ZAlertManager.Instance.OnZAlertLayerChange += alertLayerChange;
		}

		/// <summary>
		/// Stop listening for requests for alert containers to manage.
		/// </summary>
		public override void Disapparate()
		{
			base.Disapparate();
			ZAlertManager.Instance.OnZAlertRequestSystemAlertContainer -= alertRequestContainer;
			alertRequestContainer = null;

			ZAlertManager.Instance.OnZAlertLayerChange -= alertLayerChange;
			alertLayerChange = null;
		}
	
		#endregion
		
		/// <summary>
		/// Handles requests by the alert system for the container to display the alert in.
		/// </summary>
		/// <param name="args">The arguments describing how to show and resolve the alert.</param>
		/// <returns>The view that the message alert box should be attached to.</returns>
		private ZView HandleZAlertRequestSystemAlertContainer(ZAlertArgs args)
		{
			// Layers are 1-based; a Layer of 0 or above layerCount throws an index error.
			return (ZView)(Children[args.Layer-1]);
		}

		/// <summary>
		/// Only system alerts move the dim view; with no animation given, a linear 300 ms one is
		/// used.
		/// </summary>
		private void HandleZAlertLayerChange(bool show, ZContext appContext, ZView appLayerContainer, ZAlertArgs args, ZAnimation anim)
		{
			if (args.System)
			{
				ZAnimation animation = anim;
				if (animation == null)
				{
					animation = new ZAnimation(ZAnimation.Now, 300, ZMotion.LINEAR);
				}

				for (int i=this.layerCount-1 ; i>=0 ; --i)
				{
					ZView layer = (ZView)Children[i];
					if (layer.Children.Count > 0)
					{
						// Check ourselves and our transparency
						// counting down to go front to back.
						for ( int c = layer.Children.Count -1 ; c >= 0; --c )
						{
							ZView survey = (ZView)layer.Children[c];
							if (survey.Visible && survey != dim)
							{
								// The dim view is reattached only when the top layer changes, so
								// repeated changes within one layer do not restart the fade.
								if (dim.Parent != layer)
								{
								    if (dim.Parent != null)
								    {
								        dim.Detach(animation);
								    }
								    dim.AttachTo(layer);
								    // Sent behind the alerts in its layer so it shades everything
								    // below but not the alert.
								    dim.MoveToBack();
								    dim.Transparency = 0;
								    // Fades from fully clear up to 170, partial darkness.
								    dim.SetTransparency(170, animation);
								}
								return;
							}
						}
					}
				}
				// Reached only when no layer holds a visible alert, so the backdrop fades out and
				// is removed.
				dim.SetTransparency(0, animation);
				if (dim.Parent != null)
				{
					dim.Detach(animation);
				}
			}
		}

		#region ZPart Implementation Overrides
		
		/// <summary>
		/// Passes UI events to the topmost visible alert, if there is one.
		/// </summary>
		/// <param name="evt">The UI event to handle.</param>
		/// <returns>If we return true, handled will be set to true.</returns>
		public override bool HandleUIEvent(ZUIEvent evt)
		{
			// Only the first visible non-dim child from the top layer down gets the event, and
			// true is returned whatever that child returns.
			for (int i=this.layerCount-1 ; i>=0 ; --i)
			{
				ZView layer = (ZView)Children[i];
				if (layer.Children.Count > 0)
				{
					// Check ourselves and our transparency
					// counting down to go front to back.
					for ( int c = layer.Children.Count -1 ; c >= 0; --c )
					{
						ZView survey = (ZView)layer.Children[c];
						if (survey.Visible && survey != dim)
						{
							survey.HandleUIEvent(evt);
							return true;
						}
					}
				}
			}
			return false;
		} // function HandleUIEvent

		#endregion
	} // class SysAlertsView
} // namespace UIManager
