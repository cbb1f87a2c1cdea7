/*
 * Exposes the native media manager as a static singleton plus two static change events. The nested
 * Component creates Instance in Init and disposes and clears it in Shutdown, declaring the string
 * and storage components as its dependencies. Repair, verify, rebuild and delete-all forward to
 * native calls and turn failing result codes into ZException. Event handlers are stored in a
 * per-thread MediaProxy: the first handler of a kind requests that event type from the
 * distributor, and removing the last one unrequests it. The proxy's HandleEvent invokes the stored
 * chains with values decoded from the native events.
 */
using System;
using System.Runtime.InteropServices;

using ZAP.Core;
using ZAP.Storage;

namespace ZAP.MediaUtils
{
    public sealed class ZMediaManager : ZObject
    {
        /// <summary>
        /// Null until the component's Init runs, and null again after Shutdown.
        /// </summary>
        public static ZMediaManager Instance;

        #region private DllImports

        //operations
        [DllImport("__Internal", EntryPoint = "NZMediaManager_Instance")]
        static extern private IntPtr NZMediaManager_Instance();

        [DllImport("__Internal", EntryPoint = "NZMediaManager_RepairMedia")]
        static extern private ZResultCode NZMediaManager_RepairMedia(IntPtr manager);

        [DllImport("__Internal", EntryPoint = "NZMediaManager_VerifyMedia")]
        static extern private ZResultCode NZMediaManager_VerifyMedia(IntPtr manager);

        [DllImport("__Internal", EntryPoint = "NZMediaManager_RebuildMedia")]
        static extern private ZResultCode NZMediaManager_RebuildMedia(IntPtr manager);

        [DllImport("__Internal", EntryPoint = "NZMediaManager_DeleteAllMedia")]
        static extern private ZResultCode NZMediaManager_DeleteAllMedia(IntPtr manager);
        #endregion

        #region constructor
        public ZMediaManager(IntPtr obj) : base(obj) { }
        #endregion

        #region public fields
        private static readonly ZString NeedsRepairField = (ZString)"NeedsRepair";
        /// <summary>
        /// Stored natively as an int, 1 for true and 0 for false; any nonzero stored value reads as
        /// true.
        /// </summary>
        public bool NeedsRepair { get { return (GetIntField(NeedsRepairField) != 0) ? true : false; } set { SetIntField(NeedsRepairField, value ? 1 : 0); } }
        #endregion

        #region public events
        /// <summary>
        /// Handlers are kept in the calling thread's proxy; the null check before adding makes only
        /// the first handler on a thread request MediaChangeEvent.
        /// </summary>
        public static event MediaChangeDelegate OnMediaChange
        {
            add
            {
                MediaProxy _proxy = MediaProxy.MyProxy;

                if (_proxy.mediaChangeDelegates == null)
                    ZEventDistributor.Instance.RequestEvent(typeof(MediaChangeEvent));

                _proxy.mediaChangeDelegates += value;
            }

            remove
            {
                MediaProxy _proxy = MediaProxy.MyProxy;

                // Once the chain becomes null, the event type is unrequested, balancing the first
                // add.
                _proxy.mediaChangeDelegates -= value;

                if (_proxy.mediaChangeDelegates == null)
                    ZEventDistributor.Instance.UnrequestEvent(typeof(MediaChangeEvent));
            }
        }

        public static event NeedsRepairChangeDelegate OnNeedsRepairChange
        {
            add
            {
                MediaProxy _proxy = MediaProxy.MyProxy;

                // The first handler on this thread requests NeedsRepairEvent, and the remove
                // accessor unrequests it once the chain is empty.
                if (_proxy.needsRepairDelegates == null)
                    ZEventDistributor.Instance.RequestEvent(typeof(NeedsRepairEvent));

                _proxy.needsRepairDelegates += value;
            }

            remove
            {
                MediaProxy _proxy = MediaProxy.MyProxy;

                _proxy.needsRepairDelegates -= value;

                if (_proxy.needsRepairDelegates == null)
                    ZEventDistributor.Instance.UnrequestEvent(typeof(NeedsRepairEvent));
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// PreventBlockingExceptions is turned on only around the native call and reset to false
        /// before the result is checked; a non-OK result then throws.
        /// </summary>
        public void RepairMedia()
        {
            ZContext.Context.PreventBlockingExceptions = true;
            ZResultCode result = NZMediaManager_RepairMedia(_obj);
            ZContext.Context.PreventBlockingExceptions = false;
            if (result != ZResultCode.OK)
                throw new ZException(result, "ZMediaManager.RepairMedia()");
        }

        /// <summary>
        /// Three outcomes: OK gives true, ENOENT gives false, and any other code throws ZException.
        /// </summary>
        public bool VerifyMedia()
        {
            ZResultCode result = NZMediaManager_VerifyMedia(_obj);
            if (result == ZResultCode.OK)
                return true;
            if (result == ZResultCode.ENOENT)
                return false;
            throw new ZException(result, "ZMediaManager.VerifyMedia()");
        }

        public void RebuildMedia()
        {
            ZResultCode result = NZMediaManager_RebuildMedia(_obj);
            if (result != ZResultCode.OK)
                throw new ZException(result, "ZMediaManager.RebuildMedia()");
        }

        public void DeleteAllMedia()
        {
            // Uses the same PreventBlockingExceptions bracket as RepairMedia around the native
            // call.
            ZContext.Context.PreventBlockingExceptions = true;
            ZResultCode result = NZMediaManager_DeleteAllMedia(_obj);
            ZContext.Context.PreventBlockingExceptions = false;
            if (result != ZResultCode.OK)
                throw new ZException(result, "ZMediaManager.DeleteAllMedia()");
        }
        #endregion

        #region public types
        /// <summary>
        /// Values match the raw ints carried in the native change event: -1 deleted, 0 updated, 1
        /// added.
        /// </summary>
        public enum ChangeType
        {
            Updated = 0,
            Deleted = -1,
            Added = 1
        };

        public delegate void MediaChangeDelegate(ChangeType changeType, ZMediaObject mediaObject, ZString field);
        public delegate void NeedsRepairChangeDelegate(bool needsRepair);
        #endregion

        #region private fields
        private class MediaChangeEvent : ZEvent
        {
            private static readonly ZString changeTypeField = (ZString)"changeType";
            private static readonly ZString mediaObjectField = (ZString)"mediaObject";
            private static readonly ZString fieldField = (ZString)"field";

            #region public fields
            public readonly ChangeType ChangeType;
            public readonly ZMediaObject MediaObject;
            public readonly ZString Field;
            #endregion

            public MediaChangeEvent(IntPtr obj) : base(obj)
            {
                // An int outside -1..1 still casts to ChangeType without error and yields an
                // unnamed enum value.
                ChangeType = (ChangeType)GetIntField(changeTypeField);
                MediaObject = (ZMediaObject)GetZObjectField(mediaObjectField);
                Field = GetStringField(fieldField);
                // All fields are read before Dispose releases the native event.
                Dispose();
            }
        }

        private class NeedsRepairEvent : ZEvent
        {
            private static readonly ZString needsRepairField = (ZString)"needsRepair";

            #region public fields
            public readonly bool NeedsRepair;
            #endregion

            public NeedsRepairEvent(IntPtr obj) : base(obj)
            {
                // Only values above zero count as true; 0 and negative values give false.
                NeedsRepair = (GetIntField(needsRepairField) > 0) ? true : false;
                Dispose();
            }
        }
        #endregion

        #region private methods
        private static void Init()
        {
            // Wraps the handle returned by the native singleton accessor.
            Instance = new ZMediaManager(NZMediaManager_Instance());
        }

        private static void Shutdown()
        {
            // Disposes the wrapper and clears Instance, so it stays null until Init runs again.
            Instance.Dispose();
            Instance = null;
        }

        public class Component : ZComponent
        {
            /// <summary>
            /// Declares the string and storage components as prerequisites of this one.
            /// </summary>
            static private readonly Type[] dependencies = { typeof(ZString.Component), typeof(ZStorageManager.Component) };

            public Component() { }

            public override Type[] Dependencies { get { return dependencies; } }

            public override void Init()
            {
                ZMediaManager.Init();
            }

            public override void Shutdown()
            {
                ZMediaManager.Shutdown();
            }
        }

        private sealed class MediaProxy : IZEventHandler
        {
            static private readonly LocalDataStoreSlot proxySlot = System.Threading.Thread.AllocateDataSlot();
            /// <summary>
            /// One proxy per thread: GetData returns null on a new thread, and the constructor
            /// stores the new instance in the slot for later reads.
            /// </summary>
            static public MediaProxy MyProxy
            {
                get
                {
                    MediaProxy myProxy = (MediaProxy)System.Threading.Thread.GetData(proxySlot);
                    if (myProxy == null)
                        myProxy = new MediaProxy();

                    return myProxy;
                }
            }

            public ZString name;

            public MediaChangeDelegate mediaChangeDelegates = null;
            public NeedsRepairChangeDelegate needsRepairDelegates = null;

            private MediaProxy()
            {
                name = ZString.Concat((ZString)"ZMediaManager.MediaProxy.", ZContext.Context.Name);

                mediaChangeDelegates = null;

                // Registers for both event types that this proxy decodes.
                ZContext.Context.RegisterEventHandler(this, typeof(MediaChangeEvent));
                ZContext.Context.RegisterEventHandler(this, typeof(NeedsRepairEvent));

                System.Threading.Thread.SetData(proxySlot, this);
            }

            #region IZEventHandler Implement
            public ZString Name { get { return name; } }

            /// <summary>
            /// Both type checks run on every event; an event of neither type, or one with no
            /// handlers on this thread, does nothing, and the result is always false.
            /// </summary>
            public bool HandleEvent(ZEvent evt)
            {
                MediaChangeEvent mediaEvent = evt as MediaChangeEvent;
                if (mediaEvent != null && mediaChangeDelegates != null)
                {
                    mediaChangeDelegates(mediaEvent.ChangeType, mediaEvent.MediaObject, mediaEvent.Field);
                }
                NeedsRepairEvent repairEvt = evt as NeedsRepairEvent;
                if (repairEvt != null && needsRepairDelegates != null)
                {
                    needsRepairDelegates(repairEvt.NeedsRepair);
                }

                return false;
            }
            #endregion
        }
        #endregion
    }
}
