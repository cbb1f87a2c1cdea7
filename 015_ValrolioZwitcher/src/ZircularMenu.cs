/*
 * Draws a wheel-shaped launcher strip. The current Zwapplet icon sits big in the centre, up to two
 * visible neighbours on each side sit in small slots, and the rest are parked just off the left or
 * right edge. Wheel and button input go to Turn, which adds to the pending step count in turns.
 * Spin then moves index across visible entries, plays a tick or end sound, and asks LayoutIcons to
 * animate, while the timer drains steps queued during an animation one at a time. Select posts a
 * MenuSelectEvent whose index counts hidden entries too, so it lines up with Items.
 */
using System;
using System.Collections;

using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Sounds;
using ZAP.Utils;
using Valrolio.Gizmos;

namespace ValrolioZwitcher
{
	public class ZircularMenu : Gizmo
	{
		/// <summary>
		/// Height of the gizmo; every child rectangle below is placed relative to it, e.g. the
		/// label top at 175 - 40 = 135.
		/// </summary>
		static int HEIGHT = 175;
		/// <summary>
		/// Icon sizes in pixels for the small and big slots; Zwapplet also builds its image file
		/// names from these two values.
		/// </summary>
		internal static int SMALL = 70;
		internal static int BIG = 120;
		static int LABEL_WIDTH = 139;

		static int[] xs = new int[] {-50, 30, 120, 210, 290 };
		static int[] ys = new int[] {140, 105, 80, 105, 140 };

		/// <summary>
		/// Ordered entries, hidden ones included; index and MenuSelectEvent positions refer to this
		/// list.
		/// </summary>
		ArrayList items;
		int index;
		/// <summary>
		/// Steps still to travel, positive toward the end of the list and negative toward the
		/// start; Turn adds to it and Spin subtracts what it consumes.
		/// </summary>
		int turns;
		bool turning;
		/// <summary>
		/// Set once the end sound plays, so repeated pushes against an end stay quiet until the
		/// wheel actually moves again.
		/// </summary>
		bool endBonkReached;

		ZView wheeltop;
		ZView wheelbot;
		ZView label;
		ZView labelText;

		int wheelspeed;
		int wheeldirection;

		/// <summary>
		/// Five slots from left to right; entry 2 is the centre slot, shared with smallRect.
		/// </summary>
		ZRectangle[] smallRects;
		ZRectangle bigRect;
		ZRectangle smallRect;
		ZRectangle leftRect;
		ZRectangle rightRect;

		ZTimer timer;

		public ZircularMenu(ZContext context)
		{
			wheelspeed = 200;

			Visible = false;

			timer = new ZTimer();
			timer.OnTimerExpire += TimerFired;

			wheeltop = new ZView();
			wheeltop.Resource = ZView.RootView.GetResource("wheel_top.png");
			wheeltop.Bounds = new ZRectangle(0, HEIGHT - 135, 240, 59);
			wheeltop.AttachTo(this);

			wheelbot = new ZView();
			wheelbot.Resource = ZView.RootView.GetResource("wheel_bottom.png");
			wheelbot.Bounds = new ZRectangle(0, HEIGHT - 76, 240, 76);
			wheelbot.AttachTo(this);

			label = new ZView();
			// x = (240 - 139) / 2 = 50 centres the label on the 240-wide menu.
			label.Bounds = new ZRectangle((240-LABEL_WIDTH)/2, HEIGHT - 40, LABEL_WIDTH, 37);
			label.Resource = ZView.RootView.GetResource("textBox.png");
			label.AttachTo(this);

			labelText = new ZView();
			labelText.Bounds = new ZRectangle(0, -2, LABEL_WIDTH, 37);
			labelText.AttachTo(label);

			Bounds = new ZRectangle(0, 0, 240, HEIGHT);
			// Icon slots along the wheel: two left of the current one, two right, and one off each side.
			bigRect = new ZRectangle(60, HEIGHT - 200, 120, 120);
			smallRect = new ZRectangle(85, HEIGHT - 175, 70, 70);
			smallRects = new ZRectangle[] { new ZRectangle(-20, HEIGHT - 135, 70, 70), new ZRectangle(30, HEIGHT - 160, 70, 70),
				smallRect, new ZRectangle(140, HEIGHT - 160, 70, 70), new ZRectangle(190, HEIGHT - 135, 70, 70) };
			leftRect = new ZRectangle(-70, HEIGHT - 110, 70, 70);
			rightRect = new ZRectangle(240, HEIGHT - 110, 70, 70);

			// Registry value, default 300, scaling every step duration in Spin and the settle
			// animations.
			wheelspeed = ZRegistry.Instance.GetInt("system.menu.speed", 300);
			// Multiplies wheel deltas in HandleUIEvent, so a value of -1 reverses the wheel.
			wheeldirection = ZRegistry.Instance.GetInt("system.menu.direction", 1);
		}

		public ArrayList Items
		{
			get { return items; }
			set {
				items = value;
				// Each view becomes a child of the menu so LayoutIcons can place it.
				foreach (Zwapplet item in items)
				{
					item.View.Name = item.label;
					item.View.AttachTo(this);
				}
				}
		}

		public int Index
		{
			get { return index; }
		}

		public void Load()
		{
			foreach (Zwapplet item in items)
			{
				item.Load();
			}
			if (wheeltop.Resource as ZImage != null)
			{
				(wheeltop.Resource as ZImage).Load();
			}
			if (wheelbot.Resource as ZImage != null)
			{
				(wheelbot.Resource as ZImage).Load();
			}
			if (label.Resource as ZImage != null)
			{
				(label.Resource as ZImage).Load();
			}
		}

		/// <summary>
		/// Changes only the first entry with this name, then calls Spin with no direction to move
		/// index off a now-hidden entry and redo the layout.
		/// </summary>
		public void HideZwapplet(ZString appletName)
		{
			foreach (Zwapplet item in items)
			{
				if (item.ZAppletName == appletName)
				{
					item.Visible = false;
					Spin(ZTime.Now, 0);
					return;
				}
			}
		}

		public void ShowZwapplet(ZString appletName)
		{
			foreach (Zwapplet item in items)
			{
				if (item.ZAppletName == appletName)
				{
					item.Visible = true;
					Spin(ZTime.Now, 0);
					return;
				}
			}
		}

		/// <summary>
		/// Re-lays the icons and hides the label. Each visible icon is inflated by a sixth of its
		/// height (20 px for a 120-px view) over 150 ms from now and returned over the next 250 ms.
		/// The label fades back in from now + 100 over 500 ms.
		/// </summary>
		public void Jiggle(long now)
		{
			Spin(ZTime.Now, 0);
			label.Transparency = 0;

			ZMotion motion = ZMotion.EASE_OUT | ZMotion.LINEAR;
			ZAnimation up = new ZAnimation(now, 150, motion);
			ZAnimation down = new ZAnimation(now+150, 250, motion);

			foreach (Zwapplet item in items)
			{
				if (item.Visible)
				{
					int height = item.View.Height / 6;
					ZRectangle rect = item.View.Bounds;
					item.View.SetBounds(ZRectangle.Inflate(rect, 0, height, 0, 0), up);
					item.View.SetBounds(rect, down);
				}
			}

			label.SetTransparency(255, new ZAnimation(now+100, 500, ZMotion.EASE_IN));
		}

		/// <summary>
		/// Puts the current entry in the big slot when select is true, otherwise in the centre
		/// small slot. The nearest visible entries fill slots 1 and 0 before index and slots 3 and
		/// 4 after it; other visible entries jump to leftRect or rightRect without animation.
		/// Example with seven visible entries and index 3: 2 and 1 go left, 4 and 5 go right, 0
		/// goes to leftRect and 6 to rightRect.
		/// </summary>
		void LayoutIcons(ZAnimation transition, bool select)
		{
			// While the menu is hidden, the layout is applied at once.
			if (!Visible)
			{
				transition = ZAnimation.NONE;
			}
			Zwapplet item;

			item = (Zwapplet)items[index];
			item.View.SetBounds(select ? bigRect : smallRect, transition);

			int first = index;
			int last = index;

			int j = 1;
			for (int i = index - 1; i >= 0 && j >=0; --i)
			{
				item = (Zwapplet)items[i];
				if (item.Visible)
				{
					item.View.SetBounds(smallRects[j], transition);
					--j;
					first = i;
				}
			}

			j = 3;
			for (int i = index + 1; i < items.Count && j <= 4; ++i)
			{
				item = (Zwapplet)items[i];
				if (item.Visible)
				{
					item.View.SetBounds(smallRects[j], transition);
					++j;
					last = i;
				}
			}

			for (int i = 0; i < first; ++i)
			{
				item = (Zwapplet)items[i];
				if (item.Visible)
				{
					item.View.SetBounds(leftRect);
				}
			}
			// Counts down from the last entry to last + 1.
			for (int i = items.Count; --i > last;)
			{
				item = (Zwapplet)items[i];
				if (item.Visible)
				{
					item.View.SetBounds(rightRect);
				}
			}
		}

		int Sign(int val)
		{
			return val >= 0 ? (val <= 0 ? 0 : 1) : -1;
		}

		int Abs(int val)
		{
			return val >= 0 ? val : -val;
		}

		/// <summary>
		/// Moves index by dir visible entries. The forward loop decrements dir for each visible
		/// entry it passes until dir is zero and it stands on a visible one; the backward loop
		/// mirrors this for negative dir. Both skip hidden entries and clamp at the ends. From
		/// visible index 3 with dir 2 and all entries visible, index ends at 5. A dir of 0 only
		/// settles index onto a visible entry.
		/// </summary>
		void Spin(long tm, int dir)
		{
			turns -= dir;

			int oldIndex = index;
			bool bonk = !(dir == 0);

			do
			{
				while (index < items.Count && (dir > 0 || !((Zwapplet)items[index]).Visible))
				{
					if (((Zwapplet)items[index]).Visible)
					{
						--dir;
					}
					++index;
				}
				index = Math.Min(index, items.Count - 1);

				while (index >= 0 && (dir < 0 || !((Zwapplet)items[index]).Visible))
				{
					if (((Zwapplet)items[index]).Visible)
					{
						++dir;
					}
					--index;
				}
				index = Math.Max(index, 0);
			}
			while (!((Zwapplet)items[index]).Visible && items.Count > 0);

			// Reached when no move was asked or when index stayed put. The timer stops, pending
			// steps are cleared, and the current entry is shown big with its label. The end sound
			// plays only when a move was asked but blocked.
			if (index == oldIndex || !bonk)
			{
				if (bonk && !endBonkReached)
				{
					if (!ZSystemSounds.IsSoundPlaying(ZSounds.end))
					{
						ZSystemSounds.Play(ZSounds.end);
					}
					endBonkReached = true;
				}

				// Not turning anymore
				timer.Cancel();
				turning = false;
				turns = 0;

				LayoutIcons(new ZAnimation(wheelspeed/2, ZMotion.EASE_OUT), true);
				Zwapplet cur = items[index] as Zwapplet;
				labelText.SetResource(new ZText(cur.label, "default", 13, ValrolioStyles.AlmostBlack), ZAlign.Center);
				label.SetTransparency(255, new ZAnimation(wheelspeed, ZMotion.EASE_IN));
			}
			else
			{
				ZSystemSounds.Play(ZSounds.right);
				endBonkReached = false;

				ZMotion motion = ZMotion.LINEAR;
				// A new spin starts with ease-in and the last pending step ends with ease-out;
				// steps in between stay linear.
				if (!turning)
				{
					motion |= ZMotion.EASE_IN;
				}

				if (turns == 0)
				{
					motion |= ZMotion.EASE_OUT;
				}

				if (!turning)
				{
					ZAnimation fadeout = new ZAnimation(50);
					label.SetTransparency(0, fadeout);
				}
				turning = true;

				// Steps shorten as the backlog grows. With wheelspeed 300: turns 0 gives
				// 100*300/100 = 300 ms, turns 3 gives 70*3 = 210 ms, and eight or more hit the
				// floor of 30, giving 90 ms.
				int duration = Math.Max(30, 100 - Abs(turns) * 10) * wheelspeed / 100;
				// When this expires, TimerFired takes the next single step in the direction of
				// turns.
				timer.Reset(duration);

				LayoutIcons(new ZAnimation(tm, duration, motion), turns == 0);
			}
		}

		/// <summary>
		/// The first input moves the whole amount at once via Spin(now, turns), which zeroes turns;
		/// input arriving while turning only accumulates and is drained by the timer.
		/// </summary>
		public void Turn(int dir)
		{
			if (dir == 0) return;

			turns += dir;
			if (!turning)
			{
				Spin(ZTime.Now, turns);
			}
		}

		/// <summary>
		/// i counts visible entries from the start of the list. With i = 0, Turn returns at once,
		/// so index is only reset to 0 and no layout or sound happens.
		/// </summary>
		public void TurnTo(int i)
		{
			index = 0;
			Turn(i);
		}

		/// <summary>
		/// n counts only visible entries before the match, which is what TurnTo expects; a hidden
		/// entry with that name is skipped, and false is returned if nothing matches.
		/// </summary>
		public bool TurnToZwapplet(ZString requestedName)
		{
			bool found = false;
			int n = 0;
			foreach (Zwapplet item in items)
			{
				if (item.Visible)
				{
					if (item.ZAppletName == requestedName)
					{
						found = true;
						TurnTo(n);
						break;
					}
					++n;
				}
			}
			return found;
		}


		public void Select()
		{
			LayoutIcons(ZAnimation.NONE, true);
			ZContext.Context.PostEvent(new MenuSelectEvent(this, index));
		}

		void TimerFired(ZTimer timer, long time)
		{
			if (turning)
			{
				Spin(time, Sign(turns));
			}
		}

		/// <summary>
		/// Wheel events and the listed buttons return true on both press and release, but only
		/// presses act. PlayPause, Home, Back and the volume buttons are swallowed with no effect.
		/// </summary>
		public override bool HandleUIEvent(ZUIEvent evt)
		{
			ZWheelEvent wheel = evt as ZWheelEvent;
			if (wheel != null)
			{
				Turn(wheeldirection * wheel.Delta);
				return true;
			}

			ZButtonEvent button = evt as ZButtonEvent;
			if (button != null)
			{
				switch (button.Button)
				{
				case ZButton.Up:
				case ZButton.Previous:
					if (button.State == ZButtonState.Pressed)
					{
						Turn(-1);
					}
					return true;

				case ZButton.Down:
				case ZButton.Next:
					if (button.State == ZButtonState.Pressed)
					{
						Turn(1);
					}
					return true;

				case ZButton.Select:
					if (button.State == ZButtonState.Pressed)
					{
						Select();
					}
					return true;

				case ZButton.PlayPause:
				case ZButton.Home:
				case ZButton.Back:
				case ZButton.Louder:
				case ZButton.Quieter:
					return true;

				}
			}

			return false;
		}
	}
}
