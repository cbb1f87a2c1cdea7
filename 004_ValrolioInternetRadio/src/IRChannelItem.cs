/*
 * Draws one radio channel row: a cached logo image, a title and description text pair, and a white
 * separator line, all attached as children in the constructor. When the bound model changes,
 * HandleModelUpdate copies the channel's small logo URI, long name and description into those
 * children, and selecting the row hands the channel to the running InternetRadioApp to be played.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.MediaProvider;
using WELROFEN.MediaProvider;


namespace Valrolio.InternetRadio
{
	internal class IRChannelItem : DataItemGizmo
	{
		internal readonly ImageCacheGizmo ChannelImage;
		private readonly TwoStringGizmo channelText;
		private static readonly ZString defaultAssetName;
		private static readonly ZRectangle imageBounds = new ZRectangle(4, 4, 61, 61);
		/// <summary>
		/// Both text lines share the text block's 160-pixel width; the separator spans 237 pixels
		/// at y=68, directly under the 68-pixel-high text block.
		/// </summary>
		private static readonly ZRectangle textBounds = new ZRectangle(72, 0, 160, 68);
		private static readonly ZRectangle line1Bounds = new ZRectangle(0, 6, 160, 24);
		private static readonly ZRectangle line2Bounds = new ZRectangle(0, 32, 160, 30);
		private static readonly ZRectangle separatorBounds = new ZRectangle(0, 68, 237, 1);

		internal IRChannelItem() : base()
		{
			ChannelImage = new ImageCacheGizmo();
			channelText = new TwoStringGizmo();
			ColorGizmo separator = new ColorGizmo();
			ChannelImage.Bounds = imageBounds;
			ChannelImage.Cache = Valrolio.Gizmos.ValrolioStyles.Logos;
			ChannelImage.ImageScale = ImageCacheGizmo.Scale.Fill;
			ChannelImage.AssetName = defaultAssetName;
			channelText.Bounds = textBounds;
			channelText.Line1Bounds = line1Bounds;
			channelText.Line1Style = Valrolio.Gizmos.ValrolioStyles.ListItemTitle;
			channelText.LineSpacing = 2;
			channelText.Line2Bounds = line2Bounds;
			channelText.Line2Style = Valrolio.Gizmos.ValrolioStyles.ListItemStatus;
			separator.Color = Valrolio.Gizmos.ValrolioStyles.White;
			separator.Bounds = separatorBounds;
			ChannelImage.AttachTo(this);
			channelText.AttachTo(this);
			separator.AttachTo(this);
		}

		public override void HandleModelUpdate()
		{
            // The cast only works if this item is bound to a ZChannel; any other model type throws
            // InvalidCastException.
            ZChannel data = (ZChannel)model;
            
            ChannelImage.URL = data.SmallLogoURI;
            channelText.Line1Text = data.LongName;
            channelText.Line2Text = data.Description;
		}

		public override void HandleSelect()
		{
            ZChannel channel = (ZChannel)model;
            // The cast relies on the running applet being InternetRadioApp, whose SelectChannel
            // starts playback.
            InternetRadioApp app = (InternetRadioApp)ZContext.Context.ZApplet;

            app.SelectChannel(channel);
		}
	}
}
