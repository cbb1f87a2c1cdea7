/*
 * An options row for text entry: Left switches to the next keyboard and labels the one after it,
 * Right is held back until there is text, and TextInputChangedEvent shows the Done gizmo only
 * while the text is non-empty. The event handler is registered in Apparate and removed in
 * Disapparate.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using Products.Gizmos;


namespace Valrolio.Gizmos
{
	public class TextEntryOptionsGizmo : Gizmo, IZEventHandler {
		public KeyboardGizmo Keyboard;
		public TextGizmo NextKeyboardLabel;
		public Gizmo DoneGizmo;

		public override void Apparate()
		{
			base.Apparate();

			// Registration lasts until Disapparate, which unregisters before the base call.
			ZContext.Context.RegisterEventHandler((IZEventHandler)this, typeof(TextInputChangedEvent));

			NextKeyboardLabel.Text = Keyboard.GetNextName();
		}

		public override void Disapparate()
		{
			ZContext.Context.UnregisterEventHandler((IZEventHandler)this, typeof(TextInputChangedEvent));
			base.Disapparate();
		}

		public override bool HandleUIEvent(ZUIEvent evt)
		{
			ZButtonEvent btn = evt as ZButtonEvent;
			if (btn != null) {
				switch (btn.Button) {
					case ZButton.Left:
						Keyboard.Next();
                        // The label is refreshed after the switch so it names the keyboard that
                        // follows the new one.
                        NextKeyboardLabel.Text = Keyboard.GetNextName();
						return true;

					case ZButton.Right:
						// Right is swallowed while Done is hidden; once Done is visible it goes on
						// to the base handler.
						if (!DoneGizmo.Visible) {
							return true;
						}
						break;
				}
			}
			return base.HandleUIEvent(evt);
		}

		public bool HandleEvent(ZEvent evt) {
			TextInputChangedEvent keyEvent = evt as TextInputChangedEvent;
			if (keyEvent != null) {
				DoneGizmo.Visible = keyEvent.Text != ZStrings.Empty;

                // False is returned whether or not the event was a text change.
                return false;
			}
			return false;
		}

		/// <summary>
		/// The explicit interface member returns the gizmo's own Name.
		/// </summary>
		ZString IZEventHandler.Name
		{
			get { return Name; }
		}

	}
}
