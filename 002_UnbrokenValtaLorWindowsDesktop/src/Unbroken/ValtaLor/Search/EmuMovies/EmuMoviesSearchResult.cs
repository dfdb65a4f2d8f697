namespace Unbroken.ValtaLor.Search.EmuMovies
{
    /// <summary>One media file that EmuMovies has for a game or platform.</summary>
    public class EmuMoviesSearchResult
    {
        public EmuMoviesMediaType MediaType { get; set; }

        public string DownloadUrl { get; set; }

        /// <summary>The CRC32 of the file, in hex.</summary>
        public string Crc { get; set; }

        /// <summary>What was searched for (the game or platform name).</summary>
        public string SearchParameter { get; set; }
    }
}
