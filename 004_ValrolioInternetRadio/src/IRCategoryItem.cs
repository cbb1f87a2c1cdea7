/*
 * Shows one station category as a list row and hands that category back to the app when the row is
 * picked. The constructor builds a logo, a title, a summary and a separator line, places them from
 * shared static rectangles and attaches them. HandleModelUpdate refills them from the bound
 * ZCategory when the model changes. Both the summary and the selection go through the running
 * InternetRadioApp.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.MediaProvider;
using Valrolio.Gizmos;

namespace Valrolio.InternetRadio
{
    /// <summary>
    /// List row for one station category: logo, title and a summary that the app builds from the
    /// category, above a white separator line.
    /// </summary>
    internal class IRCategoryItem : DataItemModelWatcherGizmo
    {
        private readonly ZAP.Gizmos.ImageCacheGizmo _logo;
        private readonly ZAP.Gizmos.TextGizmo _title;
        private readonly ZAP.Gizmos.TextGizmo _summary;
        private static readonly ZAP.Core.ZString _titleName;
        private static readonly ZAP.Core.ZString _summaryName;
        /// <summary>
        /// The layout rectangles are static, so every row uses the same values; title and summary
        /// share 72 and 160, which lines them up in one column beside the logo.
        /// </summary>
        private static readonly ZAP.Graphics.ZRectangle _logoBounds = new ZAP.Graphics.ZRectangle(4, 4, 61, 61);
        private static readonly ZAP.Graphics.ZRectangle _titleBounds = new ZAP.Graphics.ZRectangle(72, 6, 160, 22);
        private static readonly ZAP.Graphics.ZRectangle _summaryBounds = new ZAP.Graphics.ZRectangle(72, 30, 160, 34);
        private static readonly ZAP.Graphics.ZRectangle _backgroundBounds = new ZAP.Graphics.ZRectangle(0, 68, 237, 1);

        internal IRCategoryItem()
        {
            _logo = new ZAP.Gizmos.ImageCacheGizmo();
            _title = new ZAP.Gizmos.TextGizmo();
            _summary = new ZAP.Gizmos.TextGizmo();
            ZAP.Gizmos.ColorGizmo background = new ZAP.Gizmos.ColorGizmo();
            _logo.Bounds = _logoBounds;
            _logo.Cache = Valrolio.Gizmos.ValrolioStyles.Logos;
            // Fill scaling is set here, whereas the dynamic row gives its logo an alignment
            // instead.
            _logo.ImageScale = ZAP.Gizmos.ImageCacheGizmo.Scale.Fill;
            _title.Name = _titleName;
            _title.Color = 4278203238U;
            _title.TextEffect = ZAP.Gizmos.TextStyle.Effect.Plain;
            _title.Align = ZAP.Graphics.ZAlign.Left | ZAP.Graphics.ZAlign.Top;
            _title.Size = 15;
            _title.Bounds = _titleBounds;
            _summary.Name = _summaryName;
            _summary.TextEffect = ZAP.Gizmos.TextStyle.Effect.Plain;
            _summary.Color = 4278203238U;
            _summary.Align = ZAP.Graphics.ZAlign.Right | ZAP.Graphics.ZAlign.Top;
            _summary.Size = 10;
            _summary.LineGap = -2;
            _summary.Bounds = _summaryBounds;
            background.Color = Valrolio.Gizmos.ValrolioStyles.White;
            background.Bounds = _backgroundBounds;
            _logo.AttachTo(this);
            _title.AttachTo(this);
            _summary.AttachTo(this);
            background.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            // The cast throws if the bound model is not a ZCategory, so this row must only be
            // bound to categories.
            ZCategory category = ((ZCategory)model);
            _logo.URL = category.SmallLogoURI;
            _title.Text = category.LongName;
            // The summary is built by the app rather than read from the category, and the cast
            // throws if the running applet is not an InternetRadioApp.
            _summary.Text = ((InternetRadioApp)ZContext.Context.ZApplet).GetCategorySummary(category);
            // The base handling runs only after logo, title and summary hold the new values.
            base.HandleModelUpdate();
        }

        public override void HandleSelect()
        {
            ZCategory category = ((ZCategory)model);
            ((InternetRadioApp)ZContext.Context.ZApplet).SelectCategory(category);
        }

    }
}
