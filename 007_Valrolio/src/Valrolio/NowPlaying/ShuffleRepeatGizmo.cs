/*
 * Shows shuffle and repeat indicator images that fade between full opacity and a dim level as the
 * media conductor's modes change. Apparate subscribes one cached delegate to
 * ZMediaConductorModel's OnShuffleRepeat and applies the current modes at once. Disapparate
 * removes that same delegate instance. Shuffle counts as active when its flag is set or when the
 * conductor's content type is ShuffleAll; repeat follows its flag alone.
 */
using ZAP;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using Valrolio.MediaConductor;

namespace Valrolio.NowPlaying
{
    public class ShuffleRepeatGizmo : Gizmo
    {
        private ImageGizmo shuffleIndicator;
        private ImageGizmo repeatIndicator;
        private ZMediaConductorModel.ShuffleRepeatDelegate shuffleRepeatHandler;
        public ShuffleRepeatGizmo()
            : base()
        {
            shuffleIndicator = new ImageGizmo();
            repeatIndicator = new ImageGizmo();
            shuffleIndicator.Align = ZAlign.Left;
            repeatIndicator.Align = ZAlign.Left;
            shuffleIndicator.AttachTo(this);
            repeatIndicator.AttachTo(this);
        }
        /// <summary>
        /// Values handed to SetTransparency: 255 for an active mode and 50 for an inactive one. The
        /// 333 is used to build the ZAnimation for each change.
        /// </summary>
        private static readonly byte opaque = 255;
        private static readonly byte ghost = 50;
        private static readonly int duration = 333;
        public ZRectangle ShuffleBounds
        {
            set { shuffleIndicator.Bounds = value; }
        }
        public ZRectangle RepeatBounds
        {
            set { repeatIndicator.Bounds = value; }
        }
        public ZImage ShuffleImage
        {
            set { shuffleIndicator.Image = value; }
        }
        public ZImage RepeatImage
        {
            set { repeatIndicator.Image = value; }
        }
        
        public override void Apparate()
        {
            base.Apparate();

            // Created once and reused, so the instance removed in Disapparate is the same one that
            // was added.
            if (shuffleRepeatHandler == null)
            {
                shuffleRepeatHandler = new ZMediaConductorModel.ShuffleRepeatDelegate(this.HandleShuffleRepeatChange);
            }
            ZMediaConductorModel.Instance.OnShuffleRepeat += shuffleRepeatHandler;
            // Reading the current modes here keeps the indicators right even if no change event
            // fires while visible.
            UpdateShuffleRepeat(ZMediaConductorModel.Instance.ShuffleMedia, ZMediaConductorModel.Instance.RepeatMedia);
        }
        
        public override void Disapparate()
        {
            if (shuffleRepeatHandler != null)
            {
                ZMediaConductorModel.Instance.OnShuffleRepeat -= shuffleRepeatHandler;
            }
            base.Disapparate();
        }
        
        private void HandleShuffleRepeatChange(bool shuffle, bool repeat)
        {
            UpdateShuffleRepeat(shuffle, repeat);
        }
        
        protected bool ShowShuffle(bool shuffle)
        {
            // A direct cast, so a non-null State of another type throws. With a null state, only
            // the shuffle flag decides.
            ZValrolioConductorState state = 
                (ZValrolioConductorState)ZMediaConductorModel.Instance.State;
            bool show = shuffle ||
                        (state != null &&
                        state.ContentType == ValrolioMediaConductor.MedialistContentType.ShuffleAll);
            return show;
        }
        
        private void UpdateShuffleRepeat(bool shuffle, bool repeat)
        {
            // Both indicators receive the same animation object. For example, shuffle off with
            // ShuffleAll content and repeat off gives shuffle 255 and repeat 50.
            ZAnimation anim = new ZAnimation(duration);
            if (ShowShuffle(shuffle))
            {
                shuffleIndicator.SetTransparency(opaque, anim);
            }
            else
            {
                shuffleIndicator.SetTransparency(ghost, anim);
            }
            if (repeat)
            {
                repeatIndicator.SetTransparency(opaque, anim);
            }
            else
            {
                repeatIndicator.SetTransparency(ghost, anim);
            }
        }
    }
}
