/*
 * Runs the export-to-Android wizard for the games selected in the main view, refusing to start
 * while the main view model shows work in progress. A queued step reloads data if needed and
 * collects the selected games. A UI step invoked at Input priority then builds the wizard pages.
 * Later pages receive earlier page view models through their constructors. After the modal dialog
 * closes, the ValtaLor subfolder of the chosen package folder is deleted unless the copy page is
 * in manual mode.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
#nullable enable

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ExportToAndroidMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            // Only one such process at a time: the error is shown and the wizard is never built.
            if (App.MainViewModel.WorkingVisible)
            {
                MessageBoxManager.ShowError(Properties.Strings.ErrorExistingProcessRunning);
                return;
            }

            Threading.Queue(() =>
            {
                // Declared outside the using block so it outlives the wait cursor; it stays null
                // if any link in the selection chain is null.
                List<Windows.Data.Game>? selectedGames;

                using (new WaitCursor())
                {
                    Root.DataManager.ReloadIfNeeded();

                    // Maps each selected item view model to its Game.
                    selectedGames = App.MainViewModel?.ContentViewModel?.SelectedItems?.Select((Func<Desktop.ViewModels.ItemViewModelBase, Windows.Data.Game>)delegate (Desktop.ViewModels.ItemViewModelBase i) { return i.Game; })?.ToList();
                }

                Threading.Invoke(() =>
                {
                    // These three are declared outside the using block because they are read after
                    // the dialog closes.
                    ViewModels.ExportToAndroidPackageFolderWizardPageViewModel folderVM;
                    ViewModels.ExportToAndroidCopyWizardPageViewModel copyVM;
                    ViewModels.WizardViewModel wizard;

                    using (new WaitCursor())
                    {
                        var welcomeVM = new ViewModels.ExportToAndroidWelcomeWizardPageViewModel();

                        var gamesVM = new ViewModels.ExportToAndroidGamesWizardPageViewModel(selectedGames);

                        var platformVM = new ViewModels.ExportToAndroidPlatformsWizardPageViewModel();

                        // The media page is built from the games page; ready, create-package, copy
                        // and copying pages likewise take earlier pages, so they must be
                        // constructed after them.
                        var mediaVM = new ViewModels.ExportToAndroidMediaWizardPageViewModel(gamesVM);

                        folderVM = new ViewModels.ExportToAndroidPackageFolderWizardPageViewModel();

                        var readyVM = new ViewModels.ExportToAndroidReadyWizardPageViewModel(gamesVM, platformVM);

                        var createPackageVM = new ViewModels.ExportToAndroidCreatePackageWizardPageViewModel(gamesVM, platformVM, mediaVM, folderVM);

                        copyVM = new ViewModels.ExportToAndroidCopyWizardPageViewModel(createPackageVM);

                        var manualFinishVM = new ViewModels.ExportToAndroidManualFinishWizardPageViewModel(folderVM);

                        var copyBrowseVM = new ViewModels.ExportToAndroidBrowseWizardPageViewModel();

                        var copyingVM = new ViewModels.ExportToAndroidCopyingWizardPageViewModel(folderVM, copyBrowseVM);

                        var copyFinishVM = new ViewModels.ExportToAndroidCopyFinishWizardPageViewModel();

                        wizard = new ViewModels.WizardViewModel(Properties.Strings.LabelExportToAndroidWizard, new BitmapImage(new Uri("pack://application:,,,/WpfResources/Android.png")), resizeMode: System.Windows.ResizeMode.CanResizeWithGrip, pages: new()
                            {
                            welcomeVM,
                            gamesVM,
                            platformVM,
                            mediaVM,
                            folderVM,
                            readyVM,
                            createPackageVM,
                            copyVM,
                            manualFinishVM,
                            copyBrowseVM,
                            copyingVM,
                            copyFinishVM,
                        });
                    }

                    var manager = new WindowManager();
                    // ShowDialog is modal, so the cleanup below runs only once the wizard window
                    // is closed.
                    manager.ShowDialog(wizard);

                    // In manual mode the package folder is left in place for the user to copy.
                    if (copyVM.IsManual) return;

                    try
                    {
                        // Failures here are logged and ignored, so a missing or locked folder does
                        // not surface as an error.
                        System.IO.Directory.Delete(System.IO.Path.Combine(folderVM.FolderPath, "ValtaLor"), recursive: true);
                    }
                    catch (Exception ex) { Root.Logging.PublishIgnoredException(ex); }
                }, System.Windows.Threading.DispatcherPriority.Input);
            });
        }

        public static void Go()
        {
            // Static entry point that runs the action without holding an instance.
            new ExportToAndroidMenuAction().OnSelect();
        }
    }
}
