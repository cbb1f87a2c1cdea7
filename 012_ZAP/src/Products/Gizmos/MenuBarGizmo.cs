/*
 * Controls a menu bar's left and right tabs, each a text gizmo paired with a view. Setting a tab's
 * text fades both parts in. Setting null or empty fades them out and keeps the old text. ShowTabs
 * and HideTabs change only the views, based on the text already present.
 */
using System;
using ZAP.Core;
using ZAP.Utils;
using ZAP.Graphics;
using ZAP.Gizmos;

namespace Products.Gizmos
{
public class MenuBarGizmo : Gizmo
{
	protected TextGizmo tabLeftText;
	protected TextGizmo tabRightText;
	protected ZView tabLeft;
	protected ZView tabRight;

	public MenuBarGizmo()
	{
	}

	public ZString TabLeftText
	{
		get
		{
			return tabLeftText.Text;
		}
		set
		{
			// Empty or null text is not stored, so the getter keeps returning the previous text
			// while the tab is hidden.
			if (value != null && !value.Equals(ZStrings.Empty))
			{
				tabLeftText.Text = value;
			}
			ZAnimation theAnimation = new ZAnimation(500);
			int theVisibility = ((value == null || value.Equals(ZStrings.Empty)) ? 0 : 0xff);
			tabLeftText.SetTransparency((byte) theVisibility, theAnimation);
			tabLeft.SetTransparency((byte) theVisibility, theAnimation);
		}
	}

	public ZString TabRightText
	{
		get
		{
			return tabRightText.Text;
		}
		set
		{
			if (value != null && !value.Equals(ZStrings.Empty))
			{
				tabRightText.Text = value;
			}
			ZAnimation theAnimation = new ZAnimation(500);
			int theVisibility = ((value == null || value.Equals(ZStrings.Empty)) ? 0 : 0xff);
			tabRightText.SetTransparency((byte) theVisibility, theAnimation);
			tabRight.SetTransparency((byte) theVisibility, theAnimation);
		}
	}

	public virtual void ShowTabs()
	{
		if (tabLeft != null)
		{
			ZString theTabLeftText = (tabLeftText == null ? null : tabLeftText.Text);
			int theTabLeftVisibility = (theTabLeftText ==  null || theTabLeftText.Equals(ZStrings.Empty) ? 0 : 0xff);
			// The animation is built from ZAnimation.Now plus 500, so this fade is offset from the
			// current time.
			ZAnimation theAnimation = new ZAnimation(ZAnimation.Now + 500, 100, ZMotion.LINEAR);
			tabLeft.SetTransparency((byte) theTabLeftVisibility, theAnimation);
		}
		if (tabRight != null)
		{
			ZString theTabRightText = (tabRightText == null ? null : tabRightText.Text);
			int theTabRightVisibility = (theTabRightText == null || theTabRightText.Equals(ZStrings.Empty) ? 0 : 0xff);
			ZAnimation theAnimation = new ZAnimation(ZAnimation.Now + 500, 100, ZMotion.LINEAR);
			tabRight.SetTransparency((byte) theTabRightVisibility, theAnimation);
		}
	}

	/// <summary>
	/// Tabs are hidden at once, with no animation, and their text is left unchanged.
	/// </summary>
	public virtual void HideTabs()
	{
		if (tabLeft != null)
		{
			tabLeft.SetTransparency(0);
		}
		if (tabRight != null)
		{
			tabRight.SetTransparency(0);
		}
	}
}
}
