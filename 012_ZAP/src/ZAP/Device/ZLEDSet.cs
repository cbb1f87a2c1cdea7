/*
 * Wraps a native LED set. Count and MaxLevel read named integer fields, while each LED's status is
 * read or written by index through its own native call, which reports a result code.
 */
using System;
using System.Runtime.InteropServices;

using ZAP.Core;

namespace ZAP.Device
{
    /// <summary>
    /// Represents a set of free-form LED objects.
    /// </summary>
    public class ZLEDSet : ZObject
    {
        #region Constructor
        public ZLEDSet(IntPtr obj) : base(obj)
        {
        }
        #endregion Constructor

        #region P/Invoke
        [DllImport("__Internal", EntryPoint = "NZLEDSet_GetLEDStatus", CharSet=CharSet.Ansi)]
	    private static extern ZResultCode NZLEDSet_GetLEDStatus(IntPtr leds, int index, out int value);

        [DllImport("__Internal", EntryPoint = "NZLEDSet_SetLEDStatus", CharSet=CharSet.Ansi)]
        private static extern ZResultCode NZLEDSet_SetLEDStatus(IntPtr leds, int index, int value);
        #endregion P/Invoke
        #region Fields
        private static readonly ZString ledCountField = "ledCount";
        private static readonly ZString ledMaxLevelField = "ledMaxLevel";
        public int Count
        {
            get
            {
                return GetIntField(ledCountField);
            }
        }

        public int MaxLevel
        {
            get
            {
                return GetIntField(ledMaxLevelField);
            }
        }
        #endregion Fields
        #region Methods
        /// <summary>
        /// Any non-OK native result becomes a ZException carrying the code and the index, so a
        /// caller never receives the out value of a failed read.
        /// </summary>
        public int GetLEDStatus(int index)
        {
            int answer;
            ZResultCode result = NZLEDSet_GetLEDStatus(_obj, index, out answer);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "{0}.GetLEDStatus({1})", this, index);
            }
            return answer;
        }

        /// <summary>
        /// Failures raise a ZException that also carries the value. MaxLevel is not checked here,
        /// so the value is passed to native code unchanged.
        /// </summary>
        public void SetLEDStatus(int index, int value)
        {
            ZResultCode result = NZLEDSet_SetLEDStatus(_obj, index, value);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "{0}.SetLEDStatus({1}, {2})",
                        this, index, value);
            }
        }
        #endregion Methods
    }
}
