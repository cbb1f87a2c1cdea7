/*
 * Builds a settings row made of one tristate control and two text labels. The base class only
 * holds the three child slots. The concrete item creates the children, stores each one in both its
 * own readonly field and the matching base field, and then styles them and attaches them to
 * itself. The checkbox variant relies on the base constructor having run first. It then lays out
 * the control and the first label and hides the second label.
 */
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Core;
using Products.Settings;

namespace Products.Settings
{
	public class SettingsTristateItemGizmo : Gizmo
	{
		public SettingsTristateGizmo Tristate;

		public TextGizmo Text1;

		public TextGizmo Text2;

	}
}

namespace Valrolio.Settings
{
	public class ValrolioSettingsTristateItemGizmo : SettingsTristateItemGizmo
	{
		public readonly ValrolioSettingsTristateGizmo theTristate;

		public readonly TextGizmo theText1;

		public readonly TextGizmo theText2;

		private static readonly ZRectangle PlaceholderBounds = ZRectangle.Empty;

		private static readonly ZRectangle TristateBounds = new ZRectangle(4, 2, 24, 14);

		public ValrolioSettingsTristateItemGizmo()
		{
			theTristate = new ValrolioSettingsTristateGizmo();
			theText1 = new TextGizmo();
			theText2 = new TextGizmo();
			// The same child objects go into the base fields, so code that only knows
			// SettingsTristateItemGizmo reaches the same children as the typed readonly fields.
			Bounds = PlaceholderBounds;
			Tristate = theTristate;
			Text1 = theText1;
			Text2 = theText2;
			theTristate.Bounds = TristateBounds;
			// Both labels start with empty bounds, so a subclass must give them real bounds before
			// they take any space.
			theText1.Bounds = PlaceholderBounds;
			theText1.Style = ValrolioSettingsStyles.ChoiceItemStyle;
			theText2.Bounds = PlaceholderBounds;
			theText2.Style = ValrolioSettingsStyles.ChoiceItemStyle;
			theTristate.AttachTo(this);
			theText1.AttachTo(this);
			theText2.AttachTo(this);
		}
	}

	public class ValrolioSettingsCheckboxItemGizmo : ValrolioSettingsTristateItemGizmo
	{
		public ValrolioSettingsCheckboxItemGizmo()
		{
			// This runs after the base constructor, so these values replace TristateBounds and the
			// empty label bounds. The second label stays attached but is hidden.
			Tristate.Bounds = new ZRectangle(4, 0, 32, 28);
			Text1.Bounds = new ZRectangle(40, 0, 200, 28);
			Text2.Visible = false; 
		}
	}
}
