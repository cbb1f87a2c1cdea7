/*
 * Defers model updates to the context's idle event. Each update registers the idle handler at most
 * once, tracked by IdleRegistered. The base HandleIdle only clears the flag and returns false.
 * Clearing the model or disapparating unregisters the handler.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos {
  public class DataItemIdleGizmo : DataItemGizmo {
    ZContext.IdleDelegate idleDelegate;
    bool IdleRegistered = false;

    public DataItemIdleGizmo() {
      idleDelegate = new ZContext.IdleDelegate(HandleIdle);
    }

    public override IZDataItem Model {
      set {
        if (value == null) {
          UnregisterIdleDelegate();
        }
        base.Model = value;
      }
    }
  
    public override void Disapparate() {
      UnregisterIdleDelegate();
      base.Disapparate();
    }
    
    public override void HandleModelUpdate() {
      RegisterIdleDelegate();
    }

    public void RegisterIdleDelegate() {
      if (!IdleRegistered) { 
        ZContext.Context.OnIdle += idleDelegate;
        IdleRegistered = true;
      }
    }
    public void UnregisterIdleDelegate() {
      if (IdleRegistered) { 
        ZContext.Context.OnIdle -= idleDelegate;
        IdleRegistered = false;
      }
    }
    
    protected virtual bool HandleIdle() { 
      // Clearing the flag lets a later model update register the handler again.
      IdleRegistered = false;
      return false;
    }
  }
}
