/*
 * Shows one digit that the wheel cycles through 0 to 9, wrapping at both ends. Ten digit strings
 * are built once. An index selects one of them, and Next and Previous move the index and return
 * the new digit. They do not set Text, so callers assign it. LastDigit is only stored here, and
 * the containing page reads it.
 */
using ZAP.Core;
using ZAP.Gizmos;

namespace Products.Gizmos
{
	public class DigitLoopGizmo : TextGizmo
	{
		int index;
		bool lastDigit;
		ZString[] digits = new ZString[10];

		public DigitLoopGizmo()
		{
			InitDigits();
		}

		public bool LastDigit
		{
			get
			{
				return lastDigit;
			}
			set
			{
				lastDigit = value;
			}
		}

		public ZString Zero
		{
			get
			{
				// This resets the index to 0 and returns that digit, but does not change Text.
				index = 0;
				return Digit;
			}
		}

		public ZString Next
		{
			get
			{
				index++;
				// Next wraps from 9 to 0, and Previous wraps from 0 to 9.
				if (index == digits.Length)
				{
					index = 0;
				}
				return digits[index];
			}
		}

		public ZString Previous
		{
			get
			{
				index--;
				if (index < 0)
				{
					index = digits.Length - 1;
				}
				return digits[index];
			}
		}

		public ZString Digit
		{
			get
			{
				return digits[index];
			}
		}

		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				// Values outside 0 to 9 are ignored, leaving both the index and Text unchanged.
				if (0 <= value  &&  value <= 9)
				{
					index = value;
					Text = Digit;
				}
			}
		}

		public override bool FocusCatch(FocusPageGizmo container)
		{
			// A digit that is still blank shows 0 once it takes focus.
			if (Text == ZStrings.Empty)
			{
				Text = Zero;
			}
			return base.FocusCatch(container);
		}

		public override bool HandleUIEvent(ZUIEvent evt)
		{
			ZWheelEvent wheelEvent = evt as ZWheelEvent;
			if (wheelEvent != null)
			{
				switch (wheelEvent.Direction)
				{
				case ZSpinDirection.Counterclockwise:
					Text = Previous;
					return true;
				case ZSpinDirection.Clockwise:
					Text = Next;
					return true;
				}
			}
			// Events that are not wheel events are reported as unhandled and are not passed to the
			// base class.
			return false;
		}

		private void InitDigits()
		{
			for (int i = 0; i < 10; i++)
			{
				digits[i] = new ZString(i);
			}
		}
	}
}
