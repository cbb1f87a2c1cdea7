/*
 * Page transitions that show a view by setting its transparency to 255 and hide it by setting it
 * to 0. The deeper flag is ignored by every method.
 */
namespace UIManager
{
	using ZAP.Core;
	using ZAP.Graphics;
	using ZAP.Gizmos;
	using ZAP.MediaConductor;

	using HardwareControls  = Valrolio.Gizmos.BronxStyles;
	using ValrolioControls = Valrolio.Gizmos.ValrolioStyles;

	using Valrolio.Toolbox;
	using Valrolio.Gizmos;
	using Valrolio.Gizmos.PELVAVEL;

	//=========================================================
	public class OverlayTransitions : IPageTransitions
	{
		public OverlayTransitions()
		{
		}

		/// <summary>
		/// Builds a new animation from 250 and linear motion on each read. Only ShowInitial uses
		/// it; the two-argument Show and Hide change transparency with no animation.
		/// </summary>
		public ZAnimation Animation
		{
			get
			{
				return new ZAnimation( 250,
									   ZMotion.LINEAR );
			}
		}

		public virtual void ShowInitial( ZView view )
		{
			view.SetTransparency( 255,
								  Animation );
		}

		public virtual void Show( ZView view,   bool deeper )
		{
			view.SetTransparency( 255 );
		}

		public virtual void Show( ZView view,   bool deeper,
								  ZAnimation anim )
		{
			view.SetTransparency( 255,
								  anim );
		}

		public virtual void Hide( ZView view,   bool deeper )
		{
			view.SetTransparency( 0 );
		}

		public virtual void Hide( ZView view,   bool deeper,
								  ZAnimation anim )
		{
			view.SetTransparency( 0, anim );
		}
	}
}
