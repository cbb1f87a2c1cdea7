/*
 * Holds one set of text rendering settings: font, color, size, alignment, ellipsis alignment, line
 * gap, and an effect with its sizes and color. Fields are private and are written only on a
 * freshly made copy, so an existing style never changes. Each Set method copies the style through
 * the copy constructor, changes one or two fields and returns the copy. The parameterless
 * constructor copies a static default, which must first be given to SetDefault; until then it
 * throws ZException.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    public class TextStyle
    {
        /// <summary>
        /// Template for the parameterless constructor; null until SetDefault is called.
        /// </summary>
        private static TextStyle defaultStyle = null;

        public TextStyle()
        {
            if (defaultStyle == null)
            {
                throw new ZException("You can't use the default TextStyle constructor until the default style is set");
            }
            font = defaultStyle.font;
            color = defaultStyle.color;
            size = defaultStyle.size;
            align = defaultStyle.align;
            ellipsis = defaultStyle.ellipsis;
            lineGap = defaultStyle.lineGap;
            effect = defaultStyle.effect;
            outlineSize = defaultStyle.outlineSize;
            shadowSize = defaultStyle.shadowSize;
            effectColor = defaultStyle.effectColor;
        }

        /// <summary>
        /// Field-by-field copy used by every Set method; the font ZString reference is shared
        /// between the two styles.
        /// </summary>
        public TextStyle(TextStyle copy)
        {
            font = copy.font;
            color = copy.color;
            size = copy.size;
            align = copy.align;
            ellipsis = copy.ellipsis;
            lineGap = copy.lineGap;
            effect = copy.effect;
            outlineSize = copy.outlineSize;
            shadowSize = copy.shadowSize;
            effectColor = copy.effectColor;
        }

        /// <summary>
        /// Size first, for short styles: the font defaults to ZStrings.Default.
        /// </summary>
        public TextStyle(int size, uint color, ZString font = null, ZAlign align = ZAlign.None)
            : this(font ?? ZStrings.Default, color, size, align)
        {
        }

        /// <summary>
        /// Full constructor. The size-first constructor forwards here with ellipsis None, lineGap
        /// 0, effect Plain, outlineSize 0, a default shadowSize and effectColor 0.
        /// </summary>
        public TextStyle(ZString font, uint color, int size, ZAlign align, ZAlign ellipsis = ZAlign.None, int lineGap = 0,
                         Effect effect = Effect.Plain, int outlineSize = 0, ZPoint shadowSize = default(ZPoint), uint effectColor = 0)
        {
            this.font = font;
            this.color = color;
            this.size = size;
            this.align = align;
            this.ellipsis = ellipsis;
            this.lineGap = lineGap;
            this.effect = effect;
            this.outlineSize = outlineSize;
            this.shadowSize = shadowSize;
            this.effectColor = effectColor;
        }

        /// <summary>
        /// Numeric values are explicit and differ from declaration order: Outline is 1 and Shadow
        /// is 2.
        /// </summary>
        public enum Effect
        {
            Plain = 0,
            Shadow = 2,
            Outline = 1,
        }

        public ZString FontName
        {
            get { return font; }
        }

        public uint Color
        {
            get { return color; }
        }

        public int Size
        {
            get { return size; }
        }

        public Effect TextEffect
        {
            get { return effect; }
        }

        public ZAlign Align
        {
            get { return align; }
        }

        public ZAlign Ellipsis
        {
            get { return ellipsis; }
        }

        public int LineGap
        {
            get { return lineGap; }
        }

        public int OutlineSize
        {
            get { return outlineSize; }
        }

        public ZPoint ShadowSize
        {
            get { return shadowSize; }
        }

        public uint EffectColor
        {
            get { return effectColor; }
        }

        /// <summary>
        /// Stores the reference as given; passing null makes the parameterless constructor throw
        /// again. Set calls on the stored style return copies, so they never alter the default.
        /// </summary>
        public static void SetDefault(TextStyle style)
        {
            defaultStyle = style;
        }

        public TextStyle SetFontName(ZString font)
        {
            TextStyle copy = new TextStyle(this);
            copy.font = font;
            return copy;
        }

        public TextStyle SetColor(uint color)
        {
            TextStyle copy = new TextStyle(this);
            copy.color = color;
            return copy;
        }

        public TextStyle SetSize(int size)
        {
            TextStyle copy = new TextStyle(this);
            copy.size = size;
            return copy;
        }

        /// <summary>
        /// effectColor is shared by shadow and outline. For example,
        /// SetOutlineColor(c).SetShadowSize(p) yields a Shadow style whose effectColor is c,
        /// because the last setter called decides the effect.
        /// </summary>
        public TextStyle SetShadowColor(uint color)
        {
            TextStyle copy = new TextStyle(this);
            copy.effectColor = color;
            copy.effect = Effect.Shadow;
            return copy;
        }

        public TextStyle SetShadowSize(ZPoint size)
        {
            TextStyle copy = new TextStyle(this);
            copy.shadowSize = size;
            copy.effect = Effect.Shadow;
            return copy;
        }

        public TextStyle SetOutlineColor(uint color)
        {
            TextStyle copy = new TextStyle(this);
            copy.effectColor = color;
            copy.effect = Effect.Outline;
            return copy;
        }

        public TextStyle SetOutlineSize(int size)
        {
            TextStyle copy = new TextStyle(this);
            copy.outlineSize = size;
            copy.effect = Effect.Outline;
            return copy;
        }

        /// <summary>
        /// Changes only the effect. Sizes and effectColor set earlier are kept, so switching back
        /// restores them.
        /// </summary>
        public TextStyle SetEffect(Effect effect)
        {
            TextStyle copy = new TextStyle(this);
            copy.effect = effect;
            return copy;
        }

        public TextStyle SetLineGap(int lineGap)
        {
            TextStyle copy = new TextStyle(this);
            copy.lineGap = lineGap;
            return copy;
        }

        public TextStyle SetAlign(ZAlign align)
        {
            TextStyle copy = new TextStyle(this);
            copy.align = align;
            return copy;
        }

        public TextStyle SetEllipsis(ZAlign ellipsis)
        {
            TextStyle copy = new TextStyle(this);
            copy.ellipsis = ellipsis;
            return copy;
        }

        private ZString font;
        private uint color;
        private int size;
        private Effect effect;
        private ZAlign align;
        private ZAlign ellipsis;
        private int lineGap;

        /// <summary>
        /// outlineSize is set by the outline setters and shadowSize by the shadow setters, and each
        /// setter also switches effect; both color setters write effectColor.
        /// </summary>
        private int outlineSize;
        private ZPoint shadowSize;
        private uint effectColor;
    }
}
