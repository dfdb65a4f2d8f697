using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Monitoring
{
    /// <summary>
    /// Automatic ROM imports: watches the games folder of each platform (Games/&lt;platform&gt; or the platform's own folder)
    /// and adds a file dropped there to the library as a game of that platform, run by the platform's default emulator.
    /// Files that the program itself moves or copies there are announced with <see cref="IgnoreFile"/> and left alone.
    /// </summary>
    public class GameDirectoryMonitor
    {
        private readonly Dictionary<string, FileSystemWatcher> m_Watchers = new Dictionary<string, FileSystemWatcher>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, DateTime> m_IgnoredFiles = new ConcurrentDictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, string> m_Pending = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly object m_Lock = new object();
        private Timer m_ImportTimer;
        private bool m_Watching;

        /// <summary>Raised after files dropped in the games folders were added as games: how many platforms, the games, and what was done, a line each.</summary>
        public static event Action<int, IList<Game>, IList<string>> GamesImported;

        /// <summary>How long a file announced by <see cref="IgnoreFile"/> is left alone.</summary>
        private static readonly TimeSpan IgnoreTime = TimeSpan.FromMinutes(2);

        /// <summary>Starts watching the games folder of every platform.</summary>
        public void StartWatching()
        {
            var platforms = Root.DataManager?.Platforms.Values.OfType<Platform>().ToList() ?? new List<Platform>();
            lock (m_Lock)
            {
                m_Watching = true;
                m_ImportTimer ??= new Timer(_ => ImportPending(), null, Timeout.Infinite, Timeout.Infinite);
                foreach (var platform in platforms)
                    StartWatching(platform);
            }

            // a platform added later is watched once the library is saved with it
            if (Root.DataManager != null)
            {
                Root.DataManager.Modified -= OnLibraryModified;
                Root.DataManager.Modified += OnLibraryModified;
            }
        }

        private void OnLibraryModified(object sender, string what)
        {
            if (m_Watching)
                StartWatching();
        }

        private void StartWatching(Platform platform)
        {
            if (string.IsNullOrWhiteSpace(platform?.Name) || m_Watchers.ContainsKey(platform.Name))
                return;
            try
            {
                var folder = platform.GetGamesFolderPath(true);
                Directory.CreateDirectory(folder);
                var watcher = new FileSystemWatcher(folder) { IncludeSubdirectories = false, NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName };
                var name = platform.Name;
                watcher.Created += (s, e) => OnCreated(name, e.FullPath);
                watcher.Renamed += (s, e) => OnCreated(name, e.FullPath);
                watcher.EnableRaisingEvents = true;
                m_Watchers[name] = watcher;
            }
            catch (Exception ex)
            {
                Root.Logging.PublishIgnoredException(ex);
            }
        }

        /// <summary>Stops watching all folders.</summary>
        public void StopWatching()
        {
            lock (m_Lock)
            {
                m_Watching = false;
                foreach (var watcher in m_Watchers.Values)
                    watcher.Dispose();
                m_Watchers.Clear();
                m_Pending.Clear();
            }
        }

        /// <summary>Stops watching the folder of one platform (removed from the library).</summary>
        public void StopWatching(string platform)
        {
            if (platform == null)
                return;
            lock (m_Lock)
            {
                if (m_Watchers.TryGetValue(platform, out var watcher))
                {
                    watcher.Dispose();
                    m_Watchers.Remove(platform);
                }
            }
        }

        /// <summary>Announces a file or folder that the program is about to place in a games folder: it is not imported again.</summary>
        public void IgnoreFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return;
            m_IgnoredFiles[FileHelper.GetFullPath(path)] = DateTime.Now;
        }

        private bool IsIgnored(string path)
        {
            if (!m_IgnoredFiles.TryGetValue(path, out var since))
                return false;
            if (DateTime.Now - since < IgnoreTime)
                return true;
            m_IgnoredFiles.TryRemove(path, out _);
            return false;
        }

        private void OnCreated(string platform, string path)
        {
            if (IsIgnored(path))
                return;
            m_Pending[path] = platform;
            // wait until the copy has settled before importing
            m_ImportTimer?.Change(5000, Timeout.Infinite);
        }

        private void ImportPending()
        {
            var dataManager = Root.DataManager;
            if (dataManager == null)
                return;
            var added = new List<Game>();
            var platforms = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var results = new List<string>();
            // of the files dropped, those the ROM import takes as games (no saves, notes, pictures, nor a sheet's tracks)
            var roms = new HashSet<string>(Processes.RomImportTask.GetRomFiles(m_Pending.Keys.Where(File.Exists)), StringComparer.OrdinalIgnoreCase);
            foreach (var path in m_Pending.Keys.ToList())
            {
                if (!m_Pending.TryRemove(path, out var platform) || IsIgnored(path) || !(roms.Contains(path) || Directory.Exists(path)))
                    continue;
                if (IsFileLocked(path))
                {
                    m_Pending[path] = platform;
                    m_ImportTimer?.Change(5000, Timeout.Infinite);
                    continue;
                }
                var relative = FileHelper.GetRelativePath(path);
                if (dataManager.Games.Values.Any(g => string.Equals(FileHelper.GetFullPath(g.ApplicationPath ?? string.Empty), path, StringComparison.OrdinalIgnoreCase))
                    || dataManager.IgnoredGameIds.ContainsKey(relative))
                    continue;
                var game = new Game
                {
                    Title = NamingHelper.GetTitleFromFileName(Path.GetFileName(path), null, platform),
                    Platform = platform,
                    ApplicationPath = relative,
                    EmulatorId = dataManager.GetDefaultEmulatorForPlatform(platform)?.Id,
                    DateAdded = DateTime.Now,
                    DateModified = DateTime.Now
                };
                dataManager.Games[game.Id] = game;
                added.Add(game);
                platforms.Add(platform);
                results.Add(string.Format(CultureInfo.CurrentCulture, Strings.MessageAddedGamePlatformFile, game.Title, platform, path));
            }
            if (added.Count > 0)
            {
                dataManager.Save();
                GamesImported?.Invoke(platforms.Count, added, results);
            }
        }

        private static bool IsFileLocked(string path)
        {
            if (!File.Exists(path))
                return false;
            try
            {
                using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
                    return false;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }
}
