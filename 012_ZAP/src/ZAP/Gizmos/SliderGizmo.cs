/*
 * Draws a value as up to three image views: a "below" fill, an "above" remainder and a tick. Their
 * positions come from where number sits between numberMin and numberMax. Setters store their value
 * and call Layout. Layout creates views lazily once the gizmo is visible and apparated, and
 * computes the fill length x across the width minus both margins. It moves views only when x
 * differs from lastBelowWidthDisplayed. SetBounds and any tick image reset that cached length to
 * -1. Views are positioned only in the horizontal orientation. Anchor chooses whether the fill
 * grows from the left (Start) or the right (End).
 */
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    public class SliderGizmo : Gizmo
    { 
        public enum AnchorFlavor
        {
            End = 1,
            Start = 0
        }
        
        public enum OrientationFlavor
        {
            Horizontal = 0,
            Vertical = 1
        }

        private long number;
        private long numberMin;
        private long numberMax;
        /// <summary>
        /// The last fill length laid out. -1 means none, which forces the next horizontal Layout to
        /// reposition every view.
        /// </summary>
        private long lastBelowWidthDisplayed = -1;
        /// <summary>
        /// Lower bound applied to the computed fill length x.
        /// </summary>
        private int belowWidthMin;
        private OrientationFlavor orientation;
        private AnchorFlavor anchor;
        /// <summary>
        /// When set, the tick is kept inside the track. Otherwise its centre sits on the fill's
        /// edge.
        /// </summary>
        private bool tickStaysInside;

        private ZImage tickImage;
        private ZImage belowImage;
        private ZImage aboveImage;
        private ZView tickView;
        private ZView belowView;
        private ZView aboveView;
        private int margin;
		
        public SliderGizmo()
        {
            SetDefaults();
        }

        public ZImage TickImage
        {
            set
            {
                tickImage = value;
                
                // An existing tick view is resized to the new image at once, keeping its position.
                if (tickView != null)
                {
                    tickView.SetBounds(new ZRectangle(
                        tickView.Left, tickView.Top,
                        tickImage.Width, tickImage.Height));
                }
                Layout();
            }
        }

        public ZString TickName
        {
            set { TickImage = (ZImage)ZView.RootView.GetResource(value); }
        }

        public ZImage BelowImage
        {
            set
            {
                belowImage = value;
                Layout();
            }
        }

        public ZString BelowName
        {
            set { BelowImage = (ZImage) ZView.RootView.GetResource(value); }
        }

        public ZImage AboveImage
        {
            set
            {
                aboveImage = value;
                Layout();
            }
        }

        public ZString AboveName
        {
            set { AboveImage = (ZImage) ZView.RootView.GetResource(value); }
        }

        public long Number
        {
            set { SetNumber(value, ZAnimation.NONE); }
            get { return number; }
        }

        public long NumberMin
        {
            set
            {
                if (numberMin != value)
                {
                    numberMin = value;
                    Layout();
                }
            }
            get { return numberMin; }
        }

        public long NumberMax
        {
            set
            {
                if (numberMax != value)
                {
                    numberMax = value;
                    Layout();
                }
            }
            get { return numberMax; }
        }

        public int BelowWidthMin
        {
            set
            {
                if (value != belowWidthMin)
                {
                    belowWidthMin = value;
                    Layout();
                }
            }
            get { return belowWidthMin; }
        }

        public int Margin
        {
            set
            {
                if (value != margin)
                {
                    margin = value;
                    Layout();
                }
            }
            get { return margin; }
        }

        public AnchorFlavor Anchor
        {
            set
            {
                if (value != anchor)
                {
                    anchor = value;

                    // Each anchor translates a different view (End uses belowView, Start uses
                    // aboveView), so both translations return to 0 before the new layout.
                    if (belowView != null)
                        belowView.SetTranslation(0, 0);

                    if (aboveView != null)
                        aboveView.SetTranslation(0, 0);

                    Layout();
                }
            }
            get { return anchor; }
        }

        public OrientationFlavor Orientation
        {
            set
            {
                if (value != orientation)
                {
                    orientation = value;
                    Layout();
                }
            }
            get { return orientation; }
        }

        public bool TickStaysInside
        {
            set
            {
                if (value != tickStaysInside)
                {
                    tickStaysInside = value;
                    Layout();
                }
            }
            get { return tickStaysInside; }
        }

        public int BelowWidth
        {
            // Returns -1 before the first horizontal layout and after any bounds change.
            get { return (int) lastBelowWidthDisplayed; }
        }

        private void SetDefaults()
        {
            numberMin = 0;
            numberMax = 1;
            // The default range is 0 to 1 with number at 1, so a new slider shows full.
            number = 1;
            belowWidthMin = 0;
            orientation = OrientationFlavor.Horizontal;
            anchor = AnchorFlavor.Start;
            margin = 0;
        }

        /// <summary>
        /// Clamps to the current range and lays out only on a change. For example, with a range of
        /// 0 to 100, SetNumber(150) stores 100. Changing the range later does not clamp the stored
        /// number again.
        /// </summary>
        public void SetNumber ( long value, ZAnimation anim )
        {
            if ( value > numberMax )
            {
                value = numberMax;
            }
            if ( value < numberMin )
            {
                value = numberMin;
            }

            if ( number != value )
            {
                number = value;
                Layout ( anim );
            }
        }

        /// <summary>
        /// Sets both ends before a single Layout, rather than one per property. The stored number
        /// is not clamped.
        /// </summary>
        public void SetMinMax ( int newMin, int newMax )
        {
            if ( numberMin != newMin || numberMax != newMax )
            {
                numberMin = newMin;
                numberMax = newMax;
                Layout ( );
            }
        }

        // View Methods

        public override void Apparate ( )
        {
            Layout ( );
        }

        public override void SetVisible ( bool visible, ZAnimation anim )
        {
            base.SetVisible ( visible, anim );
            // Layout runs after the visibility change, because Layout does nothing while the gizmo
            // is invisible.
            Layout ( anim );
        }

        public override void SetBounds ( ZRectangle bounds, ZAnimation anim )
        {
            if ( Bounds.Width != bounds.Width ||
                 Bounds.Height != bounds.Height ||
                 Bounds.Left != bounds.Left ||
                 Bounds.Top != bounds.Top )
            {
                // Any change of position or size clears the cache, so the next Layout repositions
                // at the new size. This method does not call Layout itself.
                lastBelowWidthDisplayed = -1;

                base.SetBounds ( bounds, anim );
            }
        }

        public override void Layout ( )
        {
            Layout ( ZAnimation.NONE );
        }

        public virtual void Layout( ZAnimation anim )
        {
            // Until the gizmo is visible and apparated, setters only store their values.
            if ( !Visible || !Apparated ) return;

            if ( tickImage != null )
            {
                if ( tickView == null )
                {
                    tickView = new ZView ( );
                    tickView.AttachTo ( this );
                    // The tick view is sized to its image only when created. Later image changes
                    // resize it in the TickImage setter.
                    tickView.SetBounds ( new ZRectangle ( 0, 0, tickImage.Width, tickImage.Height ) );
                }

                tickView.Resource = tickImage;

                // With a tick image present, the cache is cleared on every Layout, so the
                // comparison below never skips repositioning.
                lastBelowWidthDisplayed = -1;
            }

            if ( belowImage != null )
            {
                if ( belowView == null )
                {
                    belowView = new ZView ( );
                    belowView.AttachTo ( this );
                }
                
                belowView.Resource = belowImage;
            }

            if ( aboveImage != null )
            {
                if ( aboveView == null )
                {
                    aboveView = new ZView ( );
                    aboveView.AttachTo ( this );
                }

                aboveView.Resource = aboveImage;
            }

            if ( orientation == OrientationFlavor.Horizontal )
            { 
                // The track length leaves out the margin at both ends.
                int w = Width - 2 * margin;

                int x = 0;
                // A zero span, or a number at or below numberMin, leaves x at 0.
                if ( numberMax != numberMin)
                {
                    if ( number > numberMin )
                    {
                        // Multiplies before dividing, in long. For example, with w 200, a range of
                        // 0 to 10 and number 3, 600/10 gives 60.
                        x = (int)(w * (number - numberMin) / (numberMax - numberMin));
                    }
                }

                if ( x < belowWidthMin ) x = belowWidthMin;

                if ( x != lastBelowWidthDisplayed )
                {
                    lastBelowWidthDisplayed = x;

                    if ( belowView != null )
                    {
                        if ( anchor == AnchorFlavor.Start )
                        {
                            // At Start the fill runs from the left edge with width x+margin. At
                            // End the same width is placed against the right edge, and the view is
                            // also translated there. For example, with Width 220, margin 10 and x
                            // 60, Start gives 0 to 70 and End places the fill at 150 with width
                            // 70.
                            belowView.SetBounds ( new ZRectangle ( 0, 0, x + margin, Height ), anim );
                        }
                        else
                        {
                            belowView.SetBounds ( new ZRectangle ( Width - ( x + margin ), 0, x + margin, Height ), anim );
                            belowView.SetTranslation ( Width - ( x + margin ), 0, anim );
                        }
                    }

                    if ( aboveView != null )
                    {
                        if ( x == 0 )
                        {
                            // With no fill, the above view covers the whole gizmo and its
                            // translation is reset.
                            aboveView.SetBounds ( new ZRectangle ( 0, 0, Width, Height ), anim );
                            aboveView.SetTranslation ( 0, 0, anim );
                        }
                        else
                        {
                            if ( anchor == AnchorFlavor.Start )
                            {
                                // At Start the remainder begins where the fill ends and is
                                // translated there. At End it sits at the origin with width
                                // Width-(x+margin).
                                aboveView.SetBounds ( new ZRectangle ( x + margin, 0, Width - ( x + margin ), Height ), anim );
                                aboveView.SetTranslation ( x + margin, 0, anim );
                            }
                            else
                            {
                                aboveView.SetBounds ( new ZRectangle ( 0, 0, Width - ( x + margin ), Height ), anim );
                            }
                        }
                    }

                    if ( tickView != null )
                    {
                        // recalc accounting for max boundaries
                        if ( tickStaysInside == true )
                        {
                            // Measured over w minus the tick's width, so the tick cannot pass the
                            // end. For example, with w 200, a tick 20 wide and number at
                            // numberMax, x is 180.
                            x = 0;
                            if ( numberMax != numberMin && number > numberMin )
                            {
                                x = (int)( ( w - tickView.Width ) * ( number - numberMin ) / ( numberMax - numberMin ) );
                            }
                        }
                        // Turns x into gizmo coordinates, measured from the left for Start and
                        // from the right for End.
                        if ( anchor == AnchorFlavor.Start )
                        {
                            x = x + margin;
                        }
                        else
                        {
                            x = Width - ( x + margin );
                        }

                        if ( tickStaysInside == false )
                        {
                            // An outside tick is centred on the point. An inside tick at End is
                            // shifted by its full width so its right edge lands on the point. For
                            // example, with Width 220, margin 10 and x 180, End gives 220-190 =
                            // 30, minus 20, so 10.
                            x -= tickView.Width / 2;
                        }
                        else if ( anchor == AnchorFlavor.End )
                        {
                            x -= tickView.Width;
                        }

                        // The tick is centred vertically.
                        tickView.SetBounds ( new ZRectangle ( x, ( Height - tickView.Height ) / 2, tickView.Width, tickView.Height ), anim );
                    }
                }
            }
        }
    }
}
