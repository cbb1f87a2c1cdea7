/*
 * Shows one DynamicDataItem as a list row with the same layout and colors as the category row, and
 * passes the item to the app when the row is picked. The constructor builds and attaches a logo, a
 * title, a summary and a separator. HandleModelUpdate copies the item's Image, Text and
 * Description straight into them, and HandleSelect hands the item to
 * InternetRadioApp.SelectDynamic.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.MediaProvider;
using Valrolio.Gizmos;

namespace Valrolio.InternetRadio
{
    internal class IRDynaItem : DataItemGizmo
    {
        private readonly ZAP.Gizmos.ImageCacheGizmo _logo;
        private readonly ZAP.Gizmos.TextGizmo _title;
        private readonly ZAP.Gizmos.TextGizmo _summary;
        private static readonly ZAP.Core.ZString _titleName;
        private static readonly ZAP.Core.ZString _summaryName;
        private static readonly ZAP.Graphics.ZRectangle _logoBounds = new ZAP.Graphics.ZRectangle(4, 4, 61, 61);
        private static readonly ZAP.Graphics.ZRectangle _titleBounds = new ZAP.Graphics.ZRectangle(72, 6, 160, 22);
        private static readonly ZAP.Graphics.ZRectangle _summaryBounds = new ZAP.Graphics.ZRectangle(72, 30, 160, 34);
        private static readonly ZAP.Graphics.ZRectangle _backgroundBounds = new ZAP.Graphics.ZRectangle(0, 68, 237, 1);

        internal IRDynaItem()
        {
            _logo = new ZAP.Gizmos.ImageCacheGizmo();
            _title = new ZAP.Gizmos.TextGizmo();
            _summary = new ZAP.Gizmos.TextGizmo();
            ZAP.Gizmos.ColorGizmo background = new ZAP.Gizmos.ColorGizmo();
            _logo.Bounds = _logoBounds;
            _logo.Cache = Valrolio.Gizmos.ValrolioStyles.Logos;
            // Unlike the category row, the logo is placed by left and center alignment, and no
            // image scale is set.
            _logo.Align = ZAP.Graphics.ZAlign.Left | ZAP.Graphics.ZAlign.Center;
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
            // The cast throws if the bound model is not a DynamicDataItem.
            DynamicDataItem item = ((DynamicDataItem)model);
            _logo.URL = item.Image;
            _title.Text = item.Text;
            // All three values come straight from the item, and unlike the category row no base
            // HandleModelUpdate call follows.
            _summary.Text = item.Description;
        }

        public override void HandleSelect()
        {
            // Selection is delegated to the running applet, which must be an InternetRadioApp, or
            // the cast throws.
            DynamicDataItem item = ((DynamicDataItem)model);
            ((InternetRadioApp)ZContext.Context.ZApplet).SelectDynamic(item);
        }

    }
}
