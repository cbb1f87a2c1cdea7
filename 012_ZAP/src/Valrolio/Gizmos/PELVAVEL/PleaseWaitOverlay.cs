/*
 * Shows a full-screen waiting overlay with a message underneath. Above the message is either a
 * ten-frame animation or a static image in the same place. The constructor builds the frame
 * sequence and the layout. HandleModelUpdate reads a PleaseWaitOverlayArgs, picks which of the two
 * is visible, sets the message and the cancel button, then calls the base.
 */
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.GZC;
using ZAP.Graphics;

using Products.Gizmos;

namespace Valrolio.Gizmos.PELVAVEL
{
	public class PleaseWaitOverlay : TimeoutAlert
	{
		private readonly AnimatingImageGizmo _g00 = new AnimatingImageGizmo();
		private static readonly ZString     _z16 = new ZString(@"/TELREVEX/Authorize_CARRIER_Animation_INFO_001.png");
		private static readonly ZString     _z17 = new ZString(@"/TELREVEX/Authorize_CARRIER_Animation_INFO_002.png");
		private static readonly ZString     _z18 = new ZString(@"/TELREVEX/Authorize_CARRIER_Animation_INFO_003.png");
		private static readonly ZString     _z19 = new ZString(@"/TELREVEX/Authorize_CARRIER_Animation_INFO_004.png");
		private static readonly ZString     _z20 = new ZString(@"/TELREVEX/Authorize_CARRIER_Animation_INFO_005.png");
		private static readonly ZString     _z21 = new ZString(@"/TELREVEX/Authorize_CARRIER_Animation_INFO_006.png");
		private static readonly ZString     _z22 = new ZString(@"/TELREVEX/Authorize_CARRIER_Animation_INFO_007.png");
		private static readonly ZString     _z23 = new ZString(@"/TELREVEX/Authorize_CARRIER_Animation_INFO_008.png");
		private static readonly ZString     _z24 = new ZString(@"/TELREVEX/Authorize_CARRIER_Animation_INFO_009.png");
		private static readonly ZString     _z25 = new ZString(@"/TELREVEX/Authorize_CARRIER_Animation_INFO_010.png");

		private static readonly ZRectangle  _z14 = new ZRectangle(0, 0, 1280, 800);
		/// <summary>
		/// Shared by the animation and the static image, so whichever is visible occupies y 184 to
		/// 624, where the message band _z26 begins.
		/// </summary>
		private static readonly ZRectangle  _z15 = new ZRectangle(0, 184, 1280, 440);

		private readonly ImageGizmo          _g01 = new ImageGizmo();
		private readonly TextGizmo           _g02 = new TextGizmo();
		private static readonly ZRectangle   _z26 = new ZRectangle(0, 624, 1280, 164);
		public PleaseWaitOverlay()
		{
			AnimationItem a  = new AnimationItem();
			FrameItem   b  = new FrameItem();
			FrameItem   c  = new FrameItem();
			FrameItem   d  = new FrameItem();
			FrameItem   e  = new FrameItem();
			FrameItem   f  = new FrameItem();
			FrameItem   g  = new FrameItem();
			FrameItem   h  = new FrameItem();
			FrameItem   i  = new FrameItem();
			FrameItem   l  = new FrameItem();
			FrameItem   m  = new FrameItem();
			Bounds          = _z14;
			_g00.Align          = ZAlign.Center;
			_g00.Bounds         = _z15;
			b.AssetUri      = _z16;
			// All ten frames have Duration 125, so one pass through the sequence totals 1250 in
			// the same units.
			b.Duration      = 125;
			c.AssetUri      = _z17;
			c.Duration      = 125;
			d.AssetUri      = _z18;
			d.Duration      = 125;
			e.AssetUri      = _z19;
			e.Duration      = 125;
			f.AssetUri      = _z20;
			f.Duration      = 125;
			g.AssetUri      = _z21;
			g.Duration      = 125;
			h.AssetUri      = _z22;
			h.Duration      = 125;
			i.AssetUri      = _z23;
			i.Duration      = 125;
			l.AssetUri      = _z24;
			l.Duration      = 125;
			m.AssetUri      = _z25;
			m.Duration      = 125;
			_g01.Align = ZAlign.Center;
			_g01.Bounds          = _z15;
			_g02.Align           = ZAlign.Center | ZAlign.Wrap | ZAlign.Top;
			_g02.Size            = 22;
			_g02.Color           = (uint)ZColors.White;
			_g02.Bounds          = _z26;

			// Frames are bound in file order, 001 through 010; reordering these calls reorders the
			// sequence.
			a.Bind(b);
			a.Bind(c);
			a.Bind(d);
			a.Bind(e);
			a.Bind(f);
			a.Bind(g);
			a.Bind(h);
			a.Bind(i);
			a.Bind(l);
			a.Bind(m);
			_g00.Bind(a);
			_g00.AttachTo(this);
			_g01.AttachTo(this);
			_g02.AttachTo(this);
		}

		public override void HandleModelUpdate()
		{
			// The model must be a PleaseWaitOverlayArgs. ShowAnimation drives three properties
			// together. When true, the animation is visible and Go, and the static image is
			// hidden. When false, the animation is hidden and stopped, and the static image is
			// shown. The cancel button and the static image are re-read from the args on every
			// update.
			PleaseWaitOverlayArgs args = (PleaseWaitOverlayArgs)model;
			CancelButton            = args.CancelButton;
			_g00.Visible             = args.ShowAnimation;
			_g00.Go                  = args.ShowAnimation;
			_g01.Visible              = !args.ShowAnimation;
			_g01.Image                = args.StaticImage;
			_g02.Text                 = args.Message;
			base.HandleModelUpdate();
		}
	}
}
