/*
 * Describes a reversible change to a view: an offset, a scale, a transparency change, and a
 * duration with a motion curve. Show first puts the view into the changed state and animates it
 * back to normal. Hide and Detach animate the view from normal into the changed state, and Hide
 * then hides the view and restores its values once the animation ends.
 */
namespace ZAP.Utils {
    using ZAP.Core;
    using ZAP.Graphics;
    using System;

    public class ZTransition {
	protected int dX;
        protected int dY;
	protected ZFixed sX;
        protected ZFixed sY;
        protected int dTransparency;
        protected int duration;
        protected ZMotion inMotion;
        protected ZMotion outMotion;

        public ZTransition() {
            dY = 0;
            dX = 0;

            ZFixed one = ZFixed.ONE;
            this.sY = one;
            this.sX = one;

            this.dTransparency = 0;
            this.duration = 0;
            this.outMotion = ZMotion.LINEAR;
            this.inMotion = ZMotion.LINEAR;
        }

        public ZTransition(int dX, int dY, ZFixed sX, ZFixed sY, int dTransparency, int duration, ZMotion motion) {
	    this.dX = dX;
	    this.dY = dY;

	    // Scales are stored inverted: an sX of 2 becomes one half, and Show starts the view at
	    // that scale before animating it to 1.
	    this.sX = ZFixed.ONE / sX;
	    this.sY = ZFixed.ONE / sY;

	    this.dTransparency = dTransparency;
	    this.duration = duration;
	    this.inMotion = motion;
	    this.outMotion = motion;

	    // When exactly one of EASE_IN and EASE_OUT is set, the XOR swaps them for hiding, so
	    // EASE_IN on the way in gives EASE_OUT on the way out; both or neither stay as given.
	    if (((motion & ZMotion.EASE_IN) != 0) != ((motion & ZMotion.EASE_OUT) != 0)) {
		outMotion = motion ^ (ZMotion.EASE_IN | ZMotion.EASE_OUT);	// flip 'em
	    }
	}

	public ZTransition(int dX, int dY, int dTransparency, int duration, ZMotion motion) : this(dX, dY, ZFixed.ONE, ZFixed.ONE, dTransparency, duration, motion) {}

	public ZTransition(int dX, int dY, int duration, ZMotion motion) : this(dX, dY, ZFixed.ONE, ZFixed.ONE, 0, duration, motion) {}

	public ZTransition(int dTransparency, int duration, ZMotion motion) : this(0, 0, ZFixed.ONE, ZFixed.ONE, dTransparency, duration, motion) {}

	public ZTransition(ZFixed sX, ZFixed sY, int dTransparency, int duration, ZMotion motion) : this(0, 0, sX, sY, dTransparency, duration, motion) {}

	public ZTransition(ZFixed sX, ZFixed sY, int duration, ZMotion motion) : this(0, 0, sX, sY, 0, duration, motion) {}

	public static ZTransition NONE = new ZTransition(0, 0, ZFixed.ONE, ZFixed.ONE, 0, 0, ZMotion.LINEAR);

	public virtual int Duration {
	    get {
		return duration;
	    }
	}

	public virtual ZAnimation Show(ZView view) {
	    return Show(ZAnimation.Now, view);
	}

	public virtual ZAnimation Show(long when, ZView view) {
	    view.SetScale(sX, sY);
	    view.OffsetBounds(-dX, -dY);
	    // Transparency is clamped to 0..255 before the byte cast: a value of 50 with dTransparency
	    // 100 gives 0, not a wrapped value.
	    view.SetTransparency((byte) Math.Max(0, Math.Min(255, view.Transparency - dTransparency)));
	    view.SetVisible(true);

	    ZAnimation anim;
	    // A zero or negative duration uses ZAnimation.NONE for the return-to-normal step.
	    if (duration > 0) {
		anim = new ZAnimation(when, duration, inMotion);
	    } else {
		anim = ZAnimation.NONE;
	    }

	    view.SetScale(1, 1, anim);
	    view.OffsetBounds(dX, dY, anim);
	    view.SetTransparency((byte) Math.Max(0, Math.Min(255, view.Transparency + dTransparency)), anim);

	    return anim;
	}

	public virtual ZAnimation Hide(ZView view) {
	    return Hide(ZAnimation.Now, view);
	}

	public virtual ZAnimation Hide(long when, ZView view) {
	    ZAnimation anim;
	    if (duration > 0) {
		anim = new ZAnimation(when, duration, outMotion);
	    } else {
		anim = ZAnimation.NONE;
	    }
	    // This one-unit animation starts when the hide ends; it then hides the view and undoes the
	    // scale, offset and transparency, so the next Show starts from normal values.
	    ZAnimation show = new ZAnimation(when + duration, 1);

	    view.SetScale(sX, sY, anim);
	    view.OffsetBounds(-dX, -dY, anim);
	    view.SetTransparency((byte) Math.Max(0, Math.Min(255, view.Transparency - dTransparency)), anim);
	    view.SetVisible(false, show);
	    view.SetScale(1, 1, show);
	    view.OffsetBounds(dX, dY, show);
	    view.SetTransparency((byte) Math.Max(0, Math.Min(255, view.Transparency + dTransparency)), show);

	    return anim;
	}

	public virtual ZAnimation AttachTo(ZView child, ZView parent) {
	    child.Visible = false;
	    child.AttachTo(parent);
	    return Show(child);
	}

	public virtual ZAnimation Detach(ZView view) {
	    ZAnimation anim;
	    if (duration > 0) {
		// Unlike Hide, this animation is built without a start time.
		anim = new ZAnimation(duration, outMotion);
	    } else {
		anim = ZAnimation.NONE;
	    }
	    view.SetScale(sX, sY, anim);
	    view.OffsetBounds(-dX, -dY, anim);
	    view.SetTransparency((byte) Math.Max(0, Math.Min(255, view.Transparency - dTransparency)), anim);
	    // ZSublaunch.Close uses the returned animation's EndTime to time the extermination of its
	    // context.
	    view.Detach(anim);

	    return anim;
	}
    }
}
