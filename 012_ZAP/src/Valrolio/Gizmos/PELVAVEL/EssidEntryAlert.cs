/*
 * Builds a full-screen alert for typing a network name: a background, a title bar, a title, an
 * explanation, an on-screen keyboard, an entry field and a text-entry menu tied to that keyboard.
 * The constructor only lays out and attaches the children. HandleModelUpdate later hands the
 * alert's EssidEntryAlertArgs model to the entry field, then runs the base update.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using Products.Gizmos;

namespace Valrolio.Gizmos.PELVAVEL
{
    public class EssidEntryAlert : AlertGizmo
    {
        public EssidEntryAlert()
        {
            ImageGizmo background = new ImageGizmo();
            ImageGizmo titleBar = new ImageGizmo();
            PageTitle = new TextGizmo();
            Explanation = new TextGizmo();
            Keyboard = new KeyboardGizmo();
            Entry = new NetworkValueEntryGizmo();
            TextEntryMenu menu = new TextEntryMenu();

            Bounds = ValrolioStyles.FullScreen;
            AcceptButton = ZButton.Right;
            CancelButton = ZButton.Home;

            background.Image = ValrolioStyles.StaticBackground;
            background.Bounds = ValrolioStyles.FullScreen;

            titleBar.Image = ValrolioStyles.TitleBar;
            titleBar.Bounds = _z03;

            PageTitle.Bounds = _z05;
            PageTitle.Text = ValrolioGizmoStrings.HiddenNetworkEntryTitle;
            PageTitle.Style = ValrolioStyles.Title;

            Explanation.Bounds = _z07;
            Explanation.Text = ValrolioGizmoStrings.HiddenNetworkEntryMessage;
            Explanation.Style = ValrolioStyles.PageInstructions;

            Keyboard.TextSize = 20;
            Keyboard.Selection = _z09;
            Keyboard.Bounds = _z10;
            Keyboard.Keyboards = _z11;
            Keyboard.TextColor = ValrolioStyles.DarkBlue;
            Keyboard.OutlineSize = 0;

            Entry.Bounds = _z13;
            Entry.Align = ZAlign.Left | ZAlign.Center | ZAlign.Wrap;
            Entry.Ellipsis = ZAlign.None;
            Entry.LargeSize = 20;
            Entry.SmallSize = 14;
            Entry.Color = ValrolioStyles.DarkBlue;
            Entry.TextEffect = TextStyle.Effect.Shadow;
            Entry.ShadowSize = 1;
            Entry.LineGap = -3;
            Entry.Secret = true;

            // The menu gets the same KeyboardGizmo that is attached to the alert, so both work on
            // one keyboard instance.
            menu.Keyboard = Keyboard;

            // background, titleBar and menu are not stored in fields, so nothing outside this
            // constructor can change them directly.
            background.AttachTo(this);
            titleBar.AttachTo(this);
            PageTitle.AttachTo(this);
            Explanation.AttachTo(this);
            Keyboard.AttachTo(this);
            Entry.AttachTo(this);

            menu.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            // The cast throws InvalidCastException for any other model type. The same object
            // becomes both EntryArgs and ValueEntryInterface, so it must fit both property types.
            EssidEntryAlertArgs model = (EssidEntryAlertArgs)base.model;
            Entry.EntryArgs = model;
            Entry.ValueEntryInterface = model;
            base.HandleModelUpdate();
        }

        public readonly TextGizmo PageTitle;
        public readonly TextGizmo Explanation;
        public readonly KeyboardGizmo Keyboard;
        public readonly NetworkValueEntryGizmo Entry;

        private static readonly ZString _z09 = new ZString(@"/PELVAVEL/Network_RIM_Key_BUTTON_blur.png");
        private static readonly ZString _z11 = new ZString("ValrolioLowerCase,ValrolioUpperCase,ValrolioNumberSymbol");

        private static readonly ZRectangle _z03 = new ZRectangle(0, 0, 240, 26);
        private static readonly ZRectangle _z05 = new ZRectangle(52, 2, 158, 22);
        private static readonly ZRectangle _z07 = new ZRectangle(14, 38, 210, 50);
        /// <summary>
        /// The explanation box ends at 38 + 50 = 88, and the keyboard's top is 90 - 2 = 88 plus
        /// ValrolioStyles.SetListOffset.
        /// </summary>
        private static readonly ZRectangle _z10 = new ZRectangle(14, 90 - 2 + ValrolioStyles.SetListOffset, 212, 126);
        /// <summary>
        /// The entry field, at y 64 to 88, lies inside the explanation's area rather than below it.
        /// </summary>
        private static readonly ZRectangle _z13 = new ZRectangle(14, 64, 212, 24);
    }
}
