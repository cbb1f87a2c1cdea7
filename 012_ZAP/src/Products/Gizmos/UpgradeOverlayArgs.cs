/*
 * Adds a Progress string to the please-wait overlay arguments; the constructor only passes its
 * arguments on.
 */
using System;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Utils;

namespace Products.Gizmos
{
  public class UpgradeOverlayArgs : PleaseWaitOverlayArgs
  {
	  /// <summary>
	  /// Nothing in this class reads Progress.
	  /// </summary>
	  public ZString Progress;
    public UpgradeOverlayArgs(Type presentation, ZTransition transition) : base(presentation, transition)
    {
    }
  }
}
