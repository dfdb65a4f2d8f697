namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Unbroken.ValtaLor.Search;
    using Unbroken.ValtaLor.Windows.Monitoring;

    /// <summary>An import of ROM files for emulated platforms.</summary>
    public class RomImportTask : ImportTask
    {
        public RomImportTask(ImportCopyMode copyMode, bool duplicates, bool searchLocalDb, bool findManual, IEnumerable<string> emuMoviesMediaTypes,
            IEnumerable<string> imageTypesToDownload, bool downloadBigBoxCinematixGameThemeVideo, bool removeRoughDuplicates, int? mediaLimit)
            : base(copyMode, duplicates, searchLocalDb, findManual, emuMoviesMediaTypes, imageTypesToDownload, downloadBigBoxCinematixGameThemeVideo, removeRoughDuplicates, mediaLimit)
        {
        }

        public bool CopyToSubfolders { get; set; }

        public bool CopyAllFilesWithSameNames { get; set; }

        public bool UseFolderNames { get; set; }

        public bool UseMameData { get; set; }

        public List<string> TaskResults { get; } = new List<string>();

        /// <summary>
        /// Moves or copies (as CopyMode says) a folder of ROM files into the platform's games folder, which is created when
        /// missing, under its own name (numbered when that is taken); returns the new folder.
        /// </summary>
        public string MoveOrCopyRomFolder(string folderPath, string platform, GameDirectoryMonitor monitor)
        {
            var name = Path.Combine(FileHelper.GetFullPath(Root.DataManager.GetPlatformFolder(platform)), Path.GetFileName(folderPath));
            var num = 1;
            while (Directory.Exists(name))
            {
                var fullPath = FileHelper.GetFullPath(Root.DataManager.GetPlatformFolder(platform));
                name = Path.Combine(fullPath, $"{Path.GetFileName(folderPath)}-{num++:00}");
            }

            Paths.CreateDirectory(Path.GetDirectoryName(name));
            monitor?.IgnoreFile(name);
            monitor?.IgnoreFile(folderPath);
            if (CopyMode == ImportCopyMode.Copy)
                FileHelper.CopyFolderWithFilter(folderPath, name, "*.*", true);
            else
                Directory.Move(folderPath, name);

            return name;
        }

        // Files that only go with a sheet file of the same name (the .bin tracks of a .cue, the .img/.sub of a .ccd, ...).
        private static readonly string[] SheetExtensions = { ".cue", ".gdi", ".ccd", ".m3u", ".mds" };

        // Files that are never games: saves and release notes.
        private static readonly string[] NotGameExtensions = { ".sav", ".srm", ".nfo" };

        /// <summary>
        /// Adds the ROM files of <paramref name="paths"/> (files, or folders searched with their subfolders) to the import
        /// into <paramref name="platform"/>, launched by the emulator <paramref name="emulatorId"/>: manuals and images are
        /// left out, as are the track files of a .cue/.gdi/.ccd sheet and the discs of a .m3u; files of one title (discs, regions, versions) become
        /// one operation whose file is the best of them and whose CombinedRomFileNames lists them all. With UseMameData the
        /// MAME records name the games. Returns the number of operations added.
        /// </summary>
        public int AddRomFiles(string platform, IEnumerable<string> paths, string emulatorId)
        {
            var files = GetRomFiles(paths);
            var operations = Operations.GetOrAdd(platform, p => new ConcurrentBag<ImportOperation>());
            var count = 0;
            if (UseMameData)
            {
                foreach (var file in files)
                {
                    var mame = LocalDb.GetMameFileResult(file);
                    var operation = new RomImportOperation(mame?.Name ?? NamingHelper.GetTitleFromFileName(file), file) { EmulatorId = emulatorId };
                    if (mame != null)
                    {
                        operation.CloneOf = mame.CloneOf;
                        operation.Developer = mame.Developer;
                        operation.Publisher = mame.Publisher;
                        operation.PlayMode = mame.PlayMode;
                        operation.Region = mame.Region;
                        operation.Series = mame.Series;
                        operation.Status = mame.Status;
                        operation.Year = mame.Year;
                    }

                    operations.Add(operation);
                    count++;
                }

                return count;
            }

            foreach (var group in files.GroupBy(f => GetTitle(f, platform), StringComparer.OrdinalIgnoreCase))
            {
                var groupFiles = group.ToList();
                var best = groupFiles.Count == 1 ? groupFiles[0] : WinScanning.GetBestRomFileToUse(platform, groupFiles);
                operations.Add(new RomImportOperation(group.Key, best)
                {
                    EmulatorId = emulatorId,
                    CombinedRomFileNames = groupFiles.Count > 1 ? groupFiles : null
                });
                count++;
            }

            return count;
        }

        private string GetTitle(string file, string platform)
        {
            var title = NamingHelper.GetTitleFromFileName(UseFolderNames ? Path.GetDirectoryName(file) : file, null, platform);
            return string.IsNullOrWhiteSpace(title) ? Path.GetFileNameWithoutExtension(file) : title;
        }

        /// <summary>The ROM files among the paths: folders give their files (subfolders too), without manuals, images, saves, release notes and sheet tracks.</summary>
        public static List<string> GetRomFiles(IEnumerable<string> paths)
        {
            var files = new List<string>();
            foreach (var path in paths ?? Enumerable.Empty<string>())
            {
                if (string.IsNullOrWhiteSpace(path))
                    continue;

                if (Directory.Exists(path))
                    files.AddRange(Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.OrdinalIgnoreCase));
                else if (File.Exists(path))
                    files.Add(path);
            }

            files = files.Select(Path.GetFullPath).Distinct(StringComparer.OrdinalIgnoreCase)
                .Where(f => !FileHelper.IsManualFile(f) && !NamingHelper.IsImage(f) && !NotGameExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())).ToList();

            var sheets = new HashSet<string>(files.Where(f => SheetExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Select(f => Path.Combine(Path.GetDirectoryName(f), Path.GetFileNameWithoutExtension(f))), StringComparer.OrdinalIgnoreCase);
            var tracks = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var sheet in files.Where(f => SheetExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())))
            {
                foreach (var name in SafeReadLines(sheet).Select(l => GetSheetFileName(Path.GetExtension(sheet).ToLowerInvariant(), l.Trim())))
                {
                    if (!string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidPathChars()) < 0)
                        tracks.Add(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sheet), name)));
                }
            }

            // a sheet listed by another one (the .cue discs of a .m3u) goes with it too
            return files.Where(f => !tracks.Contains(f) && (SheetExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())
                                    || !sheets.Contains(Path.Combine(Path.GetDirectoryName(f), Path.GetFileNameWithoutExtension(f)))))
                .ToList();
        }

        // The file a line of a sheet names: a .m3u line is a file name (# starts a comment), a .cue line FILE "name" TYPE,
        // a .gdi line "track start type sector name offset" (the name may be quoted).
        private static string GetSheetFileName(string extension, string line)
        {
            if (line.Length == 0)
                return null;

            if (extension == ".m3u")
                return line.StartsWith("#", StringComparison.Ordinal) ? null : line;

            var quoted = line.Split('"');
            if (extension == ".cue")
            {
                if (!line.StartsWith("FILE ", StringComparison.OrdinalIgnoreCase))
                    return null;

                return quoted.Length >= 3 ? quoted[1] : line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(1);
            }

            if (extension == ".gdi")
                return quoted.Length >= 3 ? quoted[1] : line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(4);

            return null;
        }

        private static IEnumerable<string> SafeReadLines(string file)
        {
            try
            {
                return new FileInfo(file).Length > 1024 * 1024 ? new string[0] : File.ReadAllLines(file);
            }
            catch (Exception)
            {
                return new string[0];
            }
        }
    }

    /// <summary>One ROM file (or set of combined files) with what the MAME data says of it.</summary>
    public class RomImportOperation : ImportOperation
    {
        public RomImportOperation(string name, string filePath)
            : base(name, filePath)
        {
        }

        public List<string> CombinedRomFileNames { get; set; }

        public string EmulatorId { get; set; }

        public string CloneOf { get; set; }

        public string Developer { get; set; }

        public string Publisher { get; set; }

        public string PlayMode { get; set; }

        public string Region { get; set; }

        public string Series { get; set; }

        public string Status { get; set; }

        public string Year { get; set; }
    }

    /// <summary>An import of Windows games (programs and shortcuts).</summary>
    public class WindowsImportTask : ImportTask
    {
        public WindowsImportTask(ImportCopyMode copyMode, bool duplicates, bool searchLocalDb, bool findManual, IEnumerable<string> emuMoviesMediaTypes,
            IEnumerable<string> imageTypesToDownload, bool downloadBigBoxCinematixGameThemeVideo, bool removeRoughDuplicates, int? mediaLimit)
            : base(copyMode, duplicates, searchLocalDb, findManual, emuMoviesMediaTypes, imageTypesToDownload, downloadBigBoxCinematixGameThemeVideo, removeRoughDuplicates, mediaLimit)
        {
        }
    }
}
