using System;
using ZAP.AssetManager;
using ZAP.Gizmos;
using ZAP.Core;
using ZAP.Graphics;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// TitleBarGizmo displays a title at the top of the screen. Typically gizmos are added
	/// on top of this gizmo, but its top edge is at top of the screen.
	/// </summary>
	public class TitleBarGizmo : Gizmo
	{
		/// <summary>
		/// Subclass gets direct access to the text gizmo that displays the title text.
		/// </summary>
		public TextGizmo TitleText;

		public TitleBarGizmo() : base()
		{
		}
    
        /// <summary>
        /// Title sets or gets the text within the title bar.
        /// </summary>
        public ZString Title
        {
            set
            {
                // A null or empty title is ignored, so the previous title stays.
                if(value != null && !value.Equals(ZStrings.Empty))
                {
                    TitleText.Text = value;
                }
            }

            get
            {
                return TitleText.Text;
            }
        }
	}
}
