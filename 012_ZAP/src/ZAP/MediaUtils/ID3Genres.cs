/*
 * Loads 126 ID3 genre strings from a versioned string-table asset in the static constructor and
 * exposes them as Genres. Index.Genres gives where that block starts in Strings, which is 0 here.
 */
using System;

using ZAP.Core;

namespace ZAP.MediaUtils
{
	/// <summary>
	/// Strings specific to ID3 tags.
	/// </summary>
	public sealed class ID3Genres : ZStringTable
	{
		public enum Index
		{
			//			  Start	Number
			Genres		= 0,
		}

		public static readonly ZString[] Genres;
		public static readonly ZString[] Strings;
		public static readonly string Source;
		public static readonly int Version;
	
		public ID3Genres ()
		{
		}

		static ID3Genres ()
		{
			Genres = new ZString[126];
			Source = "asset:/ZAP.MediaUtils/ID3Genres.zsb";
			Version = 1;
			Strings = Load (Source, Version, 126);

			// partition the arrays
			for (int i = 0; i < 126; i++)
				Genres [i] = Strings [0 + i];
		}
	}
}
