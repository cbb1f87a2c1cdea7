/*
 * Turns two kinds of user-alert events into system message alerts, each with a single OK option,
 * and shows them one at a time. HandleEvent queues each new alert and shows it at once only if the
 * queue was empty. The response handler removes the answered alert and shows the next one, so
 * alerts appear in arrival order.
 */
using System;
using ZAP.Core;
using ZAP.Utils;

using Products.Gizmos;
using Valrolio.Gizmos;

namespace UIManager
{
    public class UserAlertListener : IZEventHandler, IDisposable
    {
        bool stopped = true; // must start stopped
        /// <summary>
        /// Pending alert args in arrival order. Element 0 is the alert currently shown.
        /// </summary>
        System.Collections.ArrayList alerts = new System.Collections.ArrayList();

        public UserAlertListener()
        {
            Start();
        }

        public ZString Name
        {
            get
            {
                return null;
            }
        }

        ~UserAlertListener()
        {
            Dispose();
        }

        public void Start()
        {
            if (stopped)
            {
                stopped = false;

                ZContext.Context.RegisterEventHandler(this, typeof(ZUserAlert));
                ZEventDistributor.Instance.RequestEvent(typeof(ZUserAlert));

                // Both event types are registered and requested together, and Stop releases both
                // together, so the listener is never subscribed to just one of them.
                ZContext.Context.RegisterEventHandler(this, typeof(UserAlertEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(UserAlertEvent));
            }
        }

        public void Stop()
        {
            if (!stopped)
            {
                stopped = true;

                ZContext.Context.UnregisterEventHandler(this, typeof(ZUserAlert));
                ZEventDistributor.Instance.UnrequestEvent(typeof(ZUserAlert));

                ZContext.Context.UnregisterEventHandler(this, typeof(UserAlertEvent));
                ZEventDistributor.Instance.UnrequestEvent(typeof(UserAlertEvent));
            }
        }

        public virtual bool HandleEvent(ZEvent evt)
        {
            if (evt is ZUserAlert || evt is UserAlertEvent)
            {
                MessageAlertArgs args = new MessageAlertArgs();

                if (evt is ZUserAlert)
                {
                    ZUserAlert zalert = (ZUserAlert)evt;
                    args.Title = zalert.Title;
                    args.Message = zalert.Text;
                    // A ZUserAlert's OK option is built with the alert itself. A UserAlertEvent
                    // gets a plain AlertOption instead.
                    args.AddOption(new UserAlertOption(ValrolioGizmoStrings.OK, zalert));
                }
                else
                {
                    UserAlertEvent alert = (UserAlertEvent)evt;

                    args.Title = alert.Title;
                    args.Message = alert.Message;
                    args.AddOption(new AlertOption(ValrolioGizmoStrings.OK));
                }

                args.OnResponse += new ZAlertArgs.ResponseDelegate(HandleUserAlertResponse);
                args.System = true;

                alerts.Add(args);

                // A count of 1 means nothing else was waiting, so this alert is shown now.
                // Otherwise it waits until the earlier alerts have been answered.
                if (alerts.Count == 1)
                {
                    ZAlertManager.Instance.ShowAlert(args);
                }
                return true;
            }

            return false;
        }

        private void HandleUserAlertResponse(ZAlertArgs args, ZAlertResult result)
        {
            // Every alert sends its response here. Removing the answered alert and then showing
            // alerts[0] advances the queue to the next alert.
            alerts.Remove(args);

            if (alerts.Count > 0)
            {
                ZAlertManager.Instance.ShowAlert((ZAlertArgs)alerts[0]);
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
