using ZAP.Graphics;

namespace GetMoreMusic2.PELVAVEL {
	/// <summary>
	/// Layout shared by the catalog list pages.
	/// </summary>
	public static class GetMoreMusicStyles {
		/// <summary>
		/// Where the empty-list and status texts sit, the same box the search results page uses.
		/// </summary>
		public static readonly ZRectangle EmptyPosition = new ZRectangle(8, 8, 304, 104);
	}
}
