/*
 * Slider bound to a SettingsRange. Wheel turns move it by the range's Step and write the result
 * back into the range, and Select or Previous confirms. A referring SettingsNodeRange with
 * ImmediateAction runs its action on every step rather than on confirm. After confirming, the page
 * is popped if the node asks for it and a page stack is set.
 */
using System;
using ZAP.Core;
using ZAP.Gizmos;

namespace Products.Settings
{
	public class SettingsSliderGizmo : SliderGizmo, ISettingsReferringNodeProvider
	{
		public SettingsSliderGizmo()
		{
		}

		public ISettingsActionProvider ReferringNode
		{
			get
			{
				return referringNode;
			}

			set
			{
				referringNode = value;

				// The flag is only refreshed when the new node is a SettingsNodeRange; any other
				// node leaves the earlier value in place.
				SettingsNodeRange range = referringNode as SettingsNodeRange;
				if (range != null)
					ReferringNodeNeedsImmediateAction = range.ImmediateAction;
			}
		}

		public PageStackGizmo PageStack
		{
			set
			{
				pageStack = value;
			}

			get
			{
				return pageStack;
			}
		}

		public SettingsRange Range
		{
			get
			{
				return range;
			}

			set
			{
				range = value;

				// Copies the range into the slider, so the range must be non-null here.
				NumberMin = range.Min;
				NumberMax = range.Max;
				Number    = range.Value;
			}
		}

		public override bool HandleUIEvent(ZUIEvent evt)
		{
			ZWheelEvent wheelEvent = evt as ZWheelEvent;
			if (wheelEvent != null)
			{
				switch (wheelEvent.Direction)
				{
					case ZSpinDirection.Clockwise:
						ChangeSlider(range.Step);
						break;

					case ZSpinDirection.Counterclockwise:
						ChangeSlider(-range.Step);
						break;
				}
				
				// Wheel events are consumed even for other directions.
				return true;
			}

            ZButtonEvent btnEvent = evt as ZButtonEvent;
			if (btnEvent != null)
			{
				switch (btnEvent.Button) 
				{
					case ZButton.Select: 
					case ZButton.Previous: 
						if (btnEvent.State == ZButtonState.Pressed)
						{
							if (ReferringNode != null)
							{
								if (!ReferringNodeNeedsImmediateAction) // If we needed immediate action, then we already did it
									ReferringNode.Action();

								if (ReferringNode.PopAfterAction && (pageStack != null))
									pageStack.Pop();
							}
							return true;
						}					
						break;
				}
			}
			return base.HandleUIEvent(evt);
		}

		/// <summary>
		/// With Step 5 and Number 40, a clockwise turn sets Number to 45 and range.Value to 45
		/// before any immediate action runs.
		/// </summary>
		private void ChangeSlider(int c)
		{
			Number = Number + c;
			range.Value = (int)Number;

			if ((ReferringNode != null) && ReferringNodeNeedsImmediateAction)
				ReferringNode.Action();
		}

		private ISettingsActionProvider referringNode = null;	
		private PageStackGizmo pageStack;

		private SettingsRange range = null;

		private bool ReferringNodeNeedsImmediateAction = false;
	}
}
