/*
 * Draws a data item's label as text and keeps it current through the item's update event.
 * Assigning Model moves the subscription from the old item to the new one and redraws at once.
 * Assigning null only unsubscribes, and Dispose does the same.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos {
  public class DataItemGizmo : Gizmo {
    protected IZDataItem model;
    IZDataItemDelegate updateDelegate;

    public DataItemGizmo() {
      updateDelegate = new IZDataItemDelegate(UpdateHandler);
    }

    public virtual IZDataItem Model {
      get { return model; }
      set {
        if (model != value) {
          if (value != null) {
            if (model != null) model.OnUpdate -= updateDelegate;
            model = value;
            model.OnUpdate += updateDelegate;
            HandleModelUpdate();
          } else if (model != null) {
            model.OnUpdate -= updateDelegate;
            model = null;
          }
        }    
      }
    }

    public override void Dispose() {
      base.Dispose();
      if (model != null) Model = null;
    }

    static readonly ZString sDefault = "default";
    public virtual void HandleModelUpdate() {
      ZText text = new ZText(model.Label, sDefault, 12, ZColors.Black);
      text.SetEllipsis(ZAlign.Right);
      SetResource(text, ZAlign.Left | ZAlign.Center);
    }
    
    public virtual void HandleSelect() {
      // Selection is forwarded only when the model is a concrete ZDataItem; any other IZDataItem
      // is ignored.
      ZDataItem item = model as ZDataItem;
      if (item != null) item.HandleSelect();
    }

    void UpdateHandler(IZDataItem item) {
      HandleModelUpdate();
    }
  }
}
