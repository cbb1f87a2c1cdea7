using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    public class ThreeStringGizmo : Gizmo
    {
        TextGizmo line1;
        TextGizmo line2;
        TextGizmo line3;

        int line1MaxHeight;

        int lineSpacing;
		
        public ThreeStringGizmo()
        {
            // Children are created here, so every property can forward to them before Apparate.
            line1 = new TextGizmo();
            line1.AttachTo(this);
            
            line2 = new TextGizmo();
            line2.AttachTo(this);

            line3 = new TextGizmo();
            line3.AttachTo(this);
        }

        // Line 1
        
        public ZString Line1Text
        {
            get
            {
                return line1.Text;
            }
            set
            {
                line1.Text = value;
            }
        }

        public ZRectangle Line1Bounds
        {
            get
            {
                return line1.Bounds;
            }
            set
            {
                line1.Bounds = value;
            }
        }

        public ZString Line1Name
        {
            get
            {
                return line1.Name;
            }
            set
            {
                line1.Name = value;
            }
        }

        public ZAlign Line1Align
        {
            get
            {
                return line1.Align;
            }
            set
            {
                line1.Align = value;
            }
        }

        public int Line1Size
        {
            get
            {
                return line1.Size;
            }
            set
            {
                line1.Size = value;
            }
        }

        public TextStyle.Effect Line1TextEffect
        {
            get
            {
                return line1.TextEffect;
            }
            set
            {
                line1.TextEffect = value;
            }
        }

        public uint Line1Color
        {
            get
            {
                return line1.Color;
            }
            set
            {
                line1.Color = value;
            }
        }

        /// <summary>
        /// Write-only: the style is applied to the child, and there is no getter to read it back.
        /// </summary>
        public TextStyle Line1Style
        {
            set
            {
                line1.Style = value;
            }
        }

        public int Line1MaxHeight
        {
            get
            {
                return line1MaxHeight;
            }
            set
            {
                line1MaxHeight = value;
            }
        }

        // Line 2

        public ZString Line2Text
        {
            get
            {
                return line2.Text;
            }
            set
            {
                line2.Text = value;
            }
        }

        public ZRectangle Line2Bounds
        {
            get
            {
                return line2.Bounds;
            }
            set
            {
                line2.Bounds = value;
            }
        }

        public ZString Line2Name
        {
            get
            {
                return line2.Name;
            }
            set
            {
                line2.Name = value;
            }
        }

        public ZAlign Line2Align
        {
            get
            {
                return line2.Align;
            }
            set
            {
                line2.Align = value;
            }
        }

        public int Line2Size
        {
            get
            {
                return line2.Size;
            }
            set
            {
                line2.Size = value;
            }
        }

        public TextStyle.Effect Line2TextEffect
        {
            get
            {
                return line2.TextEffect;
            }
            set
            {
                line2.TextEffect = value;
            }
        }

        public uint Line2Color
        {
            get
            {
                return line2.Color;
            }
            set
            {
                line2.Color = value;
            }
        }

        public TextStyle Line2Style
        {
            set
            {
                line2.Style = value;
            }
        }

        // Line 3
        
        public ZString Line3Text
        {
            get
            {
                return line3.Text;
            }
            set
            {
                line3.Text = value;
            }
        }

        public ZRectangle Line3Bounds
        {
            get
            {
                return line3.Bounds;
            }
            set
            {
                line3.Bounds = value;
            }
        }

        public ZString Line3Name
        {
            get
            {
                return line3.Name;
            }
            set
            {
                line3.Name = value;
            }
        }

        public ZAlign Line3Align
        {
            get
            {
                return line3.Align;
            }
            set
            {
                line3.Align = value;
            }
        }

        public int Line3Size
        {
            get
            {
                return line3.Size;
            }
            set
            {
                line3.Size = value;
            }
        }

        public TextStyle.Effect Line3TextEffect
        {
            get
            {
                return line3.TextEffect;
            }
            set
            {
                line3.TextEffect = value;
            }
        }

        public uint Line3Color
        {
            get
            {
                return line3.Color;
            }
            set
            {
                line3.Color = value;
            }
        }

        public TextStyle Line3Style
        {
            set
            {
                line3.Style = value;
            }
        }

        public int LineSpacing
        {
            get
            {
                return lineSpacing;
            }
            set
            {
                lineSpacing = value;
            }
        }

        /// <summary>
        /// Layout runs last so that it sees the bounds and text already set on the children.
        /// </summary>
        public override void Apparate()
        {
            line1.Apparate();
            line2.Apparate();
            line3.Apparate();
            UpdateTextLayout();
        }

        private void UpdateTextLayout()
        {
            // Returns without making any change until this gizmo reports Apparated.
            if (!Apparated)
            {
                return;
            }

            ZRectangle maxHeightSize1;
            int line1Height;

            maxHeightSize1 = line1.ZText != null
                ? line1.ZText.GetBounds(line1.Bounds.Width)
                : new ZRectangle(0, 0, line1.Bounds.Width, 0);

            if (line1MaxHeight <= 0)
            {
                line1MaxHeight = line1.Bounds.Height;
            }

            // With a cap of 40, text measuring 60 gives a height of 40, and text measuring 25
            // gives 25.
            line1Height = 0;

            // the height of the line will either be the height of the text
            // or the max height if the text is taller than that
            if (maxHeightSize1.Height > line1MaxHeight)
            {
                line1Height = line1MaxHeight;
            }
            else
            {
                line1Height = maxHeightSize1.Height;
            }

            // update line 1 rect - line 2 and line 3 may need to be updated
            line1.Bounds = 
                new ZRectangle(line1.Bounds.X, line1.Bounds.Y, line1.Bounds.Width,
                line1Height); 
						
            line2.Bounds =
                new ZRectangle(line2.Bounds.X, 
                line1.Bounds.Y+line1.Bounds.Height+lineSpacing,
                line2.Bounds.Width, line2.Bounds.Height);
						
            line3.Bounds =
                new ZRectangle(line3.Bounds.X, 
				line2.Bounds.Y+line2.Bounds.Height+lineSpacing,
                line3.Bounds.Width, line3.Bounds.Height);
        }
    }
}
