/*
 * Restores the library from a backup file the user chooses, then restarts the program. OnSelect
 * refuses while a working process is visible; otherwise it queues a short pause and then opens the
 * file dialog through Threading.Invoke. Restore checks the file, asks for confirmation, shows a
 * progress bar and runs DataBackup.Restore on the queue, feeding progress into the working view.
 * Success launches a new process and terminates this one, while failure or an exception hides the
 * progress and shows an error through Threading.Invoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using System.Globalization;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class RestoreDataAndSettingsMenuAction : MenuActionBase
    {
        #region Overrides of MenuActionBase

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // A visible working panel means another job is running, so the error is shown
                // instead of starting a second one.
                if (!App.MainViewModel.WorkingVisible)
                {
                    Threading.Queue(() =>
                    {
                        Thread.Sleep(150);
                        Threading.Invoke(() =>
                        {
                            // The dialog starts in a Backups folder under the root folder, accepts
                            // only existing files and adds the backup extension when the user
                            // types a name without one.
                            using (var dialog = new OpenFileDialog()
                            {
                                Filter = DataBackup.Filter,
                                Title = Strings.LabelBrowseForBackupFileToRestore,
                                CheckFileExists = true,
                                CheckPathExists = true,
                                DereferenceLinks = true,
                                DefaultExt = DataBackup.Extension,
                                AddExtension = true,
                                ValidateNames = true,
                                InitialDirectory = Path.Combine(NamingHelper.RootFolder, "Backups")
                            })
                            {
                                // Cancelling the dialog ends the action with nothing restored.
                                if (dialog.ShowDialog() != DialogResult.OK) return;

                                Restore(dialog.FileName);
                            }
                        });
                    });
                }
                else
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
                }
            }
        }

        #endregion

        /// <summary>
        /// Restores the backup file after the user agrees (a file that is not a backup is refused with a message), then
        /// starts the program again; this one ends without saving, so the old library is not written over the restored one.
        /// </summary>
        public static void Restore(string fileName)
        {
            if (!DataBackup.IsBackup(fileName))
            {
                MessageBoxManager.ShowError(Strings.ErrorFileIsNotABackup);
                return;
            }

            if (MessageBoxManager.PromptYesNo(Strings.MessageConfirmRestore, MessageBoxResult.No) ==
                MessageBoxResult.No)
            {
                return;
            }

            // The bar runs from 0 to 100, and the restore callback writes its progress straight
            // into Value.
            App.MainViewModel.WorkingViewModel.ShowProgress(0,100,Strings.LabelRestoringBackupFile);
            Threading.Queue(() =>
            {
                try
                {
                    if (DataBackup.Restore(fileName, (progress) =>
                    {
                        App.MainViewModel.WorkingViewModel.Value = progress;
                    }))
                    {
                        // The new process is started with a restart argument before this instance
                        // is terminated with exit code 0.
                        System.Diagnostics.Process.Start(App.ExecutablePath, "-restartvaltalor");
                        Root.SafeTerminate(0, true);
                    }
                    else
                    {
                        App.MainViewModel.WorkingViewModel.Hide();

                        Threading.Invoke(() =>
                        {
                            MessageBoxManager.ShowError(
                                Strings.ErrorOccurredRestoringBackupFile);
                        });
                    }
                }
                catch (Exception e)
                {
                    // An exception thrown by the restore is caught here, so its message reaches
                    // the user in the error text instead of escaping the queued work.
                    App.MainViewModel.WorkingViewModel.Hide();

                    Threading.Invoke(() =>
                    {
                        MessageBoxManager.ShowError(
                            String.Format(CultureInfo.CurrentCulture, Strings.ErrorUnexpectedOccurredRestoringBackupFile, e.Message));
                    });
                }
            });
        }

        public static void Go()
        {
            new RestoreDataAndSettingsMenuAction().OnSelect();
        }
    }
}
