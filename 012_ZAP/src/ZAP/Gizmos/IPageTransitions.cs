using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    /// <summary>
    /// The interface that all page transitions must impleemnt
    /// </summary>
    public interface IPageTransitions
    {

        #region Properties
        /// <summary>
        /// The animation the transitions run; read-only here.
        /// </summary>
        ZAnimation Animation
        {
            get;
        }

        #endregion
        #region Procedures

        /// <summary>
        /// Initial page shown
        /// </summary>
        void ShowInitial(ZView view);

        /// <summary>
        /// Page transition a page onscreen.
        /// </summary>
        void Show(ZView view, bool deeper);

        /// <summary>
        /// Page transition a page onscreen.
        /// </summary>
        void Show(ZView view, bool deeper, ZAnimation anim);

        /// <summary>
        /// Page transition a page off screen.
        /// </summary>
        void Hide(ZView view, bool deeper);

        /// <summary>
        /// Page transition a page offscreen.
        /// </summary>
        void Hide(ZView view, bool deeper, ZAnimation anim);

        #endregion

    }
}
