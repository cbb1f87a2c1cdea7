using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;

namespace Products.Settings
{
    /// <summary>
    /// Interface that various pages/gizmos on the settings pages must support
    /// in addition to IPage.
    /// </summary>
    public interface ISettingsPage : IDataListProvider
    {
        /// <summary>
        /// Node that matches this page.
        /// </summary>
        SettingsNode Node
        {
            // The settings tree node this page presents.
            get;
            set;
        }

        /// <summary>
        /// The control surface displayed along the right side of the page.
        /// </summary>
        SettingsSwitchingGizmo Switcher
        {
            get;
            set;
        }

        /// <summary>
        /// Settings pages normally have two titles on them, a black title along
        /// the top and a blue subtitle (below the divider).  Use of a subtitle is
        /// optional.
        /// </summary>
        TextGizmo Title2
        {
            get;
            set;
        }

        /// <summary>
        /// Some settings pages have a blue footnote centered below the body.
        /// Use of the footnote is optional.
        /// </summary>
        TextGizmo Footer2
        {
            get;
            set;
        }

        /// <summary>
        /// All Leaf nodes have a Detail field below the body which gives the
        /// user some additional information.  Use of the detail field is not
        /// required.
        /// </summary>
        TextGizmo Detail
        {
            get;
            set;
        }

        /// <summary>
        /// Some pages (of fixed in-product behavior) need to have a colored
        /// art item in front of them.  This field should be set only at
        /// product tour time.
        /// </summary>
        ImageGizmo Icon
        {
            get;
            set;
        }

        /// <summary>
        /// Slider and SliderText mirror the ones on ISettingsBody.
        /// </summary>
        SettingsSliderGizmo Slider
        {
            get;
            set;
        }

        DataItemGizmo SliderText
        {
            get;
            set;
        }

        /// <summary>
        /// True if this page is a leaf page.
        /// </summary>
        bool IsLeafPage
        {
            // Leaf pages are the ones expected to show Detail.
            get;
            set;
        }
    }
}
