using Unbroken.ValtaLor.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>
    /// Adds downloaded platform metadata to a platform of the library.
    /// </summary>
    public static class PlatformAppendExtensions
    {
        /// <summary>
        /// Fills the platform's empty fields from the downloaded platform; fields already set are kept.
        /// </summary>
        public static void AddPlatformAppend(this PlatformBase platform, PlatformBase downloaded)
        {
            if (platform == null || downloaded == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(platform.Notes))
            {
                platform.Notes = downloaded.Notes;
            }

            if (string.IsNullOrWhiteSpace(platform.ScrapeAs))
            {
                platform.ScrapeAs = downloaded.ScrapeAs;
            }

            if (string.IsNullOrWhiteSpace(platform.SortTitle))
            {
                platform.SortTitle = downloaded.SortTitle;
            }

            if (string.IsNullOrWhiteSpace(platform.Category))
            {
                platform.Category = downloaded.Category;
            }

            if (string.IsNullOrWhiteSpace(platform.VideoPath))
            {
                platform.VideoPath = downloaded.VideoPath;
            }
        }
    }
}
