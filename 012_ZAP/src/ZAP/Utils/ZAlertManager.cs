/*
 * Shows and dismisses alerts. Each alert is described by a ZAlertArgs and drawn by an IAlert
 * presentation, which is created by reflection from a type named in the args or registered for the
 * args type. Each thread keeps an AlertProxy for its context. Application alerts live in that
 * proxy's per-layer tables. System alerts are sent as events to the root context's proxy, which
 * builds them, records the asking context and later posts the response back there. When a layer
 * gains its first alert or loses its last, an AlertLayerEvent is distributed, and it ends in
 * OnZAlertLayerChange so the application can show or hide the layer's container.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Utils
{
    public class ZAlertManager
    {
        #region Public API

        public static ZAlertManager Instance { get { return instance; } }

        /// <summary>
        /// A presentation is built through its public parameterless constructor and given the args
        /// as Model. It is asked to HandleModelUpdate when the same args object is shown again
        /// while still present. The manager attaches, shows and hides its View.
        /// </summary>
        public interface IAlert
        {
            ZAlertArgs Model { get; set; }
            ZView View { get; }
            void HandleModelUpdate();
        }

        /// <summary>
        /// Init creates the manager and the root proxy, which uses ZAPManager's root context and
        /// the root screen.
        /// </summary>
        public class Component : ZComponent
        {
            public Component() {}

            private static readonly Type[] dependencies = {
                typeof(ZAPManager.Component),
                typeof(ZEventDistributor.Component),
                typeof(ZScreen.Component),
            };
            public override Type[] Dependencies { get { return dependencies; } }

            public override void Init() { ZAlertManager.Init(); }
            public override void Shutdown() { ZAlertManager.Shutdown(); }
        }

        /// <summary>
        /// Raised for both app and system layers. appLayerContainer is the container for that
        /// context and layer when the alert is an app alert, and null when it is a system alert.
        /// show is true when a layer gains its first alert and false when it loses its last.
        /// </summary>
        public delegate void ZAlertLayerChangeDelegate(bool show,ZContext appContext, ZView appLayerContainer, ZAlertArgs args, ZAnimation anim);
        public event ZAlertLayerChangeDelegate OnZAlertLayerChange;
        /// <summary>
        /// Asked for the parent view of each new system alert. If no handler is set, or the handler
        /// returns null, the alert view is built but never attached.
        /// </summary>
        public delegate ZView ZAlertRequestSystemAlertContainerDelegate(ZAlertArgs args);
        public event ZAlertRequestSystemAlertContainerDelegate OnZAlertRequestSystemAlertContainer;

        /// <summary>
        /// System alerts go to the root context as an event, because only the root proxy holds the
        /// system tables. Other alerts are shown directly in the caller's proxy.
        /// </summary>
        public void ShowAlert(ZAlertArgs args)
        {
            if (args.System)
                ZEventDistributor.Instance.DistributeEvent(
                    new AlertShowEvent(ZContext.Context, args));
            else
                ShowAppAlert(args);
        }

        public void DismissAlert(ZAlertArgs args, ZAlertResult result)
        {
            if (args.System)
                ZEventDistributor.Instance.DistributeEvent(
                    new AlertDismissEvent(ZContext.Context, args, result));
            else
                DismissAppAlert(args, result);
        }

        /// <summary>
        /// Data is stored on args before dispatch, so the response handler can read it from
        /// args.Data; it is stored even when no matching alert is found.
        /// </summary>
        public void DismissAlert(ZAlertArgs args, ZAlertResult result, object data)
        {
            args.Data = data;
            if (args.System)
                ZEventDistributor.Instance.DistributeEvent(
                    new AlertDismissEvent(ZContext.Context, args, result));
            else
                DismissAppAlert(args, result);
        }

        /// <summary>
        /// The root handles the null-args event by dismissing only the non-modal system alerts
        /// raised from this context.
        /// </summary>
        public void DismissAllNonModalAlerts(ZAlertResult result)
        {
            // Tell everyone to get rid of their non-modal alerts.
            ZEventDistributor.Instance.DistributeEvent(
                new AlertDismissEvent(ZContext.Context, null, result));
            // But not us, we can dismiss them ourselves.
            DismissAllNonModalAppLayers(result);
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException when argsType already has a presentation, so
        /// unregister the type first to replace it.
        /// </summary>
        public void RegisterPresentation(Type argsType, Type presentation)
        {
            lock (presentations.SyncRoot)
                presentations.Add(argsType, presentation);
        }

        /// <summary>
        /// The transitions table is guarded by the same presentations lock, so lookups see both
        /// entries together.
        /// </summary>
        public void RegisterPresentation(Type argsType, Type presentation, ZTransition transition)
        {
            lock (presentations.SyncRoot)
            {
                presentations.Add(argsType, presentation);
                transitions.Add(argsType, transition);
            }
        }

        /// <summary>
        /// Removing a type that was never registered has no effect, because Hashtable.Remove
        /// ignores missing keys.
        /// </summary>
        public void UnregisterPresentation(Type argsType)
        {
            lock (presentations.SyncRoot)
            {
                presentations.Remove(argsType);
                transitions.Remove(argsType);
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// The internal implementation of the alert manager. It delegates to the
        /// appropriate context as necessary and keeps track of all the created
        /// alert containers.
        /// </summary>
        private class AlertProxy : IZEventHandler
        {
            /// <summary>
            /// Holds one Hashtable per layer index, each mapping a ZAlertArgs object to its IAlert.
            /// The list is grown on demand so that the index equals Layer.
            /// </summary>
            public readonly ArrayList AppLayers;

            /// <summary>
            /// The system counterpart of AppLayers.
            /// </summary>
            public readonly ArrayList SysLayers;

            /// <summary>
            /// Maps each shown system args object to the context that asked for it. The response is
            /// posted back to that context, and bulk dismissal matches alerts by it.
            /// </summary>
            public readonly Hashtable SysAlertContexts;

            /// <summary>
            /// Maps an app context to an ArrayList of container views indexed by layer, padded with
            /// nulls as it grows.
            /// </summary>
            public readonly Hashtable AppAlertContainers;

            public readonly ZView SysAlertContainer;

            /// <summary>
            /// Set by the root-context constructor and returned by MyProxy when the current context
            /// is the root, so the proxy built in Init is reused.
            /// </summary>
            private static AlertProxy rootProxy;

            /// <summary>
            /// Every proxy registers for AlertEvent in its own context; this is how
            /// AlertResponseEvents posted there reach HandleEvent. The system tables and the hidden
            /// full-screen SysAlertContainer are created only for the root context; on other
            /// proxies they stay null.
            /// </summary>
            internal AlertProxy(ZContext context)
            {
                AppLayers = new ArrayList();

                context.RegisterEventHandler(this, typeof(AlertEvent));

                if (context == ZAPManager.Instance.RootContext)
                {
                    rootProxy = this;

                    SysLayers = new ArrayList();
                    SysAlertContexts = new Hashtable();
                    AppAlertContainers = new Hashtable();

                    SysAlertContainer = new ZView();
                    ZView rootView = ((ZScreen)context.Root[0]).RootView;
                    SysAlertContainer.Bounds = rootView.Bounds;
                    SysAlertContainer.Visible = false;
                    SysAlertContainer.AttachTo(rootView);

                    ZEventDistributor.Instance.RequestEvent(typeof(AlertEvent), context);
                }
            }

            private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();

            /// <summary>
            /// The first read on a thread picks the proxy: the one Init built if the thread's
            /// current context is the root, otherwise a new proxy for that context. The result is
            /// cached in the slot and returned on every later read on that thread, whatever the
            /// current context is then.
            /// </summary>
            public static AlertProxy MyProxy
            {
                get
                {
                    AlertProxy proxy = (AlertProxy)Thread.GetData(proxySlot);
                    if (proxy == null)
                    {
                        if (ZContext.Context == ZAPManager.Instance.RootContext)
                        {
                            proxy = rootProxy;
                        }
                        else
                        {
                            proxy = new AlertProxy(ZContext.Context);
                        }

                        Thread.SetData(proxySlot, proxy);
                    }
                    return proxy;
                }
            }

            public ZString Name
            {
                get { return null; }
            }

            /// <summary>
            /// Dispatches on the event's subtype and returns true for each alert event it handles.
            /// A dismiss with null Args means dismiss all non-modal system alerts from the sender's
            /// context. A layer event goes to the system path or the app path according to
            /// Args.System.
            /// </summary>
            public bool HandleEvent(ZEvent evt)
            {
                AlertResponseEvent e1 = evt as AlertResponseEvent;
                if (e1 != null)
                {
                    // This runs the response callback in the context that showed the system alert,
                    // because the root posts this event to that context.
                    e1.Args.CallResponse(e1.Result);
                    return true;
                }

                AlertShowEvent e2 = evt as AlertShowEvent;
                if (e2 != null)
                {
                    instance.ShowSystemAlert(e2.FromContext, e2.Args);
                    return true;
                }

                AlertDismissEvent e3 = evt as AlertDismissEvent;
                if (e3 != null)
                {
                    if (e3.Args == null)
                        instance.DismissAllNonModalSystemAlerts(e3.FromContext, e3.Result);
                    else
                        instance.DismissSystemAlert(e3.FromContext, e3.Args, e3.Result);
                    return true;
                }

                AlertLayerEvent e4 = evt as AlertLayerEvent;
                if (e4 != null)
                {
                    if (e4.Args.System)
                        instance.ShowHideSysAlerts(e4.Show, e4.FromContext, e4.Args, e4.Animation);
                    else
                        instance.ShowHideAppAlertContainer(e4.Show, e4.FromContext, e4.Args, e4.Animation);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// A common base, so proxies register for a single type that covers all alert traffic.
        /// </summary>
        private class AlertEvent : ZEvent { }

        /// <summary>
        /// Sent when a layer gains its first alert (Show is true) or loses its last (Show is
        /// false). FromContext is the sending context.
        /// </summary>
        private class AlertLayerEvent : AlertEvent
        {
            public readonly bool Show;
            public readonly ZContext FromContext;
            public readonly ZAlertArgs Args;
            public readonly ZAnimation Animation;

            public AlertLayerEvent(bool show, ZContext fromContext, ZAlertArgs args,
                ZAnimation animation)
            {
                Show = show;
                FromContext = fromContext;
                Args = args;
                Animation = animation;
            }
        }

        private class AlertShowEvent : AlertEvent
        {
            public readonly ZContext FromContext;
            public readonly ZAlertArgs Args;

            public AlertShowEvent(ZContext fromContext, ZAlertArgs args)
            {
                FromContext = fromContext;
                Args = args;
            }
        }

        private class AlertDismissEvent : AlertEvent
        {
            public readonly ZContext FromContext;
            public readonly ZAlertArgs Args;
            public readonly ZAlertResult Result;

            public AlertDismissEvent(ZContext fromContext, ZAlertArgs args,
                ZAlertResult result)
            {
                FromContext = fromContext;
                Args = args;
                Result = result;
            }
        }

        /// <summary>
        /// Posted by the root to the context that showed a system alert, carrying the result to
        /// that alert's response callback.
        /// </summary>
        private class AlertResponseEvent : AlertEvent
        {
            public readonly ZAlertArgs Args;
            public readonly ZAlertResult Result;

            public AlertResponseEvent(ZAlertArgs args, ZAlertResult result)
            {
                Args = args;
                Result = result;
            }
        }

        /// <summary>
        /// Both tables are keyed by args Type and guarded by presentations.SyncRoot.
        /// </summary>
        private readonly Hashtable presentations = new Hashtable();
        private readonly Hashtable transitions = new Hashtable();

        private ZAlertManager() {}

        /// <summary>
        /// The root proxy's constructor registers it and sets rootProxy, so it is not stored here.
        /// </summary>
        private static void Init()
        {
            instance = new ZAlertManager();
            new AlertProxy(ZAPManager.Instance.RootContext);
        }

        private static void Shutdown()
        {
            instance = null;
        }

        private static ZAlertManager instance;

        /// <summary>
        /// Works in the caller's own proxy. Showing the same args object again updates the existing
        /// alert instead of adding a second one.
        /// </summary>
        private void ShowAppAlert(ZAlertArgs args)
        {
            AlertProxy proxy = AlertProxy.MyProxy;

            // Pads the list with empty tables so that index Layer exists; for example, Layer 2
            // with no tables adds three, for indexes 0, 1 and 2.
            while (args.Layer >= proxy.AppLayers.Count)
                proxy.AppLayers.Add(new Hashtable());
            Hashtable alerts = (Hashtable)proxy.AppLayers[args.Layer];

            IAlert alert = (IAlert)alerts[args];
            if (alert != null)
            {
                alert.HandleModelUpdate();
            }
            else
            {
                // The presentation needs a public parameterless constructor. If it has none, or no
                // presentation is found and FindPresentationFor returns null, this throws.
                ConstructorInfo ctorInfo =
                    FindPresentationFor(args).GetConstructor(
                        BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);

                alert = (IAlert)ctorInfo.Invoke(null);
                alert.Model = args;
                alerts.Add(args, alert);

                // The view is attached hidden, so PrioritizeAlerts decides whether this alert or a
                // higher-priority one is shown.
                alert.View.Visible = false;
                alert.View.AttachTo(ZScreen.GetLayer(args.Layer));

                PrioritizeAlerts(alerts);

                // Only the first alert in a layer asks for the layer container to be shown; later
                // alerts join a layer that is already shown.
                if (alerts.Count == 1)
                {
                    ZAnimation animation = ZAnimation.NONE;
                    // A layer animation is made only for a real transition, starting now and
                    // lasting its Duration with ease-out; otherwise the layer change has no
                    // animation.
                    if (args.Transition != null && args.Transition != ZTransition.NONE)
                        animation = new ZAnimation(ZAnimation.Now, args.Transition.Duration,
                            ZMotion.EASE_OUT);
                    ZEventDistributor.Instance.DistributeEvent(
                        new AlertLayerEvent(true, ZContext.Context, args, animation));
                }
            }
        }

        /// <summary>
        /// Args that are not shown in this proxy, or whose layer was never created, are ignored and
        /// get no response.
        /// </summary>
        private void DismissAppAlert(ZAlertArgs args, ZAlertResult result)
        {
            AlertProxy proxy = AlertProxy.MyProxy;

            if (args.Layer < proxy.AppLayers.Count)
            {
                Hashtable alerts = (Hashtable)proxy.AppLayers[args.Layer];
                
                IAlert alert = (IAlert)alerts[args];
                if (alert != null)
                {
                    // The detach animation is used for the layer-hide event, unless the args carry
                    // their own transition, which replaces it with a new ease-out animation.
                    ZAnimation animation = FindTransitionFor(args).Detach(alert.View);
                    
                    // Removed, and the layer hidden if it empties, before the response (as a system
                    // alert's response comes after its dismissal), so a handler that re-shows the
                    // same args gets a new alert.
                    alerts.Remove(args);
                    PrioritizeAlerts(alerts);

                    if (alerts.Count == 0)
                    {
                        if (args.Transition != null && args.Transition != ZTransition.NONE)
                            animation = new ZAnimation(ZAnimation.Now, args.Transition.Duration,
                                ZMotion.EASE_OUT);
                        ZEventDistributor.Instance.DistributeEvent(
                            new AlertLayerEvent(false, ZContext.Context, args, animation));
                    }

                    args.CallResponse(result);
                }
            }
        }

        /// <summary>
        /// Shows the highest-priority alert and hides the others. Ties go to whichever entry the
        /// Hashtable enumerates first, so their order is not fixed. For example, with priorities 1
        /// and 5 and the alert with 5 hidden, 5 is shown and 1 is hidden if it was visible.
        /// </summary>
        private ZAnimation PrioritizeAlerts(Hashtable alerts)
        {
            ZAnimation animation = ZAnimation.NONE;

            ZAlertArgs frontmost = null;

            foreach (DictionaryEntry entry in alerts)
            {
                ZAlertArgs candidate = (ZAlertArgs)entry.Key;
                if (frontmost == null ||
                    candidate.Priority > frontmost.Priority)
                {
                    frontmost = candidate;
                }
            }

            // Nothing changes when the frontmost alert is already visible, so repeated calls do
            // not replay transitions. An empty table returns NONE.
            if (frontmost != null && !((IAlert)alerts[frontmost]).View.Visible)
            {
                animation = FindTransitionFor(frontmost).Show(((IAlert)alerts[frontmost]).View);

                foreach (DictionaryEntry entry in alerts)
                {
                    ZAlertArgs candidate = (ZAlertArgs)entry.Key;
                    ZView view = ((IAlert)entry.Value).View;
                    if (candidate != frontmost && view.Visible)
                        FindTransitionFor(candidate).Hide(view);
                }
            }

            return animation;
        }

        /// <summary>
        /// Keys are copied first because DismissAppAlert removes entries from the same table, which
        /// would break a live Hashtable enumeration.
        /// </summary>
        private void DismissAllNonModalAppLayers(ZAlertResult result)
        {
            AlertProxy proxy = AlertProxy.MyProxy;

            foreach (Hashtable alerts in proxy.AppLayers)
            {
                ZAlertArgs[] keys = new ZAlertArgs[alerts.Count];
                alerts.Keys.CopyTo(keys, 0);

                foreach (ZAlertArgs args in keys)
                {
                    if (!args.Modal)
                        DismissAppAlert(args, result);
                }
            }
        }

        /// <summary>
        /// Runs when the root proxy handles a layer event. Finds, or creates hidden, a full-screen
        /// container for the app context and layer, with that context's screen for the layer as its
        /// Resource. It then passes the container to OnZAlertLayerChange, which does the actual
        /// showing or hiding.
        /// </summary>
        private void ShowHideAppAlertContainer(bool show, ZContext appContext, ZAlertArgs args, 
            ZAnimation anim)
        {
            AlertProxy proxy = AlertProxy.MyProxy;
            ArrayList appLayers = (ArrayList)proxy.AppAlertContainers[appContext];
            if (appLayers == null)
            {
                appLayers = new ArrayList();
                proxy.AppAlertContainers.Add(appContext, appLayers);
            }

            ZView appContainer;
            if (args.Layer < appLayers.Count)
                appContainer = (ZView)appLayers[args.Layer];
            else
                appContainer = null;
            if (appContainer == null)
            {
                appContainer = new ZView();
                appContainer.Visible = false;
                appContainer.Bounds = ZView.RootView.Bounds;
                appContainer.Resource = (ZScreen)appContext.Root[args.Layer];
                
                // Pads with nulls so that index Layer can be assigned.
                while (args.Layer >= appLayers.Count)
                    appLayers.Add(null);
                
                appLayers[args.Layer] = appContainer;
            }

            if (OnZAlertLayerChange != null) OnZAlertLayerChange(show, appContext, appContainer, args, anim);
        }

        /// <summary>
        /// Runs on the root proxy while handling an AlertShowEvent. The asking context is recorded
        /// so that the response and bulk dismissal can find it.
        /// </summary>
        private void ShowSystemAlert(ZContext fromContext, ZAlertArgs args)
        {
            AlertProxy proxy = AlertProxy.MyProxy;

            while (args.Layer >= proxy.SysLayers.Count)
                proxy.SysLayers.Add(new Hashtable());
            Hashtable alerts = (Hashtable)proxy.SysLayers[args.Layer];

            IAlert alert = (IAlert)alerts[args];
            if (alert != null)
            {
                alert.HandleModelUpdate();
            }
            else
            {
                ConstructorInfo ctorInfo =
                    FindPresentationFor(args).GetConstructor(
                        BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);

                alert = (IAlert)ctorInfo.Invoke(null);
                alert.Model = args;
                alerts.Add(args, alert);
                proxy.SysAlertContexts.Add(args, fromContext);

                // The layer-show event is distributed before the view is given a parent, and only
                // for a layer's first alert.
                if (alerts.Count == 1)
                {
                    ZAnimation animation = ZAnimation.NONE;
                    if (args.Transition != null && args.Transition != ZTransition.NONE)
                        animation = new ZAnimation(ZAnimation.Now, args.Transition.Duration, 
                            ZMotion.EASE_OUT);
                    ZEventDistributor.Instance.DistributeEvent(
                        new AlertLayerEvent(true, ZContext.Context, args, animation));
                }

                alert.View.Visible = false;

                ZView parent = null;
                if (OnZAlertRequestSystemAlertContainer != null)
                {
                    parent = OnZAlertRequestSystemAlertContainer(args);
                }
                if (parent != null)
                {
                    alert.View.AttachTo(parent);
                }
                PrioritizeAlerts(alerts);
            }
        }

        /// <summary>
        /// Works like DismissAppAlert, but the response is posted as an event to the asking context
        /// instead of being called here, and the context entry is dropped.
        /// </summary>
        private void DismissSystemAlert(ZContext fromContext, ZAlertArgs args,
            ZAlertResult result)
        {
            AlertProxy proxy = AlertProxy.MyProxy;

            if (args.Layer < proxy.SysLayers.Count)
            {
                Hashtable alerts = (Hashtable)proxy.SysLayers[args.Layer];

                IAlert alert = (IAlert)alerts[args];
                if (alert != null)
                {
                    // The detach animation is discarded here; the hide event gets only an
                    // animation built from args.Transition, or NONE.
                    FindTransitionFor(args).Detach(alert.View);
                    ((ZContext)proxy.SysAlertContexts[args]).PostEvent(
                        new AlertResponseEvent(args, result));
                    proxy.SysAlertContexts.Remove(args);

                    alerts.Remove(args);
                    PrioritizeAlerts(alerts);

                    if (alerts.Count == 0)
                    {
                        ZAnimation animation = ZAnimation.NONE;
                        if (args.Transition != null && args.Transition != ZTransition.NONE)
                            animation = new ZAnimation(ZAnimation.Now,
                                args.Transition.Duration, ZMotion.EASE_OUT);
                        ZEventDistributor.Instance.DistributeEvent(
                            new AlertLayerEvent(false, ZContext.Context, args, animation));
                    }
                }
            }
        }

        /// <summary>
        /// Only non-modal alerts whose recorded context matches fromContext are dismissed, so one
        /// context does not clear another's system alerts. Keys are copied first because entries
        /// are removed during the loop.
        /// </summary>
        private void DismissAllNonModalSystemAlerts(ZContext fromContext, ZAlertResult result)
        {
            AlertProxy proxy = AlertProxy.MyProxy;

            foreach (Hashtable alerts in proxy.SysLayers)
            {
                ZAlertArgs[] keys = new ZAlertArgs[alerts.Count];
                alerts.Keys.CopyTo(keys, 0);

                foreach (ZAlertArgs args in keys)
                {
                    if (!args.Modal && ((ZContext)proxy.SysAlertContexts[args]) == fromContext)
                        DismissSystemAlert(fromContext, args, result);
                }
            }
        }

        /// <summary>
        /// System alerts have no per-context container, so the handler gets null for it.
        /// </summary>
        private void ShowHideSysAlerts(bool show, ZContext appContext, ZAlertArgs args, ZAnimation anim)
        {
            // Delegate to the application
            if (OnZAlertLayerChange != null) OnZAlertLayerChange(show, appContext, null, args, anim);
        }

        /// <summary>
        /// An explicit args.Presentation wins. Otherwise the args type and its base types are tried
        /// up to ZAlertArgs, then ZAlertArgs itself. For args of type B, derived from A, derived
        /// from ZAlertArgs, with only A registered, B misses and A's presentation is returned.
        /// Returns null if nothing matches.
        /// </summary>
        private Type FindPresentationFor(ZAlertArgs args)
        {
            Type argsType = args.GetType();

            if (args.Presentation != null)
                return args.Presentation;

            lock (presentations.SyncRoot)
            {
                while (argsType != typeof(ZAlertArgs))
                {
                    Type presentation = (Type)presentations[argsType];
                    if (presentation != null)
                        return presentation;
                    argsType = argsType.BaseType;
                }

                return (Type)presentations[typeof(ZAlertArgs)];
            }
        }

        /// <summary>
        /// Follows the same order as FindPresentationFor, but the loop stops at ZAlertArgs' base
        /// type, so ZAlertArgs itself is tried inside the loop. With no match the result is
        /// ZTransition.NONE, never null.
        /// </summary>
        private ZTransition FindTransitionFor(ZAlertArgs args)
        {
            Type argsType = args.GetType();

            if (args.Transition != null)
                return args.Transition;

            lock (presentations.SyncRoot)
            {
                while (argsType != typeof(ZAlertArgs).BaseType)
                {
                    ZTransition transition = (ZTransition)transitions[argsType];
                    if (transition != null)
                        return transition;
                    argsType = argsType.BaseType;
                }

                return ZTransition.NONE;
            }
        }

        #endregion
    }
}
