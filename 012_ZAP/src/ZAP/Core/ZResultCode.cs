namespace ZAP.Core
{
    /// <summary>
    /// Values are grouped by hundreds: 100s for media player faults, 200s for player state.
    /// </summary>
    public enum ZResultCode : int
    {
        Success = 0,
        MediaPlayerInitializationFailure = 100,
        MediaPlayerAlreadyInitialized = 101,
        MediaPlayerFailed = 102,
        PlayerNotInitialized = 200,
        
    }
}
