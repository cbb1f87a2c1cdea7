/*
 * Keeps per-layer containers for app alert views and a shared dim backdrop that sits beneath the
 * topmost visible alert. Apparate builds one child container per layer and subscribes to alert
 * layer changes; Disapparate unsubscribes. Each change attaches or detaches an app's container
 * view in its layer, records it in that layer's table, then repositions the dim.
 */
using System.Collections;

using ZAP.Core;
using ZAP.Graphics;
using ZAP.Utils;

namespace UIManager {
public class AppAlertsView : ZView {

    ZAlertManager.ZAlertLayerChangeDelegate alertLayerChange;
    ZView dim;
    /// <summary>
    /// Number of layer containers; alert layers are numbered 1 to this value, stored at index layer
    /// minus one.
    /// </summary>
    int layerCount = Valrolio.Gizmos.ValrolioStyles.HoldLayer;

    /// <summary>
    /// Maps layer index to a Hashtable from app context to that app's container view in the layer.
    /// </summary>
    Hashtable AppAlertContainers = new Hashtable();

    public AppAlertsView () {
    }

    public override void Apparate () {
        base.Apparate();
        dim = new ZView();
        dim.Bounds = Bounds;
        dim.Resource = new ZColor((uint)ZColors.Black);
        dim.Transparency = 0;

        // Containers are attached in layer order, so Children[layer - 1] resolves to that layer's
        // container later on.
        for (int i = 1; i <= layerCount; i++) {
            ZView appAlertsLayer = new ZView();
            appAlertsLayer.Bounds = ZView.RootView.Bounds;
            appAlertsLayer.Name = ZString.Format("App Alerts Layer {0}", i);
            appAlertsLayer.AttachTo(this);
            AppAlertContainers[i - 1] = new Hashtable();
        }

        alertLayerChange = new ZAlertManager.ZAlertLayerChangeDelegate(HandleZAlertLayerChange);
        ZAlertManager.Instance.OnZAlertLayerChange += alertLayerChange;
    }

    public override void Disapparate () {
        base.Disapparate ();
        ZAlertManager.Instance.OnZAlertLayerChange -= alertLayerChange;
        alertLayerChange = null;
    }

    void HandleZAlertLayerChange (bool show, ZContext appContext, ZView appLayerContainer, ZAlertArgs args, ZAnimation anim) {
        // System alerts are ignored here and never reach these layers.
        if (args.System) return;

        Hashtable appAlertsLayer = (Hashtable)AppAlertContainers[args.Layer - 1];

        if (show) {
            // Hashtable.Add throws if this context already has a container recorded in this layer.
            appAlertsLayer.Add(appContext, appLayerContainer);
            appLayerContainer.Name = ZString.Format("{0} Layer {1}", appContext.Name, args.Layer);
            appLayerContainer.AttachTo((ZView)Children[args.Layer - 1]);
            appLayerContainer.SetVisible(true);
        } else {
            appAlertsLayer.Remove(appContext);
            appLayerContainer.Detach(anim);
            appLayerContainer.SetVisible(false, anim);
        }

        // Runs after both show and hide so the dim follows whichever alert is now topmost.
        UpdateDim(args, anim);
    }

    void UpdateDim (ZAlertArgs args, ZAnimation anim) {
        ZAnimation dimAnim = anim;

        // With no animation given, the dim fades over 300 with ease-out.
        if (dimAnim == null) {
            dimAnim = new ZAnimation(ZAnimation.Now, 300, ZMotion.EASE_OUT);
        }

        // search through top layers first to see if any alerts are showing
        for (int layer = layerCount - 1; layer >= 0; layer--) {
            ZView layerContainer = (ZView)Children[layer];
            if (layerContainer.Children.Count > 0) {
                // iterate through the childViews backwards (since we're going through them in reverse order)
                // and find the first visible one
                for (int j = layerContainer.Children.Count - 1; j >= 0; j--) {
                    ZView visChild = (ZView)layerContainer.Children[j];
                    if (visChild.Visible && visChild != dim) {

                        // If the dim already sits in this layer it is left alone, so no new fade
                        // starts.
                        if (dim.Parent != layerContainer) {
                            if (dim.Parent != null) {
                                dim.Detach(dimAnim);
                            }
                            dim.AttachTo(layerContainer);
                            // Moving it to the back puts the dim under this layer's alerts but
                            // over lower layers; with layers 1 to 3 and an alert only in layer 2,
                            // it goes to Children[1].
                            dim.MoveToBack();
                            dim.Transparency = 0;
                            dim.SetTransparency(170, dimAnim);
                        }

                        return;
                    }
                }
            }
        }

        // No visible alert in any layer, so the dim fades out and is removed.
        dim.SetTransparency(0, dimAnim);
        if (dim.Parent != null) {
            dim.Detach(dimAnim);
        }
    }

    public void SetAppLayersVisible (ZContext appContext, bool visible) {
        for (int layer = 1; layer <= layerCount; layer++) {
            Hashtable appAlertsLayer = (Hashtable)AppAlertContainers[layer - 1];
            // Only changes Visible on containers already recorded; the tables and the dim are not
            // touched.
            ZView context = (ZView)appAlertsLayer[appContext];
            if (context != null) {
                context.Visible = visible;
            }
        }
    }

}
}
