/*
 * Pops out the game details window through PopOutGameDetailsMenuAction, passing PopOutSize when it
 * is set.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
    public class PopOutGameDetailsCommand : ICommand
    {
        /// <summary>
        /// When null, Execute calls the parameterless Go overload, leaving the size to that action.
        /// </summary>
        public Size? PopOutSize { get; set; }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if(!PopOutSize.HasValue)
            {
                PopOutGameDetailsMenuAction.Go();
            }
            else
            {
                PopOutGameDetailsMenuAction.Go(PopOutSize.Value);
            }
        }
    }
}
