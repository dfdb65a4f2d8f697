namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Where the images and videos of a platform, platform category or playlist are kept:
    /// Images/Platforms/&lt;name&gt;/&lt;type&gt;/ and Videos/Platforms/&lt;name&gt;.&lt;ext&gt;.
    /// </summary>
    internal static class PlatformMedia
    {
        public static string[] GetImagePaths(string name, string imageType)
        {
            var folder = Path.Combine(NamingHelper.RootFolder, "Images", "Platforms", NamingHelper.CoerceValidFileName(name ?? string.Empty), imageType);
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder).Where(NamingHelper.IsImage).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray()
                : new string[0];
        }

        /// <summary>
        /// The relative path for a new video of the platform, with the extension of what the caller passes (an extension,
        /// or the address or file the video comes from; .mp4 when it has none); the folder is made.
        /// </summary>
        public static string GetNewVideoPath(string name, string extension)
        {
            Directory.CreateDirectory(Path.Combine(NamingHelper.RootFolder, "Videos", "Platforms"));
            var source = Uri.TryCreate(extension, UriKind.Absolute, out var uri) ? uri.AbsolutePath : extension ?? string.Empty;
            var ext = Path.GetExtension(source);
            return Path.Combine("Videos", "Platforms", NamingHelper.CoerceValidFileName(name ?? string.Empty) + (string.IsNullOrEmpty(ext) ? ".mp4" : ext));
        }

        /// <summary>
        /// The platform's video: the one set by the user when it exists, otherwise the one found in the videos folder;
        /// null when there is none (or when asked for the user's own only).
        /// </summary>
        public static string GetVideoPath(string name, string setVideoPath, bool relative, bool ignoreSetPath)
        {
            if (!ignoreSetPath && !string.IsNullOrWhiteSpace(setVideoPath) && File.Exists(FileHelper.GetFullPath(setVideoPath)))
            {
                return relative ? FileHelper.GetRelativePath(setVideoPath) : FileHelper.GetFullPath(setVideoPath);
            }

            var folder = Path.Combine(NamingHelper.RootFolder, "Videos", "Platforms");
            if (!Directory.Exists(folder))
            {
                return null;
            }

            var fileName = NamingHelper.CoerceValidFileName(name ?? string.Empty);
            var found = Directory.GetFiles(folder)
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), fileName, StringComparison.OrdinalIgnoreCase)
                                     && Game.VideoExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
            return found == null ? null : relative ? FileHelper.GetRelativePath(found) : found;
        }
    }
}
