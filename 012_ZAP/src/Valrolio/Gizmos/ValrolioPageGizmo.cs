/*
 * Base Valrolio page: fills the full screen and lays a text title over a title bar image, both in
 * the header bounds.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Valrolio.Gizmos {
	public class ValrolioPageGizmo : ValrolioDataListPageGizmo {

		/// <summary>
		/// Title text shown until a caller sets PageTitle.Text.
		/// </summary>
		private static readonly ZString defaultTitleText /* Change Me */ = new ZString("Change Me");

		public readonly TextGizmo PageTitle;
		
		public ValrolioPageGizmo() {
			ImageGizmo titlebar = new ImageGizmo();
			this.PageTitle = new TextGizmo();

			this.Bounds = ValrolioStyles.FullScreen;

			titlebar.Image  = ValrolioStyles.TitleBar;
			titlebar.Bounds = ValrolioStyles.HeaderBounds;

			this.PageTitle.Text   = defaultTitleText/* Change Me */;
			this.PageTitle.Bounds = ValrolioStyles.HeaderBounds;
			this.PageTitle.Style  = ValrolioStyles.Title;

			titlebar.AttachTo(this);
			this.PageTitle.AttachTo(this);
		}
	}
}
