/*
 * A snapshot of the level and mute state that VolumeMeter.HandleModelUpdate draws.
 */
using System;
using ZAP.Gizmos;
using ZAP.Utils;

namespace Products.Gizmos
{
  public class VolumeOverlayArgs : TimeoutAlertArgs
  {
	  public int Level;
    public bool Muted;
    public VolumeOverlayArgs(Type presentation, ZTransition transition) : base(presentation, transition)
    {
    }
  }
}
