/*
 * Builds an editable text field from KeyboardEvents posted through ZContext, which it receives
 * only while it is shown. A key appends a character, '\b' deletes the last one, '\x7f' clears and
 * '\n' is ignored. The Text setter picks a large or small font size by comparing the text length
 * with a threshold. PrepareText turns the text into its displayed form. In secret mode it masks
 * the characters and briefly shows the last one typed, it wraps lines at hardWrapLimit and it adds
 * a '|' cursor. Every Update posts a TextInputChangedEvent with the new text.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Sounds;

namespace Products.Gizmos
{
	public class TextInputChangedEvent : ZEvent
	{
		public readonly ZString Text;
		
		public TextInputChangedEvent(ZString text)
		{
			this.Text = text;
		}
		
		public override string ToParamString()
		{
			return string.Format("{0}, Text={1}", base.ToParamString(), Text);
		}
	}
  
  // this will handle keyboard events directly.
	public class TextInputGizmo : TextGizmo, IZEventHandler
	{
		static readonly ZString sTextInputGizmo = "TextInputGizmo";
		
		public TextInputGizmo() : base()
		{
		}
		
		/// <summary>
		/// A lengthLimit of 0 means there is no limit on length.
		/// </summary>
		int lengthLimit;
		int sizeThreshold;
		int largeSize;
		int smallSize;
		int hardWrapLimit;
		bool secret;
		/// <summary>
		/// Set when PrepareText sees the text grow by more than one character at once. The next
		/// keystroke in secret mode then starts from empty instead of appending.
		/// </summary>
		bool initialTextSet;
    
    public int LengthLimit
    {
      set
      {
				if (lengthLimit != value)
        {
					lengthLimit = value;
					// Lowering the limit cuts off existing text that is now too long.
					if (lengthLimit > 0 && Text != null && Text.Length > lengthLimit)
					{
						Text = Text.Substring(0, lengthLimit);
						Update();
					}
        }
      }
      get
      {
        return lengthLimit;
      }
    }
		
		public int SizeThreshold
		{
			set
			{
				if (sizeThreshold != value)
				{
					sizeThreshold = value;
					// For example, with a threshold of 10 and 4 characters of text, largeSize is
					// used.
					if (sizeThreshold > 0 && Text.Length < sizeThreshold)
					{
						Size = largeSize;
					}
					else
					{
						Size = smallSize;
					}
				}
			}
			get
			{
				return sizeThreshold;
			}
		}
		
		public int LargeSize
		{
			set
			{
				if (largeSize != value)
				{
					largeSize = value;
					if (sizeThreshold > 0 && Text.Length < sizeThreshold)
					{
						Size = largeSize;
					}
				}
			}
			get
			{
				return largeSize;
			}
		}

		public int SmallSize
		{
			set
			{
				if (smallSize != value)
				{
					smallSize = value;
					// When the threshold is 0, every length counts, so smallSize is always
					// applied.
					if (Text.Length >= sizeThreshold)
					{
						Size = smallSize;
					}
				}
			}
			get
			{
				return smallSize;
			}
		}

		public int HardWrapLimit
		{
			set
			{
				if (hardWrapLimit != value)
				{
					hardWrapLimit = value;
					Update();
				}
			}
			get
			{
				return hardWrapLimit;
			}
		}

		public bool Secret
		{
			set
			{
				if (secret != value)
				{
					secret = value;
					Update();
				}
			}
			get
			{
				return secret;
			}
		}

		public override ZString Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				if (value != null)
				{
					// A threshold of 0 always gives largeSize; otherwise text shorter than the
					// threshold gets largeSize.
					if (sizeThreshold == 0 || value.Length < sizeThreshold)
					{
						Size = largeSize;
					}
					else
					{
						Size = smallSize;
					}
				}
				base.Text = value;
			}
		}

		public override void Apparate()
		{
			// Registering before the base appears means keystrokes reach HandleEvent while the
			// field is shown. Disapparate undoes this and drops any pending reveal timer.
			ZContext.Context.RegisterEventHandler(this, typeof(KeyboardEvent));
			base.Apparate();
		}
		
		public override void Disapparate()
		{
			base.Disapparate();
			ZContext.Context.UnregisterEventHandler(this, typeof(KeyboardEvent));
			
			if (updateTimer != null)
			{
				updateTimer.Dispose();
				updateTimer = null;
			}
		}
		
		protected override void Update()
		{
			base.Update();
			ZContext.Context.PostEvent(new TextInputChangedEvent(Text));
		}
		
		ZTimer updateTimer;
		ZString previousText = ZStrings.Empty;
		
		protected override ZString PrepareText(ZString txt)
		{
			bool updateNotification = false;
			
			if (previousText != txt)
			{
				// Growth by one character, or any shrink, counts as typing. For example, going
				// from "ab" to "abc" sets updateNotification, so secret mode shows "••c" and
				// starts the timer.
				if (txt.Length > previousText.Length + 1)
				{
					// we got a bunch at once
					initialTextSet = true;
				}
				else
				{
					updateNotification = true;
				}
				previousText = txt;
			}
			
			if (secret)
			{
				string maskedText = "";
				int len = updateNotification ? txt.Length - 1 : txt.Length;
				for (int i = 0; i < len; i++)
				{
					maskedText += "•";
				}
				// Guards against empty text: len is -1 there, so nothing is masked and no
				// character is revealed.
				if (updateNotification && txt.Length > 0)
				{
					maskedText += txt[len];
					ResetUpdateTimer();
				}
				txt = ZString.Create(maskedText);
			}

			txt = AddSpacesForWrap(txt);
			
			// The cursor is added after wrapping, so it ends the last line.
			txt += "|";

			return txt;
		}
		
		void ResetUpdateTimer()
		{
			if (updateTimer == null)
			{
				// After 3000 ms HandleUpdateTimer re-renders the field. The text is then unchanged
				// from previousText, so the last character is masked too, turning "••c" into
				// "•••".
				updateTimer = new ZTimer(sTextInputGizmo, 3000);
				updateTimer.OnTimerExpire += new ZTimer.TimerFiredDelegate(HandleUpdateTimer);
			}
			updateTimer.Reset();
		}
		
		void HandleUpdateTimer(ZTimer timer, long time)
		{
			updateTimer.Dispose();
			updateTimer = null;
			
			// Clears textResource before Update so the masked text is drawn again.
			textResource = null;
			Update();
		}
		
		ZString AddSpacesForWrap(ZString txt)
		{
			// Splits the text into at most four lines at multiples of hardWrapLimit. For example,
			// with a limit of 10, a 15-character text falls in the second branch and gets two
			// lines. Text longer than three limits puts all the remainder on the fourth line.
			if (hardWrapLimit == 0)
			{
				return txt;
			}
			if (txt.Length <= hardWrapLimit)
			{
				// do nothing
			}
			else if (txt.Length <= (2 * hardWrapLimit))
			{
				txt = ZString.Format("{0}\n{1}", txt.Substring(0, hardWrapLimit), txt.Substring(hardWrapLimit, txt.Length));
			}
			else if (txt.Length <= (3 * hardWrapLimit))
			{
				txt = ZString.Format("{0}\n{1}\n{2}", txt.Substring(0, hardWrapLimit), txt.Substring(hardWrapLimit, 2 * hardWrapLimit), txt.Substring(2 * hardWrapLimit, txt.Length));
			}
			else
			{
				txt = ZString.Format("{0}\n{1}\n{2}\n{3}", txt.Substring(0, hardWrapLimit), txt.Substring(hardWrapLimit, 2 * hardWrapLimit), txt.Substring(2 * hardWrapLimit, 3 * hardWrapLimit), txt.Substring(3 * hardWrapLimit, txt.Length));
			}
			return txt;
		}
		
		public bool HandleEvent(ZEvent evt)
		{
			KeyboardEvent update = evt as KeyboardEvent;
			
			if (update != null)
			{
				// A secret field that was filled all at once is replaced, not appended to, by the
				// next key.
				ZString old = (Text == null || (secret && initialTextSet)) ? ZStrings.Empty : Text;
				
				initialTextSet = false;
				
				switch (update.Key)
				{
          case '\n':
          break;
          case '\x7f':
            Text = ZStrings.Empty; 
          break;
          case '\b':
            // Backspace on empty text leaves it empty.
            Text = old.Length == 0 ? ZStrings.Empty : old.Substring(0, old.Length - 1);
          break;
					default:
          {
						if (lengthLimit == 0 || old.Length < lengthLimit)
						{
							Text = old.ToString() + update.Key;
						}
						else
						{
							// When the text is at the limit, the bonk sound plays instead of
							// adding the key.
							ZSystemSounds.Play(ZSounds.bonk);
						}
          }
          break;
				}
				// Every KeyboardEvent is consumed, including the ignored '\n'.
				return true;
			}
			return false;
		}

		ZString IZEventHandler.Name
		{
			get
			{
				// The event handler uses the gizmo's own Name.
				return Name;
			}
		}
	}
}
