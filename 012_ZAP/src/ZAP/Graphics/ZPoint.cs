using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.Graphics
{
	/// <summary>
	/// A point or a size; a plain value, copied and compared field by field.
	/// </summary>
	public struct ZPoint
	{
		public int X;
		public int Y;

		public static readonly ZPoint Empty = new ZPoint(0, 0);

		public ZPoint(int x, int y)
		{
			X = x;
			Y = y;
		}

		public void Offset(int dx, int dy)
		{
			X += dx;
			Y += dy;
		}
	}
}
