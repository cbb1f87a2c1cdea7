/*
 * Wraps a solid colour as a native resource and keeps its 0xAARRGGBB value on the managed side, so
 * the channel getters, the uint conversion and ToParamString need no native call. Each constructor
 * ends in the uint one.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Graphics
{
	/// <summary>
	/// Solid colour resource, packed as 0xAARRGGBB. Named colours are in ZColors.
	/// </summary>
	public class ZColor : ZResource
	{
		//
		// native interface

		[DllImport("__Internal", EntryPoint="NZColor_Create", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZColor_Create(
			uint argb
			);

		private uint argb;

		public ZColor(uint argb)
		{
			SetObj(NZColor_Create(argb));
			this.argb = argb;
		}

		/// <summary>
		/// Text is a number, e.g. "0xFFFF0000".
		/// </summary>
		public ZColor(ZString text)
			: this(text.ParseUInt())
		{
		}

		/// <summary>
		/// Packs the channels from high to low: alpha 0xFF, red 0x12, green 0x34, blue 0x56 gives
		/// 0xFF123456.
		/// </summary>
		public ZColor(byte alpha, byte red, byte green, byte blue)
			: this(((uint)alpha << 24) | ((uint)red << 16) | ((uint)green << 8) | blue)
		{
		}

		public byte Alpha
		{
			get { return (byte)(argb >> 24); }
		}

		public byte Red
		{
			// The byte cast keeps only the low eight bits, so 0xFF123456 gives 0x12 and alpha is
			// dropped.
			get { return (byte)(argb >> 16); }
		}

		public byte Green
		{
			get { return (byte)(argb >> 8); }
		}

		public byte Blue
		{
			get { return (byte)argb; }
		}

		public static implicit operator uint(ZColor c)
		{
			return c.argb;
		}

		public override string ToParamString()
		{
			// X8 pads to eight digits, so an opaque-free red 0x00FF0000 keeps its leading zeros.
			return string.Format("{0},0x{1:X8}", base.ToParamString(), argb);
		}
	}
}
