using System;

using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
	/// <summary>
	/// <para>
	/// Generated when a gizmo loses or receives focus.</para>
	/// <para>
	/// This event is posted by <see cref="ZAP.Gizmos.FocusPageGizmo.SetFocus(ZAP.Gizmos.Gizmo)"/>.</para>
	/// <para>
	/// <b>NOTE:</b> Do not use this event to make a <i>"return false so event does not fall through"</i> decision. Instead call <see cref="ZAP.Gizmos.FocusPageGizmo.InputGrab(ZAP.Gizmos.Gizmo)"/></para>
	/// </summary>
	/// <seealso cref="ZAP.Gizmos.FocusPageGizmo.SetFocus(ZAP.Gizmos.Gizmo)"/>
	/// <seealso cref="ZAP.Gizmos.FocusPageGizmo.AdvanceFocus()"/>
	/// <seealso cref="ZAP.Gizmos.FocusPageGizmo.RetreatFocus()"/>
	/// <seealso cref="ZAP.Gizmos.FocusPageGizmo.InputGrab(ZAP.Gizmos.Gizmo)"/>
	/// <seealso cref="ZAP.Gizmos.FocusPageGizmo.InputRelease(ZAP.Gizmos.Gizmo)"/>
	/// <seealso cref="Gizmo.FocusCatch(ZAP.Gizmos.FocusPageGizmo)"/>
	/// <seealso cref="Gizmo.FocusRelease()"/>
	/// <seealso cref="ZAP.Gizmos.FocusPageGizmo.FindNextClosestFocus()"/>
	/// <seealso cref="ZAP.Gizmos.FocusPageGizmo.FindPreviousClosestFocus()"/>
	/// <seealso cref="ZAP.Gizmos.FocusPageGizmo.FindFirstFocus()"/>
	/// <seealso cref="ZAP.Gizmos.FocusPageGizmo.FindLastFocus()"/>
	public class GizmoFocusChangeEvent : ZTimerEvent
	{
		/// <summary>
		/// Either reference may be null: null old means first focus, and null new means focus was
		/// cleared or refused.
		/// </summary>
		public readonly Gizmo oldFocus;
		public readonly Gizmo newFocus;

		/// <summary>
		/// Constructor
		/// </summary>
		public GizmoFocusChangeEvent(int delay, Gizmo oldFocus, Gizmo newFocus) : base(delay)
		{
			this.oldFocus = oldFocus;
			this.newFocus = newFocus;
		}


		public override string ToParamString()
		{
			if(oldFocus == null)
				return String.Format("{0}, from null to {1}", base.ToParamString(), newFocus);
			if(newFocus == null)
				return String.Format("{0}, from {1} to null", base.ToParamString(), oldFocus);
			// This always holds once the two checks above are passed, so the fallback below is
			// never reached.
			if(oldFocus != null && newFocus != null)
				return String.Format("{0}, from {1} to {2}", base.ToParamString(), oldFocus, newFocus);
			// default
			return String.Format("{0}", base.ToParamString());
		}
	}
}
