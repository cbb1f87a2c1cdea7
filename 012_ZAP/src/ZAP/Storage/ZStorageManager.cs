/*
 * Wraps the native storage manager as a single static Instance that is set up and cleared through
 * a ZComponent. Its properties read space totals and counts from named fields. Its methods inflate
 * native lists and lookups of sections and allocations, and start a file scan or a recomply.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZAP.Core;
using ZAP.Device;

namespace ZAP.Storage
{
    public sealed class ZStorageManager : ZObject
    {
        #region cwrapper

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern IntPtr NZStorageManager_GetStorageManager();
        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern IntPtr NZStorageManager_GetSection(IntPtr nzStorage, IntPtr nzName);
        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern IntPtr NZStorageManager_GetSections(IntPtr nzStorage);
        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern IntPtr NZStorageManager_GetAllocation(IntPtr nzStorage, IntPtr nzName);
        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern IntPtr NZStorageManager_GetAllocations(IntPtr nzStorage);
        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern ZResultCode NZStorageManager_ScanFiles(IntPtr nzStorage);
        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern ZResultCode NZStorageManager_Recomply(IntPtr nzStorage);

       #endregion

        public ZStorageManager(IntPtr obj)
            : base(obj) { }
        #region fields
        static readonly ZString baseField = new ZString("base");
        static readonly ZString totalField = new ZString("total");
        static readonly ZString freeField = new ZString("free");
        static readonly ZString usedField = new ZString("used");
        static readonly ZString emptyField = new ZString("empty");
        static readonly ZString elbowField = new ZString("elbow");
        static readonly ZString systemField = new ZString("system");
        static readonly ZString userField = new ZString("user");
        static readonly ZString reservedField = new ZString("reserved");
        static readonly ZString speculativeField = new ZString("speculative");
        static readonly ZString availableField = new ZString("available");
        static readonly ZString filecountField = new ZString("filecount");
        static readonly ZString opencountField = new ZString("opencount");
        #endregion

        /// <summary>
        /// This is null until the component's Init runs and again after Shutdown, so callers must
        /// check it or run after Init. It is a public field, so other code can also assign it.
        /// </summary>
        public static ZStorageManager Instance = null;
        public class Component : ZComponent
        {
            /// <summary>
            /// Declares that the device component must come before this one, so the device layer is
            /// available when the manager is created.
            /// </summary>
            static readonly Type[] dependencies = { typeof(ZDevice.Component) };

            public override Type[] Dependencies { get { return dependencies;}}
    
            public override void Init()
            {
                // Init and Shutdown are private on the manager and are reached only through these
                // component overrides.
                ZStorageManager.Init();
            }
            public override void Shutdown()
            {
                ZStorageManager.Shutdown();
            }
        }

        private static void Init()
        {
            // Each call wraps the pointer returned by the native getter in a new managed object
            // and replaces the previous Instance.
            Instance = new ZStorageManager(NZStorageManager_GetStorageManager());
        }

        private static void Shutdown()
        {
            Instance = null;
        }

        public ZString Base
        {
            get { return GetStringField(baseField); }
        }
        public long Total
        {
            get { return GetLongField(totalField); }
        }
        public long Free
        {
            get { return GetLongField(freeField); }
        }
        public long Used
        {
            get { return GetLongField(usedField); }
        }
        public long Elbow
        {
            get { return GetLongField(elbowField); }
        }
        public long System
        {
            get { return GetLongField(systemField); }
        }
        public long User
        {
            get { return GetLongField(userField); }
        }
        public long Empty
        {
            get { return GetLongField(emptyField); }
        }
        public long Reserved
        {
            get { return GetLongField(reservedField); }
        }
        public long Speculative
        {
            get { return GetLongField(speculativeField); }
        }
        public long Available
        {
            get { return GetLongField(availableField); }
        }
        public int FileCount
        {
            // The long field is cast to int without a check, so counts above int.MaxValue wrap
            // around. OpenCount does the same.
            get { return (int)GetLongField(filecountField); }
        }
        public int OpenCount
        {
            get { return (int)GetLongField(opencountField); }
        }
        public IList Allocations
        {
            // Each read asks native code again and inflates a new list. The cast to IList throws
            // if the result is not a list.
            get { return (IList)Inflate(NZStorageManager_GetAllocations(_obj)); }
        }
        public IList Sections
        {
            get { return (IList)Inflate(NZStorageManager_GetSections(_obj)); }
        }

        public ZStorageSection GetSection(ZString name)
        {
            // The name's native pointer is passed in, so a null name throws NullReferenceException
            // before the native call. The result is cast to ZStorageSection.
            return (ZStorageSection)Inflate(NZStorageManager_GetSection(_obj, name._obj));
        }
        public ZStorageAllocation GetAllocation(ZString name)
        {
            // This works like GetSection, but the result is cast to ZStorageAllocation. A null
            // name throws before any native call.
            return (ZStorageAllocation)Inflate(NZStorageManager_GetAllocation(_obj, name._obj));
        }

        public void ScanFiles()
        {
            // The native result code is discarded, so the caller is not told about a failure.
            // Recomply below does the same.
            NZStorageManager_ScanFiles(_obj);
        }
        public void Recomply()
        {
            NZStorageManager_Recomply(_obj);
        }

        public override string ToParamString()
        {
            const long MB = 1024*1024;
            // The division is integer division, so fractions of a megabyte are dropped. For
            // example, 3,145,728 bytes used out of 10,485,760 in total shows as 3MB/10MB.
            return string.Format("size={0}MB/{1}MB, count={2}", Used/MB, Total/MB, FileCount);
        }
    }
}
