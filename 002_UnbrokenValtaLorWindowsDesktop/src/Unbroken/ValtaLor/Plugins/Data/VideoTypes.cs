namespace Unbroken.ValtaLor.Plugins.Data
{
    /// <summary>
    /// The video types of games (each one is also the name of its folder under Videos\&lt;platform&gt;).
    /// </summary>
    public static class VideoTypes
    {
        public const string VideoSnap = "Video Snap";
        public const string ThemeVideo = "Theme Video";
        public const string Trailer = "Trailer";

        public static string[] GetList() => new[] { VideoSnap, ThemeVideo, Trailer };
    }
}
