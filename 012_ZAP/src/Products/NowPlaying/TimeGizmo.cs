/*
 * Draws a track time as h:mm:ss or mm:ss, with every digit and separator in its own centered
 * TextGizmo child. Each digit occupies a fixed-width slot measured from a hidden "0". SetTime
 * splits the seconds into digit pairs and shows or hides the hour slots, and Layout positions the
 * slots from right to left for left or right alignment. Each style property copies its value to
 * every child, including the measuring digit, and then lays out again. ResizeTimeGizmo switches
 * between two font sizes using the same hour threshold.
 */
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaUtils;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;

namespace Products.NowPlaying
{
/// <summary>
/// This gizmo draws track time.
/// The ones and tens place of the seconds as well as the ones and tens
/// place of the minutes are drawn separately.  This allows for the gizmo
/// to be centered with uneven numbers of digits left and right of the
/// seperator (:)
/// </summary>
public class TimeGizmo : Gizmo
{
	public TimeGizmo()
	{
		hoursTens = CreateAndAttachTextGizmo();
		hoursOnes = CreateAndAttachTextGizmo();
		hoursSeparator = CreateAndAttachTextGizmo(zSeparator);

		minutesTens = CreateAndAttachTextGizmo();
		minutesOnes = CreateAndAttachTextGizmo();
		minutesSeparator = CreateAndAttachTextGizmo(zSeparator);

		secondsTens = CreateAndAttachTextGizmo();
		secondsOnes = CreateAndAttachTextGizmo();

		// Never shown; it holds "0" only so Layout can read one digit's width, and it receives
		// every style setting so that width matches the visible digits.
		measuringDigit = CreateAndAttachTextGizmo();
		measuringDigit.Visible = false;
		measuringDigit.Text = new ZString("0");
	}
	
	public ZAlign Align
	{
		get {return textAlign;}
		
		set
		{
			textAlign = value;
			Layout();
		}
	}
	
	public ZString FontName
	{
		get {return hoursOnes.FontName;}
		
		set
		{
			// hoursOnes stands for all children because every setter gives them the same value; an
			// unchanged value skips the copy and the relayout.
			if (hoursOnes.FontName != value)
			{
				hoursOnes.FontName = value;
				
				hoursTens.FontName  = value;
				hoursSeparator.FontName = value;

				minutesOnes.FontName = value;
				minutesTens.FontName = value;
				minutesSeparator.FontName = value;
				
				secondsOnes.FontName = value;
				secondsTens.FontName = value;
				
				// The measuring digit must follow the font too, or Layout would size the slots for
				// the old font.
				measuringDigit.FontName = value;
				
				Layout();
			}
		}
	}

	public uint Color
	{
		get {return hoursOnes.Color;}
		
		set
		{
			if (hoursOnes.Color != value)
			{
				hoursOnes.Color = value;
				
				hoursTens.Color  = value;
				hoursSeparator.Color = value;

				minutesOnes.Color = value;
				minutesTens.Color = value;
				minutesSeparator.Color = value;
				
				secondsOnes.Color = value;
				secondsTens.Color = value;

				measuringDigit.Color = value;

				Layout();
			}
		}
	}
	
	public uint ShadowColor
	{
		get {return hoursOnes.ShadowColor;}
		
		set
		{
			if (hoursOnes.ShadowColor != value)
			{
				hoursOnes.ShadowColor = value;
				
				hoursTens.ShadowColor  = value;
				hoursSeparator.ShadowColor = value;

				minutesOnes.ShadowColor = value;
				minutesTens.ShadowColor = value;
				minutesSeparator.ShadowColor = value;
				
				secondsOnes.ShadowColor = value;
				secondsTens.ShadowColor = value;
				
				measuringDigit.ShadowColor = value;
				
				Layout();
			}
		}
	}

	public int Size
	{
		get {return hoursOnes.Size;}
		
		set
		{
			if (hoursOnes.Size != value)
			{
				hoursOnes.Size = value;
				
				hoursTens.Size  = value;
				hoursSeparator.Size = value;

				minutesOnes.Size = value;
				minutesTens.Size = value;
				minutesSeparator.Size = value;
				
				secondsOnes.Size = value;
				secondsTens.Size = value;
				
				measuringDigit.Size = value;
				
				Layout();
			}
		}
	}
	
	public int ShadowSize
	{
		get {return hoursOnes.ShadowSize;}
		
		set
		{
			if (hoursOnes.ShadowSize != value)
			{
				hoursOnes.ShadowSize = value;
				
				hoursTens.ShadowSize  = value;
				hoursSeparator.ShadowSize = value;

				minutesOnes.ShadowSize = value;
				minutesTens.ShadowSize = value;
				minutesSeparator.ShadowSize = value;
				
				secondsOnes.ShadowSize = value;
				secondsTens.ShadowSize = value;
				
				measuringDigit.ShadowSize = value;
				
				Layout();
			}
		}
	}

	public uint OutlineColor
	{
		get {return hoursOnes.OutlineColor;}
		
		set
		{
			if (hoursOnes.OutlineColor != value)
			{
				hoursOnes.OutlineColor = value;
				
				hoursTens.OutlineColor  = value;
				hoursSeparator.OutlineColor = value;

				minutesOnes.OutlineColor = value;
				minutesTens.OutlineColor = value;
				minutesSeparator.OutlineColor = value;
				
				secondsOnes.OutlineColor = value;
				secondsTens.OutlineColor = value;
				
				measuringDigit.OutlineColor = value;
				
				Layout();
			}
		}
	}
	
	public int OutlineSize
	{
		get {return hoursOnes.OutlineSize;}
		
		set
		{
			if (hoursOnes.OutlineSize != value)
			{
				hoursOnes.OutlineSize = value;
				
				hoursTens.OutlineSize  = value;
				hoursSeparator.OutlineSize = value;

				minutesOnes.OutlineSize = value;
				minutesTens.OutlineSize = value;
				minutesSeparator.OutlineSize = value;
				
				secondsOnes.OutlineSize = value;
				secondsTens.OutlineSize = value;
				
				measuringDigit.OutlineSize = value;
				
				Layout();
			}
		}
	}
	
	public TextStyle.Effect TextEffect
	{
		get {return hoursOnes.TextEffect;}
		
		set
		{
			if (hoursOnes.TextEffect != value)
			{
				hoursOnes.TextEffect = value;
				
				hoursTens.TextEffect  = value;
				hoursSeparator.TextEffect = value;

				minutesOnes.TextEffect = value;
				minutesTens.TextEffect = value;
				minutesSeparator.TextEffect = value;
				
				secondsOnes.TextEffect = value;
				secondsTens.TextEffect = value;
				
				measuringDigit.TextEffect = value;
				
				Layout();
			}
		}
	}
	
	public TextStyle Style
	{
		get {return hoursOnes.Style;}
		
		set
		{
			if (hoursOnes.Style != value)
			{
				hoursOnes.Style = value;
				
				hoursTens.Style  = value;
				hoursSeparator.Style = value;

				minutesOnes.Style = value;
				minutesTens.Style = value;
				minutesSeparator.Style = value;
				
				secondsOnes.Style = value;
				secondsTens.Style = value;
				
				measuringDigit.Style = value;
				
				Layout();
			}
		}
	}

	private TextGizmo CreateAndAttachTextGizmo() {
		return CreateAndAttachTextGizmo(ZStrings.Empty);
	}

	private TextGizmo CreateAndAttachTextGizmo(ZString s) {
		TextGizmo textGizmo = new TextGizmo();
		// Center alignment keeps each digit in the middle of its fixed-width slot, so digits of
		// different widths do not shift their neighbours.
		textGizmo.Align = ZAlign.Center;
		textGizmo.Text = s;
		textGizmo.AttachTo(this);
		return textGizmo;
	}

	public override void Apparate()
	{
		base.Apparate();
		// Layout does nothing until the gizmo is apparated, so it is run again here.
		Layout();
	}

	/// <summary>
	/// If known, set the time to specified time
	/// </summary>
	/// <param name="timeInSeconds">time in seconds</param>
	public virtual void SetTime(int timeInSeconds)
	{
		// lastTimeInSeconds starts at -1, so the first call always draws; repeated calls with the
		// same second do nothing.
		if (timeInSeconds != lastTimeInSeconds)
		{
			lastTimeInSeconds = timeInSeconds;

			int seconds = timeInSeconds % 60;
			int minutes = timeInSeconds / 60;

			// Hours appear only when minutes exceed minuteThreshold: with the default 60, 3600 s
			// shows as 60:00, while 3725 s gives 62 minutes, so hours 1, minutes 2 and seconds 5,
			// drawn as 1:02:05.
			if (minutes > minuteThreshold)
			{
				int hours = minutes / 60;
				minutes = minutes % 60;

				SetDigits(hours, hoursTens, hoursOnes);
				// Only the hours drop a leading zero; minutes always show two digits, so 65
				// seconds reads 01:05.
				hoursTens.Visible = (hours / 10 > 0);
				hoursOnes.Visible = true;
				hoursSeparator.Visible = true;
				this.SetTranslation(0, 0);
			}
			else {
				hoursTens.Visible = false;
				hoursOnes.Visible = false;
				hoursSeparator.Visible = false;
				// With the hour slots hidden, the whole gizmo is shifted by minuteTranslation, the
				// offset Layout computed for the minute digits.
				this.SetTranslation(minuteTranslation, 0);
			}

			SetDigits(minutes, minutesTens, minutesOnes);
			SetDigits(seconds, secondsTens, secondsOnes);
		}
	}
	
	private void SetDigits(int doubleDigit, TextGizmo textTens, TextGizmo textOnes)
	{
		// Splits by integer division and remainder, so 47 gives 4 and 7; a value of 100 or more
		// puts more than one character in the tens slot.
		int tens = doubleDigit / 10;
		int ones = doubleDigit % 10;
				
		textTens.Text = new ZString(tens.ToString());
		textOnes.Text = new ZString(ones.ToString());
	}
	
	public override void SetVisible(bool visible, ZAnimation anim)
	{
		base.SetVisible(visible, anim);

		// Layout skips its work while hidden, so a visibility change runs it again to place the
		// slots.
		Layout();
	}
	
	public override void Layout()
	{
		if (Visible && Apparated)
		{
			// Any alignment without the Left bit is laid out right-justified.
			bool leftJust = (textAlign & ZAlign.Left) != 0;

			int sepWidth,  charWidth, x;

			sepWidth = hoursSeparator.ZText.GetBounds().Width;

			// All digit slots share the width of the hidden "0", so changing digits never moves
			// the layout.
			charWidth = measuringDigit.ZText.GetBounds().Width;

			// we have to start from the right and work backwards, ugh

			if (leftJust)
			{
				// Starts at the right edge of a full hh:mm:ss run, six digit slots and two
				// separators: with charWidth 10 and sepWidth 4 that is 68, giving seconds at 58
				// and 48, separator 44, minutes 34 and 24, then separator 20 and hours 10 and 0.
				x = 0 + (charWidth * 6 + sepWidth * 2);          
			}
			else	// right justify
			{
				// Right-justified ends the seconds slot at the gizmo's right edge; the hour slots
				// then sit further left.
				x = Bounds.Width;
			}

			x -= charWidth;
			secondsOnes.Bounds = new ZRectangle(x, 0, charWidth, Height);
			x -= charWidth;
			secondsTens.Bounds = new ZRectangle(x, 0, charWidth, Height);

			x -= sepWidth;
			minutesSeparator.Bounds = new ZRectangle(x, 0, sepWidth, Height);

			x -= charWidth;
			minutesOnes.Bounds = new ZRectangle(x, 0, charWidth, Height);
			x -= charWidth;
			minutesTens.Bounds = new ZRectangle(x, 0, charWidth, Height);

			if (leftJust) {
				// The left edge of the minutes tens slot, 24 in the example above, is the width of
				// the hour slots; it becomes the shift used while hours are hidden, and
				// right-justified layout uses none.
				minuteTranslation = x;
			} else {
				minuteTranslation = 0;
			}

			// Applies the new offset at once while hours are hidden, because SetTime only
			// translates when the time changes.
			if (!hoursSeparator.Visible) {
				this.SetTranslation(minuteTranslation, 0);
			}

			// Hour slots are positioned even while hidden, so showing them later needs no
			// relayout.
			x -= sepWidth;
			hoursSeparator.Bounds = new ZRectangle(x, 0, sepWidth, Height);
			x -= charWidth;
			hoursOnes.Bounds = new ZRectangle(x, 0, charWidth, Height);
			x -= charWidth;
			hoursTens.Bounds = new ZRectangle(x, 0, charWidth, Height);
		}
		
		// Runs on every path, including while this gizmo is hidden or not yet apparated.
		base.Layout();
	}

	private ZString zSeparator = new ZString(":");

	private TextGizmo hoursTens;
	private TextGizmo hoursOnes;
	private TextGizmo hoursSeparator;
	private TextGizmo minutesTens;
	private TextGizmo minutesOnes;
	private TextGizmo minutesSeparator;
	private TextGizmo secondsTens;
	private TextGizmo secondsOnes;
	
	private TextGizmo measuringDigit;

	private int minuteTranslation;

	private ZAlign textAlign = ZAlign.Left;
	private int lastTimeInSeconds = -1;

	/// <summary>
	/// Set the minute threshold under which the hours stop being drawn.
	/// Note that this is not the number of minutes at which hours get drawn,
	/// rather it is the minutes where it stops being drawn
	/// </summary>
	protected int minuteThreshold = 60;
}

/// <summary>
/// The larger size gets used for times under <<minuteThreshold>>
/// </summary>
public class ResizeTimeGizmo : TimeGizmo
{
	public ResizeTimeGizmo()
	{
	}

	public int SmallSize
	{
		get
		{
			return textSmallSize;
		}
		set
		{
			if (textSmallSize != value)
			{
				// If the gizmo is showing the old small size it switches to the new one at once;
				// otherwise only the stored value changes and takes effect on the next SetTime.
				if (this.Size == textSmallSize)
				{
					this.Size = value;
				}
				textSmallSize = value;
			}
		}
	}

	public int LargeSize
	{
		get
		{
			return textLargeSize;
		}
		set
		{
			if (textLargeSize != value)
			{
				// Same rule as SmallSize, applied to the large size.
				if (this.Size == textLargeSize)
				{
					this.Size = value;
				}
				textLargeSize = value;
			}
		}
	}

	public override void SetTime(int timeInSeconds)
	{
		int minutes = timeInSeconds / 60;

		// Same minutes > minuteThreshold test as TimeGizmo.SetTime: times that show hours get the
		// small size and shorter times the large size.
		if (minutes > minuteThreshold)
		{
			this.Size = textSmallSize;
		}
		else
		{
			this.Size = textLargeSize;
		}

		// Size is set on every call before the base check, even when the second is unchanged; an
		// actual change relays out through the Size setter.
		base.SetTime(timeInSeconds);
	}

	private int textSmallSize = 12;
	private int textLargeSize = 16;
}

}
