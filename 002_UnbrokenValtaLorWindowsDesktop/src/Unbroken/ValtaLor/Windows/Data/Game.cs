namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Xml.Serialization;
    using Unbroken.ValtaLor.Data;
    using Unbroken.ValtaLor.Properties;

    /// <summary>
    /// A game of the library with its media: images, videos, music and manuals found by the game's title
    /// in the platform's media folders.
    /// </summary>
    public class Game : GameBase, Unbroken.ValtaLor.Plugins.Data.IGame
    {
        public static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp" };
        public static readonly string[] VideoExtensions = { ".mp4", ".avi", ".mkv", ".wmv", ".flv", ".webm", ".mov", ".mpg" };
        public static readonly string[] MusicExtensions = { ".mp3", ".ogg", ".wav", ".flac", ".wma" };
        public static readonly string[] ManualExtensions = { ".pdf", ".cbz", ".cbr", ".txt", ".htm", ".html", ".doc", ".docx" };

        /// <summary>Raised when a game starts launching, and when it has exited (with <see cref="GameLaunchEventArgs"/>: the emulator used, if any).</summary>
        public static event EventHandler GameLaunching;

        public static event EventHandler GameExited;

        public string WikipediaId { get; set; }

        /// <summary>This game's own 3D box model settings, or null for the platform's default model.</summary>
        public ModelSettings ModelSettings { get; set; }

        // Where the game's media sit inside an Android export package (written to the package's games file only).
        public string AndroidBoxFrontFullPath { get; set; }
        public string AndroidBoxFrontThumbPath { get; set; }
        public string AndroidClearLogoFullPath { get; set; }
        public string AndroidClearLogoThumbPath { get; set; }
        public string AndroidBackgroundPath { get; set; }
        public string AndroidBackgroundThumbPath { get; set; }
        public string AndroidGameTitleScreenshotPath { get; set; }
        public string AndroidGameTitleScreenshotThumbPath { get; set; }
        public string AndroidGameplayScreenshotPath { get; set; }
        public string AndroidGameplayScreenshotThumbPath { get; set; }
        public string AndroidVideoPath { get; set; }

        /// <summary>The application's file name (a ROM set's name for MAME), without and with its extension.</summary>
        [XmlIgnore]
        public string ApplicationFileNameWithoutExtension => string.IsNullOrWhiteSpace(ApplicationPath) ? null : Path.GetFileNameWithoutExtension(ApplicationPath.Trim());

        [XmlIgnore]
        public string FileName => string.IsNullOrWhiteSpace(ApplicationPath) ? null : Path.GetFileName(ApplicationPath.Trim());

        /// <summary>The game's saves as Fields.GameSaveFlag bits, as last read by <see cref="UpdateGameSaves"/>.</summary>
        [XmlIgnore]
        public int GameSaveFlags { get; private set; }

        /// <summary>Reads again which saves (saved games, save states) the game has on disk.</summary>
        public void UpdateGameSaves() => GameSaveFlags = Fields.GetGameSavesValue(this);

        /// <summary>Whether the game has something to start: a store or web link, a DOSBox or ScummVM setup, or an application file that exists.</summary>
        [XmlIgnore]
        public bool FileExists =>
            !string.IsNullOrWhiteSpace(ApplicationPath) && (ApplicationPath.Contains("://") || File.Exists(FileHelper.GetFullPath(ApplicationPath.Trim())) || Directory.Exists(FileHelper.GetFullPath(ApplicationPath.Trim())))
            || (UseScummVm && !string.IsNullOrWhiteSpace(ScummVmGameDataFolderPath) && Directory.Exists(FileHelper.GetFullPath(ScummVmGameDataFolderPath)));

        /// <summary>Whether the back of the box is shown instead of the front (display state only).</summary>
        [XmlIgnore]
        public bool ShowBack { get; set; }

        /// <summary>The title read from the application's file name.</summary>
        [XmlIgnore]
        public string FileNameTitle => NamingHelper.GetTitleFromFileName(ApplicationPath);

        [XmlIgnore] public bool MissingBoxFrontImage => GetImageFilePathsForAllRegions("Box - Front").Length == 0;
        [XmlIgnore] public bool MissingBackgroundImage => GetImageFilePathsForAllRegions("Fanart - Background").Length == 0;
        [XmlIgnore] public bool MissingBox3dImage => GetImageFilePathsForAllRegions("Box - 3D").Length == 0;
        [XmlIgnore] public bool MissingCartImage => GetImageFilePathsForAllRegions("Cart - Front").Length == 0;
        [XmlIgnore] public bool MissingCart3dImage => GetImageFilePathsForAllRegions("Cart - 3D").Length == 0;
        [XmlIgnore] public bool MissingClearLogoImage => GetImageFilePathsForAllRegions("Clear Logo").Length == 0;
        [XmlIgnore] public bool MissingMarqueeImage => GetImageFilePathsForAllRegions("Arcade - Marquee").Length == 0;
        [XmlIgnore] public bool MissingScreenshotImage => GetImageFilePathsForAllRegions("Screenshot - Gameplay").Length == 0;
        [XmlIgnore] public bool MissingVideo => string.IsNullOrEmpty(GetVideoPath(false));
        [XmlIgnore] public bool MissingMusic => string.IsNullOrEmpty(GetMusicPath());
        [XmlIgnore] public bool MissingManual => string.IsNullOrEmpty(GetManualPath());

        internal static void OnGameLaunching(Game game, Emulator emulator) => GameLaunching?.Invoke(game, new GameLaunchEventArgs(emulator));

        internal static void OnGameExited(Game game, Emulator emulator) => GameExited?.Invoke(game, new GameLaunchEventArgs(emulator));

        /// <summary>A copy of the game with a new id (its lists copied too), for duplicating.</summary>
        public Game Copy()
        {
            var copy = (Game)MemberwiseClone();
            copy.Id = Guid.NewGuid().ToString();
            copy.Genres = new List<string>(Genres ?? new List<string>());
            copy.AlternateNames = (AlternateNames ?? new List<AlternateName>()).Select(a => new AlternateName(copy.Id, a.Name, a.Region)).ToList();
            copy.CustomFields = (CustomFields ?? new List<CustomField>()).Select(f => new CustomField(copy.Id, f.Name, f.Value)).ToList();
            copy.Controllers = (Controllers ?? new List<GameControllerSupport>()).Select(c => new GameControllerSupport { GameId = copy.Id, ControllerId = c.ControllerId, SupportLevel = c.SupportLevel }).ToList();
            copy.AdditionalApplications = new AdditionalApplicationCollection((AdditionalApplications ?? new AdditionalApplicationCollection()).Select(a => a.CopyFor(copy.Id)));
            copy.Mounts = new List<Mount>(Mounts ?? new List<Mount>());
            copy.DateAdded = DateTime.Now;
            copy.DateModified = DateTime.Now;
            return copy;
        }

        public void AddCustomField(string name, string value)
        {
            CustomFields.Add(new CustomField(Id, name, value));
        }

        public void SortCustomFields()
        {
            CustomFields = CustomFields.OrderBy(f => f.Name, StringComparer.CurrentCultureIgnoreCase).ThenBy(f => f.Value, StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        /// <summary>Replaces the controller support of this game with the given one.</summary>
        public void UpdateControllerSupport(IEnumerable<GameControllerSupport> support)
        {
            Controllers = (support ?? Enumerable.Empty<GameControllerSupport>())
                .Where(s => s != null && !string.IsNullOrEmpty(s.ControllerId))
                .GroupBy(s => s.ControllerId)
                .Select(g => { var s = g.Last(); s.GameId = Id; return s; })
                .ToList();
        }

        public bool GetIsMameGame() =>
            string.Equals(Platform, "Arcade", StringComparison.OrdinalIgnoreCase)
            && Root.DataManager?.GetDefaultEmulatorForPlatform(Platform)?.Title?.IndexOf("MAME", StringComparison.OrdinalIgnoreCase) >= 0
            || Root.DataManager?.Emulators.TryGetValue(EmulatorId ?? string.Empty, out var emulator) == true && emulator.Title?.IndexOf("MAME", StringComparison.OrdinalIgnoreCase) >= 0;

        public string GetDeveloperPublisherLine()
        {
            var parts = new[] { Developer, Publisher }.Where(p => !string.IsNullOrWhiteSpace(p)).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            return string.Join(" / ", parts);
        }

        public AdditionalApplicationBase[] GetAllAdditionalApplications() => AdditionalApplications?.ToArray() ?? new AdditionalApplicationBase[0];

        public AdditionalApplicationBase GetAdditionalApplicationFromFileNameWithoutExtension(string filePath)
        {
            var name = Path.GetFileNameWithoutExtension(filePath ?? string.Empty);
            return AdditionalApplications?.FirstOrDefault(a =>
                string.Equals(Path.GetFileNameWithoutExtension(a.ApplicationPath ?? string.Empty), name, StringComparison.OrdinalIgnoreCase));
        }

        // Media folders: <root>/<kind>/<platform>/<type>/[<region>/]<title>-01.<ext>

        public string GetImagesFolder(string imageType) =>
            Path.Combine(NamingHelper.RootFolder, "Images", NamingHelper.CoerceValidFileName(Platform ?? string.Empty), imageType ?? string.Empty);

        public string GetManualsFolder() => Path.Combine("Manuals", NamingHelper.CoerceValidFileName(Platform ?? string.Empty));

        public string GetMusicFolder() => Path.Combine("Music", NamingHelper.CoerceValidFileName(Platform ?? string.Empty));

        public string GetVideosFolder(string videoType) =>
            Path.Combine(NamingHelper.RootFolder, "Videos", NamingHelper.CoerceValidFileName(Platform ?? string.Empty), videoType ?? string.Empty);

        public string[] GetImageFilePaths(string imageType, string region) => FindMediaFiles(
            string.IsNullOrEmpty(region) ? GetImagesFolder(imageType) : Path.Combine(GetImagesFolder(imageType), region), ImageExtensions);

        public string[] GetImageFilePaths(string imageType, bool includeRegions = true, bool includeAllRegions = false)
        {
            var files = GetImageFilePaths(imageType, (string)null).ToList();
            if (includeAllRegions || (includeRegions && files.Count == 0))
            {
                var folder = GetImagesFolder(imageType);
                if (Directory.Exists(folder))
                {
                    foreach (var regionFolder in Directory.GetDirectories(folder))
                    {
                        if (includeAllRegions || string.Equals(Path.GetFileName(regionFolder), Region, StringComparison.OrdinalIgnoreCase))
                        {
                            files.AddRange(FindMediaFiles(regionFolder, ImageExtensions));
                        }
                    }
                }
            }

            return files.ToArray();
        }

        public string[] GetImageFilePathsForAllRegions(string imageType) => GetImageFilePaths(imageType, true, true);

        public bool GetHasImages() => GetAllImageTypes().Any(t => GetImageFilePathsForAllRegions(t).Length > 0);

        public string[] GetAllScreenshotImages() => GetImageFilePathsForTypes(Root.DataManager?.Settings?.ScreenshotImageTypes, "Screenshot - Gameplay");

        public string[] GetActualBackImages() => GetImageFilePathsForTypes(Root.DataManager?.Settings?.BackImageTypes, "Box - Back");

        public string[] GetActualFrontImages() => GetImageFilePathsForTypes(Root.DataManager?.Settings?.FrontImageTypes, "Box - Front");

        public string GetActualRandomFrontImage() => PickRandom(GetActualFrontImages());

        public string GetActualRandomBackImage() => PickRandom(GetActualBackImages());

        public string GetActualRandomClearLogoImage() => PickRandom(GetImageFilePaths("Clear Logo"));

        /// <summary>
        /// A background image for the game: one of the first background type found that the user ranks; else one of the
        /// platform's fanart images, with <paramref name="isPlatformImage"/> set.
        /// </summary>
        public string GetActualRandomBackgroundImagePath(out bool isPlatformImage)
        {
            isPlatformImage = false;
            var path = PickRandom(GetImageFilePathsForTypes(Root.DataManager?.Settings?.BackgroundImageTypes, "Fanart - Background"));
            if (path != null)
            {
                return path;
            }

            var platform = Root.DataManager?.GetPlatform(Platform);
            path = platform == null ? null : PickRandom(platform.GetPlatformFanartImagePaths());
            isPlatformImage = path != null;
            return path;
        }

        /// <summary>The next free numbered file name for a new image of this type.</summary>
        public string GetNextAvailableImageFilePath(string extension, string imageType, string region)
        {
            var folder = string.IsNullOrEmpty(region) ? GetImagesFolder(imageType) : Path.Combine(GetImagesFolder(imageType), region);
            var name = NamingHelper.CoerceValidFileName(Title ?? string.Empty);
            for (var i = 1; ; i++)
            {
                var path = Path.Combine(folder, $"{name}-{i:00}{extension}");
                if (!File.Exists(path))
                {
                    return path;
                }
            }
        }

        /// <summary>CRC32 checksums of this game's images of a type (as EmuMovies gives them), to skip downloading the same picture twice.</summary>
        public ICollection<uint> GetImageChecksums(string imageType) =>
            new HashSet<uint>(GetImageFilePathsForAllRegions(imageType).Select(Crc32.ComputeFile));

        public void ClearAllImageCaches()
        {
            foreach (var folder in new[] { Paths.GetValtaLorImagesCacheFolderPath(), Paths.GetBigBoxImagesCacheFolderPath() })
            {
                if (!Directory.Exists(folder))
                {
                    continue;
                }

                foreach (var file in Directory.GetFiles(folder, Id + "*", SearchOption.AllDirectories))
                {
                    try { File.Delete(file); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                }
            }
        }

        public string[] GetVideoFilePaths(string videoType) => FindMediaFiles(GetVideosFolder(videoType), VideoExtensions)
            .Concat(string.IsNullOrEmpty(videoType) ? new string[0] : FindMediaFiles(GetVideosFolder(null), VideoExtensions).Where(f => Path.GetFileNameWithoutExtension(f).EndsWith("-" + videoType, StringComparison.OrdinalIgnoreCase)))
            .ToArray();

        public string GetVideoPath(string videoType) => GetVideoFilePaths(videoType).FirstOrDefault();

        /// <summary>The video to show: the first found of the default types, or the trailer/theme when allowed.</summary>
        public string GetVideoPath(bool allowThemeVideo)
        {
            var types = (Root.DataManager?.Settings?.VideoTypePriorities ?? DataManager.GetVideoTypeDefaultPriorities()).Split(',').Select(t => t.Trim());
            foreach (var type in types)
            {
                if (!allowThemeVideo && type == "Theme Video")
                {
                    continue;
                }

                var path = GetVideoPath(type);
                if (!string.IsNullOrEmpty(path))
                {
                    return path;
                }
            }

            return FindMediaFiles(GetVideosFolder(null), VideoExtensions).FirstOrDefault();
        }

        public string GetThemeVideoPath() => GetVideoPath("Theme Video");

        public string GetManualPath() => !string.IsNullOrWhiteSpace(ManualPath) ? ManualPath : GetDefaultManualPath();

        public string GetDefaultManualPath() => FindMediaFiles(FileHelper.GetFullPath(GetManualsFolder()), ManualExtensions).FirstOrDefault();

        public string GetMusicPath() => !string.IsNullOrWhiteSpace(MusicPath) ? MusicPath : GetDefaultMusicPath();

        public string GetDefaultMusicPath() => FindMediaFiles(FileHelper.GetFullPath(GetMusicFolder()), MusicExtensions).FirstOrDefault();

        // The images an export takes: the first found of the types the user ranks first for that use.

        public string GetBestBoxFrontImageForExport() => GetActualFrontImages().FirstOrDefault();

        public string GetBestClearLogoImageForExport() => GetImageFilePaths("Clear Logo").FirstOrDefault();

        public string GetBestBackgroundImagePathForExport() =>
            GetImageFilePathsForTypes(Root.DataManager?.Settings?.BackgroundImageTypes, "Fanart - Background").FirstOrDefault();

        public string GetBestGameTitleScreenshotImagePathForExport() => GetImageFilePaths("Screenshot - Game Title").FirstOrDefault();

        public string GetBestGameplayScreenshotImagePathForExport() => GetImageFilePaths("Screenshot - Gameplay").FirstOrDefault();

        /// <summary>Opens the game's manual with its program; returns an error message or null.</summary>
        public string OpenManual()
        {
            var path = GetManualPath();
            if (string.IsNullOrWhiteSpace(path))
            {
                return Strings.ErrorPathProvidedDoesNotExist;
            }

            return path.Contains("://") ? StartShell(path) : File.Exists(FileHelper.GetFullPath(path)) ? StartShell(FileHelper.GetFullPath(path)) : Strings.ErrorPathProvidedDoesNotExist;
        }

        /// <summary>
        /// Opens the game's setup: its configuration program when one is set; for a DOSBox game, DOSBox with the game's
        /// configuration but without starting the game; for a ScummVM game, ScummVM's own launcher; otherwise the game's
        /// emulator without the game. Returns an error message or null.
        /// </summary>
        public string Configure(bool showCommands, bool exitDosBox, bool pauseBeforeCommands, bool pauseBeforeExit)
        {
            string program;
            var arguments = string.Empty;
            if (!string.IsNullOrWhiteSpace(ConfigurationPath))
            {
                program = FileHelper.GetFullPath(ConfigurationPath);
                arguments = ConfigurationCommandLine ?? string.Empty;
            }
            else if (UseDosBox)
            {
                program = !string.IsNullOrWhiteSpace(CustomDosBoxVersionPath)
                    ? FileHelper.GetFullPath(CustomDosBoxVersionPath)
                    : Path.Combine(NamingHelper.RootFolder, "ThirdParty", "DOSBox", "DOSBox.exe");
                var configuration = !string.IsNullOrWhiteSpace(DosBoxConfigurationPath)
                    ? FileHelper.GetFullPath(DosBoxConfigurationPath)
                    : Path.Combine(NamingHelper.RootFolder, "ThirdParty", "DOSBox", "dosbox.conf");
                arguments = "-conf \"" + configuration + "\" -noconsole";
            }
            else if (UseScummVm)
            {
                program = Path.Combine(NamingHelper.RootFolder, "ThirdParty", "ScummVM", "scummvm.exe");
            }
            else if (Root.DataManager != null && Root.DataManager.Emulators.TryGetValue(EmulatorId ?? string.Empty, out var emulator))
            {
                program = FileHelper.GetFullPath(emulator.ApplicationPath);
            }
            else
            {
                return Strings.ErrorPathProvidedDoesNotExist;
            }

            if (string.IsNullOrWhiteSpace(program) || !File.Exists(program))
            {
                return Strings.ErrorPathProvidedDoesNotExist;
            }

            try
            {
                Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(program) });
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Opens the game's folder (a ScummVM game's data folder) in the file browser; returns an error message or null.</summary>
        public string OpenFolder()
        {
            var path = FileHelper.GetFullPath(UseScummVm ? ScummVmGameDataFolderPath : ApplicationPath);
            var folder = File.Exists(path) ? Path.GetDirectoryName(path) : Directory.Exists(path) ? path : null;
            return folder == null ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorGameFolderDoesNotExist, path) : StartShell(folder);
        }

        public string OpenImagesFolder()
        {
            var folder = Path.Combine(NamingHelper.RootFolder, "Images", NamingHelper.CoerceValidFileName(Platform ?? string.Empty));
            Directory.CreateDirectory(folder);
            return StartShell(folder);
        }

        private static string StartShell(string path)
        {
            try
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        private IEnumerable<string> GetAllImageTypes()
        {
            var folder = Path.Combine(NamingHelper.RootFolder, "Images", NamingHelper.CoerceValidFileName(Platform ?? string.Empty));
            return Directory.Exists(folder) ? Directory.GetDirectories(folder).Select(Path.GetFileName) : Enumerable.Empty<string>();
        }

        private string[] GetImageFilePathsForTypes(IEnumerable<string> types, string fallback)
        {
            foreach (var type in (types ?? Enumerable.Empty<string>()).DefaultIfEmpty(fallback))
            {
                var files = GetImageFilePaths(type, true, false);
                if (files.Length > 0)
                {
                    return files;
                }
            }

            return new string[0];
        }

        private string[] FindMediaFiles(string folder, string[] extensions)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder) || string.IsNullOrEmpty(Title))
            {
                return new string[0];
            }

            var names = GetMediaFileNames();
            return Directory.GetFiles(folder)
                .Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Where(f => GetMediaNamesOf(Path.GetFileNameWithoutExtension(f)).Any(n => names.Contains(n, StringComparer.OrdinalIgnoreCase)))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>The names that this game's media files are named after: the file-safe title and the application file's name.</summary>
        internal string[] GetMediaFileNames() =>
            new[] { NamingHelper.CoerceValidFileName(Title ?? string.Empty), Path.GetFileNameWithoutExtension(ApplicationPath ?? string.Empty) }
                .Where(n => !string.IsNullOrEmpty(n)).ToArray();

        /// <summary>The names a media file (its name without extension) can belong to: the whole name, and what stands before each "-" that digits follow ("Title-01", "Title-01-Japan").</summary>
        internal static IEnumerable<string> GetMediaNamesOf(string fileName)
        {
            yield return fileName;
            for (var i = fileName.IndexOf('-'); i >= 0; i = fileName.IndexOf('-', i + 1))
            {
                if (fileName.Substring(i + 1).Split('-')[0].All(char.IsDigit))
                {
                    yield return fileName.Substring(0, i);
                }
            }
        }

        private static string PickRandom(string[] files) => files.Length == 0 ? null : files[Root.Random.Next(files.Length)];
    }

    /// <summary>What Game.GameLaunching and Game.GameExited carry: the emulator the game runs in, null for its own program, DOSBox or ScummVM.</summary>
    public class GameLaunchEventArgs : EventArgs
    {
        public GameLaunchEventArgs(Emulator emulator)
        {
            Emulator = emulator;
        }

        public Emulator Emulator { get; }
    }
}
