using System;
using ZAP.Core;
using ZAP.MediaProvider;
using ZAP.MediaUtils;

namespace ZAP.MediaConductor
{
    /// <summary>
    /// Delegate the Recording Manager uses to check the state of the MediaConductor.
    /// </summary>
    /// <returns>The Channel that the MC is currently playing.</returns>
    public delegate ZChannel ConductorTuneCheckDelegate();

    /// <summary>
    /// Delegate the Recording Manager uses to Tune the MediaConductor (starts playing a media item).
    /// </summary>
    /// <returns>The MediaListIterator for the tuned item.</returns>
    public delegate ZMediaListIterator ConductorTuneDelegate( ZChannel chan );

    /// <summary>
    /// Delegate the Recording Manger uses to force a transition on the MediaConductor.
    /// </summary>
    /// <returns>The MediaObject the MC is now playing.</returns>
    public delegate ZMediaObject ConductorForceTransitionDelegate();
    /// <summary>
    /// This interface provides the internal media conductor with functions to properly
    /// interact with the recording thread (most of which need to be called from the player thread in some fashion).
    /// </summary>
    public interface IZRecordingManagerInternal
    {
        #region Events

        /// <summary>
        /// The MC implements this callback and passes it to the Recording Manager to allow the 
        /// Recording Manager to check if the MC is on the channel it requires.
        /// </summary>
        event ConductorTuneCheckDelegate ConductorTuneCheckFunc;
        /// <summary>
        /// The MC implements this callback and passes it to the Recording Manager to allow the 
        /// Recording Manager to request that the MC Tune to a specified Channel.
        /// </summary>
        event ConductorTuneDelegate ConductorTuneFunc;
        /// <summary>
        /// The MC implements this callback and passes it to the Recording Manager to allow the 
        /// Recording Manager to request that the MC preempt and start playing a different item.
        /// Must returns the MediaObject the MC is now playing.
        /// </summary>
        event ConductorForceTransitionDelegate ConductorForceTransitionFunc;


        #endregion

        #region Procedures
        
        /// <summary>
        /// Hands over the conductor's lock object.
        /// </summary>
        void SetConductorLock(object condLock);

        /// <summary>
        /// Ensure that a channel is ready for play, ideally doing all remoteness checks and what
        /// not before you actually need to play the channel.
        /// </summary>
        /// <returns>true if preflight succesful (or not needed), false if need to abort</returns>
        bool PreflightPlayChannel(ZChannel channel);
        #endregion
    }
}
