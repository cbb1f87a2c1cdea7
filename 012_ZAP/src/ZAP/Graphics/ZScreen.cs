using System;
using System.Collections;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Graphics
{
	/// <summary>
	/// One layer of a context's display: a native screen with a root view. A context keeps its
	/// screens in ZContext.Root by layer; a view whose resource is a screen shows that layer.
	/// Each screen passes the UI events of its context to its root view.
	/// </summary>
	public class ZScreen : ZResource
	{
		//
		// native interface

		[DllImport("__Internal", EntryPoint="NZScreen_Create", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZScreen_Create(
			IntPtr context,
			int width,
			int height
			);

		[DllImport("__Internal", EntryPoint="NZScreen_GetRootView", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZScreen_GetRootView(
			IntPtr screen
			);

		private static readonly ZString handlerName = "ZScreen.ZUIEventHandler";

		private ZView rootView;

		public class Component : ZComponent
		{
			private static readonly Type[] dependencies = new Type[] { typeof(ZAPManager.Component) };

			public override Type[] Dependencies
			{
				get { return dependencies; }
			}

			/// <summary>
			/// Layer 0 of the root context, the whole 240x320 display.
			/// </summary>
			public override void Init()
			{
				new ZScreen(ZAPManager.Instance.RootContext, 240, 320);
			}

			public override void Shutdown()
			{
			}
		}

		/// <summary>
		/// Layer 0 of the context.
		/// </summary>
		public ZScreen(ZContext context, int width, int height)
			: this(context, width, height, 0)
		{
		}

		private ZScreen(ZContext context, int width, int height, int layer)
		{
			SetObj(NZScreen_Create(context._obj, width, height));
			rootView = new ZView(NZScreen_GetRootView(_obj));
			rootView.Bounds = new ZRectangle(0, 0, width, height);
			context.Root[layer] = this;
			context.RegisterEventHandler(new ZUIEventHandler(handlerName, new ZUIEventDelegate(rootView.HandleUIEvent)), typeof(ZUIEvent));
		}

		public ZView RootView
		{
			get { return rootView; }
		}

		/// <summary>
		/// Root view of the given layer of the current context; a missing layer is made with the
		/// size of layer 0. Null in a context without screens.
		/// </summary>
		public static ZView GetLayer(int layer)
		{
			ZContext context = ZContext.Context;
			if (context == null || context.Root == null || context.Root[0] == null)
			{
				return null;
			}
			ZScreen screen = (ZScreen)context.Root[layer];
			if (screen == null)
			{
				ZView root = ((ZScreen)context.Root[0]).RootView;
				screen = new ZScreen(context, root.Width, root.Height, layer);
			}
			return screen.RootView;
		}
	}
}
