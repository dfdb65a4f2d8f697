/*
 * Passes the command parameter, cast to FrameworkElement, to a callback given at construction.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
    public class GetSenderCommand
        : ICommand
    {
        readonly Action<FrameworkElement> mOnExecute;

        public event EventHandler CanExecuteChanged;

        public GetSenderCommand(Action<FrameworkElement> onExecute)
        {
            mOnExecute = onExecute;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A parameter that is not a FrameworkElement reaches the callback as null; a null
            // callback makes this a no-op.
            mOnExecute?.Invoke(parameter as FrameworkElement);
        }
    }
}
