/*
 * Defines three small gizmos. RequestConfirmation is an alert with a Timeout of 750, a fixed green
 * success image and two fixed lines of text; it takes nothing from its model. SleepOverlay hands
 * three full-screen images to its base class's Sleep, Goodbye and Shutdown slots. TextEntryMenu is
 * the bar used under the keyboards of the network entry screens. It gives its base its left tab's
 * label as NextKeyboardLabel and its right tab as DoneGizmo.
 */
using Products.Gizmos;

using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Valrolio.Gizmos.PELVAVEL
{
	//--------------------------------------------------------------------
	public class RequestConfirmation : AlertGizmo
	{
		private static readonly ZString  _z04 = new ZString("/AdaptiveImages/GreenSuccessBx.png");
		private static readonly ZRectangle _z03 = new ZRectangle(320, 124, 627, 546);
		private static readonly ZRectangle _z05 = new ZRectangle(  0, 170, 627, 375);
		private static readonly ZRectangle _z06 = new ZRectangle( 36, 553, 555, 90);
		private static readonly ZRectangle _z07 = new ZRectangle( 36, 606, 555, 70);
		public RequestConfirmation()
		{
			ImageGizmo        image   = new ImageGizmo();
			TextGizmo         message = new TextGizmo();
			TextGizmo         detail  = new TextGizmo();
			// Timeout is fixed here rather than taken from a model, so every confirmation uses the
			// same 750.
			Timeout          = 750;
			Bounds           = _z03;

			image.AssetName  = _z04;
			image.Align      = ZAlign.Center;
			image.Bounds     = _z05;

			// Both texts come from fixed strings, so every confirmation shows the same message and
			// detail.
			message.Text     = RequestConfirmationStrings.RequestAdded;
			message.Align    = ZAlign.Center | ZAlign.Wrap | ZAlign.Top;
			message.Size     = 22;
			message.Color    = (uint)ZColors.White;
			message.Bounds   = _z06;

			detail.Text      = RequestConfirmationStrings.ToDownloadManager;
			detail.Align     = ZAlign.Center | ZAlign.Wrap | ZAlign.Top;
			detail.Size      = 14;
			detail.Color     = (uint)ZColors.White;
			detail.Bounds    = _z07;

			image.AttachTo(this);
			message.AttachTo(this);
			detail.AttachTo(this);
		}

		/// <summary>
		/// Adds nothing to the base; the alert's content is fixed in the constructor.
		/// </summary>
		public override void HandleModelUpdate()
		{
			base.HandleModelUpdate();
		}
	}

	//--------------------------------------------------------------------
	public class SleepOverlay : SleepOverlayGizmo
	{
		public readonly ImageGizmo ValrolioSleep    = new ImageGizmo();
		public readonly ImageGizmo ValrolioGoodbye  = new ImageGizmo();
		public readonly ImageGizmo ValrolioShutdown = new ImageGizmo();

		private static readonly ZString _z01 = new ZString("GoingToSleep.png");
		private static readonly ZString _z03 = new ZString("Goodbye.png");
		private static readonly ZString _z05 = new ZString("ShuttingDown.png");

		//--------------------------------------------------------------------
		public SleepOverlay()
		{
			// The base reaches the three images only through these slots. This class sets no
			// visibility, and all three cover the same full-screen area.
			Sleep       = ValrolioSleep;
			Goodbye     = ValrolioGoodbye;
			Shutdown    = ValrolioShutdown;

			Bounds          = ValrolioStyles.FullScreen;

			ValrolioSleep.AssetName = _z01;
			ValrolioSleep.Bounds    = ValrolioStyles.FullScreen;

			ValrolioGoodbye.AssetName = _z03;
			ValrolioGoodbye.Bounds    = ValrolioStyles.FullScreen;

			ValrolioShutdown.AssetName = _z05;
			ValrolioShutdown.Bounds    = ValrolioStyles.FullScreen;

		//--------------------------------------------------------------------
		// Attach the gizmos.

			ValrolioSleep.AttachTo(this);
			ValrolioGoodbye.AttachTo(this);
			ValrolioShutdown.AttachTo(this);
		}
	}

	//--------------------------------------------------------------------
	public class TextEntryMenu : TextEntryOptionsGizmo
	{
		/// <summary>
		/// Assigned in the constructor rather than in field initializers, which C# allows for
		/// readonly fields.
		/// </summary>
		public readonly Gizmo_0         TabLeft;
		public readonly Gizmo_1         TabRight;
		private static readonly ZString _z06 = new ZString("ValrolioMenuKeyboardButton");
		private static readonly ZString _z08 = new ZString("a A 1");
		private static readonly ZString _z13 = new ZString("ValrolioMenuDoneButton");
		/// <summary>
		/// _z01 and _z02 are the same band, y 695 to 800, so the menu background fills the whole
		/// bar.
		/// </summary>
		private static readonly ZRectangle _z01 = new ZRectangle(0, 695, 1280, 105);
		private static readonly ZRectangle _z02 = new ZRectangle(0, 695, 1280, 105);
		private static readonly ZRectangle _z05 = new ZRectangle(0, 0, 70, 85);
		private static readonly ZRectangle _z09 = new ZRectangle(0, 47, 70, 20);
		/// <summary>
		/// 1105 + 175 = 1280, so the Done tab is flush with the right end of the bar.
		/// </summary>
		private static readonly ZRectangle _z12 = new ZRectangle(1105, 0, 175, 105);
		private static readonly ZRectangle _z14 = new ZRectangle(0, 47, 175, 20);

		//--------------------------------------------------------------------
		public TextEntryMenu()
		{
			ValrolioMenuBackground bg   = new ValrolioMenuBackground();
			             TabLeft       = new Gizmo_0();
			             TabRight      = new Gizmo_1();

			Bounds        = _z01;
			// The base gets only the left tab's label, but it gets the right tab as a whole.
			NextKeyboardLabel = TabLeft.Label;
			DoneGizmo      = TabRight;

			bg.Bounds     = _z02;

			bg.AttachTo(this);
			TabLeft.AttachTo(this);
			TabRight.AttachTo(this);
		}

		public sealed class Gizmo_0 : Gizmo
		{
			public readonly TextGizmo       Label  = new TextGizmo();
			public Gizmo_0()
			{
				ImageGizmo                  Image  = new ImageGizmo();

				// The left tab and its image both use _z05, 70×85; the label lies across y 47 to
				// 67.
				Bounds           = _z05;

				Image.AssetName  = _z06;
				Image.Bounds     = _z05;

				Label.Text       = _z08;
				Label.Size        = 12;
				Label.Align       = ZAlign.Center;
				Label.Bounds      = _z09;

				Image.AttachTo(this);
				Label.AttachTo(this);
			}

		}

		public sealed class Gizmo_1 : Gizmo
		{
			public readonly TextGizmo       Label  = new TextGizmo();
			public Gizmo_1()
			{
				ImageGizmo                  Image  = new ImageGizmo();

				Bounds           = _z12;

				Image.AssetName  = _z13;
				Image.Bounds     = _z05;

				Label.Text       = ValrolioGizmoStrings.Done;
				Label.Size        = 12;
				Label.Align       = ZAlign.Center;
				Label.Bounds      = _z14;

				Image.AttachTo(this);
				Label.AttachTo(this);
			}

		}
	}
}
