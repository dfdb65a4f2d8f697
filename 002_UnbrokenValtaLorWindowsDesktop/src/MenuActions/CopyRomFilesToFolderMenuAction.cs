/*
 * Copies the ROM files of a set of games into a folder the user picks, after a yes/no
 * confirmation. Go builds the action from the games selected in the main content view and calls
 * OnSelect. OnSelect shows the prompts on the calling thread, then hands the copying to
 * Threading.Queue. For each game it first copies the files of additional applications that have a
 * Disc, then the game's own application file. A busy overlay stays up during the copy and is
 * hidden before a summary or error message is shown through Threading.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class CopyRomFilesToFolderMenuAction : MenuActionBase
    {
        public CopyRomFilesToFolderMenuAction(IEnumerable<Game> games)
            : base(games)
        {
        }

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // An empty selection ends the action before any prompt is shown.
                if (Games?.Count() == 0)
                    return;

                // The prompt text is given the number of games, and No is the default answer;
                // choosing it ends the action.
                var result = MessageBoxManager.PromptYesNo(string.Format(CultureInfo.CurrentCulture, Strings.LabelExportRomFilesToFolderContinue, Games?.Count()), MessageBoxResult.No);
                if (result == MessageBoxResult.No)
                    return;

                var folderDialog = new FolderBrowserDialog
                {
                    ShowNewFolderButton = true,
                    Description = Strings.LabelSelectFolderToCopyRomFilesTo
                };

                // Cancelling the folder dialog ends the action before the overlay is shown.
                if (folderDialog.ShowDialog() == DialogResult.Cancel)
                    return;
                App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.MessageCopyingFiles);
                Threading.Queue(() =>
                {
                    // Counts every source file that was found, including ones skipped because the
                    // target already exists; the catch block reports it too, so a failure shows
                    // how far the copy got.
                    var romCount = 0;
                    try
                    {
                        foreach (var game in Games)
                        {
                            // Only additional applications with a Disc set are copied; missing
                            // source files and paths with no file name are skipped.
                            foreach (var disc in game.AdditionalApplications)
                            {
                                if (disc.Disc != null)
                                {
                                    var discPath = FileHelper.GetFullPath(disc.ApplicationPath);

                                    if (!File.Exists(discPath))
                                        continue;

                                    var fileName = Path.GetFileName(discPath);

                                    if (string.IsNullOrEmpty(fileName))
                                        continue;

                                    // Files go flat into the selected folder under their own
                                    // names, so two sources that share a name produce a single
                                    // copy.
                                    var fileCopy = Path.Combine(folderDialog.SelectedPath, fileName);

                                    // An existing file is never overwritten, but it still adds one
                                    // to romCount.
                                    if (!File.Exists(fileCopy))
                                        File.Copy(discPath, fileCopy);

                                    romCount++;
                                }
                            }

                            if (!string.IsNullOrEmpty(game.ApplicationPath))
                            {
                                var path = FileHelper.GetFullPath(game.ApplicationPath);

                                if (File.Exists(path))
                                {
                                    var fileName = Path.GetFileName(path);

                                    // Here continue moves on to the next game, since this block is
                                    // the last step of the loop body.
                                    if (string.IsNullOrEmpty(fileName))
                                        continue;

                                    var fileCopy = Path.Combine(folderDialog.SelectedPath, fileName);

                                    if (!File.Exists(fileCopy))
                                        File.Copy(path, fileCopy);

                                    romCount++;
                                }
                            }
                        }



                        App.MainViewModel.WorkingViewModel.Hide();

                        // Zero means no source file existed for any game, which is reported as an
                        // error rather than as a success.
                        if (romCount != 0)
                        {
                            Threading.Invoke(() => MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageSuccessfullyCopied, romCount)));
                        }
                        else
                        {
                            Threading.Invoke(() => MessageBoxManager.ShowError(Strings.ErrorNoRomFilesFoundToCopy));
                        }
                    }
                    catch (Exception ex)
                    {
                        App.MainViewModel.WorkingViewModel.Hide();
                        Threading.Invoke(() => MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorOccurredWhileCopyingFilesToTheDestinationFolder, ex.Message, romCount)));
                    }
                });
            }
        }

        public static void Go()
        {
            // Takes the Game of each selected item; if any view model in the chain is null, the
            // action gets a null game sequence.
            new CopyRomFilesToFolderMenuAction(App.MainViewModel?.ContentViewModel?.SelectedItems?.Select(i => i.Game)).OnSelect();
        }

        
    }
}
