/*
 * Runs an import wizard for files dropped onto the window and then imports the games chosen in it.
 * OnSelect checks that no other work blocks the import, and ShowImportWizard builds the ordered
 * page list, guessing the platform from the folder of the first dropped path. Pages are linked
 * through delegates that read other pages' current choices, so the flow adapts as the user changes
 * them. After the dialog is accepted, the game selection page yields either a ROM task, run
 * through the inherited Run and Finish, or a DOS task, run through ImportDosGamesMenuAction. Both
 * paths then hand control back to the image download queue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>
    /// Menu action created with the paths from a drag-and-drop; it reuses the ROM import steps of
    /// its base class and adds a mode choice between ROM and DOS imports.
    /// </summary>
    public class ImportFromDragMenuAction : ImportRomFilesMenuAction
    {
        /// <summary>
        /// Holds the same array that was passed in, not a copy. Only the first entry is used to
        /// guess the platform, while the whole array goes to the game selection page.
        /// </summary>
        private readonly string[] droppedFiles;

        public ImportFromDragMenuAction(string[] files)
        {
            droppedFiles = files;
        }

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // The wizard opens when the working indicator is hidden, or when the visible work
                // is the bulk image download queue, which is stopped once the wizard is accepted.
                // Any other running process blocks the import with an error.
                if (!App.MainViewModel.WorkingVisible || BulkImageDownloader.ProcessingQueue)
                {
                    ShowImportWizard();
                }
                else
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                }
            }
        }

        private void ShowImportWizard()
        {
            var pages = new List<WizardPageViewModelBase>();
            // Mode on this page drives several later delegates; because they are lambdas, they
            // read the mode at navigation time, not when the pages are built.
            var modeSelectPage = new DragDropImportModeSelectViewModel();
            pages.Add(modeSelectPage);

            string platform = GetSelectedPlatform();

            try
            {
                // A dropped folder gives its own name, and a dropped file gives the name of its
                // parent folder. For example, "D:\Roms\Nintendo 64\game.z64" yields "Nintendo 64".
                // An empty array or a missing path throws here; the exception is logged and the
                // selected platform is kept.
                string value = File.GetAttributes(droppedFiles[0]).HasFlag(FileAttributes.Directory)
                    ? Path.GetFileName(droppedFiles[0])
                    : Path.GetFileName(Path.GetDirectoryName(droppedFiles[0]));
                value = LocalDb.GetValidPlatformName(value, false);
                // A blank result from GetValidPlatformName leaves the currently selected platform
                // as the default.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    platform = value;
                }
            }
            catch (Exception ex)
            {
                Root.Logging.PublishIgnoredException(ex, null);
            }

            ImportWizardPlatformSelectViewModel platformSelectPage = new ImportWizardPlatformSelectViewModel(platform);
            pages.Add(platformSelectPage);

            var installEmulatorPage = new ImportWizardInstallEmulatorViewModel();
            pages.Add(installEmulatorPage);

            var installRetroArchPage = new ImportWizardInstallRetroArchViewModel();
            pages.Add(installRetroArchPage);

            // The first delegate is true when the mode is not RomFiles, or when either install
            // option is chosen. The second returns the platform select page type when the emulator
            // install page cannot install, otherwise the RetroArch install page type.
            var emulatorPage = new ImportWizardEmulatorViewModel(
                () => modeSelectPage.Mode != DragDropImportModeSelectViewModel.ImportMode.RomFiles
                      || installEmulatorPage.InstallEmulator || installRetroArchPage.InstallRetroArch,
                () => !installEmulatorPage.CanInstallEmulator
                      ? typeof(ImportWizardPlatformSelectViewModel)
                      : typeof(ImportWizardInstallRetroArchViewModel));
            pages.Add(emulatorPage);

            var emulatorBiosPage = new ImportWizardEmulatorBiosViewModel(() =>
                                                                          !installEmulatorPage.InstallEmulator
                                                                              ? typeof(ImportWizardEmulatorViewModel)
                                                                              : typeof(ImportWizardInstallRetroArchViewModel)
            );
            pages.Add(emulatorBiosPage);
            pages.Add(new ImportWizardRetroArchBiosViewModel(null));

            // In DOS mode the move files page always works with "MS-DOS", whatever platform was
            // picked on the platform page.
            pages.Add(new ImportWizardMoveFilesViewModel(
                              () => modeSelectPage.Mode != DragDropImportModeSelectViewModel.ImportMode.DosFiles
                                        ? platformSelectPage.Platform
                                        : "MS-DOS"
                              , () => GetMoveFilesPreviousPage(
                                  modeSelectPage,
                                  installEmulatorPage,
                                  emulatorPage,
                                  platformSelectPage,
                                  emulatorBiosPage)
                          ));

            pages.Add(new RomImportMetadataOptionsViewModel(false));

            pages.Add(new ImportWizardImageTypesViewModel(GetImageTypes()));

            pages.Add(new ImportWizardEmuMoviesViewModel());
            pages.Add(new BezelProjectWizardPageViewModel());

            var customOptionsPage = new DragDropImportCustomOptionsViewModel();
            pages.Add(customOptionsPage);

            pages.Add(new RomImportMameOptionsViewModel(
                              () => CanSkipMameOptions(platformSelectPage, emulatorPage, modeSelectPage,
                                                           customOptionsPage)));

            // The game selection page is read back after the dialog closes to obtain the DOS and
            // ROM tasks.
            pages.Add(new DragDropGameSelectViewModel(droppedFiles));

            var wizard = new WizardViewModel(
                                                    Strings.LabelImportGamesFromFilesWizard,
                                                    new BitmapImage(
                                                        new Uri(
                                                            "pack://application:,,,/WpfResources/OpenGameFolder.png"
                                                        )), ResizeMode.CanResizeWithGrip
                                                    , pages);

            // Only an explicit true from ShowDialog continues; cancelling or closing the window
            // (false or null) ends the action. A running image queue is stopped before progress is
            // shown, and the import itself is handed to Threading.Queue.
            Threading.Invoke(() =>
            {
                if (new WindowManager().ShowDialog(wizard) != true)
                    return;
                if (BulkImageDownloader.ProcessingQueue)
                {
                    BulkImageDownloader.StopProcessingQueue();
                    App.MainViewModel.WorkingViewModel.Hide();
                }

                App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingImportProcess);
                Threading.Queue(ImportGames);
            });

            // The ROM task takes precedence: the DOS task is used only when there is no ROM task,
            // and nothing is imported when both are null.
            void ImportGames()
            {
                Thread.Sleep(100);
                var dosTask =
                    wizard.GetPage<DragDropGameSelectViewModel>()?.GetDosTask();
                var romTask = wizard.GetPage<DragDropGameSelectViewModel>()?.GetRomTask();
                if (romTask != null)
                {
                    // Captured by the local function below; it is assigned in the catch block
                    // before ShowRomImportError is invoked, as the compiler requires at that call.
                    Exception romImportError;

                    void ShowRomImportError()
                    {
                        MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture,
                                                                  Strings.ErrorWhileImportingGames, romImportError.Message));
                    }

                    try
                    {
                        Run(romTask);
                    }
                    catch (Exception ex)
                    {
                        // On failure the error is shown through Threading.Invoke, the sidebar is
                        // rebuilt, progress is hidden and the image queue is restarted. Returning
                        // here skips Finish.
                        romImportError = ex;
                        Threading.Invoke(ShowRomImportError);
                        App.MainViewModel.SideBarViewModel.Repopulate(true, platformEmulatorMapsChanged: true);
                        App.MainViewModel.WorkingViewModel.Hide();
                        ImageDownloaderHelp.ProcessQueue();
                        return;
                    }

                    Thread.Sleep(100);
                    // Finish runs only after Run has completed without throwing. Image downloading
                    // then resumes only if the downloader reports pending work.
                    Finish(romTask);
                    if (BulkImageDownloader.RequiresProcessing)
                    {
                        App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingProcess);
                        ImageDownloaderHelp.ProcessQueue();
                    }
                }
                else
                {
                    if (dosTask == null)
                    {
                        return;
                    }

                    // The same queue stop and progress setup as in the dialog handler is repeated
                    // before the DOS import starts.
                    if (BulkImageDownloader.ProcessingQueue)
                    {
                        BulkImageDownloader.StopProcessingQueue();
                        App.MainViewModel.WorkingViewModel.Hide();
                    }

                    App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingImportProcess);
                    var dosImportAction = new ImportDosGamesMenuAction();
                    Exception dosImportError;

                    void ShowDosImportError()
                    {
                        MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture,
                                                                  Strings.ErrorWhileImportingGames, dosImportError.Message));
                    }

                    try
                    {
                        dosImportAction.Run(dosTask);
                    }
                    catch (Exception ex)
                    {
                        // The failure handling mirrors the ROM branch: error box, sidebar rebuild,
                        // hidden progress and a restarted image queue, with Finish skipped.
                        dosImportError = ex;
                        Threading.Invoke(ShowDosImportError);
                        App.MainViewModel.SideBarViewModel.Repopulate(true, platformEmulatorMapsChanged: true);
                        App.MainViewModel.WorkingViewModel.Hide();
                        ImageDownloaderHelp.ProcessQueue();
                        return;
                    }

                    Thread.Sleep(100);
                    ImportDosGamesMenuAction.Finish(dosTask);
                    if (!BulkImageDownloader.RequiresProcessing)
                    {
                        return;
                    }

                    App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingProcess);
                    ImageDownloaderHelp.ProcessQueue();
                }
            }
        }

        /// <summary>
        /// Chooses which page the move files page returns to; the checks run in order. DOS mode
        /// returns to the mode select page, and RomFiles returns to platform selection. Any other
        /// mode, or a null mode page, goes to the emulator BIOS page unless that page can be
        /// skipped. Otherwise it goes to the emulator page when no emulator install was chosen, and
        /// to the RetroArch install page when one was.
        /// </summary>
        private static Type GetMoveFilesPreviousPage(DragDropImportModeSelectViewModel modeSelectPage,
                                                ImportWizardInstallEmulatorViewModel installEmulatorPage,
                                                ImportWizardEmulatorViewModel emulatorPage,
                                                ImportWizardPlatformSelectViewModel platformSelectPage,
                                                ImportWizardEmulatorBiosViewModel emulatorBiosPage)
        {
            if (modeSelectPage != null && modeSelectPage.Mode ==
                DragDropImportModeSelectViewModel.ImportMode.DosFiles)
            {
                return typeof(DragDropImportModeSelectViewModel);
            }

            if (modeSelectPage != null && modeSelectPage.Mode ==
                DragDropImportModeSelectViewModel.ImportMode.RomFiles)
            {
                return typeof(ImportWizardPlatformSelectViewModel);
            }

            if (!emulatorBiosPage.CanSkipPage)
            {
                return typeof(ImportWizardEmulatorBiosViewModel);
            }

            if (installEmulatorPage == null || !installEmulatorPage.InstallEmulator)
            {
                return typeof(ImportWizardEmulatorViewModel);
            }

            return typeof(ImportWizardInstallRetroArchViewModel);
        }

        /// <summary>
        /// True in DOS mode, where a null mode page also counts as DOS. In any other mode it is
        /// true only when the platform and ScrapeAs are not "Arcade", the emulator title is not
        /// "MAME" and MAME metadata is not switched on. Null pages or values count as "not arcade".
        /// For example, RomFiles mode with the platform "Arcade" gives false, so the MAME options
        /// page is shown.
        /// </summary>
        private static bool CanSkipMameOptions(ImportWizardPlatformSelectViewModel platformSelectPage,
                                               ImportWizardEmulatorViewModel emulatorPage,
                                               DragDropImportModeSelectViewModel modeSelectPage,
                                               DragDropImportCustomOptionsViewModel customOptionsPage)
        {
            return (modeSelectPage?.Mode ??
                    DragDropImportModeSelectViewModel.ImportMode.DosFiles) ==
                   DragDropImportModeSelectViewModel.ImportMode.DosFiles ||
                   (platformSelectPage?.Platform != "Arcade" &&
                    platformSelectPage?.ScrapeAs != "Arcade" &&
                    emulatorPage?.Emulator?.Title != "MAME" &&
                    customOptionsPage?.UseMameMetadata != true);
        }
    }
}
