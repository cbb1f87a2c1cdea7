/*
 * Wraps a native visualizer object: the bounds and the suspend and paused flags are kept on the
 * managed side, and flag changes are pushed through native calls on the handle _obj. Each public
 * constructor shown forwards to the eight-argument constructor, passing null as the last argument.
 */
using System;
using System.Runtime.InteropServices;

using ZAP.Core;

namespace ZAP.Graphics
{
	public partial class ZVisualizer : ZResource
	{
		private ZRectangle bounds;
		private bool suspend;
		private bool paused;
		
		/// <summary>
		/// "__Internal" makes Mono resolve these functions from the running executable, not from a
		/// separate library. Flags are passed as int: 1 for true and 0 for false.
		/// </summary>
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZVisualizer_CreateVisualizer(IntPtr name, int x, int y, int width, int height, int suspend, int paused, IntPtr altImg);
		
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern void NZVisualizer_SetSuspend(IntPtr nzVis, int suspend);
		
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern void NZVisualizer_SetPaused(IntPtr nzVis, int paused);
		
		public ZVisualizer (ZRectangle bounds, ZString name)
			: this (bounds.X, bounds.Y, bounds.Width, bounds.Height, false, false, name, null)	
		{
		}
		
		public ZVisualizer (int width, int height, ZString name)
			: this (0, 0, width, height, false, false, name, null)
		{
		}
		
		public ZVisualizer (int width, int height, bool suspend, bool paused, ZString name)
			: this (0, 0, width, height, suspend, paused, name, null)
		{
		}
		
		public ZVisualizer (int x, int y, int width, int height, bool suspend, bool paused, ZString name)
			: this (x, y, width, height, suspend, paused, name, null)
		{
		}
		
		public ZRectangle Bounds
		{
			get { return bounds; }
		}
		
		public int Width
		{
			get { return bounds.Width; }		
		}

		public int Height
		{
			get { return bounds.Height; }		
		}
		
		public bool Suspend
		{
			get { return suspend; }
			set 
			{
				// With no native handle, the assignment is dropped, so the getter keeps returning
				// the previous value.
				if (_obj != IntPtr.Zero)
				{
					suspend = value;
					NZVisualizer_SetSuspend (_obj, (value ? 1 : 0));
				}
			}		
		}

		public bool Paused
		{
			get { return paused; }
			set {
				// The same guard as in Suspend applies: the flag changes only once the handle
				// exists.
				if (_obj != IntPtr.Zero)
				{
					paused = value;
					NZVisualizer_SetPaused (_obj, (value ? 1 : 0));
				}
			}		
		}
	}
}
