using ZAP.AssetManager;
using ZAP.Gizmos;
using ZAP.Core;
using ZAP.Graphics;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// Valrolio specific title bar which adds the spinning gates (qaz) image to the standard.
	/// </summary>
	public class ValrolioTitleBarGizmo : TitleBarGizmo
	{
		/// <summary>
		/// Specialized image gizmo which loads the Qaz images.
		/// </summary>
		protected AnimatingImageGizmo LoadingAnimation;

		public ValrolioTitleBarGizmo() : base()
		{
		}

		/// <summary>
		/// Shows or hides the spinning gate logo.
		/// </summary>
		/// <param name="loading">True to show, false to hide.</param>
		public void ShowLoadingIcon(bool loading)
		{	
			// Visibility and animation change together, so a hidden icon never keeps spinning.
			LoadingAnimation.Visible	= loading;
			
			if(loading)
			{
				LoadingAnimation.Start();
			}
			else
			{
				LoadingAnimation.Stop();
			}
		}
	}
}
