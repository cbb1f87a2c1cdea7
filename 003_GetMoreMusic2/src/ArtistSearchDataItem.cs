/*
 * Data item whose title and description fields are fixed to the artist-search strings.
 */
namespace GetMoreMusic2
{
	public class ArtistSearchDataItem : ZAP.Core.ZDataItem
	{
		public readonly ZAP.Core.ZString Title = GetMoreMusicStrings.SearchArtists;
		public readonly ZAP.Core.ZString Description = GetMoreMusicStrings.SearchArtistsDesc;
	}
}
