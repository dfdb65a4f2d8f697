/*
 * Points the ROM paths of the selected games, and of their emulated additional applications, at a
 * new folder while keeping each file name. Each target is sorted into a dictionary by whether its
 * file exists in the new folder. The user is then asked what to do about games without an emulator
 * and about missing files. Finally the rewrite is queued, the data saved, the sidebar repopulated
 * and the number of changed paths reported.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ChangeRomsFolderPathMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // Refused while another task shows the working overlay, because this task uses the
                // same overlay.
                if (App.MainViewModel.WorkingVisible)
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                }
                else
                {
                    var selectedItems = App.MainViewModel?.ContentViewModel?.SelectedItems;
                    // With no selection, nothing happens and no message is shown.
                    if (selectedItems != null && App.MainViewModel.ContentViewModel.SelectedItems.Count != 0)
                    {
                        var fileDialog = new FolderBrowserDialog
                        {
                            ShowNewFolderButton = false,
                            Description = string.Format(CultureInfo.CurrentCulture,
                                Strings.MessageChangeRomFolderPathsFolderSelect,
                                App.MainViewModel?.ContentViewModel?.SelectedItems?.Count)
                        };
                        if (fileDialog.ShowDialog() == DialogResult.Cancel)
                            return;
                        if (MessageBoxManager.PromptYesNo(string.Format(CultureInfo.CurrentCulture,
                            Strings.MessageChangeRomFolderPaths,
                            App.MainViewModel.ContentViewModel.SelectedItems.Count,
                            fileDialog.SelectedPath), MessageBoxResult.No) == MessageBoxResult.No)
                            return;
                        // Distinct is needed because several selected items can refer to one game,
                        // and Dictionary.Add would throw on a repeated key.
                        var list = App.MainViewModel.ContentViewModel.SelectedItems.Select(i => i.Game).Distinct()
                            .ToList();
                        // data holds games whose file exists in the new folder and newData1 those
                        // whose file is missing. newData2 and newData3 make the same split for
                        // additional applications. num1 counts games with no emulator, and num2
                        // counts missing files of both kinds.
                        var data = new Dictionary<Unbroken.ValtaLor.Windows.Data.Game, string>();
                        var newData1 = new Dictionary<Unbroken.ValtaLor.Windows.Data.Game, string>();
                        var newData2 = new Dictionary<AdditionalApplicationBase, string>();
                        var newData3 = new Dictionary<AdditionalApplicationBase, string>();
                        var replaceMissingFiles = false;
                        var count = 0;
                        var num1 = 0;
                        var num2 = 0;
                        foreach (var game in list)
                        {
                            if (!string.IsNullOrEmpty(game.EmulatorId))
                            {
                                if (!string.IsNullOrEmpty(game.ApplicationPath))
                                {
                                    // Only the file name is kept: for example, C:\Roms\A\game.zip
                                    // with the folder D:\New gives D:\New\game.zip.
                                    var fileName = Path.GetFileName(game.ApplicationPath);
                                    var str = Path.Combine(fileDialog.SelectedPath, fileName);
                                    if (File.Exists(str))
                                        data.Add(game, str);
                                    else
                                    {
                                        newData1.Add(game, str);
                                        ++num2;
                                    }

                                    // Additional applications are checked only inside this branch,
                                    // so a game with an empty ApplicationPath leaves its
                                    // additional applications unchanged. Each one also needs an
                                    // emulator id, UseEmulator and a path of its own.
                                    foreach (var additionalApplication in game.AdditionalApplications)
                                    {
                                        if (!string.IsNullOrEmpty(additionalApplication.EmulatorId) &&
                                            additionalApplication.UseEmulator &&
                                            !string.IsNullOrEmpty(additionalApplication.ApplicationPath))
                                        {
                                            fileName = Path.GetFileName(additionalApplication.ApplicationPath);
                                            str = Path.Combine(fileDialog.SelectedPath, fileName);
                                            if (!File.Exists(str))
                                            {
                                                newData3.Add(additionalApplication, str);
                                                ++num2;
                                            }
                                            else
                                                newData2.Add(additionalApplication, str);
                                        }
                                    }
                                }
                            }
                            else
                                ++num1;
                        }

                        // Games with no emulator are never changed. The user is asked whether to
                        // go on without them, and answering No stops with nothing changed.
                        if (num1 > 0 && MessageBoxManager.PromptYesNo(string.Format(CultureInfo.CurrentCulture,
                            Strings.MessageGamesNotEmulatedFound, num1), MessageBoxResult.No) == MessageBoxResult.No)
                            return;
                        if (num2 > 0)
                        {
                            // Yes also rewrites paths whose file is missing, No rewrites only
                            // files that exist, and Cancel stops. Example: three games, one
                            // without an emulator (num1 = 1), one file found and one missing (num2
                            // = 1). Continuing and answering No changes one path, while Yes
                            // changes two.
                            var messageBoxResult = MessageBoxManager.PromptYesNoCancel(string.Format(
                                CultureInfo.CurrentCulture, Strings.MessageNewFolderPathFilesNotFound,
                                num2), MessageBoxResult.Cancel);
                            if (messageBoxResult == MessageBoxResult.Cancel)
                                return;
                            replaceMissingFiles = messageBoxResult == MessageBoxResult.Yes;
                        }

                        App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.MessageChangingFolderPaths);
                        // Each new path goes through FileHelper.GetRelativePath before it is
                        // assigned. count rises once per assignment, so the final message reports
                        // how many paths were rewritten.
                        Threading.Queue(() =>
                        {
                            foreach (var c in data.Keys)
                            {
                                c.ApplicationPath = FileHelper.GetRelativePath(data[c], null);
                                ++count;
                            }

                            if (replaceMissingFiles)
                            {
                                foreach (var c in newData1.Keys)
                                {
                                    c.ApplicationPath = FileHelper.GetRelativePath(newData1[c], null);
                                    ++count;
                                }
                            }

                            foreach (var c in newData2.Keys)
                            {
                                c.ApplicationPath = FileHelper.GetRelativePath(newData2[c], null);
                                ++count;
                            }

                            if (replaceMissingFiles)
                            {
                                foreach (var c in newData3.Keys)
                                {
                                    c.ApplicationPath = FileHelper.GetRelativePath(newData3[c], null);
                                    ++count;
                                }
                            }

                            // Saving happens after every assignment and before the sidebar is
                            // repopulated. Only the final message box goes through
                            // Threading.Invoke.
                            Root.DataManager.Save(true);
                            App.MainViewModel.SideBarViewModel.Repopulate(true, true, null, false);
                            App.MainViewModel.WorkingViewModel.Hide();
                            Threading.Invoke(() => MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture,
                                Strings.MessageFilePathsUpdated, count)));
                        });
                    }
                }
            }
        }

        public static void Go()
        {
            new ChangeRomsFolderPathMenuAction().OnSelect();
        }
    }
}
