/*
 * Builds a 1920x494 main-menu screen around a full-size image from valrolio/mainmenu.jpg. The
 * forward button, a cross-fading label, an upgrade icon, an upgrade-size text and a battery are
 * all attached to that image, and only the image is attached to the menu itself. Four of these
 * children carry a Name and start with Transparency 0. MakeGizmos is a static factory that returns
 * a new instance.
 */
using System;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
namespace ZAP.GZC
{
    using Gizmo = ZAP.Gizmos.Gizmo;

    public sealed class ValrolioMenu_pelvavel : Gizmo
    {
        private static readonly ZString _z07 = "valrolio/mainmenu.jpg";
        private static readonly ZString _z08 = "img_forwards_arrow";
        private static readonly ZString _z10 = "valrolio/forward_button_selected.png";
        private static readonly ZString _z11 = "txt_label";
        private static readonly ZString _z13 = "img_upgraded";
        private static readonly ZString _z15 = "New Version Available!";
        private static readonly ZString _z16 = "txt_upgrade_size";
        private static readonly ZRectangle _z06 = new ZRectangle(0, 0, 1920, 494);
        private static readonly ZRectangle _z09 = new ZRectangle(1785, 6, 120, 33);
        private static readonly ZRectangle _z12 = new ZRectangle(440, 1, 500, 33);
        private static readonly ZRectangle _z14 = new ZRectangle(445, 36, 33, 33);
        /// <summary>
        /// The upgrade-size text starts at x 478, exactly where the 33-wide upgrade icon at x 445
        /// ends (445 + 33 = 478), and sits on the second row at y 36, below the label.
        /// </summary>
        private static readonly ZRectangle _z17 = new ZRectangle(478, 36, 500, 33);
        /// <summary>
        /// The battery strip fills the last 34 rows of the 494-high screen, from y 460 to 494.
        /// </summary>
        private static readonly ZRectangle _z18 = new ZRectangle(0, 460, 1920, 34);

        public ValrolioMenu_pelvavel()
        {
            var img_forwards_arrow = new ImageGizmo();
            var forwardButton = new ImageGizmo();
            var label = new CrossFadeTextGizmo();
            var img_upgraded = new ImageGizmo();
            var upgradeSize = new TextGizmo();
            var valrolioBattery = new Valrolio.Gizmos.ValrolioBattery();

            Bounds = _z06;
            img_forwards_arrow.Bounds = _z06;
            img_forwards_arrow.AssetName = _z07;
            forwardButton.Name = _z08;
            forwardButton.Bounds = _z09;
            forwardButton.Transparency = 0;
            forwardButton.AssetName = _z10;
            label.Name = _z11;
            label.Bounds = _z12;
            label.Align = ZAlign.Center;
            label.Size = 12;
            label.Transparency = 0;
            label.Color = 4278203238u;
            label.TextEffect = TextStyle.Effect.Plain;
            img_upgraded.Name = _z13;
            img_upgraded.Bounds = _z14;
            img_upgraded.Transparency = 0;
            img_upgraded.AssetName = _z15;
            upgradeSize.Name = _z16;
            upgradeSize.Bounds = _z17;
            upgradeSize.Align = ZAlign.Center;
            upgradeSize.Size = 12;
            upgradeSize.Transparency = 0;
            // The upgrade-size text uses the same size, color, alignment and plain effect as the
            // label above it.
            upgradeSize.Color = 4278203238u;
            upgradeSize.TextEffect = TextStyle.Effect.Plain;
            valrolioBattery.Bounds = _z18;

            // The children are attached to the background image, not to the menu. The image is
            // attached to the menu only after all of them are in place.
            forwardButton.AttachTo(img_forwards_arrow);
            label.AttachTo(img_forwards_arrow);
            img_upgraded.AttachTo(img_forwards_arrow);
            upgradeSize.AttachTo(img_forwards_arrow);
            valrolioBattery.AttachTo(img_forwards_arrow);
            img_forwards_arrow.AttachTo(this);

        }
        /// <summary>
        /// Returns a new menu on every call; nothing is cached.
        /// </summary>
        static public Gizmo MakeGizmos() {
            return new ValrolioMenu_pelvavel();
        }
    }
}
