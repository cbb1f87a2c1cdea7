using System;
using System.Runtime.InteropServices;

using ZAP.Core;

namespace ZAP.Graphics
{
	public partial class ZVisualizer
	{
		/// <summary>
		/// Width and height must be above zero; the location is not checked. If the native side
		/// makes no visualizer, Obj stays zero and no exception is thrown.
		/// </summary>
		public ZVisualizer (int x, int y, int width, int height, bool suspend, bool paused, ZString name, ZImage altImg)
		{
			if (width <= 0 || height <= 0)
			{
				throw new ArgumentException(string.Format("ZVisualizer({0},{1},{2},{3}, ...) invalid visualizer dimension", x, y, width, height));
			}
			_obj = NZVisualizer_CreateVisualizer (name._obj, x, y, width, height, (suspend ? 1 : 0), (paused ? 1 : 0),
				(altImg == null)? IntPtr.Zero : altImg._obj);
			this.bounds = new ZRectangle (x, y, width, height);
			this.suspend = suspend;
			this.paused = paused;
		}
	}
}
