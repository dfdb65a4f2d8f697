using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>
    /// The ROM import: a wizard for the folders and files, their platform and emulator, what is done with the files and
    /// which metadata and media to fetch; then the games are made (WorkingMenuActionBase.GetGame) and added to the library.
    /// </summary>
    public class ImportRomFilesMenuAction : WorkingMenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                    return;
                }

                ShowImportWizard();
            }
        }

        public static void Go()
        {
            new ImportRomFilesMenuAction().OnSelect();
        }

        private void ShowImportWizard()
        {
            var platform = GetSelectedPlatform();

            var locationPage = new RomImportLocationSelectViewModel();
            var platformPage = new ImportWizardPlatformSelectViewModel(platform, locationPage);
            var installEmulatorPage = new ImportWizardInstallEmulatorViewModel();
            var emulatorPage = new ImportWizardEmulatorViewModel(
                () => installEmulatorPage.InstallEmulator,
                () => installEmulatorPage.CanInstallEmulator ? typeof(ImportWizardInstallEmulatorViewModel) : typeof(ImportWizardPlatformSelectViewModel));
            var emulatorBiosPage = new ImportWizardEmulatorBiosViewModel(
                () => installEmulatorPage.InstallEmulator ? typeof(ImportWizardInstallEmulatorViewModel) : typeof(ImportWizardEmulatorViewModel));

            var pages = new List<WizardPageViewModelBase>
            {
                new WizardTextPageViewModel(Strings.LabelImportRomFiles, Strings.MessageImportRomFiles),
                locationPage,
                platformPage,
                installEmulatorPage,
                emulatorPage,
                emulatorBiosPage,
                new ImportWizardMoveFilesViewModel(() => platformPage.Platform,
                    () => !emulatorBiosPage.CanSkipPage ? typeof(ImportWizardEmulatorBiosViewModel) : typeof(ImportWizardEmulatorViewModel)),
                new RomImportMetadataOptionsViewModel(false),
                new ImportWizardImageTypesViewModel(GetImageTypes()),
                new ImportWizardEmuMoviesViewModel(),
                new BezelProjectWizardPageViewModel(),
                new RomImportMameOptionsViewModel(() => !IsArcade(platformPage.Platform, platformPage.ScrapeAs, emulatorPage.Emulator?.Title)),
                new DragDropGameSelectViewModel(null)
            };

            ShowImportWizardDialog(new WizardViewModel(Strings.LabelImportRomFiles, new BitmapImage(new Uri("pack://application:,,,/WpfResources/OpenGameFolder.png")),
                ResizeMode.CanResizeWithGrip, pages), wizard => wizard.GetPage<DragDropGameSelectViewModel>()?.GetRomTask(), Strings.ErrorCouldNotImportGameFromRomFile);
        }

        /// <summary>
        /// The wizard for ROM files found in the platforms' games folders (by platform): the metadata and media to fetch,
        /// then the files are imported into their platforms with the platforms' default emulators.
        /// </summary>
        protected void RunImportWizard(Dictionary<string, List<string>> queriesPathDict)
        {
            var message = string.Join(Environment.NewLine, queriesPathDict.Select(p => p.Key + ": " + p.Value.Count.ToString(CultureInfo.CurrentCulture)));
            var pages = new List<WizardPageViewModelBase>
            {
                new WizardTextPageViewModel(Strings.MessageSearchingForAdditionalRoms, message),
                new RomImportMetadataOptionsViewModel(false),
                new ImportWizardImageTypesViewModel(GetImageTypes()),
                new ImportWizardEmuMoviesViewModel(),
                new RomImportMameOptionsViewModel(() => !queriesPathDict.Keys.Any(p => IsArcade(p, Root.DataManager.GetPlatformByName(p)?.ScrapeAs,
                    Root.DataManager.GetDefaultEmulatorForPlatform(p)?.Title))),
                new WizardTextPageViewModel(Strings.LabelReadyToImport, Strings.MessageReadyToImport, true)
            };

            ShowImportWizardDialog(new WizardViewModel(Strings.LabelImportRomFiles, new BitmapImage(new Uri("pack://application:,,,/WpfResources/OpenGameFolder.png")),
                ResizeMode.CanResizeWithGrip, pages), wizard => DragDropGameSelectViewModel.GetRomTask(wizard, queriesPathDict), Strings.ErrorCouldNotImportGameFromRomFile);
        }

        /// <summary>The platform the side bar shows, or null when it shows none (another filter, or its All, None or Exists entry), as AddMenuAction takes it.</summary>
        protected static string GetSelectedPlatform()
        {
            var sideBar = App.MainViewModel?.SideBarViewModel;
            var settings = Root.DataManager.Settings;
            var value = sideBar?.SelectedFilterType == FilterTypes.Platform ? sideBar.SelectedFilterValue : null;
            return value == settings.SidebarAllText || value == settings.SidebarNoneText || value == settings.SidebarExistsText ? null : value;
        }

        private static bool IsArcade(string platform, string scrapeAs, string emulatorTitle) =>
            platform == "Arcade" || scrapeAs == "Arcade" || emulatorTitle == "MAME";

        /// <summary>The image types the import wizard offers, checked as the image type settings say (and the BigBox Cinematix theme video).</summary>
        protected static KeyValuePair<string, bool>[] GetImageTypes()
        {
            var entries = new List<KeyValuePair<string, bool>>();
            foreach (var imageType in ImageTypes.GetList())
            {
                if (!ImageTypes.IntegrationImageTypes().Contains(imageType))
                    entries.Add(new KeyValuePair<string, bool>(imageType, Root.DataManager.ShouldSelectImageType(imageType)));
            }

            entries.Add(new KeyValuePair<string, bool>(Strings.ValueBigBoxCinematixThemeVideo, Root.DataManager.Settings.ImportDefaultCinematicThemeVideo));
            return entries.ToArray();
        }

        /// <summary>Makes the games of the task's operations (files copied or moved as asked, metadata and media looked up).</summary>
        public void Run(RomImportTask task)
        {
            RunImportTask(task, Strings.ErrorCouldNotImportGameFromRomFile);
        }

        /// <summary>Adds the games made to the library and saves it (after asking, when the import was cancelled or had errors).</summary>
        public void Finish(RomImportTask task)
        {
            FinishImportTask(task);
        }
    }
}
