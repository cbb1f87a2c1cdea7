using System;
using ZAP.AssetManager;
using ZAP.Download;
using ZAP.Gizmos;
using Products.Gizmos;


namespace Valrolio.Gizmos
{
	/// <summary>
	/// Super simple gizmo class which sets up download progress listeners to show or hide the OBLAVAN.
	/// </summary>
	public class ValrolioDrawerOBLAVANGizmo : AnimationImageGizmo
	{
		/// <summary>
		/// The same delegate instance is kept so that the unsubscribe in Disapparate removes
		/// exactly what Apparate added.
		/// </summary>
		private ZDownloadManager.DownloadProgressDelegate downloadProgressDelegate;

		public ValrolioDrawerOBLAVANGizmo()
		{
			downloadProgressDelegate = new ZDownloadManager.DownloadProgressDelegate(HandleDownloadProgress);
		}
		
		/// <summary>
		/// When we're activated we need to listen for OnDownloadProgress callbacks.
		/// </summary>
		public override void Apparate()
		{
			base.Apparate ();
			ZDownloadManager.OnDownloadProgress += downloadProgressDelegate;
		}

		/// <summary>
		/// When we're deactivated we need to **stop** listening for OnDownloadProgress callbacks.
		/// </summary>
		public override void Disapparate()
		{
			// Unsubscribing before the base teardown stops progress callbacks from reaching a
			// gizmo that is being deactivated.
			ZDownloadManager.OnDownloadProgress -= downloadProgressDelegate;
			base.Disapparate();
		}

		/// <summary>
		/// Delegate method which starts and stops the animation as needed. Because of the way the
		/// ZAnimation class works we are coded to be able to stop and restart a playing animation.
		/// </summary>
		/// <param name="download">ZDownload object being communicated.</param>
		/// <param name="transferred">How much has been downloaded thus far.</param>
		/// <param name="total">How much is being downloaded (predicted; maybe wrong).</param>
		/// <param name="state">The state the download is in (recv'ing, done, et cetera).</param>
		public void HandleDownloadProgress(ZDownload download, int transferred, int total, ZDownload.DownloadState state)
		{
			// Only mix downloads drive the animation; other downloads are ignored.
			if (download is ZAP.MixMaster.ZMixMasterDownload)
			{
				if (state == ZDownload.DownloadState.Running &&
					(Animating == false))
				{
					Animating = true;
				}
				else
				{
					// Any state other than Running stops the animation and resets the frame, so
					// done, failed and paused all look the same.
					if (state != ZDownload.DownloadState.Running &&
						Animating == true)
					{
						Animating = false;
						ResetImage ();
					}
				}
			}
		}
	}
}
