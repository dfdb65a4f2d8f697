// Stand-in for the Steam store's web API (app details, store images, trailers of a Steam app id).
// No server is reached here: it answers as the store does for an unknown app (no details, no images, no trailer).
namespace Unbroken.ValtaLor.Search
{
    public class SteamGame
    {
        public bool Success { get; set; }

        public AppData Data { get; set; }

        /// <summary>The store's details of the app; null when the store has none.</summary>
        public static SteamGame GetBySteamId(string steamAppId) => null;

        public static bool HasPosterImage(string steamAppId, ref string url) => false;

        public static bool HasClearLogoImage(string steamAppId, ref string url) => false;

        public static string GetTrailerVideoUrl(string steamAppId) => null;

        public class AppData
        {
            public string[] Developers { get; set; }

            public string[] Publishers { get; set; }

            public IdDescription[] Genres { get; set; }

            public IdDescription[] Categories { get; set; }

            public string ShortDescription { get; set; }

            public ReleaseDate Release_date { get; set; }

            public string Header_image { get; set; }

            public Screenshot[] Screenshots { get; set; }
        }

        public class IdDescription
        {
            public string Description { get; set; }
        }

        public class ReleaseDate
        {
            public string Date { get; set; }
        }

        public class Screenshot
        {
            public string Path_full { get; set; }
        }
    }
}
