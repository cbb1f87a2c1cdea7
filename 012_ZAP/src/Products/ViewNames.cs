/*
 * Groups shared ZString name constants; the class has no state and its constructor does nothing.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace Products
{
	public class ViewNames
	{
    public static readonly ZString kImage = "Image";
    public static readonly ZString kMiniImage = "MiniImage";
    public static readonly ZString kTitle = "Title";
    public static readonly ZString kTitleTall = "TitleTall";
    public static readonly ZString kTitleHigh = "TitleHigh";
    public static readonly ZString kLine2 = "Line2";
    public static readonly ZString kLine2Short = "Line2Short";
    public static readonly ZString kLine2Tall = "Line2Tall";
    public static readonly ZString kLine2Mid = "Line2Mid";
    public static readonly ZString kLine3 = "Line3";
    public static readonly ZString kTitleAndLine2 = "TitleAndLine2";
    public static readonly ZString kSongItem = "SongItem";
    public static readonly ZString kTrackBackground = "TrackBackground";
    public static readonly ZString kTrack = "Track";
    public static readonly ZString kEmpty = "Empty";
    
    /// <summary>
    /// These field names drop the ViewOptions prefix that their values carry, so refer to the field
    /// rather than retyping the value.
    /// </summary>
    public static readonly ZString kRemove = "ViewOptionsRemove";
    public static readonly ZString kRemoveArtist = "ViewOptionsRemoveArtist";
    public static readonly ZString kRemoveAlbum = "ViewOptionsRemoveAlbum";
    public static readonly ZString kRemoveAll = "ViewOptionsRemoveAll";
    public static readonly ZString kKeep = "ViewOptionsKeep";
    public static readonly ZString kSavePlaylist = "SavePlaylist";
    public static readonly ZString kStartDownloads = "StartDownloads";
    public static readonly ZString kGetNow = "GetNow";
    public static readonly ZString kRateAlbum = "RateAlbum";
    public static readonly ZString kRateArtist = "RateArtist";
    public static readonly ZString kRateSong = "RateSong";

  	public static readonly ZString kRetryDownload = "RetryDownload";

    /// <summary>
    /// The word order of these values is reversed from the field names, for example kOptionsLeft
    /// holds "LeftOptions".
    /// </summary>
    public static readonly ZString kOptionsLeft    = "LeftOptions";
    public static readonly ZString kOptionsRight    = "RightOptions";
    
    /// <summary>
    /// The value is "RefreshList", not "Refresh" as the field name suggests.
    /// </summary>
    public static readonly ZString kRefresh = "RefreshList";
    
		public ViewNames()
		{
		}
	}
}
