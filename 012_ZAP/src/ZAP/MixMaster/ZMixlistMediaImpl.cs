/*
 * Wraps a native singleton that looks up mixlists by name. The singleton is created when its
 * Component is initialized and disposed on shutdown. Component declares the media manager and
 * media library components as dependencies, and its Init and Shutdown forward to the static
 * methods that set and clear Instance. GetMixlist turns the native handle it gets back into a
 * ZMixlistMediaObject.
 */
using ZAP.Core;
using ZAP.MediaLibrary;
using ZAP.MediaUtils;

namespace ZAP.MixMaster
{

public sealed class ZMixlistMediaImpl : ZAP.Core.ZObject
{
	[System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
	private static extern System.IntPtr NZMixlistMediaImpl_Instance();
	[System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
	private static extern System.IntPtr NZMixlistMediaImpl_GetMixlist(
		System.IntPtr impl,
		System.IntPtr name,
		int create);
	
	public static ZMixlistMediaImpl Instance;
    
	public ZMixlistMediaImpl(System.IntPtr obj) : base(obj) { }

	static void Init()
	{
		Instance = new ZMixlistMediaImpl(NZMixlistMediaImpl_Instance());
	}
	
	static void Shutdown()
	{
		// If Init never ran, Instance is null and this call throws a NullReferenceException.
		Instance.Dispose();
		Instance = null;
	}


	public ZMixlistMediaObject GetMixlist(ZString name, bool create)
	{
		return (ZMixlistMediaObject)ZObject.Inflate(
			NZMixlistMediaImpl_GetMixlist(_obj, name._obj, create ? 1 : 0));
	}

	public class Component : ZComponent
	{
		private static readonly System.Type[] dependencies =
			new System.Type[] {
				typeof(ZMediaManager.Component),
				typeof(ZMediaLibrary.Component)
				};
		
		public Component() {}

		public override System.Type[] Dependencies { get { return dependencies; } }

		public override void Init()
		{
			ZMixlistMediaImpl.Init();
		}
		public override void Shutdown()
		{
			ZMixlistMediaImpl.Shutdown();
		}
	}
}
}
