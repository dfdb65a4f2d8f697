namespace Unbroken.ValtaLor
{
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Paths of the library are kept relative to the program's folder where they lie inside it, so that the
    /// program folder can be moved; these turn them back and forth.
    /// </summary>
    public static class FileHelper
    {
        private static readonly string[] ManualExtensions = { ".pdf", ".cbz", ".cbr", ".epub", ".txt", ".htm", ".html", ".doc", ".docx", ".rtf" };

        /// <summary>The full path of a path kept relative to the base folder (the program's folder when null).</summary>
        public static string GetFullPath(this string path, string basePath = null)
        {
            if (string.IsNullOrWhiteSpace(path) || IsUri(path))
            {
                return path;
            }

            var root = basePath ?? NamingHelper.RootFolder;
            var normalized = path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            try
            {
                return Path.GetFullPath(Path.IsPathRooted(normalized) ? normalized : Path.Combine(root, normalized));
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                return path;
            }
        }

        /// <summary>The path relative to the base folder (the program's folder when null) when it lies inside it; otherwise the path unchanged.</summary>
        public static string GetRelativePath(string path, string basePath = null)
        {
            if (string.IsNullOrWhiteSpace(path) || IsUri(path))
            {
                return path;
            }

            var full = GetFullPath(path, basePath);
            var root = GetFullPath(basePath ?? NamingHelper.RootFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? full.Substring(root.Length) : full;
        }

        /// <summary>The file name of a path, or an empty text for a bad or empty path.</summary>
        public static string GetFileNameSafe(string path)
        {
            try
            {
                return string.IsNullOrEmpty(path) ? string.Empty : Path.GetFileName(path);
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
        }

        /// <summary>The extension of a path in upper case (".CUE"), or an empty text for a bad or empty path.</summary>
        public static string GetFileExtensionSafe(string path)
        {
            try
            {
                return string.IsNullOrEmpty(path) ? string.Empty : Path.GetExtension(path).ToUpperInvariant();
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
        }

        public static bool IsManualFile(string path) => ManualExtensions.Contains(GetFileExtensionSafe(path).ToLowerInvariant());

        /// <summary>The folder path with " (2)", " (3)", ... added until no such folder exists.</summary>
        public static string GetIncrementedFolderName(string folder)
        {
            var candidate = folder;
            for (var i = 2; Directory.Exists(candidate) || File.Exists(candidate); i++)
            {
                candidate = $"{folder} ({i})";
            }

            return candidate;
        }

        /// <summary>Copies the files of a folder that match the filter into the target folder (with sub-folders when asked).</summary>
        public static void CopyFolderWithFilter(string sourceFolder, string targetFolder, string filter, bool recursive)
        {
            Directory.CreateDirectory(targetFolder);
            foreach (var file in Directory.GetFiles(sourceFolder, filter))
            {
                File.Copy(file, Path.Combine(targetFolder, Path.GetFileName(file)), true);
            }

            if (recursive)
            {
                foreach (var folder in Directory.GetDirectories(sourceFolder))
                {
                    CopyFolderWithFilter(folder, Path.Combine(targetFolder, Path.GetFileName(folder)), filter, true);
                }
            }
        }

        private static bool IsUri(string path) => path.IndexOf("://", StringComparison.Ordinal) > 1;
    }
}
