namespace NowPlaying {
/// <summary>
/// Uses the library skin unchanged under its own type name, so it can be registered as its own skin.
/// </summary>
public class LibraryVideoView : LibraryView {
    public LibraryVideoView() {}
}

} // namespace NowPlaying
