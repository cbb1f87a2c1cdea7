using System;
using ZAP.Graphics;
using ZAP.Core;
using ZAP.Gizmos;

namespace ZAP.Gizmos
{
    /// <summary>
    /// IScrollable represents an area that supports scrolling transformations
    /// and Min / Max within a specified viewport.
    /// </summary>
    public interface IScrollable
    {
        #region Properties

        /// <summary>
        /// Gets / Sets the IScrollable position element in pixels
        /// and returns the result
        /// </summary>
        int Position
        {
            // Position, Size, Min and Max are all in pixels. Whether Position is clamped to Min
            // and Max is left to the implementer.
            get;
            set;
        }

        /// <summary>
        /// Gets / Sets the IScrollable size element in pixels
        /// and returns the result
        /// </summary>
        int Size
        {
            get;
            set;
        }

        /// <summary>
        /// Gets / Sets the IScrollable minimum element in pixels
        /// and returns the result
        /// </summary>
        int Min
        {
            get;
            set;
        }

        /// <summary>
        /// Gets / Sets the IScrollable maximum element in pixels
        /// and returns the result
        /// </summary>
        int Max
        {
            get;
            set;
        }
        #endregion

        #region Procedures

        /// <summary>
        /// Sets a new position element in pixels
        /// </summary>
        void SetPosition(int value, ZAnimation a);

        /// <summary>
        /// Sets a new size element in pixels
        /// </summary>
        void SetSize(int value, ZAnimation a);

        /// <summary>
        /// Sets the transarency to the specified value.
        /// </summary>
        void SetTransparency(Byte value, ZAnimation a);

        /// <summary>
        /// Sets the visible element to the value specified.
        /// </summary>
        void SetVisible(bool value, ZAnimation a);
        #endregion
    }
}
