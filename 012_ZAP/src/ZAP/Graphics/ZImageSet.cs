using System;
using System.Collections;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Graphics
{
	/// <summary>
	/// Several images of one picture (e.g. sizes) shown as one resource; a null entry stays empty.
	/// </summary>
	public class ZImageSet : ZResource
	{
		//
		// native interface

		[DllImport("__Internal", EntryPoint="NZImageSet_Create", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZImageSet_Create(
			IntPtr[] images,
			int count
			);

		private ZImage[] images;

		public ZImageSet(ZImage[] images)
		{
			IntPtr[] ptrs = new IntPtr[images.Length];
			for (int i = 0; i < images.Length; i++)
			{
				ptrs[i] = (images[i] == null)? IntPtr.Zero : images[i]._obj;
			}
			SetObj(NZImageSet_Create(ptrs, ptrs.Length));
			this.images = images;
		}

		public void Load()
		{
			foreach (ZImage image in images)
			{
				if (image != null)
				{
					image.Load();
				}
			}
		}
	}
}
