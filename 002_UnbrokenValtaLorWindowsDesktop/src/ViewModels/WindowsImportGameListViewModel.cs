using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using Microsoft.Win32;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// The last page of the Windows import: the programs installed on this computer (from Windows' list of installed
    /// programs) that are not in the library yet, to tick the games among them.
    /// </summary>
    public class WindowsImportGameListViewModel : WizardPageViewModelBase
    {
        public const string PlatformName = "Windows";

        public class InstalledGame : PropertyChangedBase
        {
            private bool _import;

            public string Title { get; set; }

            public string ApplicationPath { get; set; }

            public bool Import
            {
                get => _import;
                set { _import = value; NotifyOfPropertyChange(() => Import); }
            }
        }

        public BindableCollection<InstalledGame> Games { get; } = new BindableCollection<InstalledGame>();

        public WindowsImportGameListViewModel()
        {
            Title = Strings.LabelReadyToImport;
            IsFinish = true;
            NextButtonLabel = Strings.LabelFinish;
        }

        public override void OnActivated()
        {
            Games.Clear();
            var duplicates = WizardViewModel?.GetPage<WindowsImportCustomOptionsViewModel>()?.ImportDuplicates ?? false;
            using (new WaitCursor())
            {
                Games.AddRange(FindInstalledPrograms()
                    .Where(g => duplicates || !Root.DataManager.ContainsGameApplicationPath(g.ApplicationPath))
                    .OrderBy(g => g.Title, StringComparer.CurrentCultureIgnoreCase));
            }

            if (Games.Count == 0)
                WizardViewModel?.GoToPageType(typeof(WindowsImportNoGamesFoundViewModel));
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override bool Validate() => Games.Any(g => g.Import);

        /// <summary>The import of the ticked programs as Windows games, with the wizard's metadata and media choices.</summary>
        public WindowsImportTask GetTask()
        {
            var wizard = WizardViewModel;
            var images = wizard?.GetPage<ImportWizardImageTypesViewModel>();
            var movies = wizard?.GetPage<ImportWizardEmuMoviesViewModel>();
            var task = new WindowsImportTask(ImportCopyMode.None,
                wizard?.GetPage<WindowsImportCustomOptionsViewModel>()?.ImportDuplicates ?? false,
                wizard?.GetPage<WindowsImportMetadataOptionsViewModel>()?.SearchLocalDb ?? Root.DataManager.Settings.ImportDefaultSearchGamesDatabase,
                false,
                movies?.MediaTypes?.Where(t => t.Download).Select(t => t.Type?.Name),
                images?.ImageTypes?.Where(i => i.Download && i.ImageType != Strings.ValueBigBoxCinematixThemeVideo).Select(i => i.ImageType),
                images?.ImageTypes?.Any(i => i.Download && i.ImageType == Strings.ValueBigBoxCinematixThemeVideo) ?? false,
                images?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches,
                images?.MediaLimit);
            var operations = task.Operations.GetOrAdd(PlatformName, _ => new System.Collections.Concurrent.ConcurrentBag<ImportOperation>());
            foreach (var game in Games.Where(g => g.Import))
                operations.Add(new ImportOperation(game.Title, game.ApplicationPath));
            return task;
        }

        /// <summary>The installed programs that Windows lists (uninstall entries) with the program file each starts.</summary>
        internal static List<InstalledGame> FindInstalledPrograms()
        {
            var found = new Dictionary<string, InstalledGame>(StringComparer.OrdinalIgnoreCase);
            foreach (var hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                foreach (var path in new[] { @"Software\Microsoft\Windows\CurrentVersion\Uninstall", @"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall" })
                {
                    try
                    {
                        using (var key = hive.OpenSubKey(path))
                        {
                            if (key == null)
                                continue;

                            foreach (var name in key.GetSubKeyNames())
                            {
                                try
                                {
                                    using (var entry = key.OpenSubKey(name))
                                    {
                                        var title = entry?.GetValue("DisplayName") as string;
                                        if (string.IsNullOrWhiteSpace(title) || (entry.GetValue("SystemComponent") as int?) == 1)
                                            continue;

                                        var exe = GetProgramFile(entry.GetValue("DisplayIcon") as string, entry.GetValue("InstallLocation") as string);
                                        if (exe != null && !found.ContainsKey(exe))
                                            found.Add(exe, new InstalledGame { Title = title.Trim(), ApplicationPath = exe });
                                    }
                                }
                                catch (Exception ex) when (ex is System.Security.SecurityException || ex is UnauthorizedAccessException || ex is IOException)
                                {
                                    Root.Logging?.PublishIgnoredException(ex);
                                }
                            }
                        }
                    }
                    catch (Exception ex) when (ex is System.Security.SecurityException || ex is UnauthorizedAccessException || ex is IOException)
                    {
                        Root.Logging?.PublishIgnoredException(ex);
                    }
                }
            }

            return found.Values.ToList();
        }

        /// <summary>The program file of an installed program: its icon's file when that is a program, else the one program in its folder.</summary>
        internal static string GetProgramFile(string displayIcon, string installLocation)
        {
            var icon = displayIcon?.Split(',')[0].Trim().Trim('"');
            if (!string.IsNullOrEmpty(icon) && icon.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
                && !Path.GetFileName(icon).StartsWith("unins", StringComparison.OrdinalIgnoreCase) && File.Exists(icon))
                return icon;

            var folder = installLocation?.Trim().Trim('"');
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;

            var programs = Directory.GetFiles(folder, "*.exe")
                .Where(f => !Path.GetFileName(f).StartsWith("unins", StringComparison.OrdinalIgnoreCase))
                .ToList();
            return programs.Count == 1 ? programs[0] : null;
        }
    }
}
