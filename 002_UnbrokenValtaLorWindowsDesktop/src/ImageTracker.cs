/*
 * Holds data for one image entry: a file path, image type, region, an existing flag and an
 * optional media type that defaults to null. Every property can be changed after construction.
 */
using Unbroken.ValtaLor.Search.EmuMovies;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    public class ImageTracker
    {
        public ImageTracker(string filePath, string imageType, string region, bool existing, EmuMoviesMediaType emuMoviesMediaType = null)
        {
            FilePath = filePath;
            ImageType = imageType;
            Region = region;
            Existing = existing;
            EmuMoviesMediaType = emuMoviesMediaType;
        }

        public bool Existing { get; set; }
        public string FilePath { get; set; }
        public string ImageType { get; set; }
        public string Region { get; set; }
        public EmuMoviesMediaType EmuMoviesMediaType { get; set; }
    }
}
