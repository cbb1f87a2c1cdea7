/*
 * Builds the list page used at every level of the radio browser: a data list with its scrollbar,
 * an empty-state message and a status text, sized to the full screen. Rows are made through the
 * base class's ItemCreator, so IRPageGizmo.CreateItemHandler picks each row's gizmo type.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using Valrolio.Gizmos;


namespace Valrolio.InternetRadio
{
	internal class IRMainPage : IRPageGizmo
	{
		internal readonly ValrolioDataListGizmo WifiList;
		internal readonly ValrolioScrollbarGizmo ListScroller;
		internal readonly ValrolioDataStatusTextGizmo EmptyInfo;
		internal readonly TextGizmo StatusText;
		private static readonly ZRectangle pageBounds = ValrolioStyles.FullScreen;
		private static readonly ZRectangle emptyInfoBounds = new ZRectangle(8, 24, 224, 100);
		private static readonly ZRectangle statusTextBounds = new ZRectangle(8, 24, 224, 100);

		internal IRMainPage() : base()
		{
			WifiList = new ValrolioDataListGizmo();
			ListScroller = new ValrolioScrollbarGizmo();
			EmptyInfo = new ValrolioDataStatusTextGizmo();
			StatusText = new TextGizmo();
			Bounds = pageBounds;
			Title = InternetRadioStrings.InternetRadio;
			List = WifiList;
			Status = StatusText;
			WifiList.Scrollbar = ListScroller;
			WifiList.StatusGizmo = EmptyInfo;
			// ItemCreator is assigned in the base constructor, which runs before this one, so the
			// delegate is already set here.
			WifiList.OnCreateItem += ItemCreator;
			EmptyInfo.EmptyText = InternetRadioStrings.EmptyText;
			EmptyInfo.Color=ValrolioStyles.Grey1;
			EmptyInfo.TextEffect = TextStyle.Effect.Plain;
			EmptyInfo.Align = ZAlign.Left | ZAlign.Top;
			EmptyInfo.Size = 14;
			EmptyInfo.Bounds = emptyInfoBounds;
			StatusText.Bounds = statusTextBounds;
			StatusText.Style = Valrolio.Gizmos.ValrolioStyles.Title;
			WifiList.AttachTo(this);
			ListScroller.AttachTo(this);
			EmptyInfo.AttachTo(this);
			StatusText.AttachTo(this);
		}
	}
}
