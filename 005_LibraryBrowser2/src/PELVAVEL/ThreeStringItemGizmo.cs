using ZAP;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace LibraryBrowser2.PELVAVEL
{
	/// <summary>
    /// ThreeStringItemGizmo has two ColorGizmos, one ImageGizmo, and three TextGizmos.
    /// Subclass it to provide the right Image and to fill in the TextGizmo values,
    /// and you will have a nice Gizmo.
	/// </summary>
	internal class ThreeStringItemGizmo : DataItemGizmo
	{
		internal readonly ImageCacheGizmo ImageGizmo;
		internal readonly TextGizmo TextGizmo1;
		internal readonly TextGizmo TextGizmo2;
		internal readonly TextGizmo TextGizmo3;

		internal ThreeStringItemGizmo() : base()
		{		
			ColorGizmo lc = new ColorGizmo();
			ColorGizmo gr = new ColorGizmo();
			ImageGizmo  = new ImageCacheGizmo();
			TextGizmo1 = new TextGizmo();
			TextGizmo2 = new TextGizmo();
			TextGizmo3 = new TextGizmo();

			lc.Color = Valrolio.Gizmos.ValrolioStyles.White;
			lc.Bounds = new ZRectangle(2, 2, 69, 30);

			gr.Color = (uint)ZColors.White;
			// Second row: 35 below the top plus a 2-pixel margin, across the full 237-pixel width.
			gr.Bounds = new ZRectangle(2, 35 + 2, 237, 33);
			gr.Transparency = 0;

			ImageGizmo.Bounds = new ZRectangle(2, 2, 70, 30);
			ImageGizmo.Align = ZAlign.Center;

			// Text starts to the right of the icon: 70 wide plus a 2-pixel margin plus a 7-pixel
			// gap, giving x=79, and its width 156 ends it at 235.
			TextGizmo1.Bounds = new ZRectangle(70 + 2 + 7, 2, 237 - 70 - 4 - 7, 30);
			TextGizmo1.Align = (ZAlign)(ZAlign.Left | ZAlign.Center);
			TextGizmo1.Size = 15;

			TextGizmo2.Bounds = new ZRectangle(70 + 2 + 7, 35 + 2, 237 - 70 - 4 - 7, 30 / 2);
			TextGizmo2.Size = 12;

			// Lower half of the second row, directly beneath TextGizmo2.
			TextGizmo3.Bounds = new ZRectangle(70 + 2 + 7, 35 + 2 + 30 / 2, 237 - 70 - 4 - 7, 30 / 2);
			TextGizmo3.Size = 10;

			// Attach order sets the drawing order: backgrounds first, then the image, then the
			// text.
			lc.AttachTo(this);
			gr.AttachTo(this);
			ImageGizmo.AttachTo(this);
			TextGizmo1.AttachTo(this);
			TextGizmo2.AttachTo(this);
			TextGizmo3.AttachTo(this);
            
		}

	}
}
