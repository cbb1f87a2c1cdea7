/*
 * Tracks which child gizmo holds focus on a page, moves it by FocusOrder when the wheel turns or a
 * directional button is pressed, and draws a highlight view behind the focused gizmo.
 * HandleUIEvent turns input into AdvanceFocus or RetreatFocus calls. Those use the Find methods to
 * pick a target and then SetFocus to hand focus over. Within this class only SetFocus assigns the
 * focus field: it releases the old gizmo, drops any input grab, may discard the highlight, and
 * posts a GizmoFocusChangeEvent. Child FocusPageGizmos with FocusNone are searched recursively, so
 * their focusable children join this page's ordering.
 */
using System;

using ZAP.Core;
using ZAP.Graphics;
using ZAP.Network;
using ZAP.Sounds;

namespace ZAP.Gizmos
{
	/// <summary>
	/// Summary description for ZFocusPageGizmo.
	/// </summary>
	public class FocusPageGizmo : PageGizmo
	{
		/* Protected  */

		protected Gizmo focus;
		/// <summary>
		/// Resource name for the highlight; setting it through FocusImageName applies it to
		/// focusImage once that view exists.
		/// </summary>
		private ZString focusImageName = ZStrings.Empty;
		/// <summary>
		/// Highlight view. SetFocusBounds creates it, and SetFocus detaches it and sets it to null
		/// when focus is cleared.
		/// </summary>
		protected ZView focusImage;

		/// <summary>
		/// Temporary highlight image name; it stays in use across SetFocusBounds calls until one of
		/// them passes an empty name.
		/// </summary>
		private ZString focusTempImageName = ZStrings.Empty;

		/// <summary>
		/// While true, every event goes to the focused gizmo first. SetFocus resets it, so a grab
		/// never carries over to another gizmo.
		/// </summary>
		protected bool inputGrabbed;
		/// <summary>
		/// Wrap flag passed by wheel and button navigation and by the parameterless AdvanceFocus
		/// and RetreatFocus.
		/// </summary>
		private bool wrapFocus;
		/// <summary>
		/// When false, button events skip the focus navigation and go straight to the base handler.
		/// </summary>
		protected bool buttonsChangeFocus = true;

		/* Public    */

		public FocusPageGizmo() : base() {}

		public bool ButtonsChangeFocus
		{
			get { return buttonsChangeFocus; }
			set { buttonsChangeFocus = value; }
		}

		public ZString FocusImageName
		{
			get
			{
				return (focusImageName != null)? focusImageName : ZStrings.Empty;
			}
			set
			{
				focusImageName = value;
				// Without a highlight view there is nothing to update; SetFocusBounds applies the
				// stored name when it creates the view.
				if(focusImage == null)
					return;
				if(focusImageName == ZStrings.Empty)
					focusImage.SetResource(null);
				else if(this.Apparated)
					try
					{
						// Loads only when apparated; otherwise Apparate loads the name later
						// because the resource is still null.
						focusImage.Resource = ZView.RootView.GetResource(focusImageName);
					}
					catch(System.IO.FileNotFoundException ex)
					{
						// The grey colour is not a ZImage, so SetFocusBounds keeps the requested
						// bounds instead of sizing to an image.
						focusImage.Resource = ZColors.Grey;
					}
			}
		}

		public override void Apparate()
		{
			// Gives the page an initial focus the first time it is shown; with focus null this
			// picks the lowest FocusOrder.
			if(focus == null)
				this.AdvanceFocus();

			// Covers a name set before apparating, which the FocusImageName setter did not load.
			if(focusImage != null && focusImage.Resource == null
				&& focusImageName != ZStrings.Empty)
			{
				focusImage.Resource = ZView.RootView.GetResource(focusImageName);
			}
		}

		public override void Activate()
		{
			if(focus == null)
				this.AdvanceFocus();

			base.Activate();
		}

		public override void Disapparate()
		{
		}

		public override void Deactivate()
		{
			// Clearing focus releases the gizmo, drops the highlight and posts a change event
			// before the base class deactivates.
			this.SetFocus(null);

			base.Deactivate();
		}

		/*
		 * We allow the widget to grab all input within its event, via this.
		 */
		public void InputGrab(Gizmo g)
		{
			// Only the gizmo currently holding focus can grab input; requests from other gizmos
			// are ignored.
			if(this.focus == g)
				inputGrabbed = true;
		}

		public void InputRelease(Gizmo g)
		{
			if(this.focus == g)
				inputGrabbed = false;
		}

		public override bool HandleUIEvent(ZUIEvent evt)
		{
			// If input has been grabbed, then we pass all events to it. No exceptions.
			//
			if(inputGrabbed && focus.HandleUIEvent(evt)) return true;

			// We always swallow any wheel event that comes to us.
			//
			ZWheelEvent wheelEvt = evt as ZWheelEvent;
			// Only the two spin directions are consumed here; any other direction falls through to
			// the button check and the base handler.
			if(wheelEvt != null)
			{
				if(wheelEvt.Direction == ZSpinDirection.Counterclockwise)
				{
					RetreatFocus(wrapFocus);
					return true;
				}
				else if(wheelEvt.Direction == ZSpinDirection.Clockwise)
				{
					AdvanceFocus(wrapFocus);
					return true;
				}
			}

			ZButtonEvent btnEvt = evt as ZButtonEvent;
			if(buttonsChangeFocus && btnEvt != null)
			{
				switch(btnEvt.Button)
				{
					case ZButton.Up:
					case ZButton.Left:
					case ZButton.Previous:
						switch(btnEvt.State)
						{
							case ZButtonState.Pressed:
							case ZButtonState.Held:
							case ZButtonState.Repeat:
							{
								if(btnEvt.State == ZButtonState.Pressed) this.RequestButtonDetails(btnEvt, 500, 50); // set button repeat speeds

								// A move plays the up sound. Reaching the end without wrapping
								// makes RetreatFocus return false, which plays bonk.
								if(this.RetreatFocus(wrapFocus))
									ZSystemSounds.Play(ZSounds.up);
								else
									ZSystemSounds.Play(ZSounds.bonk);
								break;
							}
							default: break;
						}
						// The event is consumed for every state of these buttons, including states
						// that move nothing, so they never reach the base handler.
						return true;

					case ZButton.Down:
					case ZButton.Right:
					case ZButton.Next:
						switch(btnEvt.State)
						{
							case ZButtonState.Pressed:
							case ZButtonState.Held:
							case ZButtonState.Repeat:
							{
								if(btnEvt.State == ZButtonState.Pressed) this.RequestButtonDetails(btnEvt, 500, 50); // set button repeat speeds

								if(this.AdvanceFocus(wrapFocus))
									ZSystemSounds.Play(ZSounds.up);
								else
									ZSystemSounds.Play(ZSounds.bonk);
								break;
							}
							default: break;
						}
						return true;

					default: break;
				}
			}
			return base.HandleUIEvent(evt);
		}

		/*
		 * NEW: We only find the next focus if we are an exact child.
		 * NEW: We look at all FocusOrder=-1 children for other FocusOrder!=-1
		 * NEW: children.  Other FocusOrder=-1 children bypassed, and need
		 * NEW: to call this to find focus widgets under them.
		 */
		public Gizmo FindNextClosestFocus()
		{
			Gizmo best = null;
			if(focus == null)
				return FindFirstFocus();

			foreach(ZView v in Children)
			{
				Gizmo g = v as Gizmo;
				if(g == null) continue;

				//
				// Normal focus
				//
				if(g.FocusOrder != FocusNone && g.Visible && g.Transparency > 0)
				{
					// Only positive distances count, and the smallest wins. With focus at 3 and
					// children at 1, 4 and 7, the distances are -2, 1 and 4, so 4 is chosen. On a
					// tie the earlier child is kept.
					int distance = g.FocusOrder - focus.FocusOrder;
					if(distance > 0)
						if (best == null || distance <
							best.FocusOrder - focus.FocusOrder)
						{
							best = g;
						}
				}
				//
				// FocusPageGizmo
				//
				else
					if(g.GetType().Equals(typeof(FocusPageGizmo))
					|| g.GetType().IsSubclassOf(typeof(FocusPageGizmo)))
				{
					// If the page is hidden or transluscent, we quit.
					//
					if(!g.Visible || g.Transparency <= 0) continue;

					// The nested page searches relative to its own focus field, or returns its
					// first focusable gizmo if it has none. The result is then measured against
					// this page's focus.
					g = ((FocusPageGizmo)g).FindNextClosestFocus();
					if(g == null) continue;

					int distance = g.FocusOrder - focus.FocusOrder;
					if(distance > 0)
						if (best == null || distance <
							best.FocusOrder - focus.FocusOrder)
						{
							best = g;
						}
				}
			}
			return best;
		}

		public Gizmo FindPreviousClosestFocus()
		{
			Gizmo best = null;
			if(focus == null)
				return FindLastFocus();

			foreach(ZView v in Children)
			{
				Gizmo g = v as Gizmo;
				if(g == null) continue;

				//
				// Normal focus
				//
				if (g.FocusOrder != FocusNone && g.Visible && g.Transparency > 0)
				{
					// Only negative distances count, and the one nearest zero wins. With focus at
					// 5 and children at 2, 4 and 8, 4 is chosen.
					int distance = g.FocusOrder - focus.FocusOrder;
					if (distance < 0)
						if (best == null || distance >
							best.FocusOrder - focus.FocusOrder)
						{
							best = g;
						}
				}
				//
				// FocusPageGizmo
				//
				else
					if (g.GetType().Equals(typeof(FocusPageGizmo))
					|| g.GetType().IsSubclassOf(typeof(FocusPageGizmo)))
				{
					// If the page is hidden or transluscent, we quit.
					//
					if(!g.Visible || g.Transparency <= 0) continue;

					g = ((FocusPageGizmo)g).FindPreviousClosestFocus();
					if(g == null) continue;

					int distance = g.FocusOrder - focus.FocusOrder;
					if (distance < 0)
						if (best == null || distance >
							best.FocusOrder - focus.FocusOrder)
						{
							best = g;
						}
				}
			}
			return best;
		}

		public Gizmo FindFirstFocus()
		{
			Gizmo best = null;

			foreach(ZView v in Children)
			{
				Gizmo g = v as Gizmo;
				if(g == null) continue;

				//
				// Normal focus
				//
				if(g.FocusOrder != FocusNone && g.Visible && g.Transparency > 0)
				{
					// Lowest FocusOrder wins; equal orders keep the earlier child.
					if (best == null || (g.FocusOrder < best.FocusOrder))
						best = g;
				}
				//
				// FocusPageGizmo
				//
				else if (g.GetType().Equals(typeof(FocusPageGizmo))
					|| g.GetType().IsSubclassOf(typeof(FocusPageGizmo)))
				{
					// If the page is hidden or transluscent, we quit.
					//
					if(!g.Visible || g.Transparency <= 0) continue;

					g = ((FocusPageGizmo)g).FindFirstFocus();
					if(g == null) continue;
					if(best == null || (g.FocusOrder < best.FocusOrder))
						best = g;
				}
			}
			return best;
		}

		public Gizmo FindLastFocus()
		{
			Gizmo best = null;
			foreach(ZView v in Children)
			{
				Gizmo g = v as Gizmo;
				if(g == null) continue;

				//
				// Normal focus
				//
				if(g.FocusOrder != FocusNone && g.Visible && g.Transparency > 0)
				{
					// Highest FocusOrder wins; equal orders keep the earlier child.
					if (best == null || (g.FocusOrder > best.FocusOrder))
						best = g;
				}
				//
				// FocusPageGizmo
				//
				else if (g.GetType().Equals(typeof(FocusPageGizmo))
					|| g.GetType().IsSubclassOf(typeof(FocusPageGizmo)))
				{
					// If the page is hidden or transluscent, we quit.
					//
					if(!g.Visible || g.Transparency <= 0) continue;

					g = ((FocusPageGizmo)g).FindLastFocus();
					if(g == null) continue;
					if(best == null || (g.FocusOrder > best.FocusOrder))
						best = g;
				}
			}
			return best;
		}

		public void SetFocus(Gizmo newFocus)
		{
			Gizmo oldFocus = focus;

			if(focus != null)
			{
				focus.FocusRelease();
				// The grab belonged to the old gizmo, so it is dropped along with its focus.
				inputGrabbed = false;
			}
			focus = newFocus;
			if(newFocus != null)
				if(!newFocus.FocusCatch(this))	// set to null if not accepted
					focus = newFocus = null;		// could happen while app shutting down

			// With no focus, the highlight is detached and forgotten, so the next SetFocusBounds
			// builds a fresh one.
			if(newFocus == null && focusImage != null)
			{
				focusImage.Detach();
				focusImage = null;
			}

			// Posted even when the new gizmo declined focus, in which case the event reports null
			// as the new focus.
			ZContext.Context.PostEvent(new GizmoFocusChangeEvent(0, oldFocus, newFocus));
		}

		public bool AdvanceFocus()	{ return AdvanceFocus(wrapFocus); }
		public bool AdvanceFocus(bool loop)
		{
			bool succeed = false;

			Gizmo newFocus = FindNextClosestFocus();
			if(newFocus == null)
				if(loop)
					newFocus = FindFirstFocus();

			// A target with the same FocusOrder as the current focus is not a change. Wrapping
			// back onto the only focusable gizmo therefore returns false.
			if(newFocus != null)
				if(focus == null || newFocus.FocusOrder != focus.FocusOrder)
				{
					SetFocus(newFocus);
					succeed = true;
				}

			// If no target exists and the focused gizmo is hidden, focus is cleared and this
			// counts as success.
			if(newFocus == null && focus != null && !focus.Visible)
			{
				SetFocus(null);		// remove focus if on widget has been removed
				succeed = true;
			}

			return succeed;
		}

		public bool RetreatFocus()	{ return RetreatFocus(wrapFocus); }
		public bool RetreatFocus(bool loop)
		{
			bool succeed = false;

			Gizmo newFocus = FindPreviousClosestFocus();
			if (newFocus == null)
				if (loop)
					newFocus = FindLastFocus();

			if (newFocus != null)
				if (focus == null || newFocus.FocusOrder != focus.FocusOrder)
				{
					SetFocus(newFocus);
					succeed = true;
				}

			if(newFocus == null && focus != null && !focus.Visible)
			{
				SetFocus(null);		// remove focus if on widget has been removed
				succeed = true;
			}

			return succeed;
		}

		public void SetFocusBounds(ZRectangle bounds)
		{
			SetFocusBounds(bounds, ZAnimation.NONE);
		}

		public virtual void SetFocusBounds(ZRectangle bounds, ZAnimation anim)
		{ SetFocusBounds(bounds, anim, ZStrings.Empty); }


		public virtual void SetFocusBounds(ZRectangle bounds, ZAnimation anim, ZString tempImageName)
		{
			if(focusImage == null)
			{
				focusImage = new ZView();
				if(focusImageName == ZStrings.Empty)
					focusImageName = "Grey";
				FocusImageName = focusImageName;
				// The first placement is not animated, so the new highlight appears directly at
				// its bounds.
				anim = ZAnimation.NONE;
				focusImage.AttachTo(this);
			}
			// Images switch only when a temporary image is active or requested; passing an empty
			// name while one is active restores the normal image.
			if (this.focusTempImageName != ZStrings.Empty || tempImageName != ZStrings.Empty)
			{
				this.focusTempImageName = tempImageName;
				if (this.focusTempImageName != ZStrings.Empty)
				{
					focusImage.Resource = (ZImage)ZView.RootView.GetResource(this.focusTempImageName);
				}
				else
				{
					focusImage.Resource = (ZImage)ZView.RootView.GetResource(this.focusImageName);
				}
			}

			// Sizes the bounds to the image and centres it on the target. Left 100 and width 40
			// with a 60-wide image gives left 100 - (60-40)/2 = 90 and width 60; odd differences
			// round toward zero.
			ZImage img = focusImage.Resource as ZImage;
			if(img != null)
				bounds = new ZRectangle(bounds.Left - (img.Width-bounds.Width)/2,
										bounds.Top - (img.Height-bounds.Height)/2,
										img.Width, img.Height);

			focusImage.SetBounds(bounds, anim);
			// Keeps the highlight behind the page's other children.
			focusImage.MoveToBack();
		}
	}
}
