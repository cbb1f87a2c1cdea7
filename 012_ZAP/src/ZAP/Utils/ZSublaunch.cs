/*
 * Runs a child ZContext inside a parent view. ZSublaunch creates the context, a ZScreen sized to
 * the parent, and a hidden ZSublaunchContainer that shows that screen; while the sublaunch is
 * active, the container hands the UI events it receives to the child context. The active flag
 * tracks Start, Stop, Suspend and Resume, and visible tracks Show and Hide. Close tears down the
 * container and the context, and Restart rebuilds both from the old arguments.
 */
namespace ZAP.Utils {
    using ZAP.Core;
    using ZAP.Graphics;


    internal class ZSublaunchContainer : ZView {
	private ZSublaunch sublaunch;

	public ZSublaunchContainer(ZSublaunch sublaunch) {
	    this.sublaunch = sublaunch;
	}

	public override bool HandleUIEvent(ZUIEvent evt) {
	    if (sublaunch.Context != null && sublaunch.Active) {
		// The current context is asked to keep the event undisposed before it is posted to the
		// child context; returning true marks the event as handled.
		ZContext.Context.DontDisposeThisUIEvent(evt);
		sublaunch.Context.PostEvent(evt);
		return true;
	    }
	    return false;
	}
    }

    public class ZSublaunch {
	private ZString name;
	private ZSublaunchContainer container;
	private ZContext context;
	private ZScreen screen;

	private bool visible;
	private bool active;

	public ZSublaunch(ZContext inContext, ZView parent, ZString name, params object[] args) : this(inContext, parent, name, false, args) {}

	public ZSublaunch(ZContext inContext, ZView parent, ZString name, bool preload, params object[] args) {
	    visible = false;
	    active = false;
	    this.name = name;

	    context = new ZContext(inContext, name, preload, args);

	    screen = new ZScreen(context, parent.Width, parent.Height);

	    container = new ZSublaunchContainer(this);
	    container.Bounds = new ZRectangle(0, 0, parent.Width, parent.Height);
	    container.Visible = false;
	    container.Resource = screen;
	    container.Name = name;
	    container.AttachTo(parent);

	    // Since active is still false, Start always starts the context; with preload the flag is
	    // then cleared, so a later Resume is needed.
	    Start();
	    active = !preload;		// will be resumed later
	}

	public ZString Name {
	    get {
		return name;
	    }
	}

	public ZContext Context {
	    get {
		return context;
	    }
	}

	public bool Visible {
	    get {
		return visible;
	    }
	}

	public bool Active {
	    get {
		return active;
	    }
	}

	public void Start() {
	    if (!active) {
		context.Start();
		active = true;
	    }
	}

	public void Stop() {
	    if (context != null) {
		if (active) {
		    active = false;
		}

		context.Stop();
	    }
	}

	public void Restart() {
	    object[] args = context.Args;
	    ZView parent = container.Parent;
	    ZContext parentContext = context.Parent;
	    // Arguments, parent view, parent context and active state are read first because Close
	    // sets context and container to null.
	    bool wasActive = active;

	    Close(null);
	    // The rebuilt context is made without the preload flag; Close has left active false, so
	    // Start below runs again if the sublaunch was active.
	    context = new ZContext(parentContext, name, args);
	    screen = new ZScreen(context, parent.Width, parent.Height);

	    container = new ZSublaunchContainer(this);
	    container.Bounds = new ZRectangle(0, 0, parent.Width, parent.Height);
	    container.Visible = false;
	    container.Resource = screen;
	    container.AttachTo(parent);

	    if (wasActive) {
		Start();
	    }
	    // Close does not change visible, so a shown sublaunch is made visible again at once,
	    // without a transition.
	    if (visible) {
		container.SetVisible(true);
	    }
	}

	public void Show(ZTransition transition) {
	    Show(ZAnimation.Now, transition);
	}

	public void Show(long when, ZTransition transition) {
	    if (container != null && !visible) {
		visible = true;

		if (transition != null) {
		    transition.Show(when, container);
		} else {
		    container.SetVisible(true);
		}
	    }
	}

	public void Hide(ZTransition transition) {
	    Hide(ZAnimation.Now, transition);
	}

	public void Hide(long when, ZTransition transition) {
	    if (container != null && visible) {
		if (transition != null) {
		    transition.Hide(when, container);
		} else {
		    container.SetVisible(false);
		}
		visible = false;
	    }
	}

	public void Close(ZTransition transition) {
	    Stop();

	    ZAnimation transitionAnim = ZAnimation.NONE;
	    if (container != null) {
		if (transition != null) {
		    // With a transition, the context is exterminated at the end time of its detach
		    // animation, so the view can finish animating out.
		    transitionAnim = transition.Detach(container);
		} else {
		    container.Detach();
		}
		container.Dispose();
		container = null;
	    }

	    if (context != null) {
		context.Exterminate(transitionAnim.EndTime);
		context = null;
	    }
	}

	public void Suspend() {
	    if (active) {
		context.Suspend();
		active = false;
	    }
	}

	public void Resume() {
	    if (!active) {
		context.Resume();
		active = true;
	    }
	}

	public void Resume(params object[] args) {
	    context.PostEvent(new ZAppletArgsEvent(context, args));
	    if (!active) {
		context.Resume();
		active = true;
	    }
	}
    }
}
