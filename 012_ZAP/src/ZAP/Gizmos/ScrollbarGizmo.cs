using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    /// <summary>
    /// Draws a background plus a "car" whose offset and length show position and size within [min,
    /// max].
    /// </summary>
    public class ScrollbarGizmo : Gizmo, IScrollable
    { 
        /// Anchor flavor determines which end the scroll bar originates from. 
        /// End is anchored on the bottom or right. Start is anchored on the top or
        /// left.
        public enum AnchorFlavor 
        {
            End = 1,
            Start = 0
        }
        
        /// Scroll bar direction.
        public enum OrientationFlavor
        {
            Horizontal = 0,
            Vertical = 1
        }

        protected int min;
        protected int max;
        protected int position;
        protected int size;
        /// Scroll bar direction.
        protected OrientationFlavor orientation;
        /// Determines at what end the scroll car is anchored to. The
        /// scroll car will have a constant distance from the anchor point
        /// while the rest of the scroll car will resize.
        protected AnchorFlavor anchor;
        /// ZView displaying the backgroundImage
        protected ZView backgroundView;
        /// Image for the background of the scroll bar.
        protected ZImage backgroundImage;
        /// Flag that *backgroundView* needs to be updated before
        /// an apparation.
        protected bool backgroundChanged;
        /// ZView used to display the *carResource*.
        protected ZView carView;
        /// Image for the main scroll bar widget.
        protected ZResource carResource;
        /// Flag that *carView* needs to be updated before the next
        /// apparation.
        protected bool carChanged;
        /// Distance of the scroll bar from the corners of the CollectionGizmo
        protected int margin;
		
        public ScrollbarGizmo()
        {
            SetDefaults();
        }

        /// Image for the background of the scroll bar.
        public ZImage Background
        {
            // Setting an image only marks it changed; the view is created or updated on the next
            // Layout after apparation.
            set { backgroundImage = value; backgroundChanged = true; Layout ( ); }
        }

        public ZResource Car
        {
            set { carResource = value; carChanged = true; Layout ( ); }
        }

        /// Name for the background image of the scroll bar.
        public ZString BackgroundName
        {
            set { Background = (ZImage)ZView.RootView.GetResource(value); }
        }

        public ZString CarName
        {
            set { Car = ZView.RootView.GetResource(value); }
        }

        public int Position
        {
            set { SetPosition(value, ZAnimation.NONE); }

            get { return position; }
        }

        public int Size
        {
            set { SetSize(value, ZAnimation.NONE); }

            get { return size; }
        }

        public int Min
        {
            set
            {
                if (min != value)
                {
                    min = value;
                    Layout ( );
                }
            }
            get { return min; }
        }

        public int Max
        {
            set
            {
                if (max != value)
                {
                    max = value;
                    Layout ( );
                }
            }
            get { return max; }
        }

        public int Margin
        {
            set { margin = value; Layout ( ); }
            get { return margin; }
        }

        public OrientationFlavor Orientation
        {
            set { orientation = value; Layout ( ); }
            get { return orientation; }
        }

        public AnchorFlavor Anchor
        {
            set { anchor = value; Layout ( ); }
            get { return anchor; }
        }

        private void SetDefaults()
        {
            min = 0;
            max = 1;
            position = 0;
            size = 1;
            orientation = OrientationFlavor.Vertical;
            anchor = AnchorFlavor.Start;
            margin = 0;
        }

        public void SetPosition ( int value, ZAnimation anim )
        {
            // Both position and size are clamped to [min, max]; a change triggers Layout only when
            // the clamped value differs.
            if ( value > max )
            {
                value = max;
            }
            if ( value < min )
            {
                value = min;
            }

            if ( position != value )
            {
                position = value;
                Layout ( anim );
            }
        }

        public void SetSize ( int value, ZAnimation anim )
        {
            if ( value > max )
            {
                value = max;
            }
            if ( value < min )
            {
                value = min;
            }

            if ( size != value )
            {
                size = value;
                Layout ( anim );
            }
        }

        // View Methods

        /// The scroll bar can now safely create and layout its
        /// display views.
        public override void Apparate ( )
        {
            Layout ( );
        }

        /// Resizes and positions the background and scroll car according
        /// to the current values Position and Size.
        public override void Layout ( )
        {
            Layout ( ZAnimation.NONE );
        }

        /// Parameterized version of Layout.
        public virtual void Layout( ZAnimation anim )
        {
            if (Apparated)
            {
                if (backgroundChanged)
                {
                    // Create the backgroundView
                    if (backgroundView == null)
                    {
                        backgroundView = new ZView();
                        backgroundView.AttachTo(this);
                    }
                    // Update the image and size for the backgroundView
                    backgroundView.Resource = backgroundImage;
                    backgroundView.Bounds = new ZRectangle(0, 0, Width, Height);
                    backgroundChanged = false;
                }
                
                if (carChanged == true)
                {
                    if (carView == null)
                    {
                        carView = new ZView();
                        carView.AttachTo(this);
                    }
                    carView.Resource = carResource;
                    // Set the car width/height to 1/3 the scroll bar width
                    // if they are not set already
                    if (carView.Width == 0)
                    {
                        // A missing car width defaults to a third of the bar width, centred. The
                        // height default is also computed from Width.
                        int w = Width * 1 / 3;
                        carView.Bounds = new ZRectangle((Width - w) / 2, carView.Top, w, carView.Height);
                    }
                    if (carView.Height == 0)
                    {
                        int h = Width * 1 / 3;
                        carView.Bounds = new ZRectangle(carView.Left, (Height - h) / 2, carView.Width, h);
                    }
                    carChanged = false;
                }

                int topMargin, thickness;
                topMargin = 0;
                thickness = 0;     // thickness of the position car
                
                // Figure out where to put the position car
                if (orientation == OrientationFlavor.Horizontal)
                {
                    int w = Width - 2 * margin;

                    // When max equals min the car gets zero thickness, so a horizontal bar with an
                    // empty range shows no car.
                    if (max != min && position >= min)
                    {
                        // Horizontal maps over max-min units, e.g. w 90, min 0, max 3, position 1,
                        // size 1 gives offset 30 and thickness 30.
                        topMargin = w * (position - min) / (max - min);
                        thickness = w * size / (max - min);
                        if (thickness <= 0 && size > 0)
                        {
                            thickness = 1;
                        }
                    }
                    // Set the positioning car's position & size
                    if (carView != null)
                    {
                        int x;
                        if (anchor == AnchorFlavor.Start)
                        {
                            x = topMargin + margin;
                        }
                        else
                        {
                            // With End anchoring, the car's far edge is measured from the right.
                            x = Width - (topMargin + margin) - thickness;
                        }
                        carView.SetBounds(new ZRectangle(x, (Height - carView.Height) / 2, thickness, carView.Height), anim);
                    }
                }
                else if (orientation == OrientationFlavor.Vertical)
                { 
                    int h = Height - 2 * margin;
                    if (max >= min && position >= min)
                    {
                        // Vertical counts max-min+1 slots, e.g. h 100, min 0, max 3, position 1,
                        // size 2 gives offset 25 and thickness 100-100*2/4 = 50.
                        topMargin = h * (position - min) / (max - min + 1);
                        thickness = h - h * (max - min + 1 - size) / (max - min + 1);
                        // A nonzero size always shows at least one pixel of car.
                        if (thickness <= 0 && size > 0)
                        {
                            thickness = 1;
                        }
                    }
                    // Set the positioning car's position & size
                    if (carView != null)
                    {
                        int y;
                        if (anchor == AnchorFlavor.Start)
                        {
                            y = topMargin + margin;
                        }
                        else
                        {
                            y = Height - (topMargin + margin);
                        }
                        carView.SetBounds(new ZRectangle((Width - carView.Width) / 2, y, carView.Width, thickness), anim);
                    }
                }
            }
        }

        void IScrollable.SetTransparency(byte value, ZAnimation a)
        {
            SetTransparency(value, a);
        }
    }
}
