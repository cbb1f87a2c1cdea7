/*
 * Shows a time given in seconds as a row of single-character text children (two hour digits,
 * separator, two minute digits, separator, two second digits), so the time can be styled like
 * other texts. Each style setter copies one value to all nine children and reruns Layout. SetTime
 * splits the seconds into digits and hides the hour part while the minutes are at or below
 * MinuteThreshold. Layout places the slots right to left using the measured width of a hidden "0"
 * child and of the separator. When hours are hidden, the gizmo is shifted by the offset Layout
 * stores in minuteTranslation.
 */
using ZAP;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;

namespace Valrolio.NowPlaying
{
	/**
	 * DisplayTimeGizmo works like TimeGizmo (see ZAP.Gizmos) except that it uses TextGizmos so it can
	 * be styled like other texts. See LargeTimeGizmo for automatic display of large playtime display.
	 */
	public class DisplayTimeGizmo : Gizmo
	{
		/// <summary>
		/// Builds the eight visible slots, each centred in its own box, plus one hidden reference
		/// digit.
		/// </summary>
		public DisplayTimeGizmo()
		{
			hoursHigh = new TextGizmo();
			hoursHigh.Align = ZAlign.Center;
			hoursHigh.AttachTo(this);
   
			hoursLow = new TextGizmo();
			hoursLow.Align = ZAlign.Center;
			hoursLow.AttachTo(this);
   
			hoursSeparator = new TextGizmo();
			hoursSeparator.Align = ZAlign.Center;
			hoursSeparator.AttachTo(this);
   
			minutesHigh = new TextGizmo();
			minutesHigh.Align = ZAlign.Center;
			minutesHigh.AttachTo(this);
   
			minutesLow = new TextGizmo();
			minutesLow.Align = ZAlign.Center;
			minutesLow.AttachTo(this);
   
			minutesSeparator = new TextGizmo();
			minutesSeparator.Align = ZAlign.Center;
			minutesSeparator.AttachTo(this);
   
			secondsHigh = new TextGizmo();
			secondsHigh.Align = ZAlign.Center;
			secondsHigh.AttachTo(this);
   
			secondsLow = new TextGizmo();
			secondsLow.Align = ZAlign.Center;
			secondsLow.AttachTo(this);
   
			// Never shown; its "0" is measured in Layout to give every digit slot the same width,
			// whatever glyph it holds.
			digit = new TextGizmo();
			digit.Visible = false;
			digit.Text = new ZString("0");
			digit.AttachTo(this);
		}

		private TextGizmo hoursHigh;
		private TextGizmo hoursLow;
		private TextGizmo hoursSeparator;
		private TextGizmo minutesHigh;
		private TextGizmo minutesLow;
		private TextGizmo minutesSeparator;
		private TextGizmo secondsHigh;
		private TextGizmo secondsLow;
		private TextGizmo digit;

		/// <summary>
		/// Get or set alignment of the text. See ZText.
		/// </summary>
		public ZAlign Align
		{
			get	{ return textAlign; }
			set
			{
				textAlign = value;
				Layout();
			}
		}
		
		///<summary>
		/// Separator for minutes and hours, applied when the gizmo apparates.
		///</summary>
		private ZString separator = new ZString(":");
		
		/// <summary>
		/// Sets font of the text. See ZText.
		/// </summary>
		public ZString FontName
		{
			// Each getter reads hoursLow as the representative, because every setter changes all
			// nine children together.
			get { return hoursLow.FontName; }
			set
			{
				if (hoursLow.FontName != value)
				{
					hoursLow.FontName = value;
					hoursHigh.FontName = value;
					hoursSeparator.FontName = value;
					minutesLow.FontName = value;
					minutesHigh.FontName = value;
					minutesSeparator.FontName = value;
					secondsLow.FontName = value;  
					secondsHigh.FontName = value; 
					digit.FontName = value;       
					// Layout is rerun because a new font changes the measured digit and separator
					// widths; the other style setters rerun it for the same reason.
					Layout();
				}
			}
		}
		
		/// <summary>
		/// Sets color of the text. See ZText.
		/// </summary>
		public uint Color
		{ 
			get { return hoursLow.Color; } 
			set 
			{
				if (hoursLow.Color != value) 
				{ 
					hoursLow.Color = value; 
					hoursHigh.Color = value;
					hoursSeparator.Color = value;
					minutesLow.Color = value;
					minutesHigh.Color = value;
					minutesSeparator.Color = value;
					secondsLow.Color = value;
					secondsHigh.Color = value;
					digit.Color = value;
					Layout(); 
				}
			}
		}
		
		/// <summary>
		/// Sets color of text shadows. See ZText.
		/// </summary>
		public uint ShadowColor		
		{ 
			get { return hoursLow.ShadowColor; } 
			set 
			{
				if (hoursLow.ShadowColor != value) 
				{ 
					hoursLow.ShadowColor = value;   
					hoursHigh.ShadowColor = value;  
					hoursSeparator.ShadowColor = value;
					minutesLow.ShadowColor = value;  
					minutesHigh.ShadowColor = value; 
					minutesSeparator.ShadowColor = value;
					secondsLow.ShadowColor = value;  
					secondsHigh.ShadowColor = value; 
					digit.ShadowColor = value;
					Layout(); 
				}
			}
		}
		
		/// <summary>
		/// Sets size of the text. See ZText.
		/// </summary>
		public int Size
		{ 
			get { return hoursLow.Size; } 
			set 
			{
				if (hoursLow.Size != value) 
				{ 
					hoursLow.Size = value; 
					hoursHigh.Size = value;       
					hoursSeparator.Size = value;  
					minutesLow.Size = value;      
					minutesHigh.Size = value;     
					minutesSeparator.Size = value;
					secondsLow.Size = value;      
					secondsHigh.Size = value;     
					digit.Size = value; 
					Layout(); 
				}
			}
		}
			
		/// <summary>
		/// Sets size of text shadows. See ZText.
		/// </summary>
		public int ShadowSize		
		{ 
			get { return hoursLow.ShadowSize; } 
			set 
			{
				if (hoursLow.ShadowSize != value) 
				{ 
					hoursLow.ShadowSize = value;   
					hoursHigh.ShadowSize = value;  
					hoursSeparator.ShadowSize = value;  
					minutesLow.ShadowSize = value; 
					minutesHigh.ShadowSize = value;
					minutesSeparator.ShadowSize = value;
					secondsLow.ShadowSize = value; 
					secondsHigh.ShadowSize = value;
					digit.ShadowSize = value; 
					Layout(); 
				}
			}
		}
		
		/// <summary>
		/// Sets color of text outlines. See ZText.
		/// </summary>
		public uint OutlineColor	
		{ 
			get { return hoursLow.OutlineColor; } 
			set 
			{
				if (hoursLow.OutlineColor != value) 
				{ 
					hoursLow.OutlineColor = value;
					hoursHigh.OutlineColor = value;  
					hoursSeparator.OutlineColor = value;
					minutesLow.OutlineColor = value; 
					minutesHigh.OutlineColor = value; 
					minutesSeparator.OutlineColor = value;
					secondsLow.OutlineColor = value; 
					secondsHigh.OutlineColor = value;
					digit.OutlineColor = value;
					Layout(); 
				}
			}
		}
		
		/// <summary>
		/// Sets size of text outlines. See ZText.
		/// </summary>
		public int OutlineSize		
		{ 
			get { return hoursLow.OutlineSize; } 
			set 
			{
				if (hoursLow.OutlineSize != value) 
				{ 
					hoursLow.OutlineSize = value;     
					hoursHigh.OutlineSize = value;    
					hoursSeparator.OutlineSize = value;
					minutesLow.OutlineSize = value;   
					minutesHigh.OutlineSize = value;  
					minutesSeparator.OutlineSize = value;
					secondsLow.OutlineSize = value;   
					secondsHigh.OutlineSize = value;  
					digit.OutlineSize = value; 
					Layout();  
				}
			}
		}
		
		/// <summary>
		/// Sets text effect to be used. See ZText.
		/// </summary>
		public TextStyle.Effect TextEffect
		{ 
			get { return hoursLow.TextEffect; } 
			set 
			{
				if (hoursLow.TextEffect != value) 
				{ 
					hoursLow.TextEffect = value; 
					hoursHigh.TextEffect = value;  
					hoursSeparator.TextEffect = value;
					minutesLow.TextEffect = value; 
					minutesHigh.TextEffect = value; 
					minutesSeparator.TextEffect = value;
					secondsLow.TextEffect = value; 
					secondsHigh.TextEffect = value;
					digit.TextEffect = value; Layout(); 
				}
			}
		}
				
		public override void Apparate()
		{
			// The stored separator is applied before base.Apparate. Layout runs afterwards because
			// it does nothing until Apparated is true.
			SetSeparator(separator);
			base.Apparate();
			Layout();
		}

		/// <summary>
		/// Sets the separator between minutes and seconds, as well as hours and minutes.
		/// </summary>
		public void SetSeparator(ZString separator)
		{
			this.separator = separator;
			hoursSeparator.Text = separator;
			minutesSeparator.Text = separator;
		}

		/// <summary>
		/// Number of minutes above which hours are displayed; up to it the time is shown as mm:ss. 
		/// </summary>
		public int MinuteThreshold = 60;
		
		/// <summary>
		/// Current time - just display the time.
		/// </summary>
		public virtual void SetTime(int timeInSeconds)
		{
			// Repeated calls with the same time are skipped; lastTimeInSeconds starts at -1, so
			// the first call with any non-negative time always updates the text.
			if (timeInSeconds != lastTimeInSeconds)
			{
				lastTimeInSeconds = timeInSeconds;

				int seconds = timeInSeconds % 60;
				int minutes = timeInSeconds / 60;
				// Example: 3700 s gives minutes 61, which is above 60, so hours 1, minutes 1 and
				// seconds 40, shown as 1:01:40 with the leading hour digit hidden. 3600 s gives
				// minutes 60, which is not above the threshold, so it shows 60:00.
				int hours = minutes <= MinuteThreshold ? 0 : minutes / 60;
				if (hours > 0)
				{
					minutes = minutes % 60;
					int h = hours / 10;
					int hh = hours % 10;
					hoursHigh.Text = h.ToString();
					hoursLow.Text = hh.ToString();
					// The translation is reset so the hour slots that Layout placed left of the
					// minutes come into view.
					SetTranslation(0, 0);
					hoursHigh.Visible = h > 0;
					hoursLow.Visible = true;
					hoursSeparator.Visible = true;
				}
				else
				{
					hoursHigh.Visible = false;
					hoursLow.Visible = false;
					hoursSeparator.Visible = false;
					// Applies the offset Layout computed for the case with no hours: in left
					// alignment this is where minutesHigh begins, otherwise it is 0.
					SetTranslation(minuteTranslation, 0);
				}

				int m = minutes / 10;
				int mm = minutes % 10;
				minutesHigh.Text = new ZString(m);
				minutesLow.Text = mm.ToString();

				int s =	seconds / 10;
				int ss = seconds % 10;
				secondsHigh.Text = s.ToString();
				secondsLow.Text = ss.ToString();
			}
		}

		public override void SetVisible(bool visible, ZAnimation anim) 
		{
			base.SetVisible(visible, anim);
			Layout();
		}

		public override void SetBounds(ZRectangle bounds, ZAnimation anim)
		{
			// The base call is skipped when position and size are unchanged, so an identical
			// SetBounds does no further work.
			if (Bounds.Width != bounds.Width || Bounds.Height != bounds.Height || Bounds.Left != bounds.Left || Bounds.Top != bounds.Top)
				base.SetBounds(bounds, anim);
		}
   
		/// <summary>
		/// Positions the digits and separators. See Gizmo.
		/// </summary>
		public override void Layout()
		{
			// Positions depend on measured text, so slots are placed only while visible and
			// apparated; SetVisible and Apparate call Layout again.
			if (Visible && Apparated) 
			{
				int wordSpace = hoursSeparator.ZText.GetBounds().Width;
				int digitWidth = digit.ZText.GetBounds().Width;

				int pos;
				// For left alignment, pos starts at the full width of six digits and two
				// separators, so the hour slots end at x = 0. Any alignment without the Left bit
				// instead counts back from the right edge of Bounds. Example: digitWidth 10 and
				// wordSpace 4 give pos 68, seconds at 58 and 48, separator at 44, minutes at 34
				// and 24 (minuteTranslation 24), separator at 20, and hours at 10 and 0.
				if ((textAlign & ZAlign.Left) != 0)
					pos = 0 + (digitWidth * 6 + wordSpace * 2);
				else
					pos = Bounds.Width;

				secondsLow.Bounds = new ZRectangle(pos -= digitWidth, 0, digitWidth, Height);
				secondsHigh.Bounds = new ZRectangle(pos -= digitWidth, 0, digitWidth, Height);

				minutesSeparator.Bounds = new ZRectangle(pos -= wordSpace, 0, wordSpace, Height);
				minutesLow.Bounds = new ZRectangle(pos -= digitWidth, 0, digitWidth, Height);
				minutesHigh.Bounds = new ZRectangle(pos -= digitWidth, 0, digitWidth, Height);
				
				if ((textAlign & ZAlign.Left) != 0)
					minuteTranslation = pos;
				else
					minuteTranslation = 0;				
				// The offset is reapplied here while hours are hidden, because new font sizes may
				// have moved the minute slots.
				if (!hoursSeparator.Visible)
					 SetTranslation(minuteTranslation, 0);
				
				// The hour slots are placed even while hidden, so SetTime only needs to make them
				// visible.
				hoursSeparator.Bounds = new ZRectangle(pos -= wordSpace, 0, wordSpace, Height);
				hoursLow.Bounds = new ZRectangle(pos -= digitWidth, 0, digitWidth, Height);
				hoursHigh.Bounds = new ZRectangle(pos -= digitWidth, 0, digitWidth, Height);
			}
			// The base layout runs even when the slot placement above was skipped.
			base.Layout();
		}
		
		#region private stuff:
		/// <summary>
		/// Only the Left bit is checked; the Align setter reruns Layout.
		/// </summary>
		private ZAlign textAlign = ZAlign.Left;
		private int minuteTranslation = 0;
		private int lastTimeInSeconds = -1;
		#endregion
	}
}
