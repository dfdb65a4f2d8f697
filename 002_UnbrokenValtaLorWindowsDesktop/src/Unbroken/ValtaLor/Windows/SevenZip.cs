using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace Unbroken.ValtaLor.Windows
{
    /// <summary>
    /// Archives: zip files are written and read with System.IO.Compression, other kinds (7z, rar, tar...) are read with SharpCompress.
    /// </summary>
    public static class SevenZip
    {
        /// <summary>
        /// Writes the files of the folder (and its subfolders) that match the search pattern into a zip archive,
        /// with paths relative to the folder; an existing archive is replaced. The archive is zip whatever its extension.
        /// </summary>
        public static bool CreateArchive(string archivePath, string sourceFolder, string searchPattern)
        {
            if (!Directory.Exists(sourceFolder))
            {
                return false;
            }

            var archiveFullPath = Path.GetFullPath(archivePath);
            var root = Path.GetFullPath(sourceFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var files = Directory.GetFiles(root, string.IsNullOrEmpty(searchPattern) ? "*" : searchPattern, SearchOption.AllDirectories);

            Directory.CreateDirectory(Path.GetDirectoryName(archiveFullPath));
            if (File.Exists(archiveFullPath))
            {
                File.Delete(archiveFullPath);
            }

            using (var archive = ZipFile.Open(archiveFullPath, ZipArchiveMode.Create))
            {
                foreach (var file in files)
                {
                    var fullPath = Path.GetFullPath(file);
                    if (string.Equals(fullPath, archiveFullPath, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    var entryName = fullPath.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/');
                    archive.CreateEntryFromFile(fullPath, entryName, CompressionLevel.Optimal);
                }
            }
            return true;
        }

        /// <summary>
        /// Extracts every entry of the archive into the target folder (made if missing), replacing files there.
        /// Reports progress in percent and stops when <paramref name="cancel"/> answers true.
        /// Returns false when the archive could not be read or extracted, or extraction was cancelled.
        /// </summary>
        public static bool Extract(string archivePath, string targetFolder, Action<int> progress = null, Func<bool> cancel = null)
        {
            try
            {
                var root = Path.GetFullPath(targetFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(root);

                if (IsZip(archivePath))
                {
                    using (var archive = ZipFile.OpenRead(archivePath))
                    {
                        var entries = archive.Entries.ToList();
                        for (var i = 0; i < entries.Count; i++)
                        {
                            if (cancel?.Invoke() == true)
                            {
                                return false;
                            }
                            var destination = GetDestination(root, entries[i].FullName);
                            if (string.IsNullOrEmpty(entries[i].Name))
                            {
                                Directory.CreateDirectory(destination);
                            }
                            else
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                                entries[i].ExtractToFile(destination, true);
                            }
                            progress?.Invoke((i + 1) * 100 / entries.Count);
                        }
                    }
                }
                else
                {
                    using (var archive = ArchiveFactory.Open(archivePath))
                    {
                        var entries = archive.Entries.ToList();
                        for (var i = 0; i < entries.Count; i++)
                        {
                            if (cancel?.Invoke() == true)
                            {
                                return false;
                            }
                            var destination = GetDestination(root, entries[i].Key);
                            if (entries[i].IsDirectory)
                            {
                                Directory.CreateDirectory(destination);
                            }
                            else
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                                entries[i].WriteToFile(destination, new ExtractionOptions { Overwrite = true });
                            }
                            progress?.Invoke((i + 1) * 100 / entries.Count);
                        }
                    }
                }
                progress?.Invoke(100);
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("Could not extract {0}: {1}", archivePath, ex);
                return false;
            }
        }

        /// <summary>The paths of the files in the archive, relative to its root, with '/' between folders.</summary>
        public static IEnumerable<string> GetFilePaths(string archivePath)
        {
            if (IsZip(archivePath))
            {
                using (var archive = ZipFile.OpenRead(archivePath))
                {
                    return archive.Entries
                        .Where(entry => !string.IsNullOrEmpty(entry.Name))
                        .Select(entry => entry.FullName.Replace('\\', '/'))
                        .ToList();
                }
            }

            using (var archive = ArchiveFactory.Open(archivePath))
            {
                return archive.Entries
                    .Where(entry => !entry.IsDirectory)
                    .Select(entry => entry.Key.Replace('\\', '/'))
                    .ToList();
            }
        }

        private static bool IsZip(string archivePath)
        {
            var header = new byte[4];
            using (var stream = File.OpenRead(archivePath))
            {
                if (stream.Read(header, 0, header.Length) < header.Length)
                {
                    return false;
                }
            }
            return header[0] == 'P' && header[1] == 'K'
                && ((header[2] == 3 && header[3] == 4) || (header[2] == 5 && header[3] == 6));
        }

        // The entry's place under the target folder; an entry that would land outside it is refused.
        private static string GetDestination(string root, string entryName)
        {
            var destination = Path.GetFullPath(Path.Combine(root, entryName.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar)));
            if (!destination.StartsWith(root, StringComparison.OrdinalIgnoreCase) && destination + Path.DirectorySeparatorChar != root)
            {
                throw new IOException("The archive entry " + entryName + " lies outside the target folder.");
            }
            return destination;
        }
    }
}
