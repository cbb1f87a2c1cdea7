/*
 * Draws a string as a ZText built from a TextStyle. Each setter changes the style or text only
 * when the value differs, then drops the cached ZText and rebuilds it. Rebuilding happens only
 * while apparated, so earlier changes are applied by Apparate. A rebuild disposes the previous
 * resource after the new one is set. Disapparate drops the cache and disposes the current
 * resource.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos { 
  public class TextGizmo : Gizmo {

    /// <summary>
    /// Cached built text; null means the next Update must build it.
    /// </summary>
    protected ZText textResource;
    protected ZString textString = ZStrings.Empty;
    protected TextStyle style = new TextStyle();
    
    public TextGizmo() { 
    }

    /// <summary>
    /// Takes the text and style but leaves the built resource null, so the copy builds its own
    /// ZText when apparated.
    /// </summary>
    public TextGizmo(TextGizmo copy) : base(copy) {
      textString = copy.textString;
      style = copy.style;
      textResource = null;
    }

    /// <summary>
    /// Builds on demand, but Update does nothing while not apparated, so this can still return
    /// null.
    /// </summary>
    public ZText ZText {
      get {
        if (textResource == null) Update();
        return textResource;
      }
    }

    public virtual ZString Text {
      get { return textString;  }
      set {
        if (value == textString) return;
        textString = value; 
        ForceTextResourceUpdate();
      }
    }

    public ZString FontName {
      get { return style.FontName; }
      set {
        if (style.FontName != value) {
          style = style.SetFontName(value);
          ForceTextResourceUpdate();
        }
      }
    }

    public uint Color {
      get { return style.Color; }
      set {
        if (style.Color != value) {
          style = style.SetColor(value);
          ForceTextResourceUpdate();
        }
      }
    }

    public int Size {
      get { return style.Size; }
      set {
        if (style.Size != value) {
          style = style.SetSize(value);
          ForceTextResourceUpdate();
        }
      }
    }

    /// <summary>
    /// Reads the same EffectColor as OutlineColor, so the two getters always return the same value.
    /// </summary>
    public uint ShadowColor {
      get { return style.EffectColor; }
      set {
        if (style.EffectColor != value) {
          style = style.SetShadowColor(value);
          ForceTextResourceUpdate();
        }
      }
    }
    
    /// <summary>
    /// Only X is read and compared; the setter writes one value to both axes, so 3 gives a 3 by 3
    /// offset.
    /// </summary>
    public int ShadowSize {
      get { return style.ShadowSize.X; }
      set {
        if (style.ShadowSize.X != value) {
          style = style.SetShadowSize(new ZPoint(value, value));
          ForceTextResourceUpdate();
        }
      }
    }

    public uint OutlineColor {
      get { return style.EffectColor; }
      set {
        if (style.EffectColor != value) {
          style = style.SetOutlineColor(value);
          ForceTextResourceUpdate();
        }
      }
    }

    public int OutlineSize {
      get { return style.OutlineSize; }
      set {
        if (style.OutlineSize != value) {
          style = style.SetOutlineSize(value);
          ForceTextResourceUpdate();
        }
      }
    }

    public TextStyle.Effect TextEffect {
      get { return style.TextEffect; }
      set {
        if (style.TextEffect != value) {
          style = style.SetEffect(value);
          ForceTextResourceUpdate();
        }
      }
    }

    public ZAlign Ellipsis {
      get { return style.Ellipsis; }
      set {
        if (style.Ellipsis != value) {
          style = style.SetEllipsis(value);
          ForceTextResourceUpdate();
        }
      }
    }
    
    public int LineGap {
      get { return style.LineGap; }
      set {
        if (style.LineGap != value) {
          style = style.SetLineGap(value);
          ForceTextResourceUpdate();
        }
      }
    }

    public ZAlign Align {
      get { return style.Align; }
      set {
        if (style.Align != value) {
          style = style.SetAlign(value);
          ForceTextResourceUpdate();
        }
      }
    }

    public virtual TextStyle Style {
      get { return style; }
      set {
        if (style != value) {
          style = value;
          ForceTextResourceUpdate();
        }
      }
    }

    public override void Apparate() {
      Update();
    }

    public override void Disapparate() {
      textResource = null;
      ZObject oldResource = Resource;
      if (oldResource != null) oldResource.Dispose();
    }

    protected virtual void Update() {
      if (!Apparated) return;

      if (textResource == null) {
        // A null text is drawn as the empty string.
        ZString text = (textString != null) ? textString : ZStrings.Empty;
        text = PrepareText(text);

        textResource = new ZText(text, style.FontName, style.Size, style.Color);
        // At most one effect is applied: a shadow uses EffectColor with the X and Y offsets, and
        // an outline uses EffectColor with OutlineSize.
        if (style.TextEffect == TextStyle.Effect.Shadow) {
          textResource.SetShadow(style.EffectColor, style.ShadowSize.X, style.ShadowSize.Y);
        } else if (style.TextEffect == TextStyle.Effect.Outline) {
          textResource.SetOutline(style.EffectColor, style.OutlineSize);
        }
        // An ellipsis of None and a line gap of 0 leave the ZText defaults unchanged.
        if (style.Ellipsis != ZAlign.None) textResource.SetEllipsis(style.Ellipsis);
        if (style.LineGap != 0) textResource.SetLineGap(style.LineGap);

        // The old resource is held until the new one is set, so it is disposed only after it has
        // been replaced.
        ZObject oldResource = Resource;

        SetResource(textResource, style.Align);
  
        if (oldResource != null) oldResource.Dispose();
      }
    }

    /// <summary>
    /// Lets subclasses change the string before it is drawn; the base returns it unchanged.
    /// </summary>
    protected virtual ZString PrepareText(ZString txt) {
      return txt;
    }

    /// <summary>
    /// Clears the cache first because Update builds only when textResource is null.
    /// </summary>
    private void ForceTextResourceUpdate() {
      textResource = null;
      Update();
    }
  }
}
