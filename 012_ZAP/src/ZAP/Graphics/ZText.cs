/*
 * Wraps a native text object made from a string, a font string, a size and an ARGB color, and
 * forwards styling and measuring calls to it through the handle set in the constructor. The
 * styling calls (ellipsis, shadow, outline, line gap) change only the native object. The fields
 * keep their construction values, so Text, Font, Size, ARGB and Color never show later changes.
 * Wrapped lines are read one at a time from the native side until it returns a null pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using ZAP.Core;

namespace ZAP.Graphics
{
	public class ZText : ZResource
	{
		//
		// native interface

		[DllImport("__Internal", EntryPoint="NZText_CreateText", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZText_CreateText(
			IntPtr text,
			IntPtr font,
			int size,
			uint argb
			);

		[DllImport("__Internal", EntryPoint="NZText_SetEllipsis", CharSet=CharSet.Ansi)]
		private static extern void NZText_SetEllipsis(
			IntPtr text,
			ZAlign elipsis
			);

		[DllImport("__Internal", EntryPoint="NZText_SetShadow", CharSet=CharSet.Ansi)]
		private static extern void NZText_SetShadow(
			IntPtr text,
			uint argb,
		    int xoff,
		    int yoff
			);

		[DllImport("__Internal", EntryPoint="NZText_SetOutline", CharSet=CharSet.Ansi)]
		private static extern void NZText_SetOutline(
			IntPtr text,
			uint argb,
		    int size
			);

		[DllImport("__Internal", EntryPoint="NZText_SetLineGap", CharSet=CharSet.Ansi)]
		private static extern void NZText_SetLineGap(
			IntPtr text,
			int linegap
			);

		[DllImport("__Internal", EntryPoint="NZText_GetWidth", CharSet=CharSet.Ansi)]
		private static extern int NZText_GetWidth(
			IntPtr text,
			int startIndex,
			int endIndex
			);

		[DllImport("__Internal", EntryPoint="NZText_GetBounds", CharSet=CharSet.Ansi)]
		private static extern void NZText_GetBounds(
			IntPtr text,
			int maxwidth,
			out int width,
			out int height
			);

		[DllImport("__Internal", EntryPoint="NZText_GetLine", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZText_GetLine(
			IntPtr text,
			int i,
			int maxwidth
			);

		/// <summary>
		/// Copies of the constructor arguments, used by the getters and ToParamString; nothing
		/// assigns them after construction.
		/// </summary>
		private ZString text;
		private ZString font;
		private int size;
		private uint argb;

		public ZText(ZString text, ZString font, int size, uint argb)
		{
			// Arguments are checked before any native object is created, so invalid input never
			// reaches NZText_CreateText; argb is not checked.
			if (text == null)
			{
				throw new ArgumentException(string.Format("ZText(null, ...) invalid text"));
			}
			if (font == null)
			{
				throw new ArgumentException(string.Format("ZText(..., null, ...) invalid font"));
			}
			// Zero and negative sizes are rejected; any positive size is passed through.
			if (size <= 0)
			{
				throw new ArgumentException(string.Format("ZText(..., {0}) invalid size", size));
			}
			// The native handle goes to SetObj first, and the fields are assigned only after the
			// native call has returned.
			SetObj(NZText_CreateText(text._obj, font._obj, size, argb));
			this.text = text;
			this.font = font;
			this.size = size;
			this.argb = argb;
		}

		public ZString Text
		{
			get { return text; }
		}

		public ZString Font
		{
			get { return font; }
		}

		public int Size
		{
			get { return size; }
		}

		public uint ARGB
		{
			get { return argb; }
		}

		public ZColor Color
		{
			// A new ZColor is built from the stored argb on each read.
			get { return new ZColor(argb); }
		}

		public void SetEllipsis(ZAlign align)
		{
			NZText_SetEllipsis(_obj, align);
		}

		public void SetShadow(uint argb)
		{
			// Both shadow offsets default to 1.
			this.SetShadow(argb, 1, 1);
		}

		public void SetShadow(uint argb, int xoff, int yoff)
		{
			NZText_SetShadow(_obj, argb, xoff, yoff);
		}

		public void SetOutline(uint argb)
		{
			// The outline size defaults to 2.
			this.SetOutline(argb, 2);
		}

		public void SetOutline(uint argb, int size)
		{
			// Zero is accepted, so a size of 0 reaches the native call; only negative sizes throw.
			if (size < 0)
			{
				throw new ArgumentException(string.Format("ZText.SetOutline(..., {0}) invalid size", size));
			}
			NZText_SetOutline(_obj, argb, size);
		}

		public void SetLineGap(int linegap)
		{
			NZText_SetLineGap(_obj, linegap);
		}

		public int GetWidth(int startIndex, int endIndex)
		{
			// The indices go to the native side unchecked; what the range covers is decided there.
			return NZText_GetWidth(_obj, startIndex, endIndex);
		}

		public ZRectangle GetBounds()
		{
			// Int32.MaxValue is passed as the width limit, so this side applies no finite width
			// cap.
			return this.GetBounds(Int32.MaxValue);
		}

		public ZRectangle GetBounds(int maxwidth)
		{
			int w, h;
			NZText_GetBounds(_obj, maxwidth, out w, out h);
			// The origin is always 0,0; only the width and height come from the native
			// measurement.
			ZRectangle b = new ZRectangle(0, 0, w, h);
			return b;
		}

		public ZString GetLine(int i, int maxwidth)
		{
			IntPtr ptr = NZText_GetLine(_obj, i, maxwidth);
			// A null native pointer means there is no line at index i for this width, and null is
			// returned instead of a ZString.
			return (ptr != IntPtr.Zero)? new ZString(ptr) : null;
		}

		public ArrayList GetLines(int maxwidth)
		{
			ArrayList lines = new ArrayList();
			int i = 0;
			for (;;)
			{
				ZString l = GetLine(i, maxwidth);
				if (l == null)
				{
					break;
				}
				else
				{
					lines.Add(l);
				}
				i++;
			}
			return lines;
		}

		public override string ToParamString()
		{
			// The text is quoted but the font is not, and the color is formatted through a new
			// ZColor.
			return string.Format("{0},\"{1}\",{2},{3}]", base.ToParamString(), text, font, new ZColor(argb));
		}
	}
}
