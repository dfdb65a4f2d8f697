/*
 * Plays a random game from the content view model's items, choosing only games not marked
 * uninstalled whose file exists.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
    public class PlayRandomGameCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Installed != false accepts true and null, while FileExists must be exactly true;
            // this must match the filter in Execute.
            return App.MainViewModel?.ContentViewModel?.Items?.Any(i => i?.Game?.Installed != false &&
                i?.Game?.FileExists == true) == true;
        }

        public void Execute(object parameter)
        {
            // Ordering by a fresh Guid per item shuffles the candidates; with none left,
            // FirstOrDefault returns null and nothing plays.
            ItemViewModelBase item = App.MainViewModel?.ContentViewModel?.Items?
                .Where(i => i?.Game?.Installed != false && i?.Game?.FileExists == true)
                .OrderBy(i => Guid.NewGuid())
                .FirstOrDefault();

            if(item?.Game != null)
            {
                App.MainViewModel.PlayGame(item.Game);
            }
        }
    }
}
