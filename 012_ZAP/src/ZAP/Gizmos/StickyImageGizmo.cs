namespace ZAP.Gizmos
{
	using ZAP.Network;
	using ZAP.Core;
	using ZAP.Graphics;
	using ZAP.ImageCache;

	/// <summary>
	/// <para>
	/// A StickyGizmo that keeps its image from being flushed from memory.</para>
	/// <para>
    /// StickyImage is a helper gizmo that overrides the image property to ensure
	/// the underlying graphic is not "flushed" from the render heap, which is needed
	/// for a heap monitor/flusher. </para>
	/// </summary>
	/// <seealso cref="ZImage.SetSticky"/>
	/// <seealso cref="ImageGizmo.Image"/>
	public class StickyImageGizmo : ImageGizmo
	{
		public StickyImageGizmo() {}

		/// <summary>
		/// Stores the image the gizmo is displaying.
		/// </summary>
		/// <value>ZImage with a valid image stored at its URI</value>
		/// <seealso cref="ZImage.SetSticky"/>
		public override ZImage Image
		{
			get { return base.Image; }
			set
			{
				base.Image = value;
				// The getter is read back after the set, so whatever the base stored is the image
				// marked sticky, and null is simply left alone.
				if(Image != null)
					Image.SetSticky(true);
			}
		}

		/// <summary>
		/// Applies the asset and marks the resulting image sticky.
		/// </summary>
		public override void ApplyAssetChange()
		{
			// The asset change may replace the image without going through the setter, so it is
			// marked sticky again here.
			base.ApplyAssetChange();
			if(Image != null)
				Image.SetSticky(true);
		}
	}
}
