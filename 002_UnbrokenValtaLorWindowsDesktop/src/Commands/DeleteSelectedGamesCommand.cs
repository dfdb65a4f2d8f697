/*
 * Deletes the current selection through DeleteMenuAction.Go, enabled only while something is
 * selected.
 */
using System;
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
    public class DeleteSelectedGamesCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // If MainViewModel or ContentViewModel is null, the lifted comparison of null with 0
            // is false, disabling the command.
            return App.MainViewModel?.ContentViewModel?.SelectedItems.Count > 0;
        }

        public void Execute(object parameter)
        {
            DeleteMenuAction.Go();
        }
    }
}
