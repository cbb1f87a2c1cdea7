/*
 * Shows a busy overlay: a tinted background, a centred icon that fades in, and a " Getting..."
 * caption. It returns false for every UI event and does nothing else with input.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Valrolio.Gizmos
{
    public class DownloadingGizmo : Gizmo
    {
        public DownloadingGizmo()
        {
            Resource = new ZColor(0x44000000);
	
            this.downloadingIcon = new ImageGizmo();
            this.downloadingIcon.Bounds = new ZRectangle(0, 0, 240, 240);
            this.downloadingIcon.Align = ZAlign.Center;
            this.downloadingIcon.Transparency = 0x0;
            this.downloadingIcon.AssetName = sDownloadingIcon;
            this.downloadingIcon.AttachTo(this);
            // The icon starts fully transparent, since Transparency is set to 0x0 above, and
            // animates up to 0xff from now over a span of 300, so it fades in.
            this.downloadingIcon.SetTransparency(0xff, new ZAnimation(ZAnimation.Now, 300));
		
            TextGizmo downloadingText = new TextGizmo();
            downloadingText.Bounds =  new ZRectangle(0,120,240,200);
            downloadingText.Align = ZAlign.Center;
            downloadingText.Text = new ZString(" Getting...");
            downloadingText.Size = 20;
            downloadingText.AttachTo(this);
        }
	
        public override bool HandleUIEvent(ZUIEvent evt)
        {
            return false;
        }
	
        private ImageGizmo downloadingIcon;
        private ZString sDownloadingIcon = new ZString("YahooGizmo/YBangLarge.png");
    } // DownloadingGizmo
} // Valrolio.Gizmos
