/*
 * Wraps a native animation handle with its start tick, duration, motion curve and repeat count,
 * and provides a fixed set of named colors. Every public ZAnimation constructor chains into the
 * four-argument one. That constructor validates its input, creates the native object through
 * SetObj, and keeps copies of the arguments for the read-only properties and ToParamString. Start
 * times are in the units returned by Now, which reads the native tick counter. ZColors maps color
 * names to shared ZColor instances through Parse.
 */
#pragma warning disable 1591

using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Graphics
{

public class ZAnimation : ZObject
{
  internal ZAnimation() {}

  public ZAnimation(int duration) : this(Now,duration,ZMotion.LINEAR,1) {}
  public ZAnimation(int duration, ZMotion motion) : this(Now,duration,motion,1) {}
  public ZAnimation(long time, int duration) : this(time,duration,ZMotion.LINEAR,1) {}
  public ZAnimation(long time, int duration, ZMotion motion) : this(time,duration,motion,1) {}
  public ZAnimation(long time, int duration, ZMotion motion, int repeats)
  {
    // Zero is rejected as a start time; callers that want the current moment use a constructor
    // without a time argument, which passes Now. Negative durations are rejected, but zero is
    // accepted, and repeats is not checked.
    if (time == 0) throw new System.ArgumentException(string.Format("ZAnimation({0}, ...) invalid time",time));
    if (duration < 0) throw new System.ArgumentException(string.Format("ZAnimation(..., {0}, ...) invalid duration",duration));
    SetObj(NZAnimation_CreateAnimation(time,duration,motion,repeats));
    this.time = time;
    this.duration = duration;
    this.motion = motion;
    this.repeats = repeats;
  }
  [DllImport("__Internal")]
  private static extern System.IntPtr NZAnimation_CreateAnimation(long time, int duration, ZMotion motion, int repeats);

  /// <summary>
  /// Built with the internal constructor, so no native object is created and time, duration, motion
  /// and repeats all stay zero.
  /// </summary>
  public static readonly ZAnimation NONE = new ZAnimation();

  public static long Now { 
    get
    {
	    long r;
      NZAnimation_GetTickCount(out r); 
      return r;
    }
  }
  [DllImport("__Internal")]
  private static extern void NZAnimation_GetTickCount(out long ticks);

  public long StartTime { get { return time; } }
  public long Duration { get { return duration; } }
  /// <summary>
  /// The sum is done in long: a start of 5000 and a duration of 250 give an end of 5250.
  /// </summary>
  public long EndTime { get { return time+duration; } }

  private long time;
  private int duration;
  private ZMotion motion;
  private int repeats;

  public override string ToParamString()
  { return string.Format("{0},{1},{2},{3},{4}", base.ToParamString(), time - Now, duration, motion, repeats); }
}

public class ZColors
{
  public const string BlackName = "Black";
  public const string WhiteName = "White";
  public const string OrangeName = "Orange";
  public const string GreyName = "Grey";
  public const string RedName = "Red";
  public const string BlueName = "Blue";
  public const string GreenName = "Green";
  public const string PurpleName = "Purple";
  public const string YellowName = "Yellow";

  public const uint BlackValue = 0xFF000000;
  public const uint WhiteValue = 0xFFFFFFFF;
  public const uint GreyValue = 0xFF808080;
  public const uint OrangeValue = 0xFFF0840E;
  public const uint RedValue = 0xFFFF0000;
  public const uint BlueValue = 0xFF0000FF;
  public const uint GreenValue = 0xFF00FF00;
  public const uint PurpleValue = 0xFFFF00FF;
  public const uint YellowValue = 0xFFFFFF00;

  public static readonly ZColor Black = new ZColor(BlackValue);
  public static readonly ZColor White = new ZColor(WhiteValue);
  public static readonly ZColor Grey = new ZColor(GreyValue);
  public static readonly ZColor Orange = new ZColor(OrangeValue);
  public static readonly ZColor Red = new ZColor(RedValue);
  public static readonly ZColor Blue = new ZColor(BlueValue);
  public static readonly ZColor Green = new ZColor(GreenValue);
  public static readonly ZColor Purple = new ZColor(PurpleValue);
  public static readonly ZColor Yellow = new ZColor(YellowValue);

  public static ZColor Parse(string value)
  {
    // string.IsInterned returns the pooled instance when a string with the same text is interned,
    // otherwise null; the name constants are literals and so are pooled. A null or unknown name
    // falls to the default case and throws ArgumentException.
    switch (value == null ? null : string.IsInterned(value)) 
    {
    case BlackName:  return Black;
    case WhiteName:  return White;
    case GreyName:   return Grey;
    case OrangeName: return Orange;
    case RedName:    return Red;
    case BlueName:   return Blue;
    case GreenName:  return Green;
    case PurpleName: return Purple;
    case YellowName: return Yellow;
    default: throw new System.ArgumentException(string.Format("ZColor.Parse({0}) invalid color",value));
    }
  }
}

}
