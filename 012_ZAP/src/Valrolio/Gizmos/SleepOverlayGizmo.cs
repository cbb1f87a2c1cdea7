/*
 * An alert that shows exactly one of three images, chosen by the Status of its SleepOverlayArgs
 * model, and refreshes them only when that status changes.
 */
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Utils;
using Products.Gizmos;



namespace Valrolio.Gizmos
{
	public class SleepOverlayGizmo : AlertGizmo
	{
		public ImageGizmo Sleep;
		public ImageGizmo Goodbye;
		public ImageGizmo Shutdown;

		public static readonly int StatusSleep = 0;
		public static readonly int StatusGoodbye = 1;
		public static readonly int StatusShutdown = 2;

		/// <summary>
		/// Starting at StatusSleep means a model whose Status is 0 causes no refresh in
		/// HandleModelUpdate; Apparate sets the images the first time.
		/// </summary>
		private int status = StatusSleep;

		public SleepOverlayGizmo()
		{
		}

		public override void HandleModelUpdate()
		{
			// The cast throws if the model is not a SleepOverlayArgs.
			SleepOverlayArgs args = (SleepOverlayArgs) this.model;

			if( args.Status != status )
      		{
				status = args.Status;
				UpdateImages();

      		}
			base.HandleModelUpdate();
		}

		/// <summary>
		/// Any status other than 0 or 1 shows Shutdown, so a Status of 5 also shows Shutdown.
		/// </summary>
		private void UpdateImages()
		{
			if( status == StatusSleep )
			{
				Sleep.Visible = true;
				Goodbye.Visible = false;
				Shutdown.Visible = false;
			}
			else if( status == StatusGoodbye )
			{
				Goodbye.Visible = true;
				Sleep.Visible = false;
				Shutdown.Visible = false;
			}
			else
			{
				Shutdown.Visible = true;
				Goodbye.Visible = false;
				Sleep.Visible = false;
			}

		}

		public override void Apparate()
		{
			// Sleep, Goodbye and Shutdown must be assigned before this runs, since each is
			// dereferenced.
			UpdateImages();
			base.Apparate();
		}
	}
}
