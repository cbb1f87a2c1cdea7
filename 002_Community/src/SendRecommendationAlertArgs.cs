/*
 * Alert arguments for sending a recommendation to a buddy, carrying the song and artist names for
 * PELVAVEL.SendRecommendationAlert.
 */
using ZAP.Core;
using ZAP.Utils;
using ZAP.Graphics;

namespace Community
{
    public class SendRecommendationAlertArgs : CommunityAlertArgs
    {
        public ZString SongName;
        public ZString ArtistName;

        public SendRecommendationAlertArgs(ZString buddyName, ZString songName, ZString artistName)
            : base(buddyName)
        {
            this.SongName = songName;
            this.ArtistName = artistName;
            Presentation = typeof(global::Community.PELVAVEL.SendRecommendationAlert);
        }

    }
}
