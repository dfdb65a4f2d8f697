/*
 * Lets the user save a backup of data and settings to a chosen file, and refuses while the working
 * overlay marks another task as running. The file dialog runs inside Threading.Invoke after queued
 * work waits 150 ms. The backup itself is queued again and reports progress into WorkingViewModel.
 * Each outcome hides that view before showing a success or error message through Threading.Invoke.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class BackupDataAndSettingsMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // WorkingVisible means another long task holds the overlay, so a second one is
                // refused with ErrorExistingProcessRunning in the else branch.
                if (!App.MainViewModel.WorkingVisible)
                    Threading.Queue(() =>
                    {
                        Thread.Sleep(150);
                        Threading.Invoke(() =>
                        {
                            // The default name is a fixed prefix plus the current time as
                            // yyyy-MM-dd HH-mm-ss, which uses hyphens instead of colons. It is
                            // passed through CoerceValidFileName and given DataBackup.Extension,
                            // and the dialog opens in the Backups subfolder of
                            // NamingHelper.RootFolder.
                            var dialog = new SaveFileDialog
                            {
                                Filter = DataBackup.Filter,
                                FileName =
                                    "Custom ValtaLor Data Backup " +
                                    NamingHelper.CoerceValidFileName(DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss",
                                        CultureInfo.CurrentCulture)) + DataBackup.Extension,
                                Title = Strings.LabelBrowseForNewDataBackupFile,
                                OverwritePrompt = true,
                                CheckFileExists = false,
                                CheckPathExists = true,
                                DereferenceLinks = true,
                                DefaultExt = DataBackup.Extension,
                                AddExtension = true,
                                ValidateNames = true,
                                InitialDirectory = Path.Combine(NamingHelper.RootFolder, "Backups"),
                            };
                            using (dialog)
                            {
                                // Cancelling returns before the progress view is shown, so nothing
                                // needs undoing.
                                if (dialog.ShowDialog() != DialogResult.OK)
                                    return;
                                // Progress runs from 0 to 100, and the Backup callback writes each
                                // reported value straight into WorkingViewModel.Value.
                                App.MainViewModel.WorkingViewModel.ShowProgress(0, 100, Strings.LabelSavingBackupFile);
                                // The name is copied before queueing because the using block can
                                // dispose the dialog before the queued backup runs.
                                var fileName = dialog.FileName;
                                Threading.Queue(() =>
                                {
                                    try
                                    {
                                        // Backup returns false for a failure it handled and may
                                        // throw for others. The true branch, the false branch and
                                        // the catch all hide the working view first, so the
                                        // overlay is cleared whichever way the backup ends.
                                        if (DataBackup.Backup(fileName, progress =>
                                            App.MainViewModel.WorkingViewModel.Value = progress))
                                        {
                                            App.MainViewModel.WorkingViewModel.Hide();
                                            Threading.Invoke(() => MessageBoxManager.ShowInfo(
                                                Strings.MessageDataBackupFileSuccess));
                                        }
                                        else
                                        {
                                            App.MainViewModel.WorkingViewModel.Hide();
                                            Threading.Invoke(() => MessageBoxManager.ShowError(
                                                Strings.ErrorOccurredCreatingBackup));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        App.MainViewModel.WorkingViewModel.Hide();
                                        Threading.Invoke(() => MessageBoxManager.ShowError(
                                            string.Format(CultureInfo.CurrentCulture,
                                                Strings.ErrorOccuredTryingToCreateTheBackup, ex.Message)));
                                    }
                                });
                            }
                        });
                    });
                else
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
            }
        }
 
        public static void Go()
        {
            new BackupDataAndSettingsMenuAction().OnSelect();
        }
    }
}
