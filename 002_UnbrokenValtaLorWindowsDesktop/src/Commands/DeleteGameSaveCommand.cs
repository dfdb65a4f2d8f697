using System;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
    /// <summary>
    /// Deletes a save after the user confirms, through the emulator's controller when one is found
    /// and by plain file deletion otherwise. ItemDeleted is raised only once the save is gone or
    /// its file was already missing.
    /// </summary>
    public class DeleteGameSaveCommand
        : ICommand
    {
        readonly Window mWindow;

        public event Action<AddEditGameSavesPageViewModel.SaveItem> ItemDeleted;

        public event EventHandler CanExecuteChanged;
       
        public DeleteGameSaveCommand(Window window)
        {
            mWindow = window;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var item = parameter as AddEditGameSavesPageViewModel.SaveItem;
            if ((item == null) || (item.GameSave == null))
            {
                return;
            }

            // A save whose file is already gone needs no prompt and is just reported as deleted.
            if (File.Exists(item.FilePath))
            {
                if (MessageBoxManager.PromptYesNo(mWindow,
                    Strings.WarningWillPermanentlyDeleteSave, MessageBoxResult.No)
                    != MessageBoxResult.Yes)
                {
                    return;
                }

                // An unknown game id falls through to deleting the file directly.
                if (Root.DataManager.Games.TryGetValue(item.GameSave.GameId, out var game))
                {
                    Data.Emulator emulator = null;
                    // A save tied to an additional application takes its emulator from that
                    // application rather than from the game.
                    if(item.GameSave.AdditionalApplicationId != null)
                    {
                        var app = game.AdditionalApplications.FirstOrDefault(a => a.Id == item.GameSave.AdditionalApplicationId);
                        if(!string.IsNullOrWhiteSpace(app?.EmulatorId))
                        {
                            if (!Root.DataManager.Emulators.TryGetValue(app.EmulatorId, out emulator))
                            {
                                // This is rare, so don't bother informing the user
                                // Simply remove the file from the hard-disk, and don't tell ValtaLor that we removed it
                                FinishRemoveSave(item);
                                return;
                            }
                        }
                    }
                    else if (!Root.DataManager.Emulators.TryGetValue(game.EmulatorId, out emulator))
                    {
                        // This is rare, so don't bother informing the user
                        // Simply remove the file from the hard-disk, and don't tell ValtaLor that we removed it
                        FinishRemoveSave(item);
                        return;
                    }

                    var controller = Root.GetBestEmulatorController(emulator);
                    if(controller != null)
                    {
                        // The controller does the removal here, so the file is not deleted by this
                        // command on this path.
                        var response = controller.RemoveSave(item.GameSave.ToGameSaveBase());
                        // On failure the item stays and ItemDeleted is not raised; the
                        // controller's own message is preferred over the generic one.
                        if(!response.WasSuccess)
                        {
                            if(!string.IsNullOrWhiteSpace(response.Message))
                            {
                                MessageBoxManager.ShowError(mWindow, response.Message);
                            }
                            else
                            {
                                MessageBoxManager.ShowError(mWindow, Strings.ErrorValtaLorIsUnableToRemoveSave);
                            }
                            
                            return;
                        }

                        ItemDeleted?.Invoke(item);
                    }
                    else
                    {
                        // This is rare, so don't bother informing the user
                        // Simply remove the file from the hard-disk, and don't tell ValtaLor that we removed it
                        FinishRemoveSave(item);
                    }
                }
                else
                {
                    // This is rare, so don't bother informing the user
                    // Simply remove the file from the hard-disk, and don't tell ValtaLor that we removed it
                    FinishRemoveSave(item);
                }
            }
            else
            {
                ItemDeleted?.Invoke(item);
            }
        }

        /// <summary>
        /// Any exception from File.Delete is shown as the generic error, and the item is kept.
        /// </summary>
        void FinishRemoveSave(AddEditGameSavesPageViewModel.SaveItem item)
        {
            try
            {
                File.Delete(item.FilePath);
            }
            catch
            {
                MessageBoxManager.ShowError(mWindow, Strings.ErrorValtaLorIsUnableToRemoveSave);
                return;
            }

            ItemDeleted?.Invoke(item);
        }
    }
}
