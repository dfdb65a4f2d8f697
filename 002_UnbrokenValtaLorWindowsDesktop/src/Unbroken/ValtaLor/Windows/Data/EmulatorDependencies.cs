using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins;

namespace Unbroken.ValtaLor.Windows.Data
{
    /// <summary>
    /// Checks the dependency (BIOS) files that an emulator's controller asks for: a file counts when it stands at its place
    /// under the emulator's folder (or, while importing, in a folder the user points at) and its MD5 is one of the good ones.
    /// File hashes are cached by path and last write time until ClearMd5Cache.
    /// </summary>
    public static class EmulatorDependencies
    {
        private static readonly ConcurrentDictionary<string, string> s_Md5Cache = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static void ClearMd5Cache() => s_Md5Cache.Clear();

        /// <summary>True unless the game's emulator needs a required file for the game's platform that is missing or not a good copy.</summary>
        public static bool HasAllRequiredDependencies(Game game)
        {
            if (game == null || game.UseDosBox || game.UseScummVm || string.IsNullOrEmpty(game.EmulatorId)
                || Root.DataManager?.Emulators.TryGetValue(game.EmulatorId, out var emulator) != true)
                return true;

            var controller = Root.GetBestEmulatorController(emulator, game.Platform);
            var commandLine = emulator.Platforms?.FirstOrDefault(p => string.Equals(p.Platform, game.Platform, StringComparison.OrdinalIgnoreCase))?.CommandLine;
            var biosFiles = controller?.GetBiosFilesForPlatform(emulator.ApplicationPath, game.Platform, commandLine);
            if (biosFiles == null)
                return true;

            var applicationPath = FileHelper.GetFullPath(emulator.ApplicationPath);
            if (biosFiles.Where(b => b.ApplicableGroup == null && b.Required).Any(b => !IsPresent(b, applicationPath)))
                return false;
            return biosFiles.Where(b => b.ApplicableGroup?.IsGroupRequired == true).GroupBy(b => b.ApplicableGroup.Id)
                .All(g => g.Any(b => IsPresent(b, applicationPath)));
        }

        /// <summary>Whether the file stands at its place under the emulator's folder with a good hash.</summary>
        public static bool IsPresent(EmulatorBiosFile bios, string applicationPath)
        {
            var path = GetInstalledPath(bios, applicationPath);
            return path != null && Matches(bios, path);
        }

        /// <summary>Where the file goes: its relative path under the emulator's folder, or null without an emulator path.</summary>
        public static string GetInstalledPath(EmulatorBiosFile bios, string applicationPath)
        {
            if (string.IsNullOrWhiteSpace(applicationPath) || string.IsNullOrWhiteSpace(bios?.RelativePath))
                return null;
            var folder = Path.GetDirectoryName(FileHelper.GetFullPath(applicationPath));
            return Path.Combine(folder ?? string.Empty, bios.RelativePath.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>Whether the file exists and, when good hashes are known, its MD5 is one of them.</summary>
        public static bool Matches(EmulatorBiosFile bios, string path)
        {
            if (!File.Exists(path))
                return false;
            if (bios.Md5Hashes == null || bios.Md5Hashes.Length == 0)
                return true;
            var md5 = GetMd5(path);
            return bios.Md5Hashes.Any(h => string.Equals(h, md5, StringComparison.OrdinalIgnoreCase));
        }

        public static string GetMd5(string path)
        {
            var key = path + "|" + File.GetLastWriteTimeUtc(path).Ticks;
            return s_Md5Cache.GetOrAdd(key, _ =>
            {
                using (var md5 = MD5.Create())
                using (var stream = File.OpenRead(path))
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            });
        }

        /// <summary>One dependency file with its state, for the lists of the emulator and import screens.</summary>
        public class DependencyWrapper : PropertyChangedBase
        {
            private readonly string m_ApplicationPath;

            public DependencyWrapper(EmulatorBiosFile bios, string applicationPath, DependencyGroupWrapper group)
            {
                Bios = bios;
                m_ApplicationPath = applicationPath;
                Group = group;
            }

            public EmulatorBiosFile Bios { get; }
            public DependencyGroupWrapper Group { get; }
            public string Description => Bios.Description;
            public string FileName => Bios.FileName;
            public bool IsSatisfied { get; private set; }
            /// <summary>A good copy found outside the emulator's folder, to be copied into place.</summary>
            public string TempFileLocation { get; private set; }

            /// <summary>Looks again at the file under the emulator's folder, then for a good copy of that name in the other folder.</summary>
            public void UpdateIndicator(string otherFolder = null, bool hasChangedOnDisk = false)
            {
                if (hasChangedOnDisk)
                {
                    // Hash again every copy of this file, wherever it was seen
                    foreach (var key in s_Md5Cache.Keys.Where(k => string.Equals(Path.GetFileName(k.Substring(0, k.LastIndexOf('|'))), FileName, StringComparison.OrdinalIgnoreCase)))
                        s_Md5Cache.TryRemove(key, out _);
                }

                TempFileLocation = null;
                IsSatisfied = IsPresent(Bios, m_ApplicationPath);
                if (!IsSatisfied && !string.IsNullOrWhiteSpace(otherFolder) && Directory.Exists(otherFolder) && !string.IsNullOrEmpty(FileName))
                {
                    TempFileLocation = Paths.GetFolderFiles(otherFolder, FileName, SearchOption.AllDirectories).FirstOrDefault(f => Matches(Bios, f));
                    IsSatisfied = TempFileLocation != null;
                }
                NotifyOfPropertyChange(nameof(IsSatisfied));
                NotifyOfPropertyChange(nameof(TempFileLocation));
                Group?.NotifyOfPropertyChange(nameof(DependencyGroupWrapper.IsSatisfied));
            }
        }

        /// <summary>Dependency files of which one is enough.</summary>
        public class DependencyGroupWrapper : PropertyChangedBase
        {
            public DependencyGroupWrapper(string applicationPath, EmulatorBiosFileGroup group, EmulatorBiosFile[] files)
            {
                Group = group;
                Items = new BindableCollection<DependencyWrapper>((files ?? new EmulatorBiosFile[0]).Select(f => new DependencyWrapper(f, applicationPath, this)));
            }

            public EmulatorBiosFileGroup Group { get; }
            public string Description => Group?.Description;
            public BindableCollection<DependencyWrapper> Items { get; }
            public bool IsSatisfied => Items.Count == 0 || Items.Any(i => i.IsSatisfied);

            public void UpdateIndicator(string otherFolder = null)
            {
                foreach (var item in Items)
                    item.UpdateIndicator(otherFolder);
                NotifyOfPropertyChange(nameof(IsSatisfied));
            }
        }
    }
}
