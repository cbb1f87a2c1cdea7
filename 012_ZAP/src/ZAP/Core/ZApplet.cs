using System;
using System.Runtime.CompilerServices;
using ZAP.Core;

namespace ZAP.Core
{

/// <summary>
/// Attribute to register an applet without manual effort.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
public class ZAppletAttribute : Attribute
{
	/// <summary>
	/// The type named here is what gets registered as an applet; the attribute is placed on the
	/// assembly and may repeat.
	/// </summary>
	private Type type;

	public ZAppletAttribute(Type zapplet)
	{
		type = zapplet;
	}

	public Type Type {
		get { return type; }
	}
}

/// <summary>
/// An applet is an optional component that can be loaded/unloaded at runtime.
/// </summary>
/// <remarks>
/// An applet should contain all the logic in an absolute minimal form of parenthood.
/// This is possible thanks to the ZAP! framework which automatically connects various
/// parts at runtime.
/// </remarks>
public abstract class ZApplet
{
	internal ZContext context;

	public delegate void SuspendDelegate(bool suspended);
	private SuspendDelegate suspendHandlers;

	protected ZApplet()
	{
	}

	/// <summary>
	/// Reads through the context, so this throws until the framework has assigned one.
	/// </summary>
	public ZString Name {
		get { return context.Name; }
	}

	/// <summary>Execution context of this applet</summary>
	public ZContext Context {
		get { return context; }
	}

	/// <summary>Starts the applet with the given arguments.</summary>
	/// <remarks> The applet must respond approprately to those arguments it is
	/// receiving. The arguments are defined usually by the Applet Developer
	/// but there are some common contexts that one should obey:
	/// 
	/// player ("primary") is used to initiate an Applet at a well-known url
	///
	/// portal does not initiate an applet at first but switches back to the last applet
	/// 
	/// standalone is used to initiate an applet that originates from outside the player
	/// </remarks>
	public abstract void Start(params object[] args);

	public virtual void Stop()
	{
	}

	/// <summary>
	/// Add and remove lock the applet instance, so handlers can be attached from several threads
	/// without losing a delegate.
	/// </summary>
	public event SuspendDelegate OnSuspend {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add	{
			suspendHandlers += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			suspendHandlers -= value;
		}
	}

	/// <summary>
	/// Raises OnSuspend only when at least one handler is attached; handlers run on the calling
	/// thread.
	/// </summary>
	internal void CallSuspend(bool suspended)
	{
		if (suspendHandlers != null)
			suspendHandlers(suspended);
	}
}

/// <summary>
/// Common functionality for an applet without graphics.
/// </summary>
public abstract class ZFacelessApplet : ZApplet
{
	protected ZFacelessApplet()
	{
	}
}

/// <summary>
/// A ZEvent is a base class of events that belong to an Applet.
/// </summary>
public class ZAppletEvent : ZEvent
{
	public ZAppletEvent()
	{ }

	public ZAppletEvent(long time) : base(time)
	{ }

	public ZAppletEvent(ZContext context) : base(context)
	{ }

	public ZAppletEvent(long time, ZContext context) : base(time, context)
	{ }
}

/// <summary>
/// Signifies a status notification with respect to the current applet state.
/// </summary>
public class ZAppletStatusEvent : ZAppletEvent
{
	public readonly ZAppletStatus Status;
	public readonly Exception Exception;

	internal ZAppletStatusEvent (ZContext context, ZAppletStatus status) : base(context)
	{
		this.Status = status;
	}

	/// <summary>
	/// The exception is optional; the other constructors leave it null, which ToParamString prints
	/// as empty.
	/// </summary>
	internal ZAppletStatusEvent (ZContext context, ZAppletStatus status, Exception exception) : this (context, status)
	{
		this.Exception = exception;
	}

	internal ZAppletStatusEvent (long time, ZContext context, ZAppletStatus status) : base(time, context)
	{
		this.Status = status;
	}

	public override string ToParamString()
	{
		return string.Format("{0}, Context={1}, Status={2}, Exception={3}", base.ToParamString(), Context, Status, Exception);
	}
}

/// <summary>
/// Signifies a status notification with respect to the current applet state.
/// </summary>
public class ZAppletSuspensionEvent : ZAppletEvent
{
	public readonly ZAppletStatus Status;
	public readonly bool Suspended;

	internal ZAppletSuspensionEvent(ZContext context, ZAppletStatus status) : base(context)
	{
		this.Status = status;
		// Suspended is true only for the Suspended status; every other status means resumed.
		this.Suspended = (status == ZAppletStatus.Suspended);
	}

	public override string ToParamString()
	{
		return string.Format("{0}, Context={1}, Status={2}", base.ToParamString(), Context, Status);
	}
}

/// <summary>
/// Abstract base applet event capable of knowing the name of the applet issuing the event.
/// Note: This can be used to issue additional ZEvents that are applet-specific.
/// </summary>
public class ZAppletRequestEvent : ZAppletEvent
{
	public readonly ZString Name;
	public readonly object[] Args;

	/// <summary>
	/// Args keeps the array the caller passed, so later changes to that array show in the event.
	/// </summary>
	public ZAppletRequestEvent(ZString name, params object[] args)
	{
		this.Name = name;
		this.Args = args;
	}

	public ZAppletRequestEvent(long time, ZString name, params object[] args) : base(time)
	{
		this.Name = name;
		this.Args = args;
	}

	public override string ToParamString()
	{
		return string.Format("{0}, Name={1}, Args={2}", base.ToParamString(), Name, Args);
	}
}

/// <summary>
/// Signifies either initial loading or updates of applet.
/// </summary>
public class ZAppletPreloadEvent : ZAppletEvent
{
	public readonly ZString Name;

	public ZAppletPreloadEvent(ZString name)
	{
		this.Name = name;
	}

	public override string ToParamString()
	{
		return string.Format("{0}, Name={1}", base.ToParamString(), Name);
	}
}

/// <summary>
/// Encapsulates a back-request event. Not to be confused with or mixed with
/// ZApplet.OnSuspend events.
/// </summary>
/// <remarks>
/// This event class can be used by both applets (requesting to go back) and
/// by instances catching back-request events.
/// </remarks>
public class ZAppletBackEvent : ZAppletEvent
{
	public readonly ZString Name;

	public ZAppletBackEvent(ZString name)
	{
		this.Name = name;
	}

	/// <summary>
	/// Without a name the event carries ZStrings.Empty rather than null, so handlers can read Name
	/// without a null check.
	/// </summary>
	public ZAppletBackEvent()
	{
		Name = ZStrings.Empty;
	}

	/// <summary>
	/// Name is left out of the parameter string, so two back events differing only by name print
	/// alike.
	/// </summary>
	public override string ToParamString()
	{
		return string.Format("{0}", base.ToParamString());
	}
}

/// <summary>
/// Signifies an event with some arguments connected to one specific applet
/// </summary>
public class ZAppletArgsEvent : ZAppletEvent
{
	public readonly object[] Args;

	public ZAppletArgsEvent(ZContext context, params object[] args) : base(context)
	{
		this.Args = args;
	}

	public override string ToParamString()
	{
		return string.Format("{0}, Context={1}, Args={2}", base.ToParamString(), Context, Args);
	}

}

} // namespace ZAP.Core
