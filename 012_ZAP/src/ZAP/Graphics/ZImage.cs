using System;
using System.Collections;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Graphics
{
	/// <summary>
	/// Image resource read natively from a URI (asset:/, zsm:/, file://). Width, Height and Valid
	/// come from the native image.
	/// </summary>
	public class ZImage : ZResource
	{
		//
		// native interface

		[DllImport("__Internal", EntryPoint="NZImage_Create", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZImage_Create(
			IntPtr uri,
			int load,
			int sticky
			);

		[DllImport("__Internal", EntryPoint="NZImage_Load", CharSet=CharSet.Ansi)]
		private static extern int NZImage_Load(
			IntPtr image
			);

		[DllImport("__Internal", EntryPoint="NZImage_SetSticky", CharSet=CharSet.Ansi)]
		private static extern void NZImage_SetSticky(
			IntPtr image,
			int sticky
			);

		[DllImport("__Internal", EntryPoint="NZImage_IsValid", CharSet=CharSet.Ansi)]
		private static extern int NZImage_IsValid(
			IntPtr image
			);

		[DllImport("__Internal", EntryPoint="NZImage_GetWidth", CharSet=CharSet.Ansi)]
		private static extern int NZImage_GetWidth(
			IntPtr image
			);

		[DllImport("__Internal", EntryPoint="NZImage_GetHeight", CharSet=CharSet.Ansi)]
		private static extern int NZImage_GetHeight(
			IntPtr image
			);

		private ZString uri;

		public ZImage(ZString uri)
			: this(uri, true)
		{
		}

		/// <summary>
		/// With load false the pixels are read later, by Load.
		/// </summary>
		public ZImage(ZString uri, bool load)
			: this(uri, load, false)
		{
		}

		/// <summary>
		/// A sticky image is never flushed from the render heap.
		/// </summary>
		public ZImage(ZString uri, bool load, bool sticky)
		{
			SetObj(NZImage_Create(uri._obj, load ? 1 : 0, sticky ? 1 : 0));
			this.uri = uri;
		}

		public ZString URI
		{
			get { return uri; }
		}

		public bool Valid
		{
			get { return NZImage_IsValid(_obj) != 0; }
		}

		public int Width
		{
			get { return NZImage_GetWidth(_obj); }
		}

		public int Height
		{
			get { return NZImage_GetHeight(_obj); }
		}

		/// <summary>
		/// Reads the pixels if not yet done; false if the image cannot be read.
		/// </summary>
		public bool Load()
		{
			return NZImage_Load(_obj) != 0;
		}

		public void SetSticky(bool sticky)
		{
			NZImage_SetSticky(_obj, sticky ? 1 : 0);
		}
	}
}
