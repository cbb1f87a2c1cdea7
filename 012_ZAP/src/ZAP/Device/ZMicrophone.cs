/*
 * Wraps a native microphone. Recording and URI read named fields, while StartRecording and
 * StopRecording call native code and throw ZException on any non-OK result.
 */
using System;
using System.Runtime.InteropServices;

using ZAP.Core;

namespace ZAP.Device
{
	public class ZMicrophone : ZObject
	{
        #region Constructor
        public ZMicrophone(IntPtr obj) : base(obj)
        {
        }
        #endregion Constructor
        #region P/Invoke
        [DllImport("__Internal", EntryPoint = "NZMicrophone_StartRecording", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZMicrophone_StartRecording(IntPtr nzmic, IntPtr nzuri);

        [DllImport("__Internal", EntryPoint = "NZMicrophone_StopRecording", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZMicrophone_StopRecording(IntPtr nzmic);
        #endregion P/Invoke

        #region Fields
        private static readonly ZString sURI = "uri";
        private static readonly ZString sRecording = "recording";

        /// <summary>
        /// Retreive the Microphone's URI (will be blank unless recording is in progress)
        /// </summary>
        public ZString URI
        {
            get
            {
                return GetStringField(sURI);
            }
        }

        /// <summary>
        /// Whether the microphone is currently recording
        /// </summary> 
        public bool Recording
        {
            get
            {
                // Any nonzero field value counts as recording.
                return (GetIntField(sRecording) != 0 );
            }
        }
        #endregion Fields

        #region Methods
        /// <summary>
        /// The target uri goes to native code as its native handle, so a null uri throws
        /// NullReferenceException before the native call. A failure message includes the uri.
        /// </summary>
        public void StartRecording(ZString uri)
		{
			ZResultCode res = NZMicrophone_StartRecording( _obj, uri._obj );
			if (res != ZResultCode.OK)
			{
				throw new ZException( res, "ZMicrophone.StartRecording({0})", uri);
            }
		}

		public void StopRecording()
		{
			ZResultCode res = NZMicrophone_StopRecording( _obj );
			if (res != ZResultCode.OK)
			{
				throw new ZException(res, "ZMicrophone.StopRecording()");
			}
		}
        #endregion Methods
    }
}
