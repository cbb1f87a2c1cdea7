using ZAP.Core;
using System;

namespace ZAP.Sounds
{
    /// <summary>
    /// Event that gets fired by Volume Manager when current volume changes or
    /// mute status changes.
    /// </summary>
    public class ZVolumeChangedEvent : ZEvent
    {
        /// <summary>
        /// Construct a new Volume Changed Event.
        /// </summary>
        /// <param name="level">The current volume level.  Type: int. Range: 0-255</param>
        /// <param name="muted">Whether the audio system is muted or not.  (i.e. is the mute switch on?)</param>
        internal ZVolumeChangedEvent(int level, bool muted) : base()
        {
            // Level is stored as given, with no clamping to the documented 0-255 range.
            this.Level = level;
            this.Muted = muted;
        }
        
        /// <summary>
        /// Current volume level.
        /// </summary>
        public readonly int Level;
        
        /// <summary>
        /// Whether the audio system is muted or not.
        /// </summary>
        public readonly bool Muted;
    }
}
