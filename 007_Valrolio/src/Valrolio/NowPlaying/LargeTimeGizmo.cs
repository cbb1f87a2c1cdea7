using ZAP.Graphics;

namespace Valrolio.NowPlaying
{
	/// <summary>
	/// When no hours are displayed, the text size is set to textLargeSize (16); once hours are displayed
	/// (time over MinuteThreshold), it is set to textSmallSize (12).
	/// </summary>
	public class LargeTimeGizmo : DisplayTimeGizmo
	{
		
		public LargeTimeGizmo()
		{}
		
		/// <summary> Size used when hours are displayed. </summary>
		public int SmallSize
		{
			get { return textSmallSize; }
			set
			{
				if (textSmallSize != value) 
				{
					// If the gizmo is currently at the old small size it takes the new one at
					// once. Otherwise only the stored value changes, and it is used on the next
					// SetTime.
					if (Size == textSmallSize)
						Size = value;
					textSmallSize = value;
				}
			}
		}
		/// <summary> Size used when no hours are displayed. </summary>
		public int LargeSize
		{
			get { return textLargeSize; }
			set
			{
				if (textLargeSize != value) 
				{
					if (Size == textLargeSize) 
						Size = value;
					textLargeSize = value;
				}
			}
		}
		
		public override void SetTime(int timeInSeconds)
		{
			// The same threshold test as DisplayTimeGizmo.SetTime, so the size switch matches when
			// the hour digits appear. Size is set before the base call so Layout measures the new
			// size.
			int minutes = timeInSeconds / 60;
			int hours = minutes <= MinuteThreshold ? 0 : minutes / 60;
			if (hours > 0)
				Size = textSmallSize;
			else
				Size = textLargeSize;
			base.SetTime(timeInSeconds);
		}
		
		#region private stuff:
		private int textSmallSize = 12;
		private int textLargeSize = 16;
		#endregion
	}
}
