/*
 * Wraps a native mirror object as a graphics resource. The constructor passes the name and address
 * native handles and the port to the native create call and gives the returned pointer to the base
 * resource, keeping address and port readable. Start and Stop call the static native server
 * functions.
 */
using ZAP.Core;
using System.Runtime.InteropServices;

namespace ZAP.Mirror
{
	public class ZMirror : ZAP.Graphics.ZResource
	{
		public readonly ZString Address;
		public readonly int Port;

        [DllImport("__Internal", EntryPoint = "NZMirror_CreateMirror")]
        private static extern System.IntPtr NZMirror_CreateMirror(System.IntPtr name, System.IntPtr address, int port);

		public ZMirror(ZString name, ZString address, int port)
            : base(NZMirror_CreateMirror(name._obj, address._obj, port))
		{
			Address = address;
			Port = port;
		}
		
		[DllImport("__Internal", EntryPoint = "NZMirrorServer_Start")]
		extern static void NZMirrorServer_Start();
		
		[DllImport("__Internal", EntryPoint = "NZMirrorServer_Stop")]
		extern static void NZMirrorServer_Stop();

		public static void Start()
		{
			NZMirrorServer_Start();
		}
		
		public static void Stop()
		{
			NZMirrorServer_Stop();
		}
	}
}
