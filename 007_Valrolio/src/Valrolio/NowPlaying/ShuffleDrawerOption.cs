/*
 * Drawer entry that mirrors the shared conductor's shuffle flag as On or Off; choosing it inverts
 * the flag, recomputes the label from the new value and reports the change.
 */
using ZAP.Gizmos;
using ZAP.MediaConductor;

namespace Valrolio.NowPlaying
{
	public class ShuffleDrawerOption : ValueDrawerOption
	{
		public ShuffleDrawerOption()
			: base( ValrolioNowPlayingStrings.Shuffle )
		{
			SetValue();
		}
		private void SetValue()
		{
			if (ZMediaConductorModel.Instance.ShuffleMedia)
				Value = ValrolioNowPlayingStrings.On;
			else
				Value = ValrolioNowPlayingStrings.Off;
		}
		
		public override void Perform()
		{
			ZMediaConductorModel.Instance.ShuffleMedia = !ZMediaConductorModel.Instance.ShuffleMedia;
			SetValue();
			DataChanged();
		}
	}
}
