namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Unbroken.ValtaLor.Plugins.Data;
    using Unbroken.ValtaLor.Search;
    using Unbroken.ValtaLor.Search.EmuMovies;
    using Unbroken.ValtaLor.Windows.Data;
    using Unbroken.ValtaLor.Windows.Integrations.Amazon.Models;
    using Unbroken.ValtaLor.Windows.Integrations.Ea.Models;
    using Unbroken.ValtaLor.Windows.Integrations.EpicGames.Models;
    using Unbroken.ValtaLor.Windows.Search;

    /// <summary>
    /// The queue of media (images, videos, manuals, music) to download for games. Imports and the metadata
    /// download queue what they found; <see cref="ProcessQueue"/> fetches each address (web URL, file:// URL or
    /// local path) and saves the file in the game's media folder (Images\&lt;platform&gt;\&lt;type&gt;\...).
    /// </summary>
    public class BulkImageDownloader
    {
        private static readonly ConcurrentQueue<QueuedDownload> Pending = new ConcurrentQueue<QueuedDownload>();
        private static volatile bool stopRequested;

        /// <summary>One file to download for a game.</summary>
        public class Download
        {
            public Download(string gameId, string url, string imageType, string region = null, string crc = null)
            {
                GameId = gameId;
                Url = url;
                ImageType = imageType;
                Region = region;
                Crc = crc;
            }

            public string GameId { get; }

            public string Url { get; }

            /// <summary>The image type, a video type, "Manual" or "Music".</summary>
            public string ImageType { get; }

            public string Region { get; }

            public string Crc { get; }
        }

        private sealed class QueuedDownload
        {
            public Game Game;
            public Download Download;
            public bool RemoveDuplicates;
            public int? MediaLimit;
        }

        public static bool ProcessingQueue { get; private set; }

        public static bool RequiresProcessing => !Pending.IsEmpty;

        public static int SuccessfulDownloads { get; set; }

        public static ConcurrentBag<string> Errors { get; } = new ConcurrentBag<string>();

        /// <summary>Raised after an error was added to <see cref="Errors"/>.</summary>
        public static event Action ErrorCaught;

        /// <summary>Stops the queue being processed (the rest stays queued).</summary>
        public static void StopProcessingQueue()
        {
            if (ProcessingQueue)
                stopRequested = true;
        }

        /// <summary>Queues the downloads of one game.</summary>
        public static void Queue(Game game, IEnumerable<Download> downloads, bool removeRoughDuplicates, int? mediaLimit)
        {
            if (game == null || downloads == null)
                return;

            foreach (var download in downloads.Where(d => d != null && !string.IsNullOrWhiteSpace(d.Url) && !string.IsNullOrWhiteSpace(d.ImageType)))
                Pending.Enqueue(new QueuedDownload { Game = game, Download = download, RemoveDuplicates = removeRoughDuplicates, MediaLimit = mediaLimit });
        }

        /// <summary>Queues images (address to image type) and videos (address to video type) of a game.</summary>
        public static void Queue(Game game, IDictionary<string, string> images, string region, string crc, IDictionary<string, string> videos,
            bool removeRoughDuplicates, int? mediaLimit)
        {
            if (game == null)
                return;

            var downloads = new List<Download>();
            if (images != null)
                downloads.AddRange(images.Select(i => new Download(game.Id, i.Key, i.Value, string.IsNullOrEmpty(region) ? null : region, string.IsNullOrEmpty(crc) ? null : crc)));
            if (videos != null)
                downloads.AddRange(videos.Select(v => new Download(game.Id, v.Key, v.Value)));

            Queue(game, downloads, removeRoughDuplicates, mediaLimit);
        }

        /// <summary>
        /// Queues a store's images of a game; when <paramref name="preferVerticalArt"/> and a vertical (poster) picture
        /// of about <paramref name="posterWidth"/> x <paramref name="posterHeight"/> is given, it is the game's box front.
        /// </summary>
        public static void Queue(Game game, IDictionary<string, string> images, int posterWidth, int posterHeight, bool preferVerticalArt, string verticalArtUrl,
            bool removeRoughDuplicates, int? mediaLimit)
        {
            var all = new Dictionary<string, string>(images ?? new Dictionary<string, string>());
            if (preferVerticalArt && !string.IsNullOrWhiteSpace(verticalArtUrl) && posterWidth > 0 && posterHeight > posterWidth)
            {
                foreach (var key in all.Where(i => i.Value == "Box - Front").Select(i => i.Key).ToList())
                    all.Remove(key);
                all[verticalArtUrl] = "Box - Front";
            }

            Queue(game, all, null, null, null, removeRoughDuplicates, mediaLimit);
        }

        /// <summary>
        /// Queues the media of a game found in the games database, of the wanted image types: the database's images,
        /// the theme video, and the images the stores give of it. Returns the image types queued.
        /// </summary>
        public static HashSet<string> Queue(LocalDbSearchResultGame localGame, Game game, bool overwrite, string steamAppId, List<string> imageTypes,
            string themeVideoUrl, EpicGame epicGame, EaGame eaGame, AmazonGame amazonGame, bool removeRoughDuplicates, bool findManual = false, int? mediaLimit = null)
        {
            var queued = new HashSet<string>();
            if (game == null)
                return queued;

            var wanted = imageTypes ?? new List<string>();
            var downloads = new List<Download>();

            void Add(string url, string type)
            {
                if (string.IsNullOrWhiteSpace(url) || string.IsNullOrWhiteSpace(type))
                    return;
                if (type != VideoTypes.ThemeVideo && type != "Manual" && !wanted.Contains(type))
                    return;
                if (!overwrite && type != VideoTypes.ThemeVideo && type != "Manual" && game.GetImageFilePathsForAllRegions(type).Length > 0)
                    return;

                downloads.Add(new Download(game.Id, url, type));
                queued.Add(type);
            }

            if (localGame != null)
            {
                foreach (var image in GamesDatabaseMedia.GetImages(localGame.ValtaLorDbId))
                    Add(image.Key, image.Value);
                if (findManual)
                    Add(GamesDatabaseMedia.GetManualUrl(localGame.ValtaLorDbId), "Manual");
            }

            if (Uri.TryCreate(themeVideoUrl ?? string.Empty, UriKind.Absolute, out var themeUri) && !themeUri.IsFile && string.IsNullOrEmpty(game.GetThemeVideoPath()))
                Add(themeVideoUrl, VideoTypes.ThemeVideo);

            foreach (var image in epicGame?.Images ?? new EpicGame.GameImage[0])
            {
                if (image?.Type == null)
                    continue;
                if (image.Type.Contains("Tall") || image.Type == "VerticalArt")
                    Add(image.Url, "Box - Front");
                else if (image.Type.Contains("Wide"))
                    Add(image.Url, "Fanart - Background");
                else if (image.Type.Contains("Logo"))
                    Add(image.Url, "Clear Logo");
                else if (image.Type.Contains("Screenshot"))
                    Add(image.Url, "Screenshot - Gameplay");
            }

            if (eaGame != null)
            {
                Add(eaGame.PosterUrl, "Box - Front");
                Add(eaGame.BackgroundUrl, "Fanart - Background");
                Add(eaGame.ClearLogoUrl, "Clear Logo");
                foreach (var url in eaGame.ScreenshotUrls ?? new List<string>())
                    Add(url, "Screenshot - Gameplay");
                if (findManual)
                    Add(eaGame.ManualUrl, "Manual");
            }

            if (amazonGame != null)
            {
                Add(amazonGame.PosterUrl, "Box - Front");
                foreach (var url in amazonGame.Backgrounds ?? new List<string>())
                    Add(url, "Fanart - Background");
                foreach (var url in amazonGame.Screenshots ?? new List<string>())
                    Add(url, "Screenshot - Gameplay");
            }

            Queue(game, downloads, removeRoughDuplicates, mediaLimit);
            return queued;
        }

        /// <summary>Searches EmuMovies for the games and queues the media of the chosen EmuMovies media types.</summary>
        public static void Queue(int? mediaLimit, IEnumerable<Game> games, IEnumerable<string> emuMoviesMediaTypes)
        {
            var types = emuMoviesMediaTypes?.ToList() ?? new List<string>();
            if (games == null || types.Count == 0)
                return;

            foreach (var game in games.Where(g => g != null))
            {
                var results = EmuMoviesWrapper.Search(game.Platform, game.Title, game.ApplicationPath, types, out _);
                var downloads = new List<Download>();
                foreach (var result in results.Where(r => r?.MediaType != null && types.Contains(r.MediaType.Name)))
                {
                    switch (result.MediaType.GeneralType)
                    {
                        case EmuMoviesMediaType.EmuMoviesGeneralType.Image:
                            downloads.Add(new Download(game.Id, result.DownloadUrl, result.MediaType.ImageType, crc: result.Crc));
                            break;
                        case EmuMoviesMediaType.EmuMoviesGeneralType.Manual:
                            downloads.Add(new Download(game.Id, result.DownloadUrl, "Manual", crc: result.Crc));
                            break;
                        case EmuMoviesMediaType.EmuMoviesGeneralType.GameMusic:
                        case EmuMoviesMediaType.EmuMoviesGeneralType.Music:
                            downloads.Add(new Download(game.Id, result.DownloadUrl, "Music", crc: result.Crc));
                            break;
                        case EmuMoviesMediaType.EmuMoviesGeneralType.Video:
                            downloads.Add(new Download(game.Id, result.DownloadUrl, VideoTypes.VideoSnap, crc: result.Crc));
                            break;
                        case EmuMoviesMediaType.EmuMoviesGeneralType.VideoPack:
                            downloads.Add(new Download(game.Id, result.DownloadUrl, VideoTypes.ThemeVideo, crc: result.Crc));
                            break;
                    }
                }

                Queue(game, downloads, false, mediaLimit);
            }
        }

        /// <summary>Queues bezels (system bezels of the platform, theme bezels of the game) for the games.</summary>
        public static void QueueBezels(List<Game> games, bool systemBezels, bool themeBezels, bool preferThemeBezels, bool missingOnly = false)
        {
            foreach (var game in games ?? new List<Game>())
            {
                if (missingOnly && game.GetImageFilePathsForAllRegions("Arcade - Bezel").Length > 0)
                    continue;

                var theme = themeBezels ? GamesDatabaseMedia.GetThemeBezelUrl(game.Platform, game.ApplicationPath) : null;
                var system = systemBezels ? GamesDatabaseMedia.GetSystemBezelUrl(game.Platform) : null;
                var url = preferThemeBezels ? theme ?? system : system ?? theme;
                if (url != null)
                    Queue(game, new[] { new Download(game.Id, url, "Arcade - Bezel") }, false, 1);
            }
        }

        /// <summary>
        /// Downloads and saves everything queued. Returns false when the processing was stopped (the rest stays queued).
        /// </summary>
        public static bool ProcessQueue(Func<bool> cancelled, string imageGroup, Action<string, string> indeterminateProgress,
            Action<string, string, int, int> progress, Action<Game, string> imageSaved)
        {
            if (ProcessingQueue)
                return false;

            ProcessingQueue = true;
            stopRequested = false;
            try
            {
                var total = Pending.Count;
                var done = 0;
                indeterminateProgress?.Invoke("Downloading media", string.Empty);
                while (!stopRequested && Pending.TryDequeue(out var item))
                {
                    if (cancelled?.Invoke() == true)
                    {
                        while (Pending.TryDequeue(out _))
                        {
                        }

                        break;
                    }

                    done++;
                    progress?.Invoke("Downloading media", item.Game.Title, done, Math.Max(total, done));
                    try
                    {
                        var path = Save(item);
                        if (path != null)
                        {
                            SuccessfulDownloads++;
                            imageSaved?.Invoke(item.Game, item.Download.ImageType);
                        }
                    }
                    catch (Exception ex)
                    {
                        Errors.Add(string.Format("{0} ({1}, {2}): {3}", item.Game.Title, item.Download.ImageType, item.Download.Url, ex.Message));
                        ErrorCaught?.Invoke();
                    }
                }

                return !stopRequested;
            }
            finally
            {
                ProcessingQueue = false;
                stopRequested = false;
            }
        }

        /// <summary>Fetches one download and saves it in the game's media folder; null when it was skipped.</summary>
        private static string Save(QueuedDownload item)
        {
            var game = item.Game;
            var download = item.Download;
            var type = download.ImageType;
            var isVideo = VideoTypes.GetList().Contains(type);
            var isManual = type == "Manual";
            var isMusic = type == "Music";
            var isImage = !isVideo && !isManual && !isMusic;

            if (isImage && item.MediaLimit.HasValue && game.GetImageFilePathsForAllRegions(type).Length >= item.MediaLimit.Value)
                return null;

            var data = RushDownloader.DownloadData(download.Url);
            if (data.Length == 0)
                throw new InvalidDataException("The file is empty.");

            var extension = GetExtension(download.Url, data, isImage ? ".png" : isVideo ? ".mp4" : isManual ? ".pdf" : ".mp3");
            string path;
            if (isImage)
            {
                if (item.RemoveDuplicates || !string.IsNullOrEmpty(download.Crc))
                {
                    if (game.GetImageChecksums(type).Contains(Crc32.Compute(data)))
                        return null;
                }

                path = game.GetNextAvailableImageFilePath(extension, type, download.Region);
            }
            else
            {
                var folder = isVideo ? game.GetVideosFolder(type) : FileHelper.GetFullPath(isManual ? game.GetManualsFolder() : game.GetMusicFolder());
                path = Path.Combine(folder, NamingHelper.CoerceValidFileName(game.Title ?? game.Id) + extension);
                if (File.Exists(path))
                    File.Delete(path);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>The extension of the address' file name, else one read from the data's signature, else the default.</summary>
        internal static string GetExtension(string url, byte[] data, string fallback)
        {
            var localPath = RushDownloader.GetLocalPath(url);
            var name = localPath ?? (Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.AbsolutePath : url);
            var extension = Path.GetExtension(name ?? string.Empty).ToLowerInvariant();
            if (extension.Length > 1 && extension.Length <= 5)
                return extension == ".jpeg" ? ".jpg" : extension;

            if (data.Length >= 4)
            {
                if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
                    return ".png";
                if (data[0] == 0xFF && data[1] == 0xD8)
                    return ".jpg";
                if (data[0] == 0x47 && data[1] == 0x49 && data[2] == 0x46)
                    return ".gif";
                if (data[0] == 0x42 && data[1] == 0x4D)
                    return ".bmp";
                if (data[0] == 0x25 && data[1] == 0x50 && data[2] == 0x44 && data[3] == 0x46)
                    return ".pdf";
            }

            return fallback;
        }
    }
}
