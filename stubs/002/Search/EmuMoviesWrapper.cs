// Stand-in for the EmuMovies media server (an account service: sign-in, media types, game and platform media).
// No server is reached here: it answers as for a user who is not logged in (sign-in refused, no media types, no results).
namespace Unbroken.ValtaLor.Search.EmuMovies
{
    using System.Collections.Generic;

    public static class EmuMoviesWrapper
    {
        public enum EmuMoviesError
        {
            None,
            OK,
            AuthenticationFailure,
            InvalidSystem
        }

        public static bool Login(string userId, string password, bool useCachedSession) => false;

        public static void ForceRelogin()
        {
        }

        public static IList<string> GetAllMediaTypes(string userId, string password, out EmuMoviesError error)
        {
            error = EmuMoviesError.AuthenticationFailure;
            return new List<string>();
        }

        public static List<EmuMoviesSearchResult> GetPlatformVideos(string userId, string password, string platform, ref EmuMoviesError error, ref string errorMessage)
        {
            error = EmuMoviesError.AuthenticationFailure;
            return new List<EmuMoviesSearchResult>();
        }

        /// <summary>The media EmuMovies has of the game, of the given media types.</summary>
        public static List<EmuMoviesSearchResult> Search(string platform, string title, string applicationPath, IEnumerable<string> mediaTypes, out EmuMoviesError error)
        {
            error = EmuMoviesError.AuthenticationFailure;
            return new List<EmuMoviesSearchResult>();
        }
    }
}
