/*
 * A four-digit PIN entry page. Number keys set the focused digit and Select accepts it. Focus then
 * advances until the digit marked LastDigit. Pin joins the four digits' current values.
 */
using ZAP.Core;
using ZAP.Gizmos;

namespace Products.Gizmos
{
	public class PasswordChallengePageGizmo : FocusPageGizmo
	{
		public PasswordChallengePageGizmo()
		{
		}

		public DigitLoopGizmo Digit0;
		public DigitLoopGizmo Digit1;
		public DigitLoopGizmo Digit2;
		public DigitLoopGizmo Digit3;

		public ZString Pin
		{
			get
			{
				// Each part comes from the digit's index, not its Text, so a digit left blank
				// still adds its index, which is 0 by default.
				return Digit0.Digit + Digit1.Digit + Digit2.Digit + Digit3.Digit;
			}
		}

		public override bool HandleUIEvent(ZUIEvent evt)
		{
			ZButtonEvent buttonEvent = evt as ZButtonEvent;
			if (buttonEvent != null)
			{
				if (buttonEvent.Button == ZButton.Select
					|| (int) ZButton.Num0 <= (int) buttonEvent.Button
					&&  (int) buttonEvent.Button <= (int) ZButton.Num9)
				{
					DigitLoopGizmo digitLoop = focus as DigitLoopGizmo;
					if (digitLoop != null)
					{
						if ((int) ZButton.Num0 <= (int) buttonEvent.Button
							&&  (int) buttonEvent.Button <= (int) ZButton.Num9)
						{
							// For example, Num7 minus Num0 gives index 7, and the digit shows "7".
							digitLoop.Index = (int) buttonEvent.Button - (int) ZButton.Num0;
						}
						if ( ! digitLoop.LastDigit)
						{
							AdvanceFocus(false);
							return true;
						}
					}
					// On the last digit, or when focus is not a digit, the event is reported
					// unhandled and is not passed to the base class.
					return false;
				}
			}
			return base.HandleUIEvent(evt);
		}

		public void FocusFirstDigit()
		{
			SetFocus(Digit0);
		}

		/// <summary>
		/// All four digits are blanked, and focus returns to the first one.
		/// </summary>
		public void ResetDigits()
		{
			Digit0.Text = ZStrings.Empty;
			Digit1.Text = ZStrings.Empty;
			Digit2.Text = ZStrings.Empty;
			Digit3.Text = ZStrings.Empty;
			FocusFirstDigit();
		}
	}
}
