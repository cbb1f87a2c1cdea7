using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;

namespace Products.Settings
{
    /// <summary>
    /// Interface used to host a data list in a settings body.
    /// </summary>
    public interface ISettingsBody : IDataListProvider
    {
        /// <summary>
        /// Settings bodies can have a descriptive blurb at the bottom.
        /// </summary>
        TextGizmo Detail
        {
            // An optional blurb at the bottom of the body.
            get;
            set;
        }

        /// <summary>
        /// The slider shown in the body.
        /// </summary>
        SettingsSliderGizmo Slider
        {
            // The slider and its SliderText label are used together when a body shows a value
            // range.
            get;
            set;
        }

        /// <summary>
        /// The text shown with the slider.
        /// </summary>
        DataItemGizmo SliderText
        {
            get;
            set;
        }
    }
}
