/*
 * Shows an image resource and, once apparated, changes it by cross-fading. A temporary gizmo copy
 * keeps the old image and fades out, then detaches, while this gizmo fades in the new image over
 * the same animation. Before apparition, a new image is set directly.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos {
  // displays an ZImage in a Gizmo
  public class CrossFadeImageGizmo : Gizmo {

    ZAlign alignment;
    int duration = 250;

    public CrossFadeImageGizmo() {
    }

    public ZString AssetName {
      set {
        ZImage img = (ZImage)ZView.RootView.GetResource(value);
        Image = img;
      }
    }

    public ZImage Image {
      set {
        if (Apparated) CrossFade(value);
        else SetResource(value, Align);
      }
    }

    public int Duration {
      get { return duration; }
      set { duration = value; }
    }

    public ZAlign Align {
      get { return alignment; }
      set {
        alignment = value;
	SetResource(Resource, Align);
      }
    }

    void CrossFade(ZImage next) {
      if (next != null) next.Load();

      ZImage cur = Resource as ZImage;
      if (cur == null) { 
        SetResource(next, alignment);
        return;
      }
      // Assigning an image with the same URI as the current one does nothing, so no fade starts.
      if (next != null && next.URI == cur.URI) return;
      Gizmo fader = new Gizmo(this);
      fader.SetResource(Resource, alignment);
      fader.AttachTo(Parent);
      // Starts at 0 so the shared animation can raise it to 255 while the copy falls to 0.
      Transparency = 0;
      SetResource(next, alignment);
      ZAnimation anim = new ZAnimation(duration);
      SetTransparency(255, anim);
      fader.SetTransparency(0, anim);
      fader.Detach(anim);
    }

    public override void Apparate() {
      ZImage image = Resource as ZImage;
      if (image != null) image.Load();
    }
  }
}
