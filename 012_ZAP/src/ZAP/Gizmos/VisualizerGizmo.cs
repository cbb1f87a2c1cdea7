/*
 * Hosts a ZVisualizer built from the gizmo's Bounds and AssetName when the gizmo apparates. It
 * installs the visualizer as the gizmo's Resource and registers for ZAppletSuspensionEvent, so
 * suspension is passed on to the visualizer. Disapparate reverses these steps, clearing Resource
 * and unregistering before disposing.
 */
using System;
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    public class VisualizerGizmo : Gizmo, IZEventHandler
    {
        private ZString assetName;
        private ZVisualizer visualizer;

        public VisualizerGizmo()
        {
        }

        public ZString AssetName
        {
            get { return assetName; }
            set { assetName = value; }
        }

        public ZVisualizer Visualizer
        {
            get { return visualizer; }
        }

        public override void Apparate()
        {
            try
            {
                visualizer = new ZVisualizer(Bounds, assetName);
                Resource = visualizer;
                ZAP.Core.ZContext.Context.RegisterEventHandler(this, typeof(ZAppletSuspensionEvent));
            }
            catch (Exception e)
            {
                // A failure during creation or registration is written to the context log and not
                // rethrown, so Apparate returns normally.
                ZContext.Context.WriteLine("Visualizer not created: {0}, {1}", assetName, e);
            }
        }

        public override void Disapparate()
        {
            if (visualizer != null)
            {
                Resource = null;
                ZContext.Context.UnregisterEventHandler(this, typeof(ZAppletSuspensionEvent));
                visualizer.Dispose();
            }
        }

        public bool HandleEvent(ZEvent evt)
        {
            ZAppletSuspensionEvent suspendEvt = evt as ZAppletSuspensionEvent;
            if (suspendEvt != null)
            {
                visualizer.Suspend = suspendEvt.Suspended;
            }
            // Returns false for every event, including a suspension event it acted on.
            return false;
        }

        ZString IZEventHandler.Name
        {
            get { return Name; }
        }
    }
}
