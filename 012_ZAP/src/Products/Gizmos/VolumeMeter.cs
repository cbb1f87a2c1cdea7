/*
 * Shows the volume level on a slider and the mute state as a cross-fading image. Values come from
 * the VolumeOverlayArgs model in HandleModelUpdate, or from ZVolume when a part is assigned or the
 * meter appears. Every update does nothing until the meter has appeared, so setters can be called
 * beforehand.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Sounds;
using ZAP.Utils;

namespace Products.Gizmos
{
	/// <summary>
	/// A specialization of TimeoutAlert that presents the volume and mute state of the device.
	/// </summary>
	public class VolumeMeter : TimeoutAlert
	{
		public VolumeMeter() : base()
		{
		}
		
		SliderGizmo slider;
    ZString muteOnAsset;
    ZString muteOffAsset;
		
		CrossFadeImageGizmo mute;
		
		public CrossFadeImageGizmo Mute
		{
			get
			{
				return mute;
			}
			set
			{
				if (mute != value)
				{
					mute = value;
					Update();
				}
			}
		}
		
    public ZString MuteOnAsset
    {
      get
      {
        return muteOnAsset;
      }
      set
      {
        if (muteOnAsset != value)
        {
          muteOnAsset = value;
          Update();
        }
      }
    }
    
    public ZString MuteOffAsset
    {
      get
      {
        return muteOffAsset;
      }
      set
      {
        if (muteOffAsset != value)
        {
          muteOffAsset = value;
          Update();
        }
      }
    }
    
    public SliderGizmo Slider
		{
			get
			{
				return slider;
			}
			set
			{
				if (slider != value)
				{
					slider = value;
					// The range is also set again in Apparate, so it matches ZVolume even if the
					// slider was assigned before it appeared.
					slider.NumberMin = ZVolume.MinLevel;
					slider.NumberMax = ZVolume.MaxLevel;
					Update();
				}
			}
		}

    public override void HandleModelUpdate()
    {
      // The model must be a VolumeOverlayArgs, otherwise this cast throws.
      VolumeOverlayArgs args = (VolumeOverlayArgs)model; 
      Update(args.Level, args.Muted); 
      base.HandleModelUpdate(); 
    }
    
    // call this to update
		void Update()
    {
			if (Apparated)
			{
        Update(ZVolume.Level, ZVolume.Muted); 
			}
    }

    void Update(int level, bool muted)
    {
			if (Apparated)
			{
				slider.Number = level;
  			// Shows MuteOnAsset while muted and MuteOffAsset otherwise.
  			mute.AssetName = muted ? MuteOnAsset : MuteOffAsset;
			}
    }
		
		public override void Apparate()
		{
			base.Apparate();
			slider.NumberMin = ZVolume.MinLevel;
			slider.NumberMax = ZVolume.MaxLevel;
			Update();
		}
	}
}
