/*
 * Shows text in LargeStyle when the text, measured in that style, fits the gizmo, and in
 * SmallStyle otherwise. The choice is made in Apparate before the base apparation, and again each
 * time Text is set once the gizmo is apparated.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    public class ResizeTextGizmo : TextGizmo
    {
        /// <summary>
        /// LargeStyle is read by LargeFits whenever the text is non-empty, so it must be set before
        /// the gizmo apparates.
        /// </summary>
        public TextStyle LargeStyle;
        public TextStyle SmallStyle;

        public ResizeTextGizmo()
        {
        }
		
        public override ZString Text
        {
            set { SetText(value); }
        }

        private void SetText(ZString newText)
        {
            base.Text = newText;
			
            // Before apparation the style is left for Apparate to choose.
            if (Apparated)
            {
                SelectStyle();
            }
        }
		
        /// <summary>
        /// Chooses the style, then calls the base Apparate.
        /// </summary>
        public override void Apparate()
        {
            SelectStyle();
            base.Apparate();
        }
		
        private void SelectStyle()
        {
            if (LargeFits())
            {
                Style = LargeStyle;
            }
            else
            {
                Style = SmallStyle;
            }
        }
		
        private bool LargeFits()
        {
            // Null or empty text always counts as fitting, which selects LargeStyle.
            if (textString==null || textString==ZStrings.Empty) return true;
			
            bool fits = false;
            
            // The measuring text carries the large style's font, size, colour, line gap and
            // outline or shadow, so its bounds include those effects.
            var zt = new ZText (textString, LargeStyle.FontName, LargeStyle.Size, LargeStyle.Color);
            
            zt.SetLineGap ( LargeStyle.LineGap );
            if (LargeStyle.TextEffect == TextStyle.Effect.Outline)
            {
                zt.SetOutline ( LargeStyle.EffectColor, LargeStyle.OutlineSize ); 
            }
            else if (LargeStyle.TextEffect == TextStyle.Effect.Shadow)
            {
                zt.SetShadow ( LargeStyle.EffectColor, LargeStyle.ShadowSize.X, LargeStyle.ShadowSize.Y ); 
            }
            
            // Wrapping text is measured at this gizmo's width and must be strictly shorter than
            // Height. Other text is measured 10000 wide and must be strictly narrower than Width.
            // For example, a width of exactly 100 in a 100-wide gizmo selects SmallStyle.
            if ((LargeStyle.Align & ZAlign.Wrap) != 0)
            {
                var rect = zt.GetBounds(Width);
                fits = rect.Height<Height;
            }
            else
            {
                var rect = zt.GetBounds(10000);
                fits = rect.Width<Width;
            }
            
            return fits;
        } 
    }
}
