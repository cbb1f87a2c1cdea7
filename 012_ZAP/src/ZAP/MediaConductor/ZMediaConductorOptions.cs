/*
 * Holds a media conductor's playback options: whether shuffling and repeating are allowed, the
 * shuffle flag and the tune mode. Every setter is ignored once Lock has been called, and nothing
 * in this class unlocks an instance. Clone builds the copy through the overridable
 * CreateEmptyClone and InitFrom, so subclasses can copy their own fields as well.
 */
using System.Threading;
using ZAP.Core;
using ZAP.MediaPlayer;
using ZAP.MediaUtils;

namespace ZAP.MediaConductor
{
  public class ZMediaConductorOptions
  {
    private bool	shuffle;
    private bool locked = false;
    private bool allowShuffling = true;
    private bool allowRepeating = true;
    private ZMediaConductorModel.ZTuneMode tuneMode 
      = ZMediaConductorModel.ZTuneMode.PublicTune;

    public ZMediaConductorOptions()
    {}	

    public bool	AllowShuffling
    {
      get { return allowShuffling; }
      set { if (!locked) allowShuffling = value; }
    }

    public bool	AllowRepeating
    {
      get { return allowRepeating; }
      set { if (!locked) allowRepeating = value; }
    }

    public bool	Shuffle
    {
      get { return shuffle; }
      set { if (!locked) shuffle = value; }
    }

    internal ZMediaConductorModel.ZTuneMode	TuneMode
    {
      get { return tuneMode; }
      set { if (!locked) tuneMode = value; }
    }

    public bool	Locked { get { return locked; } }
    internal void Lock() { locked = true; }

    /// <summary>
    /// The clone always starts unlocked, even when this instance is locked.
    /// </summary>
    public ZMediaConductorOptions	Clone()
    { ZMediaConductorOptions clone = CreateEmptyClone(); clone.InitFrom(this); return clone; }

    protected virtual ZMediaConductorOptions	CreateEmptyClone()
    {
      return new ZMediaConductorOptions();
    }

    protected virtual void	InitFrom(ZMediaConductorOptions options)
    {
      allowShuffling	= options.AllowShuffling;
      allowRepeating	= options.AllowRepeating;
      shuffle		= options.Shuffle;
      tuneMode		= options.TuneMode;
      // Clearing locked lets a locked option set act as an editable template for new copies.
      locked		= false;
    }

    public virtual void	Dump()
    {
	}

  }
}
