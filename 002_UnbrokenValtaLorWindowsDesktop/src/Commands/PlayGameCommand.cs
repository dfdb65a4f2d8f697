/*
 * Starts a game through App.MainViewModel.PlayGame when the parameter is a Game; any other
 * parameter, including null, is ignored.
 */
using System;
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
    public class PlayGameCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (parameter is Game game)
            {
                App.MainViewModel.PlayGame(game);
            }
        }
    }
}
