using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.Graphics
{
	/// <summary>
	/// A rectangle as origin plus size; a plain value, copied and compared field by field.
	/// Right and Bottom are exclusive (X+Width, Y+Height), and a width or height of zero or
	/// below makes it empty.
	/// </summary>
	public struct ZRectangle
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public static readonly ZRectangle Empty = new ZRectangle(0, 0, 0, 0);

		public ZRectangle(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		/// <summary>
		/// The second point is the size, not the far corner.
		/// </summary>
		public ZRectangle(ZPoint location, ZPoint size)
			: this(location.X, location.Y, size.X, size.Y)
		{
		}

		public ZRectangle(ZPoint location, int width, int height)
			: this(location.X, location.Y, width, height)
		{
		}

		public ZRectangle(ZRectangle other)
			: this(other.X, other.Y, other.Width, other.Height)
		{
		}

		public static ZRectangle Make(int x, int y, int width, int height)
		{
			return new ZRectangle(x, y, width, height);
		}

		/// <summary>
		/// Each value is a 16-bit reference coordinate, so 0xFFB6 stands for -74.
		/// </summary>
		public static ZRectangle MakeReference(int x, int y, int width, int height)
		{
			return new ZRectangle((short)x, (short)y, (short)width, (short)height);
		}

		public int Left
		{
			get { return X; }
		}

		/// <summary>
		/// Setting Top moves the rectangle; the height stays.
		/// </summary>
		public int Top
		{
			get { return Y; }
			set { Y = value; }
		}

		public int Right
		{
			get { return X + Width; }
		}

		public int Bottom
		{
			get { return Y + Height; }
		}

		public ZPoint TopLeft
		{
			get { return new ZPoint(X, Y); }
		}

		public ZPoint Location
		{
			get { return new ZPoint(X, Y); }
		}

		public ZPoint Size
		{
			get { return new ZPoint(Width, Height); }
		}

		public bool IsEmpty
		{
			get { return Width <= 0 || Height <= 0; }
		}

		public void Inflate(int d)
		{
			Inflate(d, d, d, d);
		}

		public void Inflate(int dx, int dy)
		{
			Inflate(dx, dy, dx, dy);
		}

		/// <summary>
		/// Moves each side outwards by its own amount.
		/// </summary>
		public void Inflate(int left, int top, int right, int bottom)
		{
			X -= left;
			Y -= top;
			Width += left + right;
			Height += top + bottom;
		}

		public static ZRectangle Inflate(ZRectangle r, int dx, int dy)
		{
			r.Inflate(dx, dy);
			return r;
		}

		public static ZRectangle Inflate(ZRectangle r, int left, int top, int right, int bottom)
		{
			r.Inflate(left, top, right, bottom);
			return r;
		}

		public void Inset(int left, int top, int right, int bottom)
		{
			Inflate(-left, -top, -right, -bottom);
		}

		public void Offset(int dx, int dy)
		{
			X += dx;
			Y += dy;
		}

		public void Offset(ZPoint p)
		{
			Offset(p.X, p.Y);
		}

		/// <summary>
		/// Keeps the size and puts the middle (integer halves) on the point.
		/// </summary>
		public void Center(int x, int y)
		{
			X = x - Width / 2;
			Y = y - Height / 2;
		}

		public void Center(ZPoint p)
		{
			Center(p.X, p.Y);
		}

		public void Intersect(ZRectangle other)
		{
			this = Intersect(this, other);
		}

		/// <summary>
		/// Rectangles that do not overlap, or only touch, give Empty.
		/// </summary>
		public static ZRectangle Intersect(ZRectangle a, ZRectangle b)
		{
			int left = Math.Max(a.X, b.X);
			int top = Math.Max(a.Y, b.Y);
			int right = Math.Min(a.Right, b.Right);
			int bottom = Math.Min(a.Bottom, b.Bottom);
			if (right <= left || bottom <= top)
			{
				return Empty;
			}
			return new ZRectangle(left, top, right - left, bottom - top);
		}

		public static ZRectangle Union(ZRectangle a, ZRectangle b)
		{
			int left = Math.Min(a.X, b.X);
			int top = Math.Min(a.Y, b.Y);
			int right = Math.Max(a.Right, b.Right);
			int bottom = Math.Max(a.Bottom, b.Bottom);
			return new ZRectangle(left, top, right - left, bottom - top);
		}

		/// <summary>
		/// Places this rectangle inside r: Left/Right/Top/Bottom put the matching edges together,
		/// Center centres an axis without an edge flag, an axis without flags keeps its place.
		/// Fill gives a zero width or height the extent of r along that axis.
		/// </summary>
		public void AlignInside(ZRectangle r, ZAlign align)
		{
			Fill(r, align);
			if ((align & ZAlign.Left) != 0)
				X = r.X;
			else if ((align & ZAlign.Right) != 0)
				X = r.Right - Width;
			else if ((align & ZAlign.Center) != 0)
				X = r.X + r.Width / 2 - Width / 2;
			if ((align & ZAlign.Top) != 0)
				Y = r.Y;
			else if ((align & ZAlign.Bottom) != 0)
				Y = r.Bottom - Height;
			else if ((align & ZAlign.Center) != 0)
				Y = r.Y + r.Height / 2 - Height / 2;
		}

		/// <summary>
		/// Places this rectangle next to r, outside the named edge (Left puts it to the left of
		/// r, Bottom below it); Center and Fill as in AlignInside.
		/// </summary>
		public void AlignOutside(ZRectangle r, ZAlign align)
		{
			Fill(r, align);
			if ((align & ZAlign.Left) != 0)
				X = r.X - Width;
			else if ((align & ZAlign.Right) != 0)
				X = r.Right;
			else if ((align & ZAlign.Center) != 0)
				X = r.X + r.Width / 2 - Width / 2;
			if ((align & ZAlign.Top) != 0)
				Y = r.Y - Height;
			else if ((align & ZAlign.Bottom) != 0)
				Y = r.Bottom;
			else if ((align & ZAlign.Center) != 0)
				Y = r.Y + r.Height / 2 - Height / 2;
		}

		private void Fill(ZRectangle r, ZAlign align)
		{
			if ((align & ZAlign.Fill) != 0)
			{
				if (Width == 0)
				{
					X = r.X;
					Width = r.Width;
				}
				if (Height == 0)
				{
					Y = r.Y;
					Height = r.Height;
				}
			}
		}

		/// <summary>
		/// "X, Y, Width, Height", the form Parse reads.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}, {1}, {2}, {3}", X, Y, Width, Height);
		}

		/// <summary>
		/// Reads four comma-separated integers; anything else throws ArgumentException.
		/// </summary>
		public static ZRectangle Parse(ZString s)
		{
			string[] parts = ((string)s).Split(',');
			int[] v = new int[4];
			if (parts.Length != 4)
			{
				throw new ArgumentException(string.Format("ZRectangle.Parse({0}) invalid rectangle", s));
			}
			for (int i = 0; i < 4; i++)
			{
				if (!int.TryParse(parts[i].Trim(), out v[i]))
				{
					throw new ArgumentException(string.Format("ZRectangle.Parse({0}) invalid rectangle", s));
				}
			}
			return new ZRectangle(v[0], v[1], v[2], v[3]);
		}
	}
}
