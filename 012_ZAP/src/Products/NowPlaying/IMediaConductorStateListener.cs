using ZAP.Core;
using ZAP.MediaUtils;
using ZAP.MediaProvider;
using ZAP.MediaConductor;
using ZAP.Gizmos;

namespace Products.NowPlaying
{
    /// <summary>
    /// Interface which controls that are based on the media conductor need to implement
    /// so that they can stay synchronized with it.
    /// </summary>
    public interface IMediaConductorStateListener
    {
        /// <summary>
        /// Synchronizes the component's state to the current state of the
        /// media conductor.
        /// </summary>
        void SyncToState();

        /// <summary>
        /// Updates the media conductor with the component's new state.
        /// </summary>
        void UpdateToState();
    }
}
