/*
 * Wraps a native image cache reached through P/Invoke calls, and keeps a static name-to-instance
 * table so caches can be looked up by name and all stopped at shutdown. The constructor chain
 * resolves a storage section named "state" or "temp" and converts the byte budget to kilobytes
 * before creating the native cache. Get, Load and GetSize map native result codes the same way: OK
 * yields a value, ENOENT yields null or false, and any other code throws ZException. Event
 * subscriptions go through a per-thread proxy that registers with the current context and forwards
 * ZImageCacheEvent instances to the delegates added on that thread.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using ZAP.Core;
using ZAP.Storage;

namespace ZAP.ImageCache
{
	public class ZImageCache : ZObject
	{
		#region Wrapper Object
		public readonly ZString Name;
		#endregion

		#region Class Component
		public class Component : ZComponent
		{
			/// <summary>
			/// Shared by every Component instance; the manager and storage components are listed
			/// because construction reads ZStorageManager.Instance.
			/// </summary>
			private static readonly Type[] dependencies = new Type[] {typeof(ZAPManager.Component), typeof(ZStorageManager.Component)};

			public override Type[] Dependencies
			{
				get
				{
					return dependencies;
				}
			}

			public override void		Init()
			{
				ZImageCache.Init();
			}

			public override void		Shutdown()
			{
				ZImageCache.Shutdown();
			}
		}
		#endregion

		#region Events
		public delegate void	ImageCacheDelegate(ZImageCacheEvent evt);

		internal sealed class ImageCacheProxy : IZEventHandler
		{
			private static readonly ZString	sNamePrefix = (ZString)"ZImageCache.Proxy.";
			/// <summary>
			/// One slot is shared process-wide, but each thread stores its own value in it, so
			/// every thread ends up with its own proxy.
			/// </summary>
			private static readonly LocalDataStoreSlot	proxySlot = Thread.AllocateDataSlot();

			internal ZString		name;

			internal ZImageCache.ImageCacheDelegate			imageCacheDelegates;

			internal				ImageCacheProxy()
			{
				// The name combines the prefix with the context name, so a context named Main
				// gives a proxy named ZImageCache.Proxy.Main.
				name = sNamePrefix + ZContext.Context.Name;
				ZContext.Context.RegisterEventHandler(this, typeof(ZImageCacheEvent));
				// Storing the proxy here lets later MyImageCacheProxy calls on this thread reuse
				// it instead of registering another handler.
				Thread.SetData(proxySlot, this);
			}

			internal static ImageCacheProxy	MyImageCacheProxy
			{
				get
				{
					// The proxy is created lazily the first time a thread touches the event.
					ImageCacheProxy	proxy = (ImageCacheProxy)(Thread.GetData(proxySlot));
					if (proxy == null)
						proxy = new ImageCacheProxy();
					return proxy;
				}
			}

			public ZString			Name
			{
				get
				{
					return name;
				}
			}

			public bool				HandleEvent(ZEvent evt)
			{
				ZImageCacheEvent	imgevt = evt as ZImageCacheEvent;
				if (imgevt != null && imageCacheDelegates != null)
					imageCacheDelegates(imgevt);

				// Returns false in every case, including when no delegate is attached.
				return false;
			}

		}

		/// <summary>
		/// Delegates are kept on the calling thread's proxy rather than on this instance, so all
		/// caches on one thread share the same subscriber list, and a removal only takes effect on
		/// the thread that added the delegate.
		/// </summary>
		public event ImageCacheDelegate	OnImageCacheEvent
		{
			add
			{
				ImageCacheProxy	proxy = ImageCacheProxy.MyImageCacheProxy;
				// The event is requested only when the list goes from empty to non-empty, so it is
				// requested once per thread.
				if (proxy.imageCacheDelegates == null)
					ZEventDistributor.Instance.RequestEvent(typeof(ZImageCacheEvent));
				proxy.imageCacheDelegates += value;
			}
			remove
			{
				ImageCacheProxy	proxy = ImageCacheProxy.MyImageCacheProxy;
				proxy.imageCacheDelegates -= value;
				// Unrequested once the last delegate on this thread has been removed.
				if (proxy.imageCacheDelegates == null)
					ZEventDistributor.Instance.UnrequestEvent(typeof(ZImageCacheEvent));
			}
		}
		#endregion


		#region Unmanaged Interface
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern IntPtr NZImageCache_Create(IntPtr	section, IntPtr name, int maxkb);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZImageCache_Get(IntPtr cache, out IntPtr nzobj, IntPtr uri, int width, int height, int rotation);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZImageCache_Load(IntPtr cache, out IntPtr nzobj, IntPtr uri, int width, int height, int rotation, int foreground, uint prioOrder);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZImageCache_Background(IntPtr cache, IntPtr uri);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZImageCache_GetSize(IntPtr cache, IntPtr uri, out int width, out int height, out int rotation);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZImageCache_Stop(IntPtr cache);
		#endregion


		private static readonly ZString		sState = new ZString("state");
		private static readonly ZString		sTemp = new ZString("temp");
		/// <summary>
		/// Keyed by name; a second cache created with the same name replaces the first entry.
		/// </summary>
		private static Hashtable	caches = new Hashtable();



		#region Constructor / Release
		public ZImageCache(ZString name, int bytes) : this(name, bytes, false)
		{
		}

		/// <summary>
		/// A transient value of false selects the "state" section, and true selects "temp".
		/// </summary>
		public ZImageCache(ZString name, int bytes, bool transient) : this(name, bytes, (!transient) ? (ZString)ZImageCache.sState : (ZString)ZImageCache.sTemp)
		{
		}

		private ZImageCache(ZString name, int bytes, ZString section) : this(name, bytes, ZStorageManager.Instance.GetSection(section))
		{
		}

		/// <summary>
		/// Integer division truncates, so 1,500,000 bytes becomes 1464 KB and anything under 1024
		/// bytes becomes 0.
		/// </summary>
		private ZImageCache(ZString name, int bytes, ZStorageSection section) : base(NZImageCache_Create(section._obj, name._obj, bytes / 1024))
		{
			Name = name;
			caches[name] = this;
		}
		#endregion

		#region Interface
		private static void	Init()
		{
		}

		private static void	Shutdown()
		{
			// Stops every registered cache, then empties the table so GetByName returns null
			// afterwards.
			foreach (ZImageCache c in caches.Values)
				c.Stop();
			caches.Clear();
		}

		public	static ZImageCache	GetByName(ZString name)
		{
			// Returns null when no cache has been registered under this name.
			return (ZImageCache)caches[name];
		}

		public	ZString		Get(ZString uri)
		{
			return Get(uri, 0, 0, 0);
		}

		public	ZString		Get(ZString uri, int width, int height)
		{
			return Get(uri, width, height, 0);
		}

		public  ZString		Get(ZString uri, int width, int height, int rotation)
		{
			IntPtr	res;
			// ENOENT means the entry is absent and gives null rather than an exception.
			ZResultCode	result = NZImageCache_Get(_obj, out res, uri._obj, width, height, rotation);
			if (result == ZResultCode.OK)
				return new ZString(res);
			else if (result == ZResultCode.ENOENT)
				return null;
			throw new ZException(result, "ZImageCache.Get({0}, {1}, {2}, {3}) for image cache {4}", new object[] {uri, width, height, rotation, Name});
		}

		public	ZString		Load(ZString uri)
		{
			// Defaults to a background load (foreground false) with a priority order of 100.
			return Load(uri, 0, 0, 0, false, 100);
		}

		public	ZString		Load(ZString uri, bool foreground, uint prioOrder)
		{
			return Load(uri, 0, 0, 0, foreground, prioOrder);
		}

		public	ZString		Load(ZString uri, int width, int height, int rotation, bool foreground)
		{
			return Load(uri, width, height, rotation, foreground, 100);
		}

		public	ZString		Load(ZString uri, int width, int height, int rotation, bool foreground, uint prioOrder)
		{
			IntPtr	res;
			// The native call takes the flag as an int, so true is passed as 1 and false as 0.
			ZResultCode	result = NZImageCache_Load(_obj, out res, uri._obj, width, height, rotation, foreground ? 1 : 0, prioOrder);
			if (result == ZResultCode.OK)
				return new ZString(res);
			else if (result == ZResultCode.ENOENT)
				return null;
			throw new ZException(result, "ZImageCache.Load({0}, {1}, {2}, {3}, {4}) for image cache {5}", new object[] {uri, width, height, rotation, foreground, Name});
		}

		public	void		Background(ZString uri)
		{
			// Unlike Get, any non-OK result here throws, including ENOENT.
			ZResultCode	result = NZImageCache_Background(_obj, uri._obj);
			if (result != ZResultCode.OK)
				throw new ZException(result, "ZImageCache.Background({0}) for image cache {1}", new object[] {uri, Name});
		}

		public	bool		GetSize(ZString uri, out int width, out int height, out int rotation)
		{
			ZResultCode	result = NZImageCache_GetSize(_obj, uri._obj, out width, out height, out rotation);
			if (result == ZResultCode.OK)
				return true;
			else if (result == ZResultCode.ENOENT)
			{
				// The native values are overwritten with width and height of -1 and rotation 0.
				width = -1;
				height = -1;
				rotation = 0;
				return false;
			}
			throw new ZException(result, "ZImageCache.GetSize({0}, ...) for image cache {1}", new object[] {uri, Name});
		}

		private void		Stop()
		{
			// Called only from Shutdown while it walks the table.
			ZResultCode	result = NZImageCache_Stop(_obj);
			if (result != ZResultCode.OK)
				throw new ZException(result, "ZImageCache.Stop() for image cache {0}", new object[] {Name});
		}
		#endregion

	}

}
