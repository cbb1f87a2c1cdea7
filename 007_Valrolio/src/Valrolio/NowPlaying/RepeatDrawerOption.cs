/*
 * Drawer entry that shows the shared conductor's repeat flag as On or Off; choosing it flips the
 * flag, then recomputes the label from the new value and signals the change.
 */
using ZAP.Gizmos;
using ZAP.MediaConductor;

namespace Valrolio.NowPlaying
{
	public class RepeatDrawerOption : ValueDrawerOption
	{
		public RepeatDrawerOption()
			: base( ValrolioNowPlayingStrings.Repeat )
		{
			SetValue();
		}
		private void SetValue()
		{
			if (ZMediaConductorModel.Instance.RepeatMedia)
				Value = ValrolioNowPlayingStrings.On;
			else
				Value = ValrolioNowPlayingStrings.Off;
		}
		
		public override void Perform()
		{
			ZMediaConductorModel.Instance.RepeatMedia = !ZMediaConductorModel.Instance.RepeatMedia;
			SetValue();
			DataChanged();
		}
	}
}
