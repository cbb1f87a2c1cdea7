using ZAP.AssetManager;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// This wraps the styling of a gizmo that displays the scroll amount and permits navigation (or not). Therefore
	/// we have two images for the car/background with all the other normal scroll bar parameters.
	/// </summary>
	public class ValrolioScrollbarGizmo : ScrollbarGizmo
	{
		public ValrolioScrollbarGizmo() : base()
		{
			Bounds     = ValrolioStyles.ScrollBounds;
			
			Background = ValrolioStyles.ScrollBackground;
			Car        = ValrolioStyles.ScrollCar;
		}

		/// <summary>
		/// The only override we need from base is because of the updated car bounds sizing algorithm; the rest
		/// can rely on the base class to do The Right Thing(TM).
		/// </summary>
		/// <param name="anim">Animation the caller wants us to use.</param>
        public override void Layout(ZAnimation anim)
        {
            if (Apparated) 
            {
                // Paint background
                if (backgroundChanged)
                {
                    if (backgroundView == null) 
                    {
                        backgroundView = new ZView();
                        backgroundView.AttachTo(this);
                    }
					
                    backgroundView.Resource = backgroundImage;
                    // The background is a 4-pixel strip against the right edge, as tall as the
                    // gizmo.
                    backgroundView.Bounds   = new ZRectangle(Width - 4, 0, 4, Height);

                    backgroundChanged = false;
                }
                
                // Paint car
                if (carChanged) 
                {
                    if (carView == null) 
                    {
                        carView = new ZView();
                        carView.AttachTo(this);
                    }
					
                    carView.Resource = carResource;
                    
                    // A car with no width defaults to 7 pixels and one with no height to 20
                    // pixels, centred vertically.
                    if (carView.Width == 0)
                    {
                        carView.Bounds = new ZRectangle(Width - carView.Width, carView.Top, 7, 20);
                    }
                    
                    if (carView.Height == 0) 
                    {
                        carView.Bounds = new ZRectangle(carView.Left, (Height - 20) / 2, carView.Width, 20);
                    }
                    
                    carChanged = false;
                }
                
                // Move car
                int pos    = 0;
                int size   = 0;
                
				
                if (orientation == OrientationFlavor.Horizontal) 
                {
					int usableWidth = Width - 2 * margin;
                    
                    // max == min would divide by zero, and at or below min the car stays at
                    // position 0.
                    if (max != min)
                    {
                            // Integer math. Example: a usable width of 100, a range of 0 to 50 and
                            // a position of 25 give pos 50.
                            if (position > min)
                            {
                                pos  = usableWidth * (position - min) / (max - min);
                            }
                            size = usableWidth * this.size / (max - min);

							// Fix an off-by-one error which sometimes causes us to not show the scroll bar at all
							if((size <= 0) && (this.size > 0))
							{
								size = 1;
							}
                    }
                    
                    if (carView != null) 
                    {
                        int left;
                        
                        if (anchor == AnchorFlavor.Start)
                        {
                            left = pos + margin;
                        }
                        else 
                        {
                            // With the right anchor the position is measured back from the far
                            // edge.
                            left = Width - (pos + margin) - size;
                        }
                        
						carView.SetBounds(new ZRectangle(left, (Height - carView.Height) / 2, size, carView.Height), anim);
                    }
                }
                else if (orientation == OrientationFlavor.Vertical) 
                {
                    // The 20-pixel car height is taken off the usable height so the car stays
                    // inside the track at max.
                    int usableHeight = Height - 2 * margin - 20;
                    int top;
                    
                    if (max > min && position > min)
                    {
                        pos = usableHeight * (position - min) / (max - min);
                    }
                    
                    // The vertical car is always 20 pixels high, whatever the content size is.
                    size = 20;
                    
                    if (carView != null)
                    {
                        if (anchor == AnchorFlavor.Start)
                        {
                            top = pos + margin;
                        }
                        else 
                        {
                            top = Height - (pos + margin);
                        }

                        // The vertical car always moves with its own 200 ms ease-out; the anim
                        // argument is only used horizontally.
                        carView.SetBounds(new ZRectangle(Width - carView.Width, top, carView.Width, size), new ZAnimation(200, ZMotion.EASE_OUT));
                    }
                }
            }
            
        }

        /// <summary>
        /// No special behaviors to support, but something in the actively developed code still calls this.
        /// </summary>
        /// <param name="anim">Animation to use.</param>
        public override void Detach(ZAnimation anim)
        {
			base.Detach(anim);
        }
	}
}
