/*
 * Base for the browser's list pages: while a page is on screen, its HandleSelect override receives
 * the list's select events, idle events are swallowed, and RefreshOnError is turned on.
 */
using ZAP.Device;
using ZAP.Gizmos;
using ZAP.Core;

using Valrolio;
using Valrolio.Gizmos;

namespace MediaBrowser
{
    public abstract class MediaBrowserPageGizmo : ValrolioDataListPageGizmo
    {
        /// <summary>
        /// Kept in a field so that Apparate and Disapparate add and remove one handler, leaving no
        /// duplicate subscription across repeated visits.
        /// </summary>
        BaseDataListGizmo.SelectDelegate selectDelegate;
        public MediaBrowserPageGizmo()
        {
            RefreshOnError = true;
            selectDelegate = new BaseDataListGizmo.SelectDelegate(HandleSelect);
        }


        #region ZGizmo
        public override void Apparate()
        {
            List.OnSelect += selectDelegate;
            base.Apparate();
        }

        public override void Disapparate()
        {
            List.OnSelect -= selectDelegate;
            base.Disapparate();
        }


        public override bool HandleUIEvent(ZUIEvent evt)
        {
            if (evt is ZIdleEvent)
                return true;

            return base.HandleUIEvent(evt);
        }
        #endregion


        protected virtual void HandleSelect(BaseDataListGizmo list, IZDataItem item)
        {
        }
    }
}
