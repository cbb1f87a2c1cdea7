/*
 * Wraps a native light level sensor whose MaxLightLevel and LightLevel properties read named
 * integer fields on every access. Change notifications reach subscribers through a per-thread
 * LightLevelProxy, which registers with ZContext.Context for ZLightLevelChangeEvent and passes
 * each event's sensor and level to its delegate list. The first subscription on a thread requests
 * that event type from ZEventDistributor, and removing the last one releases it.
 */
using System;
using System.Threading;

using ZAP.Core;

namespace ZAP.Device
{
    public class ZLightLevelSensor : ZObject
    {
        private static readonly ZString lightLevelField = "lightLevel";
        private static readonly ZString maxLightLevelField = "maxLightLevel";

        public ZLightLevelSensor(IntPtr obj) : base(obj)
        {
        }

        /// <summary>
        /// Delegate prototype for OnLightLevelChange event.
        /// Notification is sent whenever the light level changes.
        /// </summary>
        /// <param name="sensor">Instance of ZLightLevelSensor that produced the notification.</param>
        /// <param name="lightLevel">The new light level.</param>
        public delegate void LightLevelChangeDelegate(ZLightLevelSensor sensor, int lightLevel);

        /// <summary>
        /// Proxy class used by unmanaged code to communicate back into managed code.
        /// </summary>
        internal sealed class LightLevelProxy : IZEventHandler
        {
            internal ZString name;
            internal LightLevelChangeDelegate lightLevelChangeDelegates;

            internal LightLevelProxy()
            {
                name = ZString.Concat((ZString)"ZLightLevel.Proxy.", ZContext.Context.Name);
                ZContext.Context.RegisterEventHandler(this, typeof(ZLightLevelChangeEvent));
                Thread.SetData(proxySlot, this);
            }


            /// <summary>
            /// Allocated once for the class; each thread holds its own proxy here. The value is
            /// null until MyLightProxy first builds one, and the constructor fills it after
            /// registering.
            /// </summary>
            private static LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();
            internal static LightLevelProxy MyLightProxy
            {
                get
                {
                    LightLevelProxy proxy = Thread.GetData(proxySlot) as LightLevelProxy;
                    if (proxy == null)
                    {
                        proxy = new LightLevelProxy();
                    }
                    return proxy;
                }
            }

            public ZString Name
            {
                get
                {
                    return name;
                }
            }

            /// <summary>
            /// Ignores other event types, does nothing when this thread has no subscribers, and
            /// always returns false.
            /// </summary>
            public bool HandleEvent(ZEvent evt)
            {
                ZLightLevelChangeEvent llce = evt as ZLightLevelChangeEvent;
                if (llce != null && lightLevelChangeDelegates != null)
                {
                    lightLevelChangeDelegates(llce.Sensor, llce.LightLevel);
                }
                return false;
            }
        }

        /// <summary>
        /// Removal must happen on the thread that subscribed, because both accessors use the
        /// calling thread's proxy.
        /// </summary>
        public static event LightLevelChangeDelegate OnLightLevelChange
        {
            add
            {
                LightLevelProxy proxy = LightLevelProxy.MyLightProxy;
                if (proxy.lightLevelChangeDelegates == null)
                {
                    ZEventDistributor.Instance.RequestEvent(typeof(ZLightLevelChangeEvent));
                }
                proxy.lightLevelChangeDelegates += value;
            }
            remove
            {
                LightLevelProxy proxy = LightLevelProxy.MyLightProxy;
                proxy.lightLevelChangeDelegates -= value;
                if (proxy.lightLevelChangeDelegates == null)
                {
                    ZEventDistributor.Instance.UnrequestEvent(typeof(ZLightLevelChangeEvent));
                }
            }
        }

        public int MaxLightLevel
        {
            get
            {
                return GetIntField(maxLightLevelField);
            }
        }

        public int LightLevel
        {
            get
            {
                return GetIntField(lightLevelField);
            }
        }
    }
}
