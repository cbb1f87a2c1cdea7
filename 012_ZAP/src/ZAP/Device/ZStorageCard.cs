/*
 * Wraps a native storage card, exposing its path, ID, presence and write protection, and passing
 * formatting to native code. Code subscribes to card changes through a static event that is backed
 * by one proxy per thread. The first handler added on a thread asks the event distributor for
 * ZStorageCardChangeEvent, and removing the last handler gives that request back. The proxy is
 * registered with the current ZContext and passes each matching event on to the handlers. The
 * event classes read their native fields in the constructor and dispose the native event before
 * returning.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using ZAP.Core;

namespace ZAP.Device
{
    public class ZStorageCard : ZObject
    {
        #region cwrapper

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern ZResultCode NZ_CardFormat(IntPtr card, bool bSync);

        #endregion

        public ZStorageCard(IntPtr obj)
            : base(obj) { }
        #region fields
        private static readonly ZString pathField = "path";
        private static readonly ZString cardIDField = "cardID";
        private static readonly ZString cardPresentField = "cardPresent";
        private static readonly ZString writeProtectedFieldField = "writeProtected";
        #endregion
        public ZString Path
        {
            get { return GetStringField(pathField); }
        }
        public ZString CardID
        {
            get { return GetStringField(cardIDField); }
        }
        public bool CardPresent
        {
            // Any nonzero value counts as present, so 1 and 2 both read as true.
            get { return GetIntField(cardPresentField) != 0; }
        }
        public bool WriteProtected
        {
            get { return GetIntField(writeProtectedFieldField) != 0; }
        }

        #region events

        public delegate void StorageCardChangeDelegate(ZStorageCard card, bool cardPresent, ZString cardID);
        /// <summary>
        /// One instance lives per thread, held in a thread data slot, so handlers added on a thread
        /// are kept only in that thread's proxy.
        /// </summary>
        private sealed class StorageCardProxy : IZEventHandler
        {
            ZString name;
            private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();
            private StorageCardProxy()
            {
                // The name includes the current context's name, so proxies made under different
                // contexts register under different names.
                name = ZString.Format("ZStorageCard.StorageCardProxy.{0}", ZContext.Context.Name);
                ZContext.Context.RegisterEventHandler(this, typeof(ZStorageCardChangeEvent));
                // Storing the proxy in the slot here lets MyProxy find it on later calls from this
                // thread and not build a second one.
                Thread.SetData(proxySlot, this);
            }

            public static StorageCardProxy MyProxy
            {
                get
                {
                    // GetData returns null for a thread that has not yet stored a proxy, and the
                    // proxy is created at that point.
                    StorageCardProxy proxy = Thread.GetData(proxySlot) as StorageCardProxy;
                    if (proxy == null)
                        proxy = new StorageCardProxy();
                    return proxy;
                }
            }
            public StorageCardChangeDelegate storageCardChangeDelegates;

            #region IZEventHandler Members

            public ZString Name
            {
                get { return name; }
            }

            /// <summary>
            /// Events of any other type are ignored. The method always returns false, both after
            /// calling the handlers and when there are none.
            /// </summary>
            public bool HandleEvent(ZEvent evt)
            {
                ZStorageCardChangeEvent storageCardEvent = evt as ZStorageCardChangeEvent;
                if (storageCardEvent != null  && storageCardChangeDelegates != null)
                {
                    storageCardChangeDelegates(storageCardEvent.Card, storageCardEvent.CardPresent, storageCardEvent.CardID);
                }
                return false;
            }

            #endregion
        }

        public static event StorageCardChangeDelegate OnStorageCardChange
        {
            add
            {
                StorageCardProxy proxy = StorageCardProxy.MyProxy;
                // The event is requested only when the list is empty before the add, so on a
                // thread only the first handler asks for it.
                if (proxy.storageCardChangeDelegates == null)
                    ZEventDistributor.Instance.RequestEvent(typeof(ZStorageCardChangeEvent));
                proxy.storageCardChangeDelegates += value;
            }
            remove
            {
                StorageCardProxy proxy = StorageCardProxy.MyProxy;
                proxy.storageCardChangeDelegates -= value;
                // Once removal leaves the list null, that is, the last handler is gone, the
                // request for the event is given back.
                if (proxy.storageCardChangeDelegates == null)
                    ZEventDistributor.Instance.UnrequestEvent(typeof(ZStorageCardChangeEvent));
            }
        }

        /// <summary>
        /// Turns the native action string into four flags. At most one can be true, and an action
        /// that matches none of the four leaves all four false.
        /// </summary>
        protected sealed class KernelCardDetectEvent : ZEvent
        {
            static readonly ZString CardField = "card";
            static readonly ZString ActionField = "action";
            static readonly ZString InsertValue = "insert";
            static readonly ZString MountValue = "mount";
            static readonly ZString FailValue = "failed";
            static readonly ZString RemoveValue = "remove";
            public readonly ZString CardPath;
            public readonly bool Inserted;
            public readonly bool Mounted;
            public readonly bool Failed;
            public readonly bool Removed;

            public KernelCardDetectEvent(IntPtr obj)
                : base(obj)
            {
                CardPath = GetStringField(CardField);
                ZString Action = GetStringField(ActionField);
                Inserted = Action.Equals(InsertValue);
                Mounted = Action.Equals(MountValue);
                Failed = Action.Equals(FailValue);
                Removed = Action.Equals(RemoveValue);
                // Dispose is called after the fields are read, so any new field has to be read
                // above this line.
                Dispose();
            }
        }
        #endregion events

        #region Instance Methods

        /// <summary>
        /// Returns the native result code as it is and does not throw on failure. The bSync flag is
        /// passed straight through.
        /// </summary>
        public ZResultCode Format(bool bSync)
        {
            return NZ_CardFormat(_obj, bSync);
        }

        #endregion
    }

    public sealed class ZStorageCardChangeEvent : ZEvent
    {
        static readonly ZString cardField = "card";
        static readonly ZString cardPresentField = "cardPresent";
        static readonly ZString cardIDField = "cardID";
        public enum CardPresentState
        {
            Unknown,
            Inserted,
            Mounted,
            Failed,
            Removed
        };

        public readonly ZStorageCard Card;
        public readonly bool CardPresent;
        public readonly ZString CardID;
        public readonly CardPresentState State;
        public ZStorageCardChangeEvent(IntPtr obj)
            : base(obj)
        {
            // This is a plain cast: it throws InvalidCastException if the field holds another kind
            // of object, and a null passes through.
            Card = (ZStorageCard)GetZObjectField(cardField);
            CardPresent = GetIntField(cardPresentField) != 0;
            CardID = GetStringField(cardIDField);
            // This constructor always leaves State at Unknown, since it reads only the presence
            // flag and sets no other state.
            State = CardPresentState.Unknown;
            Dispose();
        }
    }

    public sealed class ZStorageCardFormatEvent : ZEvent
    {
        static readonly ZString CardField = "card";
        static readonly ZString PercentField = "percent";
        static readonly ZString ResultField = "Result";
        public readonly ZStorageCard card;
        public readonly int Percent;
        public readonly ZResultCode Result;
        public ZStorageCardFormatEvent(IntPtr obj)
            : base(obj)
        {
            card = (ZStorageCard)GetZObjectField(CardField);
            Percent = GetIntField(PercentField);
            // The int field is cast straight to ZResultCode, so a value with no named member is
            // kept as a plain number.
            Result = (ZResultCode)GetIntField(ResultField);
            Dispose();
        }
    }
}
