/*
 * Lets the user pick a folder with the Windows API Code Pack dialog and hands the choice,
 * converted by FileHelper.GetRelativePath, to the callback given at construction. The dialog
 * starts at the configured directory or at NamingHelper.RootFolder, and is parented to the
 * currently active application window.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
    public class BrowseFolderCommand
        : ICommand
    {
        readonly Action<string> mSetAction;
        readonly string mStartDirectory;

        public BrowseFolderCommand(Action<string> setAction, string startDirectory)
        {
            mSetAction = setAction;
            mStartDirectory = startDirectory;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Without a callback nothing could receive the result, so the dialog is not shown at
            // all.
            if (mSetAction == null)
            {
                return;
            }

            // A blank start directory, or one that no longer exists on disk, falls back to
            // NamingHelper.RootFolder.
            var startDirectory = !string.IsNullOrWhiteSpace(mStartDirectory) && Directory.Exists(mStartDirectory)
                ? mStartDirectory
                : NamingHelper.RootFolder;

            var dialog = new CommonOpenFileDialog
            {
                Title = Strings.LabelSelectFolder,
                IsFolderPicker = true,
                AddToMostRecentlyUsedList = false,
                AllowNonFileSystemItems = false,
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureReadOnly = false,
                EnsureValidNames = true,
                Multiselect = false,
                ShowPlacesList = true,
                InitialDirectory = startDirectory,
                DefaultDirectory = startDirectory,
            };

            // FirstOrDefault yields null when no window is active; the callback runs only on Ok,
            // so cancelling never invokes it.
            if (dialog.ShowDialog(Application.Current.Windows.OfType<Window>()
                .FirstOrDefault(x => x.IsActive)) == CommonFileDialogResult.Ok)
            {
                mSetAction(FileHelper.GetRelativePath(dialog.FileName));
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
