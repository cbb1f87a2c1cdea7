using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Utils;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// Designates how the drawers should be transitioned as a whole.
	/// </summary>
	public class ValrolioDrawerPageTransition : IPageTransitions
	{
		// The interface implementation is singleton.
		private static ValrolioDrawerPageTransition instance = null;

		// Constructor is private per singleton requirements.
		private ValrolioDrawerPageTransition()
		{
		}

		/// <summary>
		/// Get the transition instance.
		/// </summary>
		public static IPageTransitions Instance
		{
			get
			{
				return GetInstance();
			}
		}

		/// <summary>
		/// Currently not in use, but required by the IPageTransitions interface.
		/// </summary>
		public ZAnimation Animation
		{
			get
			{
				// A new 500 ms animation is built on every read.
				return new ZAnimation(500, ZMotion.EASE_IN | ZMotion.EASE_OUT);
			}
		}

		/// <summary>
		/// Get the singleton instance.
		/// </summary>
		public static IPageTransitions GetInstance()
		{
			// Lazy creation without a lock, so first use is meant to happen on a single thread.
			if (instance == null)
			{
				instance = new ValrolioDrawerPageTransition();
			}

			return instance;
		}

		/// <summary>
		/// For now re-direct to a normal show.
		/// </summary>
		/// <param name="view">View we initially show.</param>
		public virtual void ShowInitial(ZView view)
		{
			// The initial show uses the normal, not the deeper, transition.
			Show(view, false, null);
		}

		/// <summary>
		/// Override the normal tab prevents the layout method from being run on the tabs.
		/// </summary>
		/// <param name="view">View to show.</param>
		/// <param name="deeper">Indicates the drawer we move to the front (normal drawers).</param>
		public void Show(ZView view, bool deeper)
		{
			Show(view, deeper, null);
		}

		/// <summary>
		/// Override the normal tab prevents the layout method from being run on the tabs.
		/// </summary>
		/// <param name="view">View to hide.</param>
		/// <param name="deeper">Indicates the drawer we move to the front (normal drawers).</param>
		public void Hide(ZView view, bool deeper)
		{
			Hide(view, deeper, null);
		}

		/// <summary>
		/// Perform the transition to expose the drawer.
		/// </summary>
		/// <param name="view">View to show.</param>
		/// <param name="deeper">Indicates the drawer we move to the front (normal drawers).</param>
		/// <param name="anim">The animation to use (may be overridden).</param>
		public void Show(ZView view, bool deeper, ZAnimation anim)
		{
			// Racing drawers may be editing the transparency value.
			view.Transparency = 255;

			view.MoveToFront();
			// The view must be a DrawerPageGizmo; its prepared normal or deeper transition is used
			// and the anim argument is ignored.
			ZTransition transition = ((DrawerPageGizmo)view).GetTransition(deeper);
			transition.Show(view);
		}
		
		/// <summary>
		/// Perform the transition to hide the drawer.
		/// </summary>
		/// <param name="view">View to hide.</param>
		/// <param name="deeper">Indicates the drawer we move to the front (normal drawers).</param>
		/// <param name="anim">The animation to use (may be overridden).</param>
		public void Hide(ZView view, bool deeper, ZAnimation anim)
		{
			// A hidden drawer is left partly transparent; Show resets this to opaque.
			view.Transparency = 140;

			ZTransition transition = ((DrawerPageGizmo)view).GetTransition(deeper);
			transition.Hide(view);
		}
	}
}
